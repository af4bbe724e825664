/*
 * Backs a dockable media panel that lists the assets of one edit as AssetMediaSyncViewModel rows
 * and keeps the edit's MediaSources in step with those rows. Rows are loaded from the edit data
 * under a one-slot semaphore. They are then bulk-resolved, initialized and enriched with asset or
 * full-game encoding data, with IsLoading true throughout. Adding (import dialog, copy-request
 * event, drops from another panel or of SACS games), reordering and replacing all end by rewriting
 * MediaSources from the current row order and saving the edit. Removal goes out as a
 * RemoveEditMediaEvent, and rows leave the list only when the confirmed event comes back for the
 * same edit. Playback is driven by publishing load-content events, and the player's
 * content-changed event is mirrored onto each row's IsPlaying flag.
 */
using DynamicData;
using ReactiveUI;
using ReactiveUI.SourceGenerators;
using Serilog;
using Splat;
using Pelberia.Asset.ExternalAssetService.Models.Bralavan.V1;
using Pelberia.Client.Controls.Avalonia.DragDrop;
using Pelberia.Client.Media;
using Pelberia.Client.Media.Primitives;
using Pelberia.Client.Skia.Services;
using Pelberia.Controls;
using Pelberia.Data;
using Pelberia.Editor.Data;
using Pelberia.Editor.Infrastructure;
using Pelberia.Editor.Infrastructure.Composition;
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.Infrastructure.Interfaces;
using Pelberia.Editor.Model;
using Pelberia.Editor.Model.Configuration;
using Pelberia.Editor.Model.Content.Interfaces;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.Model.Extensions;
using Pelberia.Editor.Model.Interfaces;
using Pelberia.Editor.Mvvm;
using Pelberia.Editor.Services;
using Pelberia.Editor.Services.Interfaces;
using Pelberia.Editor.ViewModel.Abstract;
using Pelberia.Editor.ViewModel.Brokers;
using Pelberia.Editor.ViewModel.Dialogs;
using Pelberia.Editor.ViewModel.DragDrop;
using Pelberia.Editor.ViewModel.Events;
using Pelberia.Editor.ViewModel.Extensions;
using Pelberia.Editor.ViewModel.Interfaces;
using Pelberia.Editor.ViewModel.Media;
using Pelberia.Editor.ViewModel.Resources;
using Pelberia.Editor.ViewModel.Services.Sacs;
using Pelberia.Editor.ViewModel.ViewModel.DragDrop;
using LanvaLix.Assets;
using LanvaLix.Editor;
using LanvaLix.Tagging;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Reactive.Disposables;
using Pelberia.Editor.Model.Services.Interfaces;
using DragData = Pelberia.Client.Controls.Avalonia.DragDrop.DragData;

namespace Pelberia.Editor.ViewModel.Panels;

public partial class MediaContentViewViewModel : EditDataPanelBaseViewModel<AssetMediaSyncViewModel>, IAppActionTarget, IContextMenuProvider, IDockPaneContentViewModel, Interfaces.IPaneDescriptor, IDragDropTarget<ItemsSelectionData<AssetMediaSyncViewModel>>, IDragDropTarget<ItemsSelectionData<SacsGameDragDropData>>, Interfaces.IComponentWithParentDialog
{
    /// <summary>
    /// Every dependency below is taken from the brokers or arguments passed to the constructor and
    /// is kept for the panel's lifetime.
    /// </summary>
    private readonly ISyncJobsRegistry _syncJobsRegistry;
    private readonly IScopeAccessProvider _scopeAccess;
    private readonly Pelberia.Data.IUserContext _userContext;
    private readonly Pelberia.Editor.Services.Interfaces.IOptionsProvider _options;
    /// <summary>
    /// Each Begin call returns a scope that a using block disposes, so a busy indication spans only
    /// the work inside that block.
    /// </summary>
    private readonly BusyDispatcher _busy;
    /// <summary>
    /// Bulk-resolves the asset infos of a batch of rows at the start of ResolveMedia, before any
    /// row is initialized.
    /// </summary>
    private readonly Infrastructure.Services.Media.Lookup.IHyperManagerService _assetLocator;
    private readonly IDispatcher _dispatcher;
    private readonly IDialogService _dialogService;
    private readonly Mvvm.IMvvmManager _mvvmManager;
    private readonly Infrastructure.SourceManager.Mvvm.Interfaces.Services.ILiveCaptureService _liveCaptureCommunicationService;
    private readonly IMediaPlayerStateProvider _playerState;
    private readonly ISacsRepository _sacsRepository;
    private readonly IDependencyInjectionContainer _container;
    private readonly Pelberia.Data.Local.IPathHelper _pathHelper;

    public IDelegateCommand AddAssetCommand { get; set; }

    public IDelegateCommand RemoveAssetCommand { get; set; }

    public ReactiveCommand<AssetMediaSyncViewModel, Unit> ReplaceAssetCommand { get; }

    public IDelegateCommand ShowReplaceAssetHelpCommand { get; set; }

    public IDelegateCommand RowActivatedCommand { get; set; }

    public IDelegateCommand RowsMovedCommand { get; set; }

    public IDelegateCommand<AssetMediaSyncViewModel> OpenAssetOriginalLocationFolderCommand { get; private set; }

    /// <summary>
    /// Built afresh on every read, so the menu follows the current selection; raising
    /// PropertyChanged for MenuItems is how the view is told to read it again.
    /// </summary>
    public IEnumerable<Abstract.ContextMenuItemViewModel> MenuItems => GenerateContextMenuItems();

