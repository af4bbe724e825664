using LanvaLix.Editor;
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.Services.Interfaces;
using Pelberia.Editor.ViewModel.Interfaces;

namespace Pelberia.Editor.Services;

/// <summary>
/// Turns a new-edit request from the menus and panels into the create-edit event. A new custom
/// edit or timeline is first named in the edit name dialog, which also offers where it opens (the
/// last choice is kept in the view options); live capture and video import requests carry what
/// their edit needs and are passed on as they are.
/// </summary>
public class CreateNewEditService : ServiceWithEvents
{
    private readonly IDialogService _dialogService;
    private readonly IUserConfigurationService _userConfiguration;

    public CreateNewEditService(IEventManager eventManager, IDialogService dialogService, IUserConfigurationService userConfiguration) : base(eventManager)
    {
        _dialogService = dialogService;
        _userConfiguration = userConfiguration;
        SubscribeAsync<NewEditRequestEvent, EditDataEventArgs>(OnNewEditRequest);
    }

    private async Task OnNewEditRequest(EditDataEventArgs args)
    {
        if (args.IsLiveCapture || args.IsImportVideo || !string.IsNullOrEmpty(args.Title))
        {
            EventsManager.Raise<CreateNewEditEvent, EditDataEventArgs>(args);
            return;
        }

        var isTimeline = args.EditType != EditType.CustomEdit;
        var options = _userConfiguration.Options.Current.ViewOptions;
        var placement = args.Placement ?? (isTimeline ? options.NewTimelineOpenToPlacement : options.NewCustomEditOpenToPlacement);
        var dialog = await _dialogService.OpenEnterEditNameWithOpenToDialogAsync(isTimeline ? "New Timeline" : "New Custom Edit", placement);
        if (!dialog.Accepted)
        {
            return;
        }

        _userConfiguration.Options.Current.Update(x =>
        {
            if (isTimeline)
                x.NewTimelineOpenToPlacement = dialog.SelectedPlacement;
            else
                x.NewCustomEditOpenToPlacement = dialog.SelectedPlacement;
        });
        await _userConfiguration.SaveViewOptions();

        EventsManager.Raise<CreateNewEditEvent, EditDataEventArgs>(
            new EditDataEventArgs(args.EditType, placement: dialog.SelectedPlacement) { Title = dialog.Name.Trim(), Clips = args.Clips });
    }
}
