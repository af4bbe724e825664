/*
 * Backs the Timelines panel, which lists source edits in folders, filters them by timeline type
 * and offers row and folder context menus. The constructor sets up the reactive wiring. Live
 * capture state changes, team site publish changes, timeline type choices and folder renames each
 * update rows or reload the folder. All of these subscriptions are tied to Disposables. Selection
 * changes re-query the team site and Save As Custom Edit commands. Save As Custom Edit builds one
 * work item per eligible selected edit and hands them to a progress dialog, which does the
 * copying.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using DynamicData;
using ReactiveUI;
using ReactiveUI.SourceGenerators;
using Serilog;
using Pelberia.Client;
using Pelberia.Client.Skia.Services;
using Pelberia.Controls;
using Pelberia.Data;
using Pelberia.Editor.Infrastructure;
using Pelberia.Editor.Infrastructure.Extensions;
using Pelberia.Editor.Infrastructure.Interfaces;
using Pelberia.Editor.Infrastructure.Services.Media.Local;
using Pelberia.Editor.Infrastructure.SourceManager.Mvvm.Interfaces.Services;
using Pelberia.Editor.Infrastructure.SourceManager.Mvvm.Model;
using Pelberia.Editor.Infrastructure.SourceManager.Mvvm.Services.LiveCapture;
using Pelberia.Editor.Model.Configuration;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.Mvvm;
using Pelberia.Editor.Services.Configuration;
using Pelberia.Editor.ViewModel.Abstract;
using Pelberia.Editor.ViewModel.Brokers;
using Pelberia.Editor.ViewModel.Dialogs;
using Pelberia.Editor.ViewModel.Events;
using Pelberia.Editor.ViewModel.Extensions;
using Pelberia.Editor.ViewModel.Interfaces;
using Pelberia.Editor.ViewModel.Panels.Folders;
using Pelberia.Editor.ViewModel.Resources;
using Pelberia.Editor.ViewModel.Services;
using Pelberia.Editor.ViewModel.Services.Messaging;
using Pelberia.Editor.ViewModel.Services.TempEditAutoSaving;
using Pelberia.Editor.ViewModel.ViewModel.Dialogs;
using Pelberia.Editor.ViewModel.ViewModel.Main;
using Pelberia.Editor.ViewModel.ViewModel.Panels.Content;
using LanvaLix;
using LanvaLix.Editor;
using System.Reactive.Disposables;

namespace Pelberia.Editor.ViewModel.Panels;

public partial class SourceEditsPanelViewModel : EditsPanelBaseViewModel<SourceEditRowViewModel>, IContextMenuProvider
{
    /// <summary>
    /// These three commands are built in the constructor. OnSelectedItemsChanged invalidates them,
    /// so their enabled state follows the current selection.
    /// </summary>
    public IDelegateCommand TeamSitePublishCommand { get; }
    public IDelegateCommand TeamSiteUnpublishCommand { get; }
    public IDelegateCommand SaveAsCustomEditCommand { get; }
    /// <summary>
    /// The provider is obtained from the factory for the summary edits panel view type.
    /// </summary>
    public IFilterOptionsProvider FilterOptionsProvider { get; }

    public SourceEditsPanelViewModel(
        PanelPlacement placement,
        AppBroker appBroker,
        InfrastructureBroker infrastructureBroker,
        DataBroker dataBroker,
        ContextBroker contextBroker,
        BusyDispatcher busy,
        IContentHelper contentHelper,
        ILiveCaptureStateService liveCaptureStateService,
        ILiveCaptureService liveCaptureCommunicationService,
        IRegistryQuery registryQuery,
        LayoutOptionsViewModel layoutOptions,
        PaneHeaderSharedActionsViewModel paneHeaderSharedActions,
        IEditProvider editProvider,
        IOpenTaggingPaneService openTaggingPaneService,
        IEditMediaUploadReminder mediaUploadReminder,
        IReportDataService boxScoreDataService,
        ITeamSitePublishService teamSitePublishService,
        IUnseenEditsMarkerService unseenEditsMarkerService,
        IEditAvailableOfflineService editAvailableOfflineService,
        EditRowFactory editRowFactory,
        IMessagingService messagingService,
        IEditRelatedDataHelper editRelatedDataHelper,
        IJobProgressManager jobProgressManager,
        IFilterOptionsProviderFactory filterOptionsProviderFactory
    ) : base(
        placement,
        appBroker,
        infrastructureBroker,
        dataBroker,
        contextBroker,
        busy,
        contentHelper,
        liveCaptureStateService,
        liveCaptureCommunicationService,
        registryQuery,
        layoutOptions,
        paneHeaderSharedActions,
        editProvider,
        openTaggingPaneService,
        mediaUploadReminder,
        boxScoreDataService,
        teamSitePublishService,
        unseenEditsMarkerService,
        editAvailableOfflineService,
        editRowFactory,
        messagingService)
    {
        Header = new HeaderViewModel("Timelines");
        _liveCaptureStateService = liveCaptureStateService;
        _editRelatedDataHelper = editRelatedDataHelper;
        _jobProgressManager = jobProgressManager;
        FilterOptionsProvider = filterOptionsProviderFactory.ForView(PresentationViewType.SummaryEditsPanel);
        // The field is assigned only here, so the option selected at start is always the "All"
        // entry.
        _timelineType = TimelineType.All;
        TimelineTypeOptions =
        [
            new TimelineTypeOption(TimelineType.SynergySourceEdit, "Synergy"),
            new TimelineTypeOption(TimelineType.TeamSourceEdit, "Team"),
            new TimelineTypeOption(TimelineType.All, "All")
        ];
        // First throws if no option matches; the All entry is in the list just built, so a match
        // exists.
        SelectedTimelineTypeOption = TimelineTypeOptions.First(x => x.TimelineType == _timelineType);
        // WhenAnyValue emits the current value on subscribe, and Skip(1) drops it so nothing
        // reloads during construction. Each later choice reloads the current folder's items under
        // the new option.
        _ = this.WhenAnyValue(x => x.SelectedTimelineTypeOption).Skip(1).Subscribe(_ => RefreshItemsInCurrentFolder()).DisposeWith(Disposables);

        // Notifications are moved to the main thread before row properties change. Each one
        // recomputes HasLiveCaptures for every row in Items.
        Disposables.Add(liveCaptureStateService.StateChanged.ObserveOnMainThread(InfrastructureBroker.SchedulerProvider).Subscribe((List<LiveCaptureTask> liveCaptureTasks) => UpdateLiveCaptureStates(Items, liveCaptureTasks)));

        _ = InfoDialogProvider
            .WhenAnyValue(x => x.InfoButtonVisibilities)
            .Subscribe(states =>
            {
                // This subscription may fire at once, before EditsFolders is assigned further
                // down, hence the null check. The starting value is instead set through CanShow in
                // the EditsFolders initializer.
                if (EditsFolders is not null)
                {
                    EditsFolders.CanShowInfoDialog = states[InfoDialogKind.SourceEdits];
                }
            })
            .DisposeWith(Disposables);

        // The callback runs for each folder view model the factory creates. It reads
        // EditsFolderService and EditsFolders when it runs, not when the factory is built, so
        // creating them afterwards is fine.
        FolderViewModelFactory = new FolderViewModelFactory(
            SourceEditsRootFolderId, SourceEditsSearchFolderId, folderViewModel =>
            {
                folderViewModel.SelectAndExecuteAddNewFolderCommand = ReactiveCommand.Create(() =>
                {
                    // The folder is selected first, so AddNewFolderCommand runs with this folder
                    // as the current one.
                    EditsFolders.SelectedFolder = folderViewModel;
                    AddNewFolderCommand.ExecuteIfCan(null);
                });
                // Skip(1) ignores the name the folder starts with, so only later edits are
                // persisted. Once the rename completes, the selection is reset to the folder
                // looked up again by its Id.
                _ = folderViewModel
                    .WhenAnyValue(x => x.Name)
                    .Skip(1)
                    .SubscribeAsync(async folderName =>
                    {
                        await EditsFolderService.RenameFolder(folderViewModel.Id, folderName);
                        EditsFolders.SelectedFolder = EditsFolders.GetFolder(folderViewModel.Id);
                    })
                    .DisposeWith(Disposables);
            });

        EditsFolderService = new EditsFolderService(dataBroker.DataProvider, dataBroker.DataAggregator);
        // The folders view gets the folder context menu and a drop handler typed for source edit
        // rows. It also receives the add, delete and info dialog commands this panel owns.
        EditsFolders = new EditsFoldersViewModel(
            "Timelines Folders",
            EditsFolderService,
            FolderViewModelFactory,
            FoldersMenuItems,
            new EditDropHandler<SourceEditRowViewModel>())
        {
            AddNewFolderCommand = AddNewFolderCommand,
            DeleteFolderCommand = DeleteFolderCommand,
            ShowInfoDialogCommand = InfoDialogProvider.ShowInfoDialogCommand,
            ShowInfoDialogCommandParameter = InfoDialogKind.SourceEdits,
            CanShowInfoDialog = InfoDialogProvider.CanShow(InfoDialogKind.SourceEdits),
            InfoBubbleProvider = InfoBubbleProvider
        };

        _ = EditsFolders.RefreshEditsRequested.Subscribe(_ => RefreshItemsInCurrentFolder()).DisposeWith(Disposables);
        // The two constant ids become permanent folders. The root shows as "Desktop", and the
        // search folder shows as "Display all Timelines".
        EditsFolderService.AddPermanentFolder(SourceEditsRootFolderId, "Desktop");
        EditsFolderService.AddPermanentFolder(SourceEditsSearchFolderId, "Display all Timelines");

        // Each AsyncCommand pairs an execute method with its can-execute predicate, defined
        // further down.
        TeamSitePublishCommand = new AsyncCommand(DoTeamSitePublish, CanTeamSitePublish);
        TeamSiteUnpublishCommand = new AsyncCommand(DoTeamSiteUnpublish, CanTeamSiteUnpublish);
        SaveAsCustomEditCommand = new AsyncCommand(DoSaveAsCustomEdit, CanSaveAsCustomEdit);

        // Every publish change is routed to TryUpdateEditIsPublishToTeamSite, which updates the
        // matching loaded row, if any.
        Disposables.Add(_teamSitePublishService.PublishChanges.Subscribe(TryUpdateEditIsPublishToTeamSite));

        // Grid sorting is restored from and saved to the user configuration. When nothing is
        // stored, the default is a single sort on the "Updated" column.
        Disposables.Add(ItemsProxy.ConfigureListProxySortingRestorer(
                         contextBroker.UserConfigurationService,
                         gridSortOptions => gridSortOptions.SourceEditsSortDescriptions.OrDefaultIfNullOrEmpty(() => [new SortDescription("Updated", false)]),
                         (gridSortOptions, sorting) => gridSortOptions.SourceEditsSortDescriptions = sorting,
                         infrastructureBroker.SchedulerProvider
                     )
                    );

        // StateChanged fires only on changes, so each newly added row sets its live capture flag
        // right away from the captures already running.
        Disposables.Add(ItemsSourceList
                        .Connect()
                        .OnItemAdded((edit => UpdateLiveCaptureStates([edit], _liveCaptureStateService.RunningLiveCaptures)))
                        .Subscribe());
    }

    protected override (string title, string message) GetDeleteMessageDialog()
    {
        // This title and message are used by the generic delete confirmation that
        // base.ConfirmDelete shows.
        return (Strings.DeleteTimelinesConfirmTitle, Strings.DeleteTimelinesConfirmMessage);
    }

    /// <summary>
    /// A selection holding a published timeline is deleted through the delete-published dialog,
    /// whose check box also unpublishes it.
    /// </summary>
    protected override async Task<bool> ConfirmDelete()
    {
        // The models are listed once and used both for the unpublish check and for the unpublish
        // itself.
        var edits = SelectedItems.Select(x => x.GetModel()).ToList();
        // When none of the selected edits can be unpublished, the ordinary confirmation is enough.
        if (!_teamSitePublishService.CanUnpublish(edits))
        {
            return await base.ConfirmDelete();
        }

        var dialog = await DialogService.NavigateToAsync(new DeletePublishedTimelineDialogViewModel(InfrastructureBroker, AppBroker));
        // If the dialog is not accepted, nothing is unpublished and the delete is cancelled.
        if (!dialog.Accepted)
        {
            return false;
        }

        // Unpublishing happens before true is returned, so it finishes before the caller goes on
        // with the delete.
        if (dialog.IsUnpublishEnabled)
        {
            await _teamSitePublishService.Unpublish(edits, false);
        }

        return true;
    }

    /// <summary>
    /// These fixed ids identify the two permanent folders. They are passed both to the folder
    /// factory and to AddPermanentFolder.
    /// </summary>
    public const string SourceEditsRootFolderId = "4c0ab67d-0409-43e1-a308-610201318916";
    public const string SourceEditsSearchFolderId = "075ebee5-6ac6-4c5e-b61f-f3e2abfec056";

    private readonly ILiveCaptureStateService _liveCaptureStateService;
    private readonly IEditRelatedDataHelper _editRelatedDataHelper;
    private readonly IJobProgressManager _jobProgressManager;
    private TimelineType _timelineType;

    protected override EditType EditType => EditType.Timeline;
    protected override string EditTypeName => "Source";

    /// <summary>
    /// Without the ReadSourceEdits scope, PlayerClip edits are dropped from the base result and
    /// every other edit type is kept. With the scope, the list passes through unchanged.
    /// </summary>
    protected override async Task<IEnumerable<CustomerEditState>> GetAllEditsAsync()
    {
        var editStates = await base.GetAllEditsAsync();

        editStates = ScopeAccess.ReadSourceEdits
            ? editStates
            : editStates.Where(i => i.Data.EditType != EditType.PlayerClip);

        return editStates;
    }

    protected override bool OnEditChanged(CustomerEditState model)
    {
        // When the base rejects the change, the live capture refresh is skipped and false is
        // passed on.
        if (!base.OnEditChanged(model))
        {
            return false;
        }

        // Only rows whose EditId matches the changed edit are recomputed. The update is queued on
        // the dispatcher rather than run inline.
        Dispatcher.BeginInvoke(() => UpdateLiveCaptureStates(Items.Where(row => row.EditId == model.Data.Id), _liveCaptureStateService.RunningLiveCaptures));

        return true;
    }
    
    /// <summary>
    /// With any row selected the row menu is built; otherwise the folder menu is shown. Each read
    /// rebuilds the items.
    /// </summary>
    public IEnumerable<ContextMenuItemViewModel> MenuItems => SelectedItems.Any() ? GetListMenuItems() : FoldersMenuItems;

    private IEnumerable<ContextMenuItemViewModel> GetListMenuItems()
    {
        // Some getters can return null, such as delete without the manage scope. Nulls are
        // filtered out, then RemoveRedundantSplitters tidies the separators their removal leaves
        // behind.
        var menuItems = new ContextMenuItemViewModel[]
        {
            GetOpenEditMenuItem(),
            GetOpenMatrixMenuItem(),
            GetUsedTemplatesMenuItem(),
            ContextMenuItemViewModel.Splitter,
            GetEditNameMenuItem(),
            GetDuplicateMenuItem(),
            GetSaveAsCustomEditMenuItem(),
            ContextMenuItemViewModel.Splitter,
            GetDownloadMenuItem(),
            GetMarkAsSeenMenuItem(),
            GetMarkAsUnseenMenuItem(),
            ContextMenuItemViewModel.Splitter,
            GetSendEditMenuItem(),
            GetCreateLinkMenuItem(),
            GetTeamSiteMenuItem(),
            GetPrintEditMenuItem(),
            GetExportMenuItem(),
            ContextMenuItemViewModel.Splitter,
            GetDeleteMenuItem()
        }.Where(x => x is not null).ToList();
        ContextMenuItemViewModel.RemoveRedundantSplitters(menuItems);
        return menuItems;
    }

    private ContextMenuItemViewModel GetTeamSiteMenuItem()
    {
        // The parent entry has no command of its own. The enabled state of Publish and Unpublish
        // comes from their commands' predicates.
        return new ContextMenuItemViewModel("Team Site", null, new ContextMenuItemViewModel[]
                                            {
                                                new("Publish", TeamSitePublishCommand),
                                                new("Unpublish", TeamSiteUnpublishCommand)
                                            }
        );
    }

    private ContextMenuItemViewModel GetSaveAsCustomEditMenuItem()
    {
        return new ContextMenuItemViewModel("Save As Custom Edit", SaveAsCustomEditCommand);
    }

    private static bool IsEligibleForSaveAsCustomEdit(SourceEditRowViewModel row)
    {
        // Edits without an edit type are never copied. They are counted as skipped.
        return row.GetModel().Data.EditType is not null;
    }

    private IEnumerable<SourceEditRowViewModel> GetSelectedItemsEligibleForSaveAsCustomEdit()
    {
        // The query is lazy, so each enumeration re-reads the current selection.
        return SelectedItems.Where(IsEligibleForSaveAsCustomEdit);
    }


    protected internal override bool CanHandleEditType(EditType? editType)
    {
        // Every edit that has an edit type is handled by this panel.
        return editType is not null;
    }

    protected override ContextMenuItemViewModel? GetDeleteMenuItem()
    {
        // Without the ManageSourceEdits scope the delete entry is omitted, and the list builder
        // filters out the null.
        return !ScopeAccess.ManageSourceEdits ? null : base.GetDeleteMenuItem();
    }

    /// <summary>
    /// The iterator builds fresh items on each enumeration. "New Timeline" passes
    /// EditType.PlayerClip as the parameter to CreateEditCommand.
    /// </summary>
    private IEnumerable<ContextMenuItemViewModel> FoldersMenuItems
    {
        get
        {
            yield return new ContextMenuItemViewModel("New Timeline", CreateEditCommand, EditType.PlayerClip) { IconResourceName = "Timeline" };
            yield return new ContextMenuItemViewModel("New Folder", AddNewFolderCommand);
            yield return ContextMenuItemViewModel.Splitter;
            yield return new ContextMenuItemViewModel("Delete", DeleteFolderCommand, null, null, AppActionService.TryGetHotkeyForAppAction(ActionKeys.TimelineFolderDelete)) { IconResourceName = "TrashBin" };
        }
    }

    /// <summary>
    /// This builds the menu just to test whether any entry exists.
    /// </summary>
    public bool CanShowMenu => MenuItems.Any();

    public override HeaderViewModel Header { get; }

    protected override string AddFolderDialogTitle => "Add Timelines Folder";

    public IEnumerable<TimelineTypeOption> TimelineTypeOptions { get; }

    [Reactive] public partial TimelineTypeOption SelectedTimelineTypeOption { get; set; }

    /// <summary>
    /// F-key hotkeys for edits are never handled by this panel.
    /// </summary>
    protected override bool TryHandleFKeyForEdit(ActionKeys action, HotKey key, SourceEditRowViewModel selectedItem) => false;

    /// <summary>
    /// For example, a live-game PlayerClip shows under Synergy, and a non-live PlayerClip shows
    /// under Team. A SourceEdit shows only under Synergy or All. Under All, any edit with a
    /// non-null type shows, and an edit with no type never does.
    /// </summary>
    protected override bool IsEditForSelectedType(SourceEditRowViewModel edit)
    {
        var editType = edit.GetModel().Data?.EditType;

        return editType switch
        {
            null => false,
            EditType.SourceEdit when SelectedTimelineTypeOption.TimelineType == TimelineType.SynergySourceEdit => true,
            EditType.PlayerClip when SelectedTimelineTypeOption.TimelineType == TimelineType.SynergySourceEdit && edit.GetModel().Data.GetIsLiveGame() => true,
            EditType.PlayerClip when SelectedTimelineTypeOption.TimelineType == TimelineType.TeamSourceEdit && !edit.GetModel().Data.GetIsLiveGame() => true,
            _ when SelectedTimelineTypeOption.TimelineType == TimelineType.All => true,
            _ => false,
        };
    }

    private bool CanSaveAsCustomEdit()
    {
        // Requires a selection, the ManageSourceEdits scope and at least one selected edit that
        // has an edit type.
        return HasSelection && ScopeAccess.ManageSourceEdits && GetSelectedItemsEligibleForSaveAsCustomEdit().Any();
    }

    private async Task DoSaveAsCustomEdit()
    {
        var eligibleEdits = GetSelectedItemsEligibleForSaveAsCustomEdit().Select(x => x.GetModel()).ToList();
        // The command can be run after its predicate was last checked, so an empty eligible set is
        // checked again here.
        if (eligibleEdits.Count == 0)
        {
            return;
        }

        // For example, with 5 selected rows of which 3 have an edit type, skippedCount is 2. That
        // count is passed to the dialog for reporting.
        var skippedCount = SelectedItems.Count - eligibleEdits.Count;

        // Single edit — show name dialog pre-filled with "<source> Copy"
        string? singleEditName = null;
        // Only a single edit gets a name prompt. Cancelling it returns null and stops the whole
        // operation, while multiple edits are named automatically.
        if (eligibleEdits.Count == 1)
        {
            var defaultName = eligibleEdits[0].Data.Title + " Copy";
            singleEditName = await DialogService.OpenEnterEditNameDialogAsync("New Custom Edit", defaultName);
            if (singleEditName is null)
            {
                return;
            }
        }

        await RunSaveAsCustomEditAsync(eligibleEdits, skippedCount, singleEditName);
    }

    private async Task RunSaveAsCustomEditAsync(IReadOnlyList<CustomerEditState> eligibleEdits, int skippedCount, string? singleEditName)
    {
        // The dialog title is plural when more than one edit is copied.
        var saveVm = new SaveAsCustomEditDialogViewModel(InfrastructureBroker, AppBroker, _jobProgressManager, DataAggregator, _editRelatedDataHelper, User, EventManager)
        {
            Title = eligibleEdits.Count == 1 ? "Save As Custom Edit" : "Save As Custom Edits"
        };
        // The dialog is shown without awaiting, so SaveAsync below can run while it is open.
        // Failures in the dialog task are only logged.
        DialogService.NavigateToAsync(saveVm).Forget(ex => Log.Error(ex, "Save As Custom Edit dialog failed"));

        // For multiple edits, each copy is titled "<source title> Copy". Clips are fetched only
        // when the work item asks for them and are sorted by their customer clip order.
        var workItems = eligibleEdits
            .Select(sourceEdit => new SaveAsCustomEditWorkItem
            {
                SourceEdit = sourceEdit,
                Title = eligibleEdits.Count == 1 ? singleEditName! : sourceEdit.Data.Title + " Copy",
                GetClipsAsync = async cancellationToken => (await DataProvider.Clips.GetClips(sourceEdit.Data.Id, cancellationToken).ConfigureAwait(false)).OrderBy(x => x.Data.CustomerClip.Order).ToList()
            })
            .ToList();

        try
        {
            // ConfigureAwait(false) means the catch block and its message box may continue on a
            // different thread than the caller's.
            await saveVm.SaveAsync(workItems, skippedCount).ConfigureAwait(false);
        }
        catch (Exception ex)
        {
            Log.Warning(ex, "Unable to save as Custom Edit");
            // One message covers any failure, whether one or several of the copies were affected.
            await DialogService.MessageBoxAsync(Strings.SynergyEditorErrorTitle, "Unable to save one or more Custom Edits");
        }
    }

    private void UpdateLiveCaptureStates(IEnumerable<SourceEditRowViewModel>? rows, List<LiveCaptureTask> liveCaptureTasks)
    {
        // Callers can pass null; in that case nothing happens.
        if (rows is null)
        {
            return;
        }

        foreach (var edit in rows)
        {
            // A row whose model is null gets HasLiveCaptures set to false.
            edit.HasLiveCaptures = edit.GetModel()?.Data.ContainsLiveCapture(liveCaptureTasks) ?? false;
        }
    }

    private bool CanTeamSitePublish()
    {
        // Publishing is offered only for exactly one selected item that the service reports as
        // publishable.
        return IsSingleSelectedItem && _teamSitePublishService.CanPublish(SelectedItem.GetModel());
    }

    private async Task DoTeamSitePublish()
    {
        // The first selected item is published through a dialog that also receives the media
        // upload reminder.
        await SelectedItems[0].GetModel().PublishToTeamSiteWithDialog(InfrastructureBroker, AppBroker, _teamSitePublishService, DataProvider, MediaUploadReminder);
    }

    private bool CanTeamSiteUnpublish()
    {
        // Unpublishing allows multi-selection, but the service must accept the selected models as
        // a group.
        return HasSelection && _teamSitePublishService.CanUnpublish(SelectedItems.Select(x => x.GetModel()));
    }

    private async Task DoTeamSiteUnpublish()
    {
        await _teamSitePublishService.Unpublish(SelectedItems.Select(x => x.GetModel()));
    }

    protected override void OnSelectedItemsChanged()
    {
        base.OnSelectedItemsChanged();
        // Invalidating makes the UI re-query the three predicates for the new selection.
        this.InvalidateCommands(TeamSitePublishCommand, TeamSiteUnpublishCommand, SaveAsCustomEditCommand);
    }

    protected override async Task OnRefreshStarted()
    {
        await base.OnRefreshStarted();

        // The team site publish state is refreshed only after the base refresh has completed.
        await _teamSitePublishService.Refresh();
    }

    protected override void OnEditLoaded(SourceEditRowViewModel edit)
    {
        base.OnEditLoaded(edit);
        // A newly loaded row takes its initial published flag from the service; later changes
        // arrive through PublishChanges.
        edit.IsPublishedToTeamSite = _teamSitePublishService.IsPublished(edit.GetModel());
    }

    private void TryUpdateEditIsPublishToTeamSite(PublishChange publishChange)
    {
        // If the edit is not among the loaded rows, the change is ignored. A later load reads the
        // flag from the service.
        var editViewModel = Items.FirstOrDefault(i => i.EditId == publishChange.EditId);
        if (editViewModel is null)
        {
            return;
        }

        editViewModel.IsPublishedToTeamSite = publishChange.IsPublished;
    }
}