    private IEnumerable<Abstract.ContextMenuItemViewModel> GenerateContextMenuItems()
    {
        yield return new Abstract.ContextMenuItemViewModel("Remove", RemoveAssetCommand);
        var replaceItems = ItemsToReplaceAssetWith.Select(i => new Abstract.ContextMenuItemViewModel(i.Text, i.Command, i.CommandParameter)).ToList();
        if (replaceItems.Count == 0)
        {
            replaceItems.Add(new Abstract.ContextMenuItemViewModel("How to replace this asset...", ShowReplaceAssetHelpCommand));
        }

        // The Replace with entry has no command of its own; it is enabled through
        // CanOpenReplaceAssetMenu and only opens the converted submenu items.
        yield return new Abstract.ContextMenuItemViewModel("Replace with", null, replaceItems, null, null, CanOpenReplaceAssetMenu);
    }

    /// <summary>
    /// Runs the generator, whose first entry is always Remove, so this is true whenever it is read.
    /// </summary>
    public bool CanShowMenu => MenuItems.Any();

    public override PresentationViewType ViewType => PresentationViewType.Media;

    /// <summary>
    /// Edits shared read-only with the user are read-only whatever the playlist type allows.
    /// </summary>
    public override bool CanEdit => Edit != null && !Edit.IsSharedAsReadOnlyFor(_userContext.Current.UserId) && PlaylistType.CanEdit;

    /// <summary>
    /// Sorting is offered only for custom edits, the default edit type. A null edit or missing data gives false.
    /// </summary>
    public bool CanSort =>
        Edit?.Data?.EditType == LanvaLix.Editor.EditType.CustomEdit;

    /// <summary>
    /// One-slot semaphore that serializes ReloadAssets, so a reload started by an edit change
    /// cannot clear and refill the list while another reload is still filling it.
    /// </summary>
    private readonly SemaphoreSlim syncReloadAssets = new SemaphoreSlim(1, 1);
    /// <summary>
    /// Makes Activate skip media resolution on its first call and resolve the rows on every later
    /// call.
    /// </summary>
    private bool _firstActivation = true;

    public MediaContentViewViewModel(
        PlaylistType playlistType,
        PanelPlacement placement,
        CustomerEditState edit,
        AppBroker appBroker,
        InfrastructureBroker infrastructureBroker,
        DataBroker dataBroker,
        ContextBroker contextBroker,
        MediaBroker mediaBroker,
        BusyDispatcher busy,
        ISacsRepository sacsRepository,
        IDependencyInjectionContainer container,
        Pelberia.Data.Local.IPathHelper pathHelper)
        : base(playlistType, placement, appBroker, infrastructureBroker, dataBroker, contextBroker)
    {
        _syncJobsRegistry = mediaBroker.SyncJobsRegistry;
        _scopeAccess = contextBroker.ScopeAccess;
        _userContext = contextBroker.UserContext;
        _options = contextBroker.OptionsProvider;
        _busy = busy;
        _assetLocator = mediaBroker.HyperManagerService;
        _dispatcher = appBroker.Dispatcher;
        _dialogService = infrastructureBroker.DialogService;
        _mvvmManager = infrastructureBroker.MvvmManager;
        _liveCaptureCommunicationService = mediaBroker.LiveCaptureService;
        _playerState = mediaBroker.MediaPlayerStateProvider;
        _sacsRepository = sacsRepository;
        _container = container;
        _pathHelper = pathHelper;

        // CanEdit, which every CanExecute check below reads, depends on Edit and PlaylistType.
        Edit = edit;
        PlaylistType = playlistType;

        AddAssetCommand = _mvvmManager.CreateCommand(DoAddAsset, CanAddAsset);
        RemoveAssetCommand = _mvvmManager.CreateCommand(DoRemoveAsset, CanRemoveAsset);
        // The reactive command follows CanReplaceAsset only through WhenAnyValue, so each change
        // to it must be announced with RaisePropertyChanged, as OnSelectedItemsChanged and the
        // IsLoading subscription below do.
        ReplaceAssetCommand = ReactiveCommand.CreateFromTask<AssetMediaSyncViewModel>(DoReplaceAsset, this.WhenAnyValue(x => x.CanReplaceAsset))
            .DisposeWith(Disposables);

        ShowReplaceAssetHelpCommand = _mvvmManager.CreateCommand(DoShowReplaceAssetHelp, () => CanOpenReplaceAssetMenu);

        RowActivatedCommand = _mvvmManager.CreateCommand(DoRowActivated);
        RowsMovedCommand = _mvvmManager.CreateCommand(DoRowsMovedCommand);
        OpenAssetOriginalLocationFolderCommand = _mvvmManager.CreateCommand<AssetMediaSyncViewModel>(DoOpenAssetOriginalLocationFolder);

        // Copy requests arrive on a background thread; the handler itself checks whether this
        // panel is the destination.
        Disposables.Add(
            EventManager.GetEvent<CopyAssetsRequestEvent>().SubscribeAsync(CopyAssetsRequestEventHandler, ThreadOption.BackgroundThread)
        );

        // A rename of any asset shown here re-resolves all rows, not only the renamed one, so
        // titles are refreshed through the normal resolve path.
        Disposables.Add(
            EventManager.GetEvent<AssetNameChangedEvent>().SubscribeAsync(async o =>
            {
                if (!Items.Any(i => i.Id == o.Id))
                    return;

                Dispatcher.BeginInvoke(async () =>
                {
                    await ResolveMedia(Items).ConfigureAwait(false);
                });

            }, ThreadOption.BackgroundThread)
        );

        // Subscribed on the UI thread because the handler sets IsPlaying on row view models bound
        // to the view.
        Disposables.Add(
            EventManager.GetEvent<MediaPlayerContentChangedEvent>().Subscribe(MediaPlayerContentChangedEventHandler, ThreadOption.UIThread)
        );

        ItemsProxy.SetDefaultOrder();

        // ResolveMedia sets IsLoading from background continuations; observing on the main thread
        // makes the dependent property and command refreshes run on the UI thread.
        this.WhenAnyValue(x => x.IsLoading)
            .ObserveOnMainThread(InfrastructureBroker.SchedulerProvider)
            .Subscribe(_ =>
            {
                this.RaisePropertyChanged(nameof(CanReplaceAsset));
                this.RaisePropertyChanged(nameof(CanOpenReplaceAssetMenu));
                this.RaisePropertyChanged(nameof(MenuItems));
                this.InvalidateCommand(ShowReplaceAssetHelpCommand);
            })
            .DisposeWith(Disposables);
    }

