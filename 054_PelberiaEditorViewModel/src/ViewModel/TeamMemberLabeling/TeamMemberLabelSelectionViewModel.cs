/*
 * Drives a popup that lists team-member labels, shown as groups with member counts, and lets the
 * user add, rename, delete or pick one. The displayed list is rebuilt from the shared
 * TeamMemberLabelsViewModel collection whenever that collection raises CollectionChanged. Each
 * rebuilt entry counts members through a user dictionary built once here. Add, rename and delete
 * only call the label service, so their effect shows up here only through that shared collection
 * changing. Picking closes the popup and passes the chosen label's model to the OnPickLabels
 * callback.
 */
using System.Collections.Specialized;
using System.Reactive;
using System.Reactive.Linq;
using ReactiveUI;
using ReactiveUI.SourceGenerators;
using ReactiveUI.Validation.Extensions;
using Pelberia.Editor.ViewModel.Abstract;
using Pelberia.Editor.ViewModel.Brokers;
using Pelberia.Editor.ViewModel.Dialogs;
using Pelberia.Editor.ViewModel.Interfaces;
using Pelberia.Editor.ViewModel.Model;
using Pelberia.Editor.ViewModel.Services.TeamMemberLabeling;
using Pelberia.Editor.ViewModel.ViewModel.Dialogs;
using LanvaLix.Security;
using System.Reactive.Disposables;

namespace Pelberia.Editor.ViewModel.ViewModel.TeamMemberLabeling;

public partial class TeamMemberLabelSelectionViewModel : ReactiveViewModel
{
    private readonly InfrastructureBroker _infrastructureBroker;
    private readonly AppBroker _appBroker;
    private readonly ContextBroker _contextBroker;
    private readonly ITeamMembersLabelService _teamMembersLabelService;
    private readonly TeamMemberLabelsViewModel _teamMemberLabelsViewModel;
    private readonly ObservableAsPropertyHelper<bool> _hasLabels;
    /// <summary>
    /// Keyed by user Id and filled once at construction, so later team changes are not reflected in
    /// counts. A missing user context or member list yields an empty dictionary and zero counts.
    /// Duplicate Ids make ToDictionary throw.
    /// </summary>
    private readonly Dictionary<string, UserRef> _usersDictionary;

    [Reactive]
    public partial bool IsOpen { get; set; }
    public bool HasLabels => _hasLabels.Value;

    [Reactive]
    public partial IEnumerable<TeamMemberLabelViewModel>? TeamMemberLabels { get; private set; }

    public ReactiveCommand<Unit, Unit> AddNewLabelCommand { get; set; }
    public ReactiveCommand<TeamMemberLabelViewModel, Unit> EditLabelCommand { get; }
    public ReactiveCommand<TeamMemberLabelViewModel, Unit> DeleteLabelCommand { get; }
    public ReactiveCommand<TeamMemberLabelViewModel, Unit> PickLabelCommand { get; }
    public Action<IEnumerable<LabelModel>>? OnPickLabels { get; set; }

    public TeamMemberLabelSelectionViewModel(
        InfrastructureBroker infrastructureBroker,
        AppBroker appBroker,
        ContextBroker contextBroker,
        ITeamMembersLabelService teamMembersLabelService,
        TeamMemberLabelsViewModel teamMemberLabelsViewModel)
    {
        _infrastructureBroker = infrastructureBroker;
        _appBroker = appBroker;
        _contextBroker = contextBroker;
        _teamMembersLabelService = teamMembersLabelService;
        _teamMemberLabelsViewModel = teamMemberLabelsViewModel;
        _usersDictionary = _contextBroker.UserContext?.Current?.TeamMembers?.ToDictionary(x => x.Id, x => x)
                           ?? new Dictionary<string, UserRef>();

        // ReadOnlyObservableCollection implements CollectionChanged explicitly, hence the
        // interface cast. The subscription is disposed with the view model.
        Observable.FromEventPattern<NotifyCollectionChangedEventHandler, NotifyCollectionChangedEventArgs>(
                h => ((INotifyCollectionChanged)_teamMemberLabelsViewModel.Labels).CollectionChanged += h,
                h => ((INotifyCollectionChanged)_teamMemberLabelsViewModel.Labels).CollectionChanged -= h)
            .Subscribe(_ => ReloadTeamMemberLabels())
            .DisposeWith(Disposables);

        AddNewLabelCommand = ReactiveCommand.CreateFromTask(DoAddNewLabel).DisposeWith(Disposables);
        EditLabelCommand = ReactiveCommand.CreateFromTask<TeamMemberLabelViewModel>(DoEditLabel).DisposeWith(Disposables);
        DeleteLabelCommand = ReactiveCommand.CreateFromTask<TeamMemberLabelViewModel>(DoDeleteLabel).DisposeWith(Disposables);
        PickLabelCommand = ReactiveCommand.Create<TeamMemberLabelViewModel>(DoPickLabel).DisposeWith(Disposables);
        
        // True only when the list is non-null and has at least one item. WhenAnyValue also emits
        // the current value, so the initial load below updates it.
        _hasLabels = this
            .WhenAnyValue(x => x.TeamMemberLabels)
            .Select(labels => labels?.Any() == true)
            .ToProperty(this, x => x.HasLabels);

        // The event subscription above reacts only to later changes, so the first list is built
        // here.
        ReloadTeamMemberLabels();
    }

