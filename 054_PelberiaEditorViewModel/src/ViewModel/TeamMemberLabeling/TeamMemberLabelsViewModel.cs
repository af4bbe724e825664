/*
 * Mirrors the label service's observable labels into a read-only collection of view models sorted
 * by name, with one view model created per label. The pipeline subscription is held in
 * Disposables. GetLabels forwards a team member's user Id to the service.
 */
using System.Collections.ObjectModel;
using DynamicData;
using DynamicData.Binding;
using Pelberia.Editor.Model.Interfaces;
using Pelberia.Editor.ViewModel.Abstract;
using Pelberia.Editor.ViewModel.Dialogs;
using Pelberia.Editor.ViewModel.Interfaces;
using Pelberia.Editor.ViewModel.Model;
using Pelberia.Editor.ViewModel.Services.TeamMemberLabeling;

namespace Pelberia.Editor.ViewModel.ViewModel.TeamMemberLabeling;

public class TeamMemberLabelsViewModel : ReactiveViewModel
{
    private readonly ReadOnlyObservableCollection<TeamMemberLabelViewModel> _labelViewModels;
    private readonly ITeamMembersLabelService _teamMembersLabelService;

    public ReadOnlyObservableCollection<TeamMemberLabelViewModel> Labels => _labelViewModels;

    public TeamMemberLabelsViewModel(ITeamMembersLabelService teamMembersLabelService)
    {
        _teamMembersLabelService = teamMembersLabelService; 

        var itemChangeSetDisposable = _teamMembersLabelService.Labels
            .Connect()
            .Transform(l => new TeamMemberLabelViewModel(l))
            .SortAndBind(out _labelViewModels, 
                SortExpressionComparer<TeamMemberLabelViewModel>.Ascending(x => x.Name))
            .DisposeMany()
            .Subscribe();
        Disposables.Add(itemChangeSetDisposable);
    }

    
    public IEnumerable<LabelModel> GetLabels(TeamMemberViewModel teamMember)
    {
        return _teamMembersLabelService.GetLabels(teamMember.User.Id);
    }
}
