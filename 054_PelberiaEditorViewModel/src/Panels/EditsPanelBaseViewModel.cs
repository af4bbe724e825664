using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using DynamicData;
using ReactiveUI;
using Pelberia.Client;
using Pelberia.Client.Controls.Avalonia.DragDrop;
using Pelberia.Client.Skia.Services;
using Pelberia.Data;
using Pelberia.Editor.Infrastructure;
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.Infrastructure.Interfaces;
using Pelberia.Editor.Infrastructure.Services.Media.Local;
using Pelberia.Editor.Infrastructure.SourceManager.Mvvm.Interfaces.Services;
using Pelberia.Editor.Infrastructure.SourceManager.Mvvm.Services.LiveCapture;
using Pelberia.Editor.Model;
using Pelberia.Editor.Model.Configuration;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.Model.Services.Interfaces;
using Pelberia.Editor.Mvvm;
using Pelberia.Editor.Services;
using Pelberia.Editor.Services.Interfaces;
using Pelberia.Editor.ViewModel.Abstract;
using Pelberia.Editor.ViewModel.Brokers;
using Pelberia.Editor.ViewModel.Dialogs;
using Pelberia.Editor.ViewModel.Extensions;
using Pelberia.Editor.ViewModel.Interfaces;
using Pelberia.Editor.ViewModel.Panels.Folders;
using Pelberia.Editor.ViewModel.Resources;
using Pelberia.Editor.ViewModel.Services;
using Pelberia.Editor.ViewModel.Services.Messaging;
using Pelberia.Editor.ViewModel.Services.TempEditAutoSaving;
using Pelberia.Editor.ViewModel.ViewModel.Main;
using Pelberia.Editor.ViewModel.ViewModel.Panels.Content;
using LanvaLix.Editor;
using System.Reactive.Disposables;
using Pelberia.Editor.Model.Content.Interfaces;
using Pelberia.Editor.Services.Sports;
using Pelberia.Editor.Infrastructure.Services.Media.Lookup;
using Pelberia.Editor.ViewModel.Services.Export;

namespace Pelberia.Editor.ViewModel.Panels;