    private void ReloadTeamMemberLabels()
    {
        // Builds a new list of new wrappers each time, replacing the previous items rather than
        // updating them.
        TeamMemberLabels = _teamMemberLabelsViewModel.Labels
            .Select(x => new TeamMemberLabelWithUsersCountViewModel(x.Model, _usersDictionary))
            .ToList();
    }
    
    private async Task DoAddNewLabel()
    {
        // The validator rejects blank names and names that match an existing label ignoring case.
        // The dialog returns null on cancel, in which case nothing is added. The popup closes only
        // after the service call completes.
        var suggestedName = SuggestUniqueName("Group");
        var enterNameDialogViewModel = new EnterNameDialogViewModel(
                "New Group",
                suggestedName,
                string.Empty,
                (value) =>
                {
                    if (string.IsNullOrWhiteSpace(value))
                    {
                        return "Name cannot be empty.";
                    }

                    if (TeamMemberLabels!.Any(x => string.Compare(value, x.Model.Name, StringComparison.InvariantCultureIgnoreCase) == 0))
                    {
                        return "Name already exists.";
                    }

                    return null;
                },
                _infrastructureBroker,
                _appBroker);

        var dialogResult = await _infrastructureBroker.DialogService.OpenEnterNameDialogAsync(enterNameDialogViewModel);
        if (dialogResult == null)
        {
            return;
        }

        await _teamMembersLabelService.AddLabel(dialogResult);
        IsOpen = false;
    }

    private string SuggestUniqueName(string baseName)
    {
        var counter = 1;
        var suggestedName = baseName;
        // Example: with "Group" and "Group 1" present, "Group" matches, then "Group 1" matches,
        // then "Group 2" is free and is returned. The comparison ignores case, so "group" also
        // counts as taken.
        while (TeamMemberLabels!.Any(x => string.Compare(suggestedName, x.Model.Name, StringComparison.InvariantCultureIgnoreCase) == 0))
        {
            suggestedName = $"{baseName} {counter++}";
        }

        return suggestedName;
    }

    private async Task DoEditLabel(TeamMemberLabelViewModel labelViewModel)
    {
        // Unlike adding, editing closes the popup before the name dialog opens.
        IsOpen = false;
        
        var enterNameDialogViewModel = new EnterNameDialogViewModel(
            "Edit Group",
            labelViewModel.Name,
            string.Empty,
            (value) =>
            {
                if (string.IsNullOrWhiteSpace(value))
                {
                    return "Name cannot be empty.";
                }

                // The label being edited is excluded by Id, so keeping its own name, or changing
                // only its case, passes validation.
                if (TeamMemberLabels!.Where(x => x.Model.Id != labelViewModel.Model.Id)
                        .Any(x => string.Compare(value, x.Model.Name, StringComparison.InvariantCultureIgnoreCase) == 0))
                {
                    return "Name already exists.";
                }

                return null;
            },
            _infrastructureBroker,
            _appBroker);

        var dialogResult = await _infrastructureBroker.DialogService.OpenEnterNameDialogAsync(enterNameDialogViewModel);
        // Cancel or an exactly unchanged name skips the service. The comparison is case-sensitive,
        // so a case-only change still renames.
        if (dialogResult == null || dialogResult == labelViewModel.Name)
        {
            return;
        }

        await _teamMembersLabelService.RenameLabel(labelViewModel.Model, dialogResult);
    }

    private async Task DoDeleteLabel(TeamMemberLabelViewModel labelViewModel)
    {
        // The label is deleted only when the confirmation dialog returns true.
        if (await _infrastructureBroker.DialogService.ConfirmDialogAsync(
                "Delete Group",
                $"Are you sure you want to delete Group?"))
        {
            await _teamMembersLabelService.DeleteLabel(labelViewModel.Model);
        }
    }

    private void DoPickLabel(TeamMemberLabelViewModel labelViewModel)
    {
        IsOpen = false;
        // The callback receives a one-element collection, and nothing is called when no callback
        // is set.
        OnPickLabels?.Invoke([labelViewModel.Model]);
    }
}