    /// <summary>
    /// The removal-confirmed subscription is made only when Init runs, so a panel that is never
    /// initialized removes no rows on that event; _hasAssetsLoaded then tells the copy handler that
    /// no first reload is needed.
    /// </summary>
    public async Task Init(bool isBackgroundInitialization, CancellationToken cancellation)
    {
        Disposables.Add(
            EventManager.GetEvent<RemoveEditMediaConfirmedEvent>().SubscribeAsync(RemoveEditMediaConfirmedEventHandler, ThreadOption.BackgroundThread)
        );

        await ReloadAssets(cancellation);
        _hasAssetsLoaded = true;
    }

    /// <inheritdoc />
    public Task Refresh()
    {
        return ReloadAssets(CancellationToken.None);
    }

    /// <summary>
    /// Cues the first row only when the player has no media yet, passing requestPlay false so it is
    /// loaded without starting, and never replaces content already in the player.
    /// </summary>
    public void TryAutoPlay()
    {
        if (_playerState.HasMedia)
            return;

        var firstItem = Items.FirstOrDefault();

        if (firstItem != null)
            PlayItem(firstItem, true, false);
    }

    public void PlayItemById(string clipId, bool autoplay)
        => throw new NotSupportedException();

    public void SetParentDialog(DialogViewModel parent)
    {
        ParentDialog = parent;
    }

    [Reactive] public partial bool IsPartOfDefaultRecepient { get; set; }

    public DialogViewModel? ParentDialog { get; set; }

    /// <summary>
    /// Offers every row whose AssetID differs from the first selected row, each bound to
    /// ReplaceAssetCommand with that row as parameter. Example: rows A, B, C with A selected give B
    /// and C; rows sharing A's AssetID are left out too; with only A present the list falls back to
    /// one help entry.
    /// </summary>
    public IEnumerable<MenuItemViewModel> ItemsToReplaceAssetWith
    {
        get
        {
            var firstSelectedItemAssetId = SelectedItems.FirstOrDefault()?.AssetID;

            var items = Items.Where(x => x.AssetID != firstSelectedItemAssetId)
                .Select(x => new MenuItemViewModel(x.Name.EscapeAccessKeyMarker(), ReplaceAssetCommand, x))
                .ToArray();

            if (items.Length == 0)
            {
                return [new MenuItemViewModel("How to replace this asset...", ShowReplaceAssetHelpCommand)];
            }

            return items;
        }
    }

    /// <summary>
    /// Re-resolves all rows each time the panel is activated again, so media state that changed
    /// while it was inactive is picked up.
    /// </summary>
    public async Task Activate(CancellationToken cancellation)
    {
        if (!_firstActivation)
            await ResolveMedia(Items, cancellation).ConfigureAwait(false);

        _firstActivation = false;
    }

    private bool _hasAssetsLoaded;

    /// <summary>
    /// Rebuilds the rows from the edit's assets. View models are created off the UI thread, swapped
    /// in on the dispatcher as one Clear and AddRange edit, then resolved. A cancellation seen
    /// inside the dispatcher callback leaves the old rows in place.
    /// </summary>
    private async Task ReloadAssets(CancellationToken cancellation)
    {
        // WaitAsync throws if cancelled while waiting; that happens before the try, so Release is
        // not called for a slot that was never taken.
        await syncReloadAssets.WaitAsync(cancellation).ConfigureAwait(false);

        try
        {
            var items = Edit.Data.GetAssets().ToArray();
            this.InvalidateCommand(AddAssetCommand);

            var models = items.Select(ai => _container.CreateInstance<AssetMediaSyncViewModel>(ai)).ToList();

            await Dispatcher.InvokeAsync(() =>
            {
                if (cancellation.IsCancellationRequested)
                {
                    return;
                }

                // With proxy notifications suspended, the view is not updated between the Clear
                // and the AddRange.
                using (ItemsProxy.SuspendNotifications())
                    ItemsSourceList.Edit(x =>
                    {
                        x.Clear();
                        x.AddRange(models);
                    });
            }).ConfigureAwait(false);

            // Resolution still runs inside the semaphore, so a second reload waits until this
            // one's rows are resolved as well.
            await ResolveMedia(models, cancellation).ConfigureAwait(false);

            this.RaisePropertyChanged(nameof(CanReplaceAsset));
        }
        finally
        {
            syncReloadAssets.Release();
        }
    }