/// <summary>
/// Base of the edits lists (custom edits, timelines): the edits of one kind in folders, loaded on
/// refresh and kept current from the data aggregator, with the edit actions of their context menu,
/// delete and the F-key hotkeys. The selected rows are the drag source of the list.
/// </summary>
public abstract class EditsPanelBaseViewModel<T> : DataPanelBaseViewModel<T>, IDragDropTarget<ItemsSelectionData<T>>
    where T : EditRowBaseViewModel
{
    private readonly EditRowFactory _editRowFactory;
    private readonly IRegistryQuery _registryQuery;
    private readonly IUnseenEditsMarkerService _unseenEditsMarkerService;
    private readonly IEditAvailableOfflineService _editAvailableOfflineService;
    protected readonly ITeamSitePublishService _teamSitePublishService;

    protected EditsPanelBaseViewModel(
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
        IMessagingService messagingService)
        : base(placement, appBroker, infrastructureBroker, dataBroker)
    {
        _editRowFactory = editRowFactory;
        _registryQuery = registryQuery;
        _unseenEditsMarkerService = unseenEditsMarkerService;
        _editAvailableOfflineService = editAvailableOfflineService;
        _teamSitePublishService = teamSitePublishService;
        MediaUploadReminder = mediaUploadReminder;
        LayoutOptions = layoutOptions;
        User = contextBroker.UserContext;
        ScopeAccess = contextBroker.ScopeAccess;
        Options = contextBroker.OptionsProvider;
        PanelManager = appBroker.ActivePanelManager;
        Dispatcher = appBroker.Dispatcher;
        InfoDialogProvider = appBroker.InfoDialogProvider;
        InfoBubbleProvider = appBroker.InfoBubbleProvider;
        DialogService = infrastructureBroker.DialogService;
        MvvmManager = infrastructureBroker.MvvmManager;

        CreateEditCommand = MvvmManager.CreateCommand<EditType>(DoCreateEdit);
        AddNewFolderCommand = new AsyncCommand(DoAddNewFolder);
        DeleteFolderCommand = new AsyncCommand(DoDeleteFolder, () => EditsFolders?.SelectedFolder?.CanDelete ?? false);
        OpenEditCommand = MvvmManager.CreateCommand(() => DoOpenEdit(PanelPlacement.None), () => IsSingleSelectedItem);
        OpenUpperLeftCommand = MvvmManager.CreateCommand(() => DoOpenEdit(PanelPlacement.TopLeftBottom), () => IsSingleSelectedItem);
        OpenUpperRightCommand = MvvmManager.CreateCommand(() => DoOpenEdit(PanelPlacement.TopRight), () => IsSingleSelectedItem);
        OpenLowerLeftCommand = MvvmManager.CreateCommand(() => DoOpenEdit(PanelPlacement.BottomLeft), () => IsSingleSelectedItem);
        OpenLowerRightCommand = MvvmManager.CreateCommand(() => DoOpenEdit(PanelPlacement.BottomRight), () => IsSingleSelectedItem);
        OpenNewWindowCommand = MvvmManager.CreateCommand(() => DoOpenEdit(PanelPlacement.Undocked), () => IsSingleSelectedItem);
        EditNameCommand = new AsyncCommand(DoEditName, () => IsSingleSelectedItem && !SelectedItem!.IsReadOnly(User.Current.UserId));
        // The grid's in-place rename of a row goes as Rename does: not for an edit the user may not change.
        RowBeginEditCommand = MvvmManager.CreateCommand<CancelEventArgs>(e => e!.Cancel = !EditNameCommand.CanExecute(null));
        DuplicateCommand = MvvmManager.CreateCommand(DoDuplicate, () => HasSelection);
        // The rows read their new state afterwards (and follow it from then on).
        DownloadCommand = new AsyncCommand(async () => { var rows = SelectedItems.ToArray(); await _editAvailableOfflineService.SetAvailableOffline(SelectedEditIds); rows.ForEach(x => x.RefreshEditAvailableOfflineState()); }, () => HasSelection);
        RemoveOfflineCommand = MvvmManager.CreateCommand(() => _editAvailableOfflineService.ResetAvailableOffline(SelectedEditIds), () => HasSelection);
        MarkAsSeenCommand = new AsyncCommand(() => _unseenEditsMarkerService.MarkAsSeen(SelectedEditIds), () => SelectedItems.Any(x => x.IsMarkedAsUnseen));
        MarkAsUnseenCommand = new AsyncCommand(() => _unseenEditsMarkerService.MarkAsUnseen(SelectedEditIds), () => SelectedItems.Any(x => !x.IsMarkedAsUnseen));
        DeleteCommand = new AsyncCommand(DoDelete, CanDelete);
        OpenMatrixCommand = new AsyncCommand(DoOpenMatrix, () => HasSelection);
        SendEditCommand = MvvmManager.CreateCommand(() => RequestShare(ShareEditRequestEventArgs.OperationType.Send), () => IsSingleSelectedItem);
        CreateLinkCommand = MvvmManager.CreateCommand(() => RequestShare(ShareEditRequestEventArgs.OperationType.Link), () => IsSingleSelectedItem);
        ExportCommand = new AsyncCommand(DoExport, () => IsSingleSelectedItem);
        PrintEditCommand = MvvmManager.CreateCommand(DoPrintEdit, () => HasSelection);
        FilterCommand = MvvmManager.CreateCommand(DoFilter);

        // The tool bar's toggles follow where the selected edit is open.
        Observable.FromEvent(h => PanelManager.EditsChanged += h, h => PanelManager.EditsChanged -= h)
            .ObserveOnMainThread(InfrastructureBroker.SchedulerProvider).Subscribe(_ => RaiseIsOpenChanged()).DisposeWith(Disposables);

        // Edit writes of any panel reach the list: added edits become rows, deleted ones leave it,
        // changed ones update their row (or join the list once they are of this panel's kind).
        DataAggregator.EditArrangementChanges.ObserveOnMainThread(InfrastructureBroker.SchedulerProvider)
            .Subscribe(OnEditArrangementChanged).DisposeWith(Disposables);
        DataAggregator.EditChanges.ObserveOnMainThread(InfrastructureBroker.SchedulerProvider)
            .Subscribe(model => OnEditChanged(model)).DisposeWith(Disposables);

        // A refresh of the edits lists (after sign-in, View > Refresh, a restore) reloads the panel
        // when it names no edit type or this panel's.
        EventManager.GetEvent<RefreshEditsEvent>()
            .SubscribeAsync(_ => Refresh(), ThreadOption.UIThread, filter: args => args.EditType is null || CanHandleEditType(args.EditType))
            .DisposeWith(Disposables);
    }

    protected abstract EditType EditType { get; }

    protected abstract string EditTypeName { get; }

    protected abstract string AddFolderDialogTitle { get; }

    protected IUserContext User { get; }
    protected IScopeAccessProvider ScopeAccess { get; }
    protected IOptionsProvider Options { get; }
    protected ActivePanelManager PanelManager { get; }
    protected IDispatcher Dispatcher { get; }
    protected IDialogService DialogService { get; }
    protected IMvvmManager MvvmManager { get; }
    protected IEditMediaUploadReminder MediaUploadReminder { get; }
    public IInfoDialogProvider InfoDialogProvider { get; }
    public IInfoBubbleProvider InfoBubbleProvider { get; }

    /// <summary>The folder pane's width and expanded state, which the panel's split pane binds.</summary>
    public LayoutOptionsViewModel LayoutOptions { get; }
    public EditsFoldersViewModel EditsFolders { get; protected set; }
    protected EditsFolderService EditsFolderService { get; set; }
    protected FolderViewModelFactory FolderViewModelFactory { get; set; }

    public IDelegateCommand<EditType> CreateEditCommand { get; }
    public IDelegateCommand AddNewFolderCommand { get; }
    public IDelegateCommand DeleteFolderCommand { get; }
    public IDelegateCommand OpenEditCommand { get; }
    /// <summary>The grids' double click and Enter key open the selected edit.</summary>
    public IDelegateCommand EditRowDoubleClickCommand => OpenEditCommand;
    /// <summary>
    /// The tool bar's placement buttons open the selected edit in an edit pane of that area (the left
    /// column, the top right, bottom left or bottom right area) or in a window of its own; an edit
    /// already open there comes to the front. The toggles show where the selected edit is open.
    /// </summary>
    public IDelegateCommand OpenUpperLeftCommand { get; }
    public IDelegateCommand OpenUpperRightCommand { get; }
    public IDelegateCommand OpenLowerLeftCommand { get; }
    public IDelegateCommand OpenLowerRightCommand { get; }
    public IDelegateCommand OpenNewWindowCommand { get; }
    public bool IsOpenUpperLeft => IsSelectedEditOpenAt(PanelPlacement.TopLeftBottom);
    public bool IsOpenUpperRight => IsSelectedEditOpenAt(PanelPlacement.TopRight);
    public bool IsOpenLowerLeft => IsSelectedEditOpenAt(PanelPlacement.BottomLeft);
    public bool IsOpenLowerRight => IsSelectedEditOpenAt(PanelPlacement.BottomRight);
    public bool IsOpenNewWindow => IsSelectedEditOpenAt(PanelPlacement.Undocked);
    /// <summary>The grid's extended selection, as the grid's selection behaviour names it.</summary>
    public Utilities.ObservableCollectionEx<T> SelectedRows => SelectedItems;
    public IDelegateCommand EditNameCommand { get; }
    public IDelegateCommand<CancelEventArgs> RowBeginEditCommand { get; }
    public IDelegateCommand DuplicateCommand { get; }
    public IDelegateCommand DownloadCommand { get; }
    public IDelegateCommand RemoveOfflineCommand { get; }
    public IDelegateCommand MarkAsSeenCommand { get; }
    public IDelegateCommand MarkAsUnseenCommand { get; }
    public IDelegateCommand DeleteCommand { get; }
    public IDelegateCommand OpenMatrixCommand { get; }
    public IDelegateCommand SendEditCommand { get; }
    public IDelegateCommand CreateLinkCommand { get; }
    public IDelegateCommand ExportCommand { get; }
    public IDelegateCommand PrintEditCommand { get; }
    /// <summary>The search box's Enter filters the list by FilterText.</summary>
    public IDelegateCommand FilterCommand { get; }

    private string[] SelectedEditIds => SelectedItems.Select(x => x.EditId).ToArray();

    protected internal abstract bool CanHandleEditType(EditType? editType);

    protected abstract (string title, string message) GetDeleteMessageDialog();

    /// <summary>
    /// Handles an F-key pressed over the selected row; false leaves the key unhandled.
    /// </summary>
    protected abstract bool TryHandleFKeyForEdit(ActionKeys action, HotKey key, T selectedItem);

    /// <summary>
    /// Whether a row is shown beside the folder and the text filter; every row by default.
    /// </summary>
    protected virtual bool IsEditForSelectedType(T edit) => true;

    public override bool Execute(ActionKeys action, HotKey key)
    {
        if (!IsSingleSelectedItem)
        {
            return false;
        }

        return TryHandleFKeyForEdit(action, key, SelectedItem!);
    }

    #region Loading

    /// <summary>
    /// Reloads the folders and the edits of this panel's kind.
    /// </summary>
    public async Task Refresh()
    {
        await WithBusy(async () =>
        {
            await OnRefreshStarted();
            await EditsFolderService.LoadEditsFolders(EditType);
            var edits = (await GetAllEditsAsync()).Where(x => CanHandleEditType(x.Data.EditType)).ToList();
            ItemsSourceList.Edit(list =>
            {
                foreach (var row in list)
                {
                    row.Dispose();
                }

                list.Clear();
                list.AddRange(edits.Select(CreateRow));
            });
            foreach (var row in Items)
            {
                OnEditLoaded(row);
            }

            _isLoaded = true;
            await OnRefreshCompleted();
        });
    }

    private bool _isLoaded;

    protected virtual Task<IEnumerable<CustomerEditState>> GetAllEditsAsync() => DataProvider.Edits.GetAll();

    protected virtual Task OnRefreshStarted() => Task.CompletedTask;

    protected virtual Task OnRefreshCompleted()
    {
        RefreshItemsInCurrentFolder();
        return Task.CompletedTask;
    }

    /// <summary>
    /// A row was made for a loaded or added edit: its auto-save, unseen and offline states are read.
    /// </summary>
    protected virtual void OnEditLoaded(T edit)
    {
        edit.UpdateWasAutoSavedFromTransient(_registryQuery);
        edit.UpdateIsMarkedAsUnseenFrom(_unseenEditsMarkerService);
        edit.EditAvailableOffline = _editAvailableOfflineService.GetEditAvailableOfflineState(edit.EditId);
    }

    protected virtual void OnEditsAdded(IEnumerable<string> editIds)
    {
        RefreshItemsInCurrentFolder();
    }

    protected virtual void OnEditDeleted(string[] editIds)
    {
        var rows = Items.Where(x => editIds.Contains(x.EditId)).ToList();
        ItemsSourceList.RemoveMany(rows);
        rows.ForEach(x => x.Dispose());
    }

    /// <summary>
    /// Applies a changed edit to its row; false when this panel has no row for it and does not take
    /// it in.
    /// </summary>
    protected virtual bool OnEditChanged(CustomerEditState model)
    {
        if (model?.Data is null)
        {
            return false;
        }

        var row = Items.FirstOrDefault(x => x.EditId == model.Data.Id);
        if (row is not null)
        {
            row.OnEditChanged(model);
            return true;
        }

        // Edits changed before the panel's first load are listed by that load.
        if (!_isLoaded || !CanHandleEditType(model.Data.EditType))
        {
            return false;
        }

        AddEdits([model]);
        return true;
    }

    private void OnEditArrangementChanged(CustomerEditOperation operation)
    {
        switch (operation.Action)
        {
            // Edits added before the panel's first load are listed by that load.
            case CustomerEditOperation.OperationState.AddData when _isLoaded:
                AddEdits(operation.Edits.Where(x => CanHandleEditType(x.Data.EditType)
                                                    && Items.All(row => row.EditId != x.Data.Id)));
                break;
            case CustomerEditOperation.OperationState.Delete:
                OnEditDeleted(operation.EditIds);
                break;
        }
    }

    private void AddEdits(IEnumerable<CustomerEditState> edits)
    {
        var rows = edits.Select(CreateRow).ToArray();
        if (rows.Length == 0)
        {
            return;
        }

        ItemsSourceList.AddRange(rows);
        foreach (var row in rows)
        {
            OnEditLoaded(row);
        }

        OnEditsAdded(rows.Select(x => x.EditId).ToArray());
        RaiseAnimateNewItems(rows);
    }

    private T CreateRow(CustomerEditState edit) => _editRowFactory.Create<T>(edit, ScopeAccess);

    #endregion

    #region Folders

    protected void RefreshItemsInCurrentFolder()
    {
        // A new filter instance makes the proxy evaluate every row again.
        ItemsProxy.Filter.AddOrUpdate(ItemsProxy, GetFilter());
    }

    protected override Func<T, bool> GetFilter()
    {
        return edit => IsEditForSelectedType(edit) && IsEditInSelectedFolder(edit)
                       && (string.IsNullOrEmpty(FilterText) || (edit.Title ?? string.Empty).AnyWordStartsWith(FilterText));
    }

    private bool IsEditInSelectedFolder(T edit)
    {
        // No folder or the search folder lists every edit; the root folder lists the edits no
        // folder holds.
        var folder = EditsFolders?.SelectedFolder;
        if (folder is null || folder.Id == FolderViewModelFactory.SearchFolderId)
        {
            return true;
        }

        return folder.Id == FolderViewModelFactory.RootFolderId
            ? EditsFolderService.IsEditInRootFolder(edit.GetModel())
            : EditsFolderService.IsEditInFolder(edit.GetModel(), folder.Id);
    }

    private async Task DoAddNewFolder()
    {
        var name = await DialogService.OpenEnterFolderNameDialogAsync(AddFolderDialogTitle, true);
        if (name is null)
        {
            return;
        }

        var parentId = EditsFolders.SelectedFolder?.Id ?? FolderViewModelFactory.RootFolderId;
        var folderId = await EditsFolderService.AddEditsFolder(name, parentId, EditType);
        EditsFolders.GetFolder(folderId)?.ExpandAllParents();
    }

    private async Task DoDeleteFolder()
    {
        var folderId = EditsFolders.GetSelectedFolderModelId();
        if (folderId is null
            || !await DialogService.ConfirmDialogAsync(Strings.DeleteFolderConfirmTitle, Strings.DeleteFolderConfirmMessage, null, true))
        {
            return;
        }

        await WithBusy(async () =>
        {
            // The selection moves to the parent once the folder is gone.
            var parent = EditsFolders.SelectedFolder.Parent;
            if (await EditsFolderService.DeleteEditFolder(folderId))
            {
                EditsFolders.SelectedFolder = parent.Value;
            }
        });
    }

    #endregion

    #region Context menu

    protected ContextMenuItemViewModel GetOpenEditMenuItem() => new("Open", OpenEditCommand);

    protected ContextMenuItemViewModel GetOpenMatrixMenuItem() => new("Open in Matrix", OpenMatrixCommand);

    /// <summary>
    /// The tagging templates the selected edit was tagged with; shown only for one selected edit
    /// that has any.
    /// </summary>
    protected ContextMenuItemViewModel? GetUsedTemplatesMenuItem()
    {
        var templates = IsSingleSelectedItem ? SelectedItem!.GetModel().GetUsedTemplates().ToArray() : [];
        return templates.Length == 0
            ? null
            : new ContextMenuItemViewModel("Used Templates", null, templates.Select(id => new ContextMenuItemViewModel(id, null)).ToArray());
    }

    protected ContextMenuItemViewModel GetSendEditMenuItem() => new("Send", SendEditCommand);

    protected ContextMenuItemViewModel GetCreateLinkMenuItem() => new("Create Link", CreateLinkCommand);

    protected ContextMenuItemViewModel GetPrintEditMenuItem() => new("Print", PrintEditCommand);

    protected ContextMenuItemViewModel GetExportMenuItem() => new("Export", ExportCommand);

    protected ContextMenuItemViewModel GetEditNameMenuItem() => new("Rename", EditNameCommand);

    protected ContextMenuItemViewModel GetDuplicateMenuItem() => new("Duplicate", DuplicateCommand);

    protected ContextMenuItemViewModel GetDownloadMenuItem() => new("Available Offline", DownloadCommand);

    /// <summary>Shown only while a selected edit is marked as unseen.</summary>
    protected ContextMenuItemViewModel? GetMarkAsSeenMenuItem() =>
        SelectedItems.Any(x => x.IsMarkedAsUnseen) ? new("Mark as Seen", MarkAsSeenCommand) : null;

    /// <summary>Shown only while a selected edit is not marked as unseen.</summary>
    protected ContextMenuItemViewModel? GetMarkAsUnseenMenuItem() =>
        SelectedItems.Any(x => !x.IsMarkedAsUnseen) ? new("Mark as Unseen", MarkAsUnseenCommand) : null;

    protected virtual ContextMenuItemViewModel? GetDeleteMenuItem() =>
        new("Delete", DeleteCommand) { IconResourceName = "TrashBin" };

    private void DoCreateEdit(EditType editType)
    {
        EventManager.GetEvent<NewEditRequestEvent>().Publish(new EditDataEventArgs(editType, placement: Placement));
    }

    private void DoOpenEdit(PanelPlacement placement)
    {
        EventManager.GetEvent<OpenOrFocusEditEvent>().Publish(
            new OpenOrFocusEditEventArgs(SelectedItem!.EditId, null, false, PlaylistOpeningModes.None, placement));
    }

    private bool IsSelectedEditOpenAt(PanelPlacement placement) =>
        IsSingleSelectedItem && PanelManager.HasOpeningOrActiveEdit(SelectedItem!.EditId, placement);

    private void RaiseIsOpenChanged() => this.RaisePropertyChanged(nameof(IsOpenUpperLeft), nameof(IsOpenUpperRight),
        nameof(IsOpenLowerLeft), nameof(IsOpenLowerRight), nameof(IsOpenNewWindow));

    /// <summary>
    /// Opens the clips of the selected edits, in their order, as one transient matrix edit.
    /// </summary>
    private async Task DoOpenMatrix()
    {
        var edits = SelectedItems.Select(x => x.GetModel()).ToArray();
        var clips = new List<CustomerClipState>();
        foreach (var edit in edits)
        {
            clips.AddRange((await DataProvider.Clips.GetClips(edit.Data.Id)).OrderBy(x => x.Data.CustomerClip.Order));
        }

        var title = edits.Length == 1 ? edits[0].Data.Title : null;
        EventManager.Raise<OpenEditEvent, OpenEditEventArgs>(new OpenEditEventArgs(
            new MatrixEditReference(title, clips), null, PanelPlacement.Transient));
    }

    /// <summary>
    /// A link to the edit and its sending are asked of the share service, as an edit panel asks it
    /// for its edit.
    /// </summary>
    private void RequestShare(ShareEditRequestEventArgs.OperationType type)
    {
        var edit = SelectedItem!.GetModel();
        ShareContentEventArgs args = type == ShareEditRequestEventArgs.OperationType.Link
            ? new ShareContentViaEmailEventArgs()
            : new ShareContentViaSynergyEventArgs();
        EventManager.GetEvent<ShareContentEvent>().Publish(args.AddEdit(edit.Data.Id, edit.Data.Title));
    }

    /// <summary>
    /// The edit's clips are handed to the export dialog with the list's export collector, as an edit
    /// panel hands its own.
    /// </summary>
    private async Task DoExport()
    {
        var edit = SelectedItem!.GetModel();
        var clips = (await DataProvider.Clips.GetClips(edit.Data.Id)).OrderBy(x => x.Data.CustomerClip.Order).ToList();
        var rows = DependencyResolver.Get<IContentHelper>().GetCustomerClipRowsFromClips(clips.Select(c => c.Data), edit);
        var collector = new EditsPanelExportCollector(edit.Data, rows.OfType<IExportContent>().ToList(),
            DependencyResolver.Get<IHyperManagerService>());
        EventManager.Raise<ExportEditEvent, ExportEditEventArgs>(new ExportEditEventArgs(edit, clips.Select(c => c.Data).ToList(), null,
            collector, new PlaylistType(), PlaylistViewsProvider.GetView(User, edit.Data.EditType), !collector.IsAnyClipSelected()));
    }

    private void DoPrintEdit()
    {
        EventManager.Raise<PrintBoxScoreEvent, PrintEditEventArgs>(new PrintEditEventArgs
        {
            Edits = SelectedItems.Select(x => new PrintEditData { Edit = x.GetModel().Data }).ToArray()
        });
    }

    private async Task DoEditName()
    {
        var edit = SelectedItem!.GetModel();
        var name = await DialogService.OpenEnterEditNameDialogAsync("Rename", edit.Data.Title);
        if (string.IsNullOrWhiteSpace(name) || name == edit.Data.Title)
        {
            return;
        }

        var clone = (CustomerEditState)edit.Clone(resetIds: false);
        clone.Data.Title = name;
        await DataAggregator.Edits.Update([clone]);
    }

    private void DoDuplicate()
    {
        EventManager.GetEvent<DuplicateEditsEvent>().Publish(
            new EditStatesEventArgs(SelectedItems.Select(x => x.GetModel()).ToArray()));
    }

    /// <summary>
    /// Only edits the user may change are deleted.
    /// </summary>
    private bool CanDelete() => HasSelection && SelectedItems.All(x => !x.IsReadOnly(User.Current.UserId));

    private async Task DoDelete()
    {
        if (!await ConfirmDelete())
        {
            return;
        }

        var editIds = SelectedEditIds;
        await WithBusy(() => DataAggregator.Edits.Delete(editIds));
        // Panes showing a deleted edit stay open; their close then asks none of the edit's questions.
        EventManager.Raise<EditDeletedEvent, EditDeletedEventArgs>(new EditDeletedEventArgs(editIds));
    }

    /// <summary>
    /// Asks whether the selected edits are deleted.
    /// </summary>
    protected virtual Task<bool> ConfirmDelete()
    {
        var (title, message) = GetDeleteMessageDialog();
        return DialogService.ConfirmDialogAsync(title, message, null, true);
    }

    protected override void OnSelectedItemsChanged()
    {
        this.InvalidateCommands(OpenEditCommand, EditNameCommand, DuplicateCommand, DownloadCommand, RemoveOfflineCommand,
            MarkAsSeenCommand, MarkAsUnseenCommand, DeleteCommand, OpenMatrixCommand, SendEditCommand,
            CreateLinkCommand, ExportCommand, PrintEditCommand, OpenUpperLeftCommand, OpenUpperRightCommand,
            OpenLowerLeftCommand, OpenLowerRightCommand, OpenNewWindowCommand);
        RaiseIsOpenChanged();
    }

    #endregion

    #region Status

    protected void SendStatusUpdate(string infoMsg, string? detailedMsg = null)
    {
        EventManager.Raise<StatusInfoEvent, StatusInfoEventArgs>(new StatusInfoEventArgs
        {
            InfoMessage = infoMsg,
            DetailedMessage = detailedMsg
        });
    }

    /// <summary>
    /// Sends the status update after the given delay in milliseconds, on the main thread.
    /// </summary>
    protected void PostDelayedStatusUpdate(string infoMsg, int delay)
    {
        Task.Delay(delay).ContinueWith(_ => Dispatcher.BeginInvoke(() => SendStatusUpdate(infoMsg)));
    }

    protected void Alert(IItemWithAlert item) => Alert(item, AlertMode.Flash);

    #endregion

    #region Drag source

    public ItemsSelectionData<T> GetDragData(DragData? data = null) => new(SelectedItems.ToArray(), GetDescriptor());

    public bool CanInitiateDragging(InitiateDraggingData data) => SelectedItems.Any();

    /// <summary>
    /// Rows are dropped on folders (through the folders' drop handler), not on the list itself.
    /// </summary>
    bool IDragDropTarget<ItemsSelectionData<T>>.CanAcceptDrop(ItemsSelectionData<T> draggedData, DropData? dropData) => false;

    Task IDragDropTarget<ItemsSelectionData<T>>.AcceptDrop(DropData dropData, ItemsSelectionData<T> data) => Task.CompletedTask;

    #endregion
}
