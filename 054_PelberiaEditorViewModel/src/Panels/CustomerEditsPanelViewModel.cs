/*
 * Runs the custom-edits panel: it shows custom edits in a folder tree, builds a context menu for
 * either the selected edits or the folders, and copies clips or assets into an existing edit when
 * they are dropped on it or requested through events from elsewhere. It also ties function-key
 * hotkeys to edits through the hotkey manager. The manager's change stream refreshes each loaded
 * row's FunctionKey, key presses and menu commands toggle an assignment, and the base class's
 * refresh, load, add and delete hooks snapshot, reset, restore or drop assignments. The
 * constructor creates the folder factory, folder service, folder tree and the two permanent
 * folders in that order, and most subscriptions are tied to Disposables so they end with the
 * panel.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Security.Authentication;
using System.Threading.Tasks;
using DynamicData;
using ReactiveUI;
using Pelberia.Client;
using Pelberia.Client.Controls.Avalonia.DragDrop;
using Pelberia.Client.Skia.Services;
using Pelberia.Client.Telemetry;
using Pelberia.Controls;
using Pelberia.Data;
using Pelberia.Editor.Data;
using Pelberia.Editor.Infrastructure;
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.Infrastructure.Interfaces;
using Pelberia.Editor.Infrastructure.Services.Media.Local;
using Pelberia.Editor.Infrastructure.SourceManager.Mvvm.Interfaces.Services;
using Pelberia.Editor.Infrastructure.SourceManager.Mvvm.Services.LiveCapture;
using Pelberia.Editor.Model;
using Pelberia.Editor.Model.Configuration;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.Model.Extensions;
using Pelberia.Editor.Model.TextOverlay;
using Pelberia.Editor.Mvvm;
using Pelberia.Editor.Services.Configuration;
using Pelberia.Editor.ViewModel.Abstract;
using Pelberia.Editor.ViewModel.Brokers;
using Pelberia.Editor.ViewModel.Dialogs;
using Pelberia.Editor.ViewModel.Extensions;
using Pelberia.Editor.ViewModel.Interfaces;
using Pelberia.Editor.ViewModel.Panels.Folders;
using Pelberia.Editor.ViewModel.Resources;
using Pelberia.Editor.ViewModel.Services;
using Pelberia.Editor.ViewModel.Services.HotKeys;
using Pelberia.Editor.ViewModel.Services.Messaging;
using Pelberia.Editor.ViewModel.Services.TempEditAutoSaving;
using Pelberia.Editor.ViewModel.Telemetry;
using Pelberia.Editor.ViewModel.ViewModel.Main;
using Pelberia.Editor.ViewModel.ViewModel.Panels.Content;
using LanvaLix.Editor;
using System.Reactive.Disposables;
using DragData = Pelberia.Client.Controls.Avalonia.DragDrop.DragData;

namespace Pelberia.Editor.ViewModel.Panels;

/// <summary>
/// Custom-edit variant of the shared edits panel, which also supplies context menus and accepts
/// drops of customer clip row selections.
/// </summary>
public sealed class CustomerEditsPanelViewModel : EditsPanelBaseViewModel<CustomerEditRowViewModel>,
    IContextMenuProvider,
    IDragDropTarget<ItemsSelectionData<CustomerClipRowBaseViewModel>>
{
    protected override EditType EditType => EditType.Custom;
    protected override string EditTypeName => "Customer";

    /// <summary>
    /// With at least one selected edit the per-edit list is shown; with none the folder actions are
    /// shown instead, so the menu is never empty and CanShowMenu is always true.
    /// </summary>
    public IEnumerable<ContextMenuItemViewModel> MenuItems =>
        SelectedItems.Any() ? GetListMenuItems() : FoldersMenuItems;

    private IEnumerable<ContextMenuItemViewModel> GetListMenuItems()
    {
        // Any getter that returns null is dropped by the Where filter. RemoveRedundantSplitters is
        // then given only the items that remain.
        var items = new[]
        {
            GetOpenEditMenuItem(),
            GetOpenMatrixMenuItem(),
            GetUsedTemplatesMenuItem(),
            ContextMenuItemViewModel.Splitter,

            GetEditNameMenuItem(),
            GetHotkeysMenuItem(),
            GetDuplicateMenuItem(),
            ContextMenuItemViewModel.Splitter,

            GetDownloadMenuItem(),
            GetMarkAsSeenMenuItem(),
            GetMarkAsUnseenMenuItem(),
            ContextMenuItemViewModel.Splitter,

            GetSendEditMenuItem(),
            GetCreateLinkMenuItem(),
            GetPrintEditMenuItem(),
            GetExportMenuItem(),
            ContextMenuItemViewModel.Splitter,

            GetDeleteMenuItem()
        }.Where(x => x is not null).ToList();

        ContextMenuItemViewModel.RemoveRedundantSplitters(items);
        return items;
    }

    /// <summary>
    /// This is an iterator property, so each read builds new item instances and looks up the
    /// DeleteSelectedItems hotkey at that moment.
    /// </summary>
    private IEnumerable<ContextMenuItemViewModel> FoldersMenuItems
    {
        get
        {
            yield return new ContextMenuItemViewModel("New Custom Edit", CreateEditCommand, EditType.Custom)
                { IconResourceName = nameof(Images.CustomEdit) };
            yield return new ContextMenuItemViewModel("New Folder", AddNewFolderCommand);
            yield return ContextMenuItemViewModel.Splitter;
            yield return new ContextMenuItemViewModel("Delete", DeleteFolderCommand,
                hotKey: AppActionService.TryGetHotkeyForAppAction(ActionKeys.DeleteSelectedItems))
                { IconResourceName = nameof(Images.TrashBin) };
        }
    }

    /// <summary>
    /// The parent item has no command of its own. Its children are one checkable entry per
    /// assignment state, then a splitter and Remove All.
    /// </summary>
    private ContextMenuItemViewModel GetHotkeysMenuItem()
    {
        return new ContextMenuItemViewModel("Target Hotkey", null,
            children: SetOrRemoveFnHotKeysMenuItems.Concat([
                ContextMenuItemViewModel.Splitter,
                new("Remove All", RemoveAllFnHotKeysCommand)
            ]));
    }

    /// <summary>
    /// Each entry passes its ActionKey as the command parameter, so clicking it toggles that key
    /// for the selected edit. "(in use)" appears whenever any edit owns the key, but the check mark
    /// appears only when exactly one edit is selected and it is the owner. Example: key K held by
    /// edit A; with A alone selected, K reads "K (in use)" and is checked, and with B selected it
    /// reads the same but is unchecked.
    /// </summary>
    private IEnumerable<ContextMenuItemViewModel> SetOrRemoveFnHotKeysMenuItems =>
        _fnHotKeyManager.GetHotKeyAssignmentStates()
            .Select(assignment => new ContextMenuItemViewModel(
                    !string.IsNullOrEmpty(assignment.EditId) ? $"{assignment.ActionKey} (in use)" : $"{assignment.ActionKey}",
                    SetOrRemoveFnHotKeyCommand, assignment.ActionKey)
                {
                    IsCheckable = true,
                    IsChecked = SelectedItems.Count == 1 && SelectedItem.EditId == assignment.EditId
                }
            );

    /// <summary>
    /// These are the input keys TryHandleFKeyForEdit accepts; a press of any other key is reported
    /// as not handled, even when the action is valid.
    /// </summary>
    private readonly HotKey[] _allowedHotKeys =
    [
        new HotKey(Key.F1),
        new HotKey(Key.F2),
        new HotKey(Key.F3),
        new HotKey(Key.F4),
        new HotKey(Key.F6),
        new HotKey(Key.F7),
        new HotKey(Key.F8),
        new HotKey(Key.F9),
        new HotKey(Key.F10),
        new HotKey(Key.F11),
        new HotKey(Key.F12)
    ];

    public IDelegateCommand<ActionKeys> SetOrRemoveFnHotKeyCommand { get; set; }
    public IDelegateCommand RemoveAllFnHotKeysCommand { get; set; }
    private readonly IFnHotKeyManager _fnHotKeyManager;
    private readonly IEditRelatedDataHelper _editRelatedDataHelper;
    private readonly IAutoTitleService _autoTitleService;
    private readonly ICondensePlaybackHandlerNoContent _condensePlayback;
    /// <summary>
    /// Holds automatic assignments captured in OnRefreshStarted before the manager is reset, and is
    /// handed back in OnRefreshCompleted. It stays empty until the first refresh.
    /// </summary>
    private IEnumerable<ActionKeysAssignment> _previousAutomaticHotKeyAssignments = Array.Empty<ActionKeysAssignment>();
    public IFilterOptionsProvider FilterOptionsProvider { get; }

    public bool CanShowMenu => MenuItems.Any();

    public override HeaderViewModel Header { get; } = new("Custom Edits");

    protected override string AddFolderDialogTitle => "Add Custom Edits Folder";

    /// <summary>
    /// This is the fixed id of the permanent root folder, given to the folder factory and
    /// registered as "Desktop" in the constructor.
    /// </summary>
    public const string CustomEditsRootFolderId = "aede6fd4-2868-4d2d-9c0a-5ed9706019ce";

    /// <summary>
    /// This is the fixed id of the permanent folder registered as "Display all Custom Edits".
    /// </summary>
    public const string CustomEditsSearchFolderId = "fe18587f-b6cf-4a5f-b43c-dc8b28fa29b7";

    public CustomerEditsPanelViewModel(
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
        IFnHotKeyManager fnHotKeyManager,
        IEditRelatedDataHelper editRelatedDataHelper,
        IUnseenEditsMarkerService unseenEditsMarkerService,
        IEditAvailableOfflineService editAvailableOfflineService,
        EditRowFactory editRowFactory,
        IAutoTitleService autoTitleService,
        IMessagingService messagingService,
        IFilterOptionsProviderFactory filterOptionsProviderFactory,
        ICondensePlaybackHandlerNoContent condensePlayback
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
        // Only condensePlayback is rejected when null; it is used later when trimming copied
        // clips.
        _condensePlayback = condensePlayback ?? throw new ArgumentNullException(nameof(condensePlayback));
        _fnHotKeyManager = fnHotKeyManager;
        _editRelatedDataHelper = editRelatedDataHelper;
        _autoTitleService = autoTitleService;

        FilterOptionsProvider = filterOptionsProviderFactory.ForView(PresentationViewType.CustomEdits);

        // WhenAnyValue emits the current value on subscribe, and the null check covers a
        // notification arriving before EditsFolders is set below.
        InfoDialogProvider.WhenAnyValue(x => x.InfoButtonVisibilities)
            .Subscribe(states =>
            {
                if (EditsFolders is not null)
                {
                    EditsFolders.CanShowInfoDialog = states[InfoDialogKind.ClipCheckUpDocked];
                }
            }).DisposeWith(Disposables);


        // Both events name a destination edit id; the handlers look that edit up among this
        // panel's loaded Items, so requests for edits not loaded here are ignored.
        EventManager.GetEvent<CopyContentRowsToCustomEditRequestEvent>()
            .SubscribeAsync(CopyContentRowsToCustomEditRequestHandler).DisposeWith(Disposables);

        EventManager.GetEvent<CopyAssetsToCustomEditRequestEvent>()
            .SubscribeAsync(CopyAssetsToCustomEditRequestHandler).DisposeWith(Disposables);

        // Both commands are gated by their Can methods: one toggles a single key for the lone
        // selected edit, the other clears every assignment.
        SetOrRemoveFnHotKeyCommand =
            MvvmManager.CreateCommand<ActionKeys>(DoSetOrRemoveFnHotKey, CanSetOrRemoveFnHotKey);
        RemoveAllFnHotKeysCommand =
            MvvmManager.CreateCommand(DoRemoveAllFnHotKeys, CanRemoveAllFnHotKeys);

        // The callback runs once per folder view model. It gives the folder a command that first
        // selects it and then runs AddNewFolderCommand, so the add acts with that folder selected.
        FolderViewModelFactory = new FolderViewModelFactory(CustomEditsRootFolderId, CustomEditsSearchFolderId,
            folderViewModel =>
            {
                folderViewModel.SelectAndExecuteAddNewFolderCommand = ReactiveCommand.Create(() =>
                {
                    EditsFolders.SelectedFolder = folderViewModel;
                    AddNewFolderCommand.ExecuteIfCan();
                });
                // Skip(1) drops the value WhenAnyValue emits on subscribe, so only real renames
                // are persisted. After the rename, the folder is fetched again by id and
                // reselected.
                folderViewModel.WhenAnyValue(x => x.Name)
                    .Skip(1)
                    .SubscribeAsync(async folderName =>
                    {
                        await EditsFolderService.RenameFolder(folderViewModel.Id, folderName);
                        EditsFolders.SelectedFolder = EditsFolders.GetFolder(folderViewModel.Id);
                    }).DisposeWith(Disposables);
            });
        EditsFolderService = new EditsFolderService(dataBroker.DataProvider, dataBroker.DataAggregator);
        // FoldersMenuItems also serves as the tree's own menu, so it matches the panel menu shown
        // with nothing selected.
        EditsFolders = new EditsFoldersViewModel("Custom Edits Folders", EditsFolderService, FolderViewModelFactory,
            FoldersMenuItems, new EditDropHandler<CustomerEditRowViewModel>())
        {
            AddNewFolderCommand = AddNewFolderCommand,
            DeleteFolderCommand = DeleteFolderCommand,
            ShowInfoDialogCommand = InfoDialogProvider.ShowInfoDialogCommand,
            ShowInfoDialogCommandParameter = InfoDialogKind.ClipCheckUpDocked,
            CanShowInfoDialog = InfoDialogProvider.CanShow(InfoDialogKind.ClipCheckUpDocked),
            InfoBubbleProvider = InfoBubbleProvider
        };

        // A refresh request from the tree reloads only the edits in the current folder.
        EditsFolders.RefreshEditsRequested
            .Subscribe(_ => RefreshItemsInCurrentFolder()).DisposeWith(Disposables);

        // The permanent folders are added after EditsFolders exists, using the same fixed ids the
        // factory was given.
        EditsFolderService.AddPermanentFolder(CustomEditsRootFolderId, "Desktop");
        EditsFolderService.AddPermanentFolder(CustomEditsSearchFolderId, "Display all Custom Edits");

        // Changes are keyed by edit id and moved to the main thread before row view models are
        // updated.
        _fnHotKeyManager.Connect()
            .ObserveOnMainThread(InfrastructureBroker.SchedulerProvider)
            .Subscribe(changes =>
            {
                UpdateFunctionKeyForEdits(changes.Select(x => x.Key));
            }).DisposeWith(Disposables);

        ItemsProxy.UpdatePrioritySorting(nameof(CustomerEditRowViewModel.FunctionKeySortString), true);

        // The grid sort is saved to and restored from CustomerEditsSortDescriptions in user
        // configuration. When that value is null or empty, it falls back to a single sort on
        // Updated.
        ItemsProxy.ConfigureListProxySortingRestorer(contextBroker.UserConfigurationService,
            gridSortOptions => gridSortOptions.CustomerEditsSortDescriptions
                .OrDefaultIfNullOrEmpty(() => [new SortDescription("Updated", false)]),
            (gridSortOptions, sorting) => { gridSortOptions.CustomerEditsSortDescriptions = sorting; },
            infrastructureBroker.SchedulerProvider).DisposeWith(Disposables);
    }

    /// <summary>
    /// Only Custom edits belong here; null and every other type give false.
    /// </summary>
    protected internal override bool CanHandleEditType(EditType? editType)
    {
        return editType is EditType.Custom;
    }

    /// <summary>
    /// Ids with no loaded row are skipped. For each found row, FunctionKey is read again from the
    /// manager rather than taken from the change, so the row shows what the manager holds now.
    /// </summary>
    private void UpdateFunctionKeyForEdits(IEnumerable<string> editIds)
    {
        foreach (var editId in editIds)
        {
            var editToUpdate = Items.FirstOrDefault(x => x.EditId == editId);
            if (editToUpdate is not null)
                editToUpdate.FunctionKey = _fnHotKeyManager.GetHotKey(editToUpdate.EditId);
        }
    }

    /// <summary>
    /// Enabled only when one edit is selected and the current user may change it; the action key
    /// argument is not consulted.
    /// </summary>
    private bool CanSetOrRemoveFnHotKey(ActionKeys a)
    {
        return SelectedItems.Count == 1 &&
               !SelectedItems[0].IsReadOnly(User.Current.UserId);
    }

    /// <summary>
    /// SelectedItem is safe to use here only because CanSetOrRemoveFnHotKey requires exactly one
    /// selection.
    /// </summary>
    private void DoSetOrRemoveFnHotKey(ActionKeys actionKey)
    {
        SetOrRemoveFnHotKeyForEdit(actionKey,
            SelectedItem.EditId);
    }

    /// <summary>
    /// Enabled while at least one assignment state has a non-null EditId, meaning some key is bound
    /// to an edit.
    /// </summary>
    private bool CanRemoveAllFnHotKeys()
    {
        return _fnHotKeyManager.GetHotKeyAssignmentStates().Any(x => x.EditId is not null);
    }

    private void DoRemoveAllFnHotKeys()
    {
        _fnHotKeyManager.RemoveAllHotKeys();
    }

    protected override (string title, string message) GetDeleteMessageDialog() =>
        (Strings.DeleteCustomEditsConfirmTitle, Strings.DeleteCustomEditsConfirmMessage);

    /// <summary>
    /// The panel only receives this kind of data and never produces it as a drag source.
    /// </summary>
    ItemsSelectionData<CustomerClipRowBaseViewModel> IDragDropTarget<ItemsSelectionData<CustomerClipRowBaseViewModel>>.
        GetDragData(DragData data) => null;

    /// <summary>
    /// A drop over an edit shared read-only with the current user is refused. Otherwise any
    /// non-empty selection is accepted, and a null selection counts as empty. Drops not over an
    /// edit row pass this check, but AcceptDrop then does nothing with them.
    /// </summary>
    public bool CanAcceptDrop(ItemsSelectionData<CustomerClipRowBaseViewModel> draggedData, DropData dropData = null)
    {
        if (dropData?.DraggedOverItem is CustomerEditRowViewModel editRow
            && editRow.GetModel().IsSharedAsReadOnlyFor(User.Current.UserId))
            return false;

        return !(draggedData?.IsEmpty ?? true);
    }

    public async Task AcceptDrop(DropData dropData, ItemsSelectionData<CustomerClipRowBaseViewModel> data)
    {
        CustomerClipRowBaseViewModel[] transferedObjects = data?.Items;
        if (dropData is null || transferedObjects is not {Length: > 0})
            return;

        if (dropData.DraggedOverItem is CustomerEditRowViewModel customEditRow)
        {
            // The edit is cloned with its ids kept, so the later update writes back to the same
            // edit instead of changing the row's model in place.
            var customEditModel = (CustomerEditState)customEditRow.GetModel().Clone(resetIds: false);
            await CopyClipsToEdit(customEditModel, transferedObjects);
        }
    }

    private async Task CopyClipsToEdit(CustomerEditState edit, CustomerClipRowBaseViewModel[] clips)
    {
        // This check is repeated here because both drops and event handlers reach this method.
        if (edit.IsSharedAsReadOnlyFor(User.Current.UserId))
            return;

        using var activity =
            OpenTelemetryClient.Instance.StartActivity(Pelberia.Editor.ViewModel.Telemetry.Keys.Activities.Edit
                .CopyClips);
        activity?.SetTag(Pelberia.Editor.ViewModel.Telemetry.Keys.Properties.EditId, edit.Data.Id);
        activity?.SetTag(Pelberia.Editor.ViewModel.Telemetry.Keys.Properties.ItemsCount, clips.Length);
        activity?.SetTag(Pelberia.Editor.ViewModel.Telemetry.Keys.Properties.Description, GetType().Name);
        // New clips are numbered after the edit's current ClipCount. Example: with 4 clips already
        // and 2 dropped, the new clips get Order 5 and 6, because ++order runs once per clip while
        // ToArray runs the Select.
        var order = edit.Data.ClipCount;

        var clipsAfterAutoTitling = clips.Select(clip =>
        {
            // Each clip is cloned for custom use and its late start is made a permanent trim using
            // the source edit id. The result is then pointed at the destination edit.
            var customClip = clip.CloneForCustomEdit();
            var resultClip = customClip
                .ApplyStartLateAsPermanentTrim(clip.EditId, _condensePlayback);
            // Bind copied customer clip with the new parent
            resultClip.GetModel().Data.CustomerClip.Edit = new LanvaLix.DocumentRef
                {Id = edit.Data.Id, Iid = edit.Data.Iid};
            resultClip.GetModel().Data.CustomerClip.Order = ++order;
            return resultClip;
        }).ToArray();

        // When HandleAutoTitling returns false, nothing is saved and the activity status is set to
        // Unset rather than Ok.
        if (await HandleAutoTitling(clipsAfterAutoTitling) is false)
        {
            activity?.SetStatus(ActivityStatusCode.Unset);
            return;
        }

        var clonedClipsWithSourceMediaState = clipsAfterAutoTitling.Select(c => c.GetModel()).ToList();
        await _editRelatedDataHelper.SaveClonedLocalCaptureEvents(clonedClipsWithSourceMediaState)
            .ConfigureAwait(false);

        // Add clone to database (must be after asset events since it depends on asset ID which may change)
        var createCloneTask = DataAggregator.Clips.Create(clonedClipsWithSourceMediaState);
        // ClipCount is increased on the clone before the update starts, and the clip create and
        // edit update run at the same time.
        edit.Data.ClipCount += clonedClipsWithSourceMediaState.Count();
        var editUpdateTask = DataAggregator.Edits.Update([edit]);
        await createCloneTask;
        // Overlays are linked to their clip only after the create has finished, using each clip's
        // CustomerClip.Id.
        foreach (var clip in clonedClipsWithSourceMediaState.Where(c => c.Data?.TextOverlay is not null))
        {
            clip.Data.TextOverlay.Clip = new LanvaLix.DocumentRef(clip.Data.CustomerClip.Id);
        }

        var saveClipOverlaysTask = _editRelatedDataHelper.SaveClipsOverlay(clonedClipsWithSourceMediaState);
        // Waiting on the overlays and the edit update together also means the method only
        // completes after both have finished.
        await Task.WhenAll(saveClipOverlaysTask, editUpdateTask);
        activity?.SetStatus(ActivityStatusCode.Ok);
    }

    /// <summary>
    /// When auto-titling is off this returns true without calling the service, so copying goes on;
    /// otherwise the service result decides.
    /// </summary>
    private async Task<bool> HandleAutoTitling(CustomerClipRowBaseViewModel[] rows)
    {
        if (!Options.Current.GeneralOptions.AutoTitleEnabled)
            return true;

        return await _autoTitleService.TryAutoTile(rows, false);
    }

    /*
     * Right column clicked "send selected clips to custom edit"
     * A new edit has been created or an existing one has been found
     */
    private async Task CopyContentRowsToCustomEditRequestHandler(
        CopyContentRowsToCustomEditRequestEventArgs args)
    {
        var customEdit = Items.FirstOrDefault(x => x.EditId == args.DestinationCustomEditId);
        if (customEdit is null || customEdit.GetModel().IsSharedAsReadOnlyFor(User.Current.UserId))
            return;

        // Only customer clip rows are copied; OfType drops any other clip types in the selection.
        CustomerClipRowBaseViewModel[] clips = args.Selection.Clips.OfType<CustomerClipRowBaseViewModel>().ToArray();
        await CopyClipsToEdit(customEdit.GetModel(), clips);
        //blink edit after running action for better visualization
        Alert(customEdit);
        PanelManager.RequestPanelAlert(customEdit.Id, PanelPlacement.Top);

        var hotKey = customEdit.FunctionKey;
        // Example: if the edit holds key K, the status reads "Added to (K) Title"; with Unknown,
        // the prefix is empty and it reads "Added to Title".
        var hotKeyString = hotKey != ActionKeys.Unknown ? $"({hotKey}) " : string.Empty;
        SendStatusUpdate($"Added to {hotKeyString}{customEdit.Title}");
    }

    private async Task CopyAssetsToCustomEditRequestHandler(CopyAssetsToCustomEditRequestEventArgs args)
    {
        var customEdit = Items.FirstOrDefault(x => x.EditId == args.DestinationCustomEditId);
        if (customEdit is null || customEdit.GetModel().IsSharedAsReadOnlyFor(User.Current.UserId))
        {
            return;
        }

        // Except keeps only asset ids the edit lacks and also removes duplicates within the
        // selection, so each asset is added at most once. If nothing new remains, the edit is not
        // touched.
        var existingAssets = customEdit.GetModel().Data.GetAssets().Select(x => x.AssetID).ToList();
        var newAssets = args.Selection.Select(x => x.AssetID).Except(existingAssets).ToArray();
        if (!newAssets.Any())
        {
            return;
        }

        // The clone keeps its ids. It gets a media source list if it had none, then one stream
        // source per new asset id before the update.
        var clone = (CustomerEditState)customEdit.GetModel().Clone(false);
        clone.Data.MediaSources ??= new List<MediaSource>();

        foreach (var newAsset in newAssets)
        {
            clone.Data.MediaSources.Add(new StreamMediaSource(new Pelberia.Client.Media.Primitives.HyperAssetLookup()
            {
                AssetID = newAsset
            }));
        }

        await DataAggregator.Edits.Update([clone]);

        //blink edit after running action for better visualization
        Alert(customEdit);
        PanelManager.RequestPanelAlert(customEdit.Id, PanelPlacement.Top);
    }

    /// <summary>
    /// The manager is reset for the reload, but automatic assignments are captured first so they
    /// can be offered back once edits are reloaded.
    /// </summary>
    protected override async Task OnRefreshStarted()
    {
        await base.OnRefreshStarted();
        _previousAutomaticHotKeyAssignments = _fnHotKeyManager.GetAutomaticHotKeyAssignments().ToList();
        _fnHotKeyManager.Reset();
    
    }

    protected override async Task OnRefreshCompleted()
    {
        // Restoration happens before the base completion runs.
        _fnHotKeyManager.TryRestoreAutomaticHotKeyAssignments(_previousAutomaticHotKeyAssignments);
        await base.OnRefreshCompleted();
    }

    protected override void OnEditLoaded(CustomerEditRowViewModel edit)
    {
        base.OnEditLoaded(edit);
        // Manual keys are restored one edit at a time as each edit loads.
        _fnHotKeyManager.RestoreManualHotKey(edit.EditId);
    }

    protected override void OnEditsAdded(IEnumerable<string> editIds)
    {
        base.OnEditsAdded(editIds);
        // Rows added after the manager already changed pick up their current key here.
        UpdateFunctionKeyForEdits(editIds);

    }

    protected override void OnEditDeleted(string[] editIds)
    {
        base.OnEditDeleted(editIds);
        // Each deleted edit's key is removed from the manager.
        editIds.ForEach(editId =>
        {
            _fnHotKeyManager.RemoveHotKey(editId);
        });
    }

    /// <summary>
    /// All three checks must pass: the action is one of the manager's valid keys, the pressed key
    /// is in _allowedHotKeys, and the edit is writable by the current user. Returning false tells
    /// the caller the key was not handled.
    /// </summary>
    protected override bool TryHandleFKeyForEdit(ActionKeys action, HotKey key, CustomerEditRowViewModel selectedItem)
    {
        var isHotKeyValid = _fnHotKeyManager.ValidHotKeys.Any(x => x == action);
        var isAllowedInputKey = _allowedHotKeys.Any(x => x == key);
        var isReadOnlyForCurrentUser = selectedItem.IsReadOnly(User.Current.UserId);



        if (!isHotKeyValid || !isAllowedInputKey || isReadOnlyForCurrentUser)
            return false; // no hits registered

        SetOrRemoveFnHotKeyForEdit(action, selectedItem.EditId);

        return true;
    }

    /// <summary>
    /// Pressing the key an edit already holds removes it; any other key is passed to
    /// SetManualHotKey. Example: edit holds K1; K1 clears it, and K2 is set through
    /// SetFnHotKeyForEdit.
    /// </summary>
    private void SetOrRemoveFnHotKeyForEdit(ActionKeys actionKey, string editId)
    {
        if (_fnHotKeyManager.GetHotKey(editId) == actionKey)
            RemoveFnHotKeyForEdit(actionKey, editId);
        else
            SetFnHotKeyForEdit(actionKey, editId);
    }

    /// <summary>
    /// Records a telemetry activity tagged with the edit id and key around the assignment, then
    /// posts a status message with a delay of 50.
    /// </summary>
    private void SetFnHotKeyForEdit(ActionKeys actionKey, string editId)
    {
        using var activity = OpenTelemetryClient.Instance.StartActivity(Pelberia.Editor.ViewModel.Telemetry.Keys
            .Activities.Edit.SetHotkey);
        
        activity?.SetTag(Pelberia.Editor.ViewModel.Telemetry.Keys.Properties.EditId,
            editId);
        activity?.SetTag(Pelberia.Editor.ViewModel.Telemetry.Keys.Properties.Description, actionKey);
        _fnHotKeyManager.SetManualHotKey(actionKey, editId);
        activity?.SetStatus(ActivityStatusCode.Ok);

        PostDelayedStatusUpdate($"action executed: Set hotkey for edit, hotkey: {actionKey.ToString()}", delay: 50);
    }

    /// <summary>
    /// This mirrors SetFnHotKeyForEdit but removes the edit's assignment; the key is used only for
    /// the tag and the message.
    /// </summary>
    private void RemoveFnHotKeyForEdit(ActionKeys actionKey, string editId)
    {
        using var activity = OpenTelemetryClient.Instance.StartActivity(Pelberia.Editor.ViewModel.Telemetry.Keys
            .Activities.Edit.RemoveHotkey);

        activity?.SetTag(Pelberia.Editor.ViewModel.Telemetry.Keys.Properties.EditId, editId);
        activity?.SetTag(Pelberia.Editor.ViewModel.Telemetry.Keys.Properties.Description, actionKey);
        _fnHotKeyManager.RemoveHotKey(editId);

        activity?.SetStatus(ActivityStatusCode.Ok);

        PostDelayedStatusUpdate($"action executed: Remove hotkey for edit, hotkey: {actionKey.ToString()}", delay: 50);
    }
}