    /// <summary>
    /// The rows were created by this panel through the container, so they are disposed here before
    /// the base cleanup.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            foreach (var item in Items)
                item?.Dispose();
        }

        base.Dispose(disposing);
    }

    public void Clear()
    {
        base.Clear(false);
    }

    /// <summary>
    /// Re-announces every selection-dependent member: the replace flags and menus need exactly one
    /// selected row and read its AssetID, and removal needs at least one selected row.
    /// </summary>
    protected override void OnSelectedItemsChanged()
    {
        SignalAssetChanged();

        this.RaisePropertyChanged(nameof(CanReplaceAsset));
        this.RaisePropertyChanged(nameof(CanOpenReplaceAssetMenu));
        this.RaisePropertyChanged(nameof(ItemsToReplaceAssetWith));
        this.RaisePropertyChanged(nameof(MenuItems));
        this.InvalidateCommand(RemoveAssetCommand);
        this.InvalidateCommand(ShowReplaceAssetHelpCommand);
    }

    /// <summary>
    /// Plays only a single selection; with zero or several selected rows nothing happens.
    /// </summary>
    private void PlaySelection(bool initiatedByUser)
    {
        if (SelectedItems.Count != 1)
            return;

        // take only the first selected item
        PlaybackItem = SelectedItems.FirstOrDefault();

        PlayItem(PlaybackItem, initiatedByUser);
    }

    /// <summary>
    /// Publishes a load request for element playback. requestPlay sets both AutoPlay and the
    /// seek-to-start behavior, so TryAutoPlay's false only cues the item.
    /// </summary>
    private void PlayItem(AssetMediaSyncViewModel mediaItem, bool initiatedByUser, bool requestPlay = true)
    {
        PlaybackItem = mediaItem;

        var args = new MediaPlayerLoadContentEventArgs(StreamPlaybackMode.ElementPlayback, initiatedByUser)
        {
            Content = mediaItem,
            EditType = Edit?.Data.EditType,
            Panel = GetDescriptor(),
            PlaylistType = PlaylistType,
            AutoPlay = requestPlay,
            SeekMode = new SeekToStart(requestPlay)
        };

        EventManager.GetEvent<MediaPlayerLoadContentEvent>().Publish(args);
    }

    /// <summary>
    /// Initializes a row that became the single selection on a thread-pool task without awaiting
    /// it, so the selection change returns at once.
    /// </summary>
    private void SignalAssetChanged()
    {
        if (SelectedItems.Count != 1)
            return;

        var item = SelectedItems.FirstOrDefault();
        if (item != null)
            Task.Run(async () => await item.Initialize());
    }

    private bool CanAddAsset() => CanEdit && PlaylistType != null && PlaylistType.CanEdit;

    /// <summary>
    /// The import dialog receives the distinct AssetIDs already present. Rows created from the
    /// accepted selection pass through FilterMissing, so assets already in the edit by AssetID are
    /// dropped.
    /// </summary>
    private void DoAddAsset()
    {
        using (var vm = _container.CreateInstance<ImportMediaDialogViewModel>(Items.Select(a => a.AssetID).Distinct()))
        {
            _dialogService.NavigateTo(() => vm, onNavigatedBack: dialog =>
            {
                if (!dialog.Accepted)
                    return;

                IsLoading = true;

                var newAssetModels = dialog.SelectedItems.Select(infoVM => _container.CreateInstance<AssetMediaSyncViewModel>(infoVM)).ToArray();

                AddAssetRows(FilterMissing(newAssetModels));
                IsLoading = false;
            });
        }
    }

    private bool CanRemoveAsset() => SelectedItems.Count > 0 && CanEdit && PlaylistType != null && PlaylistType.CanEdit;

    /// <summary>
    /// Copies SelectedItems so that the list passed on does not change if the selection changes
    /// while confirmation is pending.
    /// </summary>
    private void DoRemoveAsset()
    {
        var items = new List<AssetMediaSyncViewModel>(SelectedItems);
        RemoveAssets(items);
    }

    /// <summary>
    /// The callback receives true from RemoveEditMediaConfirmedEventHandler before the rows are
    /// taken out of the list; it then cancels their sync jobs and disposes them. confirmed true
    /// skips the dialog, as the replace flow does after its own confirmation.
    /// </summary>
    private void RemoveAssets(List<AssetMediaSyncViewModel> items, bool confirmed = false)
    {
        DeleteAsset(items, ok =>
        {
            if (!ok)
                return;

            _syncJobsRegistry.CancelSyncJobs(items, false, "Media removed from Edit");

            foreach (var item in items)
                item.Dispose();

        }, confirmed);
    }

    /// <summary>
    /// Also needs at least one other row to replace with. Example: a single row that is selected
    /// can open the menu, but only the help entry is offered.
    /// </summary>
    public bool CanReplaceAsset => CanOpenReplaceAssetMenu && Items.Count > 1;

    public bool CanOpenReplaceAssetMenu => !IsLoading && SelectedItems.Count == 1 && CanEdit && PlaylistType != null && PlaylistType.CanEdit;

    /// <summary>
    /// Finds each clip of the edit that uses the selected asset and asks for confirmation naming
    /// the clip count. Each clip then swaps oldModel for newModel, and only clips whose
    /// ReplaceAsset returned true are saved. Example: two matching clips give "place 2 clips atop",
    /// one gives "1 clip".
    /// </summary>
    private async Task DoReplaceAsset(AssetMediaSyncViewModel? assetToReplaceWith)
    {
        if (assetToReplaceWith == null)
            return;

        var itemToReplace = SelectedItems.FirstOrDefault();
        if (itemToReplace == null)
            return;

        var oldTitle = itemToReplace.Title;
        var newTitle = assetToReplaceWith.Title;

        var oldModel = itemToReplace.GetModel();
        var newModel = assetToReplaceWith.GetModel();

        var fixedClips = new List<CustomerClipState>();
        // The busy scope covers loading clips, the dialog and the update. Declining returns here,
        // so no refresh is raised and the selected row stays.
        using (_busy.Begin("Replacing media"))
        {
            var clips = await DataProvider.Clips.GetClips(EditId);
            var matchingClips = clips.Where(c => c.Data.GetAssets().Any(a => a.AssetID == itemToReplace.AssetID)).ToList();
            var clipsMsg = $"{matchingClips.Count} {(matchingClips.Count == 1 ? "clip" : "clips")}";
            var confirmationMsg =
                $"Are you sure you want to replace {oldTitle} with {newTitle}?" +
                $" This will remove {oldTitle} from this edit, and place {clipsMsg} atop {newTitle}";

            var confirmed = await DialogService.ConfirmDialogAsync("Pelberia Editor", confirmationMsg, null, false);
            if (!confirmed)
                return;

            fixedClips.AddRange(matchingClips.Where(clip => clip.Data.ReplaceAsset(oldModel, newModel)));

            if (fixedClips.Count > 0)
                await DataAggregator.Clips.Update(fixedClips);
        }

        // After the clips are saved, an edit refresh is requested. Its callback runs per panel
        // descriptor, and only this panel's removes the replaced row, on the UI thread and without
        // asking again.
        EventManager.Raise<RefreshEditContentsEvent, RefreshEditContentsEventArgs>(new RefreshEditContentsEventArgs(descriptor =>
        {
            if (GetDescriptor().Equals(descriptor))
            {
                _dispatcher.Invoke(() =>
                {
                    RemoveAssets([itemToReplace], true);
                });
            }
        }, EditId));
    }

    private void DoShowReplaceAssetHelp()
    {
        _dialogService.MessageBox("How to replace this asset", Pelberia.Editor.ViewModel.Resources.Strings.VideosPaneReplaceButtonInfoBubbleMessage);
    }

    private void DoRowActivated()
    {
        PlaySelection(true);
    }

    private void DoRowsMovedCommand()
    {
        UpdateMediaOrder();
    }

    /// <summary>
    /// confirmed false routes through a yes/no dialog; both paths end in DoDeleteAsset with the
    /// same callback.
    /// </summary>
    private void DeleteAsset(List<AssetMediaSyncViewModel> items, Action<bool> preDeleteCallback, bool confirmed = false)
    {
        if (!confirmed)
        {
            _dialogService.ConfirmDialog(Strings.DeleteAssetsConfirmTitle, Strings.DeleteAssetsConfirmMessage, result =>
            {
                if (result)
                    DoDeleteAsset(items, preDeleteCallback);
            });
        }
        else
        {
            DoDeleteAsset(items, preDeleteCallback);
        }
    }

    /// <summary>
    /// Raises a removal request instead of changing the list; rows disappear only when
    /// RemoveEditMediaConfirmedEvent comes back. The busy scope ends when Raise returns.
    /// </summary>
    private void DoDeleteAsset(List<AssetMediaSyncViewModel> items, Action<bool> preDeleteCallback)
    {
        using (_busy.Begin("Deleting media from Edit"))
        {
            EventManager.Raise<RemoveEditMediaEvent, RemoveEditMediaEventArgs>(new RemoveEditMediaEventArgs()
            {
                EditId = Edit.Data.Id,
                Assets = items.Select(o => o.GetAssetInfo()).ToArray(),
                Originator = GetDescriptor(),
                PreDeleteCallback = preDeleteCallback,
            });
        }
    }

    /// <summary>
    /// Starts resolving the new rows before inserting them, so resolution overlaps the list, edit
    /// and sync updates and is awaited last. insertIndex 0 puts rows at the top when no position is
    /// given.
    /// </summary>
    private async Task AddAssetRows(IEnumerable<AssetMediaSyncViewModel> assets, int insertIndex = 0)
    {
        // Materialized once because the sequence is enumerated several times below. A
        // FilterMissing query reads Items lazily and would filter out every row once they are
        // inserted.
        assets = assets.ToArray();
        if (!assets.Any())
            return;

        var mediaResolveTask = ResolveMedia(assets);
        ItemsSourceList.InsertRange(assets, insertIndex);

        await Dispatcher.InvokeAsync(() =>
        {
            ItemsProxy.BuildList();
        }).ConfigureAwait(false);

        // Runs after the insertion and rebuild, so the saved MediaSources include the new rows in
        // their display order.
        await UpdateEditModel();

        // Only rows implementing ISyncableContent that still need a download are scheduled, at
        // high priority.
        var mediaSyncRequests = assets.OfType<ISyncableContent>()
            .Where(item => item.MediaSyncState != MediaSyncJobState.NoDownloadNeeded)
            .Select(item => new MediaSyncRequest(item, SyncJobPriority.High));

        _syncJobsRegistry.ScheduleSyncJobs(mediaSyncRequests);

        await mediaResolveTask; // validate assets
    }

    /// <summary>
    /// Strips assets which already exist (by asset id) in current edit.
    /// </summary>
    private IEnumerable<AssetMediaSyncViewModel> FilterMissing(IEnumerable<AssetMediaSyncViewModel> assets)
    {
        // Evaluated lazily against Items at enumeration time; a null input gives an empty
        // sequence.
        return assets?.Where(a => Items.All(i => i.AssetID != a.AssetID)) ?? Array.Empty<AssetMediaSyncViewModel>();
    }

    /// <summary>
    /// Runs in every panel showing the same edit. Each removes matching rows from its own list, but
    /// only the originating panel saves the edit, deletes the listed clips, cancels their sync jobs
    /// and stops live captures.
    /// </summary>
    private async Task RemoveEditMediaConfirmedEventHandler(RemoveEditMediaEventArgs args)
    {
        if (Edit?.Data.Id == args.EditId && !args.IsCancelled && args.Assets != null && args.Assets.Any())
        {
            using var context = _busy.Begin("Deleting media from Edit");

            // Runs before the rows leave the list, so their sync jobs are cancelled and the rows
            // disposed while still listed.
            args.PreDeleteCallback?.Invoke(true);

            var assetsToRemove = new List<AssetMediaSyncViewModel>();
            // Rows are matched by asset info equality, so every row with that info is collected;
            // Distinct below drops rows collected for more than one entry.
            foreach (var asset in args.Assets)
                assetsToRemove.AddRange(Items.Where(vm => vm.GetAssetInfo().Equals(asset)));

            ItemsSourceList.Edit(list =>
            {
                //Atomic operation - "duplicate" key exception if reads don't coincide writes (e.g. within ToSortExpressionComparer in sort)
                assetsToRemove.Distinct().ToList().ForEach(rmAsset =>
                {
                    if (list.Remove(rmAsset))
                    {
                        //will not ask to save changes (we're saving it ourselfs bellow)
                        EventManager.Raise<MediaPlayerUnloadContentEvent, MediaPlayerContentEventArgs>(new MediaPlayerContentEventArgs()
                        {
                            Content = rmAsset
                        });
                    }
                });
            });

            // this must be done outside of the ItemsSourceList changed
            _dispatcher.BeginInvoke(() =>
            {
                this.InvalidateCommand(RemoveAssetCommand);
            });

            if (args.Originator.Equals(this.GetDescriptor()))
            {
                await UpdateEditModel();

                if (args.ClipIds != null && args.ClipIds.Any())
                {
                    await DataAggregator.Clips.Delete(args.ClipIds)
                        .ConfigureAwait(false);

                    _syncJobsRegistry.CancelSyncJobs(args.ClipSyncIds.ToArray(), false, "Media removed from Edit");
                }

                if (args.LiveCapturesToCancel != null && args.LiveCapturesToCancel.Any())
                {
                    await Task.WhenAll(args.LiveCapturesToCancel.Select(x => _liveCaptureCommunicationService.StopLiveCapture(x)));
                }
            }
        }

    }

    /// <summary>
    /// Runs three stages in order: bulk resolution of asset infos, parallel initialization of all
    /// rows, then lookup of customer asset data. IsLoading is true across all of them and reset in
    /// finally, also on failure or cancellation.
    /// </summary>
    private async Task ResolveMedia(IEnumerable<AssetMediaSyncViewModel> viewModels, CancellationToken cancellation = new CancellationToken())
    {
        // Materialized because all three stages enumerate it.
        var items = viewModels.ToList();
        IsLoading = true;

        try
        {
            await _assetLocator.ResolveAsync(items.Select(o => o.GetAssetInfo()), false, cancellation).ConfigureAwait(false);

            // to ensure responsivity of the view, simply fire each item as it is resolved
            await Task.WhenAll(items.Select(async item => await item.Initialize()).ToArray()).ConfigureAwait(false);

            await LookupMediaAssets(items, cancellation).ConfigureAwait(false); // videos have metadata
        }
        finally
        {
            IsLoading = false;
        }
    }

    /// <summary>
    /// Ignores requests for other panels, empty selections and panels that cannot be edited. If
    /// Init has not loaded rows yet, it loads them first so that duplicates are filtered against
    /// the real contents. InsertAt is resolved against the current row count to get the insertion
    /// index, and the panel flashes before the rows are added.
    /// </summary>
    private async Task CopyAssetsRequestEventHandler(CopyAssetsRequestEventArgs args)
    {
        if (args.Destination == null || !args.Destination.Equals(this.GetDescriptor()))
            return;

        if (args.Selection == null || !args.Selection.Any())
            return;

        if (!CanAddAsset())
            return;

        if (!_hasAssetsLoaded)
        {
            await ReloadAssets(CancellationToken.None);
            _hasAssetsLoaded = true;
        }

        var addedAssets = args.Selection.Select(infoVM => _container.CreateInstance<AssetMediaSyncViewModel>(infoVM)).ToArray();

        var newAssets = FilterMissing(addedAssets).ToArray();

        if (!newAssets.Any())
            return;

        RequestPanelAlert(AlertMode.Flash);

        var itemCount = Items.Count;
        var insertIndex = args.InsertAt.GetEffectivePosition(itemCount);

        await AddAssetRows(newAssets, insertIndex);
    }

    /// <summary>
    /// Re-resolves all rows on the dispatcher when any shown row has the renamed Id, the same check
    /// the constructor's subscription makes.
    /// </summary>
    private async Task AssetNameChangedEventHandler(AssetNameChangedEventEventArgs args)
    {
        if (Items.All(i => i.Id != args.Id))
            return;

        await Dispatcher.InvokeAsync(async () =>
        {
            await ResolveMedia(Items).ConfigureAwait(false);
        });
    }

    /// <summary>
    /// Handles three actions and returns false for any other, or when conditions fail, so the key
    /// can be handled elsewhere. Seeking needs this to be the playing playback panel; Delete needs
    /// an active panel that allows removal.
    /// </summary>
    public override bool Execute(ActionKeys action, HotKey key)
    {
        switch (action)
        {
            case ActionKeys.FastForward:
                if (IsPlaybackPanel && IsPlaying)
                    return ReactiveViewModel.InvokeAsHandled(() => { PlayNext(true); });
                break;

            case ActionKeys.FastRewind:
                if (IsPlaybackPanel && IsPlaying)
                    return ReactiveViewModel.InvokeAsHandled(() => { PlayPrevious(true); });

                break;

            case ActionKeys.Delete:
                if (IsActivePanel && CanRemoveAsset() && PlaylistType.CanEdit)
                    return ReactiveViewModel.InvokeAsHandled(DoRemoveAsset);
                break;
        }

        return false;
    }

    /// <summary>
    /// Saves nothing when the playlist type is read-only or there are no rows; otherwise writes the
    /// current order into the edit.
    /// </summary>
    private Task UpdateMediaOrder()
    {
        if (!PlaylistType.CanEdit)
            return Task.CompletedTask;

        if (Items == null || !Items.Any())
            return Task.CompletedTask;

        return UpdateEditModel();
    }

    /// <summary>
    /// Replaces MediaSources with one StreamMediaSource per row in row order and saves the edit, so
    /// the row order is the stored media order. The command refresh is posted because this can run
    /// off the UI thread.
    /// </summary>
    private Task UpdateEditModel()
    {
        Edit.Data.MediaSources = Items.Select(vm => new StreamMediaSource(vm.GetAssetInfo())).Select(vm => (LanvaLix.Editor.MediaSource)vm).ToList();
        _dispatcher.BeginInvoke(() => this.InvalidateCommand(RemoveAssetCommand));
        return DataAggregator.Edits.Update(new[] { Edit });
    }

    /// <summary>
    /// Fetches customer asset records for the distinct AssetIDs and applies each row's match, or
    /// null. Rows with no record are then looked up as full-game encoding info, applied to every
    /// row. Example: rows A and B where only A has a record: A gets its record and B gets encoding
    /// info.
    /// </summary>
    private async Task LookupMediaAssets(List<AssetMediaSyncViewModel> assetsVm, CancellationToken cancellation)
    {
        if (assetsVm == null || !assetsVm.Any())
            return;

        var assetIds = assetsVm.Select(vm => vm.AssetID).Distinct().ToArray();
        var customerAssets = await DataProvider.Assets.GetAll(assetIds, true, cancellation: cancellation).ConfigureAwait(false);

        assetsVm.ForEach(vm => vm.ApplyDataModel(customerAssets.FirstOrDefault(m => m.AssetId == vm.AssetID)));

        // A cancellation after the first lookup skips the encoding lookup.
        if (cancellation.IsCancellationRequested)
            return;

        var arrayAssetsVm = assetsVm.Where(avm => customerAssets.All(ca => ca.AssetId != avm.AssetID)).ToArray();
        if (arrayAssetsVm.Any())
        {
            assetIds = arrayAssetsVm.Select(vm => vm.AssetID).Distinct().ToArray();
            var fgs = await DataProvider.Common.GetFullGameEncodingInfos(assetIds, cancellation).ConfigureAwait(false);
            assetsVm.ForEach(vm => vm.ApplyFullGameEncodingModel(fgs.FirstOrDefault(m => m.AssetId == vm.AssetID)));
        }
    }

    /// <summary>
    /// MediaSources is read before the base call. If the base accepts the change, rows are reloaded
    /// when MediaSources is null or its asset ids differ from the rows in value or order. Each
    /// asset id is the part of MediaIdentifier before the first ';'. Example: identifiers "a1;x"
    /// and "b2" against rows a1, b2 cause no reload.
    /// </summary>
    protected override bool OnEditChanged(Pelberia.Data.CustomerEditState model)
    {
        var assetids = model.Data.MediaSources;

        if (!base.OnEditChanged(model))
            return false;

        if (assetids == null || assetids.Select(ms => ms.MediaIdentifier.Split(';').FirstOrDefault()).SequenceEqual(Items.Select(i => i.AssetID)) == false)
            ReloadAssets(CancellationToken.None);

        return true;
    }

    /// <summary>
    /// The base call updates PlaybackItem, which is then loaded; autoPlay defaults to true when not
    /// given.
    /// </summary>
    protected override void OnPlaybackSelection(AssetMediaSyncViewModel item, bool initiatedByUser = false, bool forceSelection = false, bool? autoPlay = null)
    {
        base.OnPlaybackSelection(item, initiatedByUser, forceSelection, autoPlay);
        PlayItem(PlaybackItem, initiatedByUser, autoPlay ?? true);
    }

    /// <summary>
    /// Moves the IsPlaying flag from the old content to the new one, touching only rows of this
    /// panel found with ==.
    /// </summary>
    private void MediaPlayerContentChangedEventHandler(MediaPlayerContentChangedEventArgs args)
    {
        if (args.OldContent is AssetMediaSyncViewModel oldAssetMediaSyncViewModel)
        {
            var item = Items.FirstOrDefault(x => x == oldAssetMediaSyncViewModel);
            if (item != null)
                item.IsPlaying = false;
        }

        if (args.NewContent is AssetMediaSyncViewModel newAssetMediaSyncViewModel)
        {
            var item = Items.FirstOrDefault(x => x == newAssetMediaSyncViewModel);
            if (item != null)
                item.IsPlaying = true;
        }
    }

    /// <summary>
    /// Checks that the file exists before asking the application to reveal it; otherwise a message
    /// shows the path that was not found.
    /// </summary>
    private void DoOpenAssetOriginalLocationFolder(AssetMediaSyncViewModel assetMediaSyncViewModel)
    {
        // This will likely only happen in Dev environment where file does not exist
        if (!_pathHelper.FileExists(assetMediaSyncViewModel.Location.Path))
        {
            _dialogService.MessageBox("Failed to locate file", "Cannot find original video file " + assetMediaSyncViewModel.Location.Path);
            return;
        }
        
        AppBroker.Application.RevealFile(assetMediaSyncViewModel.Location.Path);
    }

    /// <summary>
    /// Cancels sync jobs for all rows before Dispose, which also disposes the rows.
    /// </summary>
    public Task Unload()
    {
        _syncJobsRegistry.CancelSyncJobs(Items, false, "Edit unloaded");
        Dispose();
        return Task.CompletedTask;
    }

    #region Drag and Drop

    /// <summary>
    /// Maps the dragged proxy indexes to rows in displayed order; any other drag data type throws
    /// ArgumentException.
    /// </summary>
    ItemsSelectionData<AssetMediaSyncViewModel> IDragDropTarget<ItemsSelectionData<AssetMediaSyncViewModel>>.GetDragData(DragData data)
    {
        if (data is ItemsListDragData itemsData)
            return new ClipsSelectionData<AssetMediaSyncViewModel>(
                itemsData.Indexes.Select(index => ItemsProxy[index]).ToArray(),
                GetDescriptor(),
                true);

        throw new ArgumentException($"Drag data has to be {typeof(ItemsListDragData)}");
    }

    bool IDragDropTarget<ItemsSelectionData<AssetMediaSyncViewModel>>.CanInitiateDragging(InitiateDraggingData data)
        => SelectedItems.Any();

    /// <summary>
    /// Drops from this same panel are always accepted as reorders, even where editing is not
    /// allowed. Drops from elsewhere need CanAddAsset and at least one asset not already present.
    /// </summary>
    bool IDragDropTarget<ItemsSelectionData<AssetMediaSyncViewModel>>.CanAcceptDrop(
        ItemsSelectionData<AssetMediaSyncViewModel>? draggedData,
        DropData? dropData)
    {
        if (draggedData == null || draggedData.IsEmpty)
            return false;

        if (GetDescriptor().Equals(draggedData.SourcePanel))
            return true;

        if (!CanAddAsset())
            return false;

        var missingItems = FilterMissing(draggedData.Items);
        return missingItems.Any();
    }

    async Task IDragDropTarget<ItemsSelectionData<AssetMediaSyncViewModel>>.AcceptDrop(
        DropData? dropData,
        ItemsSelectionData<AssetMediaSyncViewModel>? data)
    {
        var draggedItems = data?.Items;
        if (data == null || dropData == null || draggedItems == null || !draggedItems.Any())
            return;

        var dropPosition = OrderingHelper.GetDropIndex(ItemsProxy, dropData, Items.Count);

        if (GetDescriptor().Equals(data.SourcePanel))
        {
            // reorder or copy within the same panel
            var dropIndex = dropPosition.EffectivePosition;

            // The drop index counts positions before the dragged rows are removed, so each dragged
            // row above it moves it down by one. Example: rows A B C D, dragging A and B to index
            // 3 gives 1, and the list becomes C A B D.
            foreach (var item in draggedItems)
            {
                if (ItemsProxy.IndexOf(item) < dropIndex)
                    --dropIndex;
            }

            ItemsSourceList.Edit(x =>
            {
                x.RemoveMany(draggedItems);
                x.InsertRange(draggedItems, dropIndex);
            });

            await UpdateMediaOrder();
        }
        else
        {
            // Rows from another panel are deduplicated by AssetID and inserted at the drop
            // position.
            await AddAssetRows(FilterMissing(data.Items), dropPosition.EffectivePosition);
        }
    }

    #endregion

    #region Sacs drag and drop

    /// <summary>
    /// SACS game data can be dropped on this panel but never dragged from it.
    /// </summary>
    bool IDragDropTarget<ItemsSelectionData<SacsGameDragDropData>>.CanInitiateDragging(InitiateDraggingData data)
        => false;

    bool IDragDropTarget<ItemsSelectionData<SacsGameDragDropData>>.CanAcceptDrop(
        ItemsSelectionData<SacsGameDragDropData>? draggedData,
        DropData? dropData)
    {
        if (draggedData == null || draggedData.IsEmpty)
            return false;

        return CanAddAsset();
    }

    async Task IDragDropTarget<ItemsSelectionData<SacsGameDragDropData>>.AcceptDrop(
        DropData? dropData,
        ItemsSelectionData<SacsGameDragDropData>? data)
    {
        var draggedItems = data?.Items;
        if (dropData == null || draggedItems == null || !draggedItems.Any())
            return;

        Log.Information("SACS games dropped on Media view");

        // Looks up each game's asset concurrently and creates a row from a lookup holding only its
        // AssetId; duplicates are filtered before insertion.
        var gameAssets = (await Task.WhenAll(data.Items.Select(o => _sacsRepository.GetGameAsset(o.GameId))))
            .Select(o => _container.CreateInstance<AssetMediaSyncViewModel>(new HyperAssetLookup() { AssetID = o.AssetId }))
            .ToArray();

        var dropPosition = OrderingHelper.GetDropIndex(ItemsProxy, dropData, Items.Count);

        await AddAssetRows(FilterMissing(gameAssets), dropPosition.EffectivePosition);
    }

    /// <summary>
    /// Pairs with CanInitiateDragging returning false for this data type.
    /// </summary>
    ItemsSelectionData<SacsGameDragDropData> IDragDropTarget<ItemsSelectionData<SacsGameDragDropData>>.GetDragData(DragData data)
    {
        throw new NotSupportedException();
    }

    #endregion

}
