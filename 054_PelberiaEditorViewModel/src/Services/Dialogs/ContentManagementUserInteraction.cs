/*
 * Shows the content-management dialogs: a share-link dialog, a team-member share picker and a
 * message box. Each method either builds its dialog view model through the injected container and
 * sets its title from the caller's text, or passes straight to the dialog service, and then awaits
 * the dialog service until the dialog is done.
 */
using Pelberia.Editor.Infrastructure.Composition;
using Pelberia.Editor.Interfaces;
using Pelberia.Editor.ViewModel.Dialogs;
using Pelberia.Editor.ViewModel.Interfaces;
using Pelberia.Editor.ViewModel.Services.TeamMemberLabeling;

namespace Pelberia.Editor.ViewModel.Services.Dialogs;

public class ContentManagementUserInteraction : IContentManagementUserInteraction
{
    private readonly IDialogService _dialogService;
    private readonly IDependencyInjectionContainer _diContainer;
    private readonly ITeamMembersLabelService _teamMembersLabelService;

    public ContentManagementUserInteraction(
        IDialogService dialogService,
        IDependencyInjectionContainer diContainer,
        ITeamMembersLabelService teamMembersLabelService)
    {
        _dialogService = dialogService;
        _diContainer = diContainer;
        _teamMembersLabelService = teamMembersLabelService;
    }
        
    public async Task ShowUrl(string title, string url)
    {
        var vm = _diContainer.CreateInstance<ShareURLDialogViewModel>();
        vm.Title = $"Create Link - {title}";
        vm.Url = url;
        await _dialogService.NavigateToAsync(() => vm);
    }
        
    public async Task<ShareWithSelection> SelectShareWith(string header, ShareWithSelection currentSelection)
    {
        await _teamMembersLabelService.LoadTeamMemberLabels();
        
        // currentSelection is handed to the container as an argument for constructing the picker
        // view model.
        var viewModel = _diContainer.CreateInstance<SelectTeamMembersDialogViewModel>(currentSelection);

        viewModel.Title = $"Share - {header}";

        await _dialogService.NavigateToAsync(viewModel);

        // A dialog that was not accepted yields null, not the unchanged current selection, so
        // callers must read null as "no change".
        if (!viewModel.Accepted)
        {
            return null;
        }

        return viewModel.GetShareWithSelection();
    }

    public async Task<int?> ShowMessage(string header, string content, string[] buttons)
    {
        // Whatever the dialog service returns, including null, is passed through unchanged.
        int? ret = await _dialogService.MessageBoxAsync(header, content, buttons);
        return ret;
    }
}
