/*
 * Routes each new-edit request down one of four paths, checked in order: live capture, then video
 * import, then a request that already carries a title, and finally one that still needs a name.
 * Only the naming path reads and writes the stored open-to placement, and it awaits the save
 * before raising the event. The capture and import paths build their dialog from the container,
 * wait for it, call the live capture service, and hand the resulting asset to a shared raise
 * helper.
 */
using LanvaLix.Editor;
using Pelberia.Editor.Infrastructure.Composition;
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.Infrastructure.SourceManager.Mvvm.Interfaces.Services;
using Pelberia.Editor.Infrastructure.SourceManager.Mvvm.Model;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.Services.Interfaces;
using Pelberia.Editor.ViewModel.Dialogs;
using Pelberia.Editor.ViewModel.Interfaces;

namespace Pelberia.Editor.Services;

/// <summary>
/// Turns a new-edit request from the menus and panels into the create-edit event. A new custom
/// edit or timeline is first named in the edit name dialog, which also offers where it opens (the
/// last choice is kept in the view options). A live capture or video import request first opens
/// its dialog, starts the capture or the import of each file, and asks for the edit the dialog
/// chose (none for capture or import only) with the new video asset.
/// </summary>
public class CreateNewEditService : ServiceWithEvents
{
    private readonly IDependencyInjectionContainer _container;
    private readonly IDialogService _dialogService;
    private readonly ILiveCaptureService _liveCaptureService;
    private readonly IUserConfigurationService _userConfiguration;

    public CreateNewEditService(IEventManager eventManager, IDependencyInjectionContainer container, IDialogService dialogService,
        ILiveCaptureService liveCaptureService, IUserConfigurationService userConfiguration) : base(eventManager)
    {
        _container = container;
        _dialogService = dialogService;
        _liveCaptureService = liveCaptureService;
        _userConfiguration = userConfiguration;
        // The handler is registered in the constructor, so requests raised once the service exists
        // reach it.
        SubscribeAsync<NewEditRequestEvent, EditDataEventArgs>(OnNewEditRequest);
    }

    private async Task OnNewEditRequest(EditDataEventArgs args)
    {
        // Capture is tested before import, so a request flagged as both only opens the capture
        // dialog.
        if (args.IsLiveCapture)
        {
            await CreateLiveCaptureEdit(args);
            return;
        }

        if (args.IsImportVideo)
        {
            await CreateImportVideoEdit(args);
            return;
        }

        // A titled request is forwarded unchanged: no dialog opens and the stored placement is
        // left alone.
        if (!string.IsNullOrEmpty(args.Title))
        {
            EventsManager.Raise<CreateNewEditEvent, EditDataEventArgs>(args);
            return;
        }

        // Every type other than CustomEdit counts as a timeline, and that picks both the dialog
        // title and which stored placement is read and written.
        var isTimeline = args.EditType != EditType.CustomEdit;
        var options = _userConfiguration.Options.Current.ViewOptions;
        // The request's own placement wins. For example, a timeline request with a null Placement
        // opens the dialog preset to NewTimelineOpenToPlacement.
        var placement = args.Placement ?? (isTimeline ? options.NewTimelineOpenToPlacement : options.NewCustomEditOpenToPlacement);
        var dialog = await _dialogService.OpenEnterEditNameWithOpenToDialogAsync(isTimeline ? "New Timeline" : "New Custom Edit", placement);
        // Cancelling raises nothing and keeps the stored placement.
        if (!dialog.Accepted)
        {
            return;
        }

        // The choice is stored under the same kind it was read from, so the next dialog of that
        // kind starts there.
        _userConfiguration.Options.Current.Update(x =>
        {
            if (isTimeline)
                x.NewTimelineOpenToPlacement = dialog.SelectedPlacement;
            else
                x.NewCustomEditOpenToPlacement = dialog.SelectedPlacement;
        });
        await _userConfiguration.SaveViewOptions();

        // Fresh args carry over only the type, the clips, the trimmed name and the chosen
        // placement. For example, a typed name of "  Q1 " becomes "Q1".
        EventsManager.Raise<CreateNewEditEvent, EditDataEventArgs>(
            new EditDataEventArgs(args.EditType, placement: dialog.SelectedPlacement) { Title = dialog.Name.Trim(), Clips = args.Clips });
    }

    private async Task CreateLiveCaptureEdit(EditDataEventArgs args)
    {
        // An empty edit name makes CanEditNameConfig true, so the dialog creates a new edit rather
        // than adding to an existing one.
        var dialog = _container.CreateInstance<CreateLiveCaptureEditDialogViewModel>(("editName", string.Empty));
        await dialog.InitializeAsync();
        await _dialogService.NavigateToAsync(dialog, true);
        if (!dialog.Accepted)
            return;

        // The stream URL is trimmed and passed only for RTMP or RTSP sources; other sources pass
        // null. The game id is null when no game is assigned.
        var asset = await _liveCaptureService.StartLiveCapture(dialog.VideoName, DateTime.Now, dialog.SelectedIngestionSource,
            dialog.SelectedAudioIngestionSource, dialog.Type, dialog.AssignedGame?.Id, dialog.AssignedGame, dialog.DoUploadToCloud,
            dialog.IsPerfMode, dialog.IsRtmp || dialog.IsRtsp ? new Uri(dialog.PublishUrl.Trim()) : null);
        // No edit is raised when capture returns no asset or when capture only was chosen.
        // Choosing a custom edit maps to EditType.Custom; otherwise the request's type is kept.
        if (asset != null && dialog.IsCreateEditEnabled)
            RaiseCreateEdit(dialog.SelectedEditOption == CaptureAction.CreateCustomEdit ? EditType.Custom : args.EditType,
                dialog.EditName, asset.AssetId, dialog.OpenTo);
    }

    private async Task CreateImportVideoEdit(EditDataEventArgs args)
    {
        var dialog = _container.CreateInstance<CreateImportEditDialogViewModel>(("editName", string.Empty));
        await dialog.InitializeAsync(null);
        await _dialogService.NavigateToAsync(dialog, true);
        if (!dialog.Accepted)
            return;

        var assets = new List<LanvaLix.Assets.Asset>();
        // Files are imported one after another, each awaited, and the negation of IsIncludeAudio
        // is passed on.
        foreach (var file in dialog.Files)
        {
            assets.Add(await _liveCaptureService.StartImport(file.NameWithoutExtension, dialog.CreationDate, dialog.Type,
                dialog.AssignedGame?.Id, dialog.AssignedGame, dialog.DoUploadToCloud, file.FileInfo.FullName, !dialog.IsIncludeAudio,
                dialog.IsTransmux, dialog.ConvertToHls));
        }

        // Only the first asset seeds the edit, so with three files the edit uses assets[0]. The
        // placement comes from the request, not the dialog.
        if (assets.Count > 0 && dialog.IsCreateEditEnabled)
            RaiseCreateEdit(dialog.SelectedImportAction == ImportAction.CreateCustomEdit ? EditType.Custom : args.EditType,
                dialog.EditName, assets[0].AssetId, args.Placement);
    }

    /// <summary>
    /// Used by both ingestion paths; the args it raises carry a title and an asset id but no clips.
    /// </summary>
    private void RaiseCreateEdit(EditType editType, string title, string assetId, PanelPlacement? placement)
    {
        EventsManager.Raise<CreateNewEditEvent, EditDataEventArgs>(new EditDataEventArgs(editType, placement: placement)
        {
            Title = title,
            AssetId = assetId
        });
    }
}
