/*
 * Backs the video assets panel. It mirrors the asset manager's assets into the panel's item list
 * and filters them by the selected folder and the search text. It exposes commands for playing,
 * opening, renaming, converting, uploading, downloading and deleting assets, and for adding and
 * deleting folders. The constructor wires it all up: event subscriptions, selection-driven
 * commands, the folder tree and its service, and the two permanent folders. Each selection change
 * rebuilds the bulk commands over a snapshot of the selected items. Hotkeys reach Execute through
 * the app action service, and refresh reloads folders and assets before restoring the previously
 * selected folder.
 */
using DynamicData;
using DynamicData.Binding;
using ReactiveUI;
using ReactiveUI.SourceGenerators;
using ReactiveUI.Validation.Extensions;
using Serilog;
using Pelberia.Client;
using Pelberia.Client.Controls.Avalonia.DragDrop;
using Pelberia.Client.Media.Core;
using Pelberia.Client.Media.Primitives;
using Pelberia.Client.Skia.Services;
using Pelberia.Data;
using Pelberia.Editor.Infrastructure;
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.Infrastructure.Interfaces;
using Pelberia.Editor.Infrastructure.SourceManager.Mvvm.Interfaces.Services;
using Pelberia.Editor.Infrastructure.SourceManager.Mvvm.Model;
using Pelberia.Editor.Infrastructure.SourceManager.Mvvm.ViewModel;
using Pelberia.Editor.Model;
using Pelberia.Editor.Model.Configuration;
using Pelberia.Editor.Model.Content.Interfaces;
using Pelberia.Editor.Model.Enums;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.Model.Interfaces;
using Pelberia.Editor.Model.Services.Interfaces;
using Pelberia.Editor.Mvvm;
using Pelberia.Editor.Services.Configuration;
using Pelberia.Editor.Services.Interfaces;
using Pelberia.Editor.ViewModel.Abstract;
using Pelberia.Editor.ViewModel.Brokers;
using Pelberia.Editor.ViewModel.Dialogs;
using Pelberia.Editor.ViewModel.DragDrop;
using Pelberia.Editor.ViewModel.Extensions;
using Pelberia.Editor.ViewModel.Interfaces;
using Pelberia.Editor.ViewModel.Panels.Folders;
using Pelberia.Editor.ViewModel.Resources;
using Pelberia.Editor.ViewModel.Tools;
using Pelberia.Editor.ViewModel.ViewModel.Main;
using Pelberia.Editor.ViewModel.ViewModel.Panels.Content;
using LanvaLix.Assets;
using LanvaLix.Sport;
using System;
using System.Collections;
using System.Collections.Immutable;
using System.Windows.Input;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Threading.Tasks;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using DragData = Pelberia.Client.Controls.Avalonia.DragDrop.DragData;

namespace Pelberia.Editor.ViewModel.Panels;

public sealed partial class VideoAssetsPanelViewModel : PanelBaseViewModel<AssetViewModel>,
    IContextMenuProvider, IAppActionTarget, IPaneDescriptor, IDragDropTarget<ItemsSelectionData<AssetMediaSyncViewModel>>,
    IDragDropTarget, IDragDropTarget<FileNamesListData>, IAddMenuProvider
{
    /// <summary>
    /// Random per-instance number, set once in the constructor and sent in every descriptor from
    /// GetDescriptor, so descriptors from this panel instance can be told apart.
    /// </summary>
    private readonly int _id;
    /// <summary>
    /// Holds the root and search folder ids, which IsAssetForSelectedFolder, DoAddNewFolder and
    /// OnRefresh compare against or fall back to.
    /// </summary>
    private readonly FolderViewModelFactory _folderViewModelFactory;
    /// <summary>
    /// Shared placeholder whose can-execute stream yields only false, so it can never run. It
    /// stands in for every bulk command while nothing is selected, and it is the first
    /// ConvertCommand that the CanConvert pipeline watches.
    /// </summary>
    private static readonly ICommand NullCommand = ReactiveCommand.Create(() => { }, Observable.Return(false));
    /// <summary>
    /// Fixed id of the permanent folder registered at the end of the constructor with the name
    /// "Desktop". Selecting it filters to assets that IsAssetInRootFolder reports.
    /// </summary>
    public const string VideoAssetsRootFolderId = "4C4FFA9D-3D06-4AB2-97DA-614193BA26E5";
    /// <summary>
    /// Fixed id of the permanent "Display all Videos" folder. Selecting it turns off folder
    /// filtering, and OnRefresh falls back to it when no folder was selected.
    /// </summary>
    public const string VideoAssetsSearchFolderId = "9EA8518B-AA28-4E55-AB68-0D6ACAD03BBC";

    /// <summary>
    /// Decides whether the delete hotkey removes assets or a folder. Folder selection changes set
    /// it to Folder, and Activate sets Asset or Folder from the item selection. While it stays
    /// None, delete does nothing.
    /// </summary>
    private SelectionType _selectionType = SelectionType.None;

    private readonly IScopeAccessProvider _scopeAccess;

    private readonly IDialogService _dialogService;

    private readonly Mvvm.IMvvmManager _mvvm;

    private readonly IAssetManager _assetManager;

    private readonly IAssetPanesManager _assetPanesManager;

    private readonly IUserContext _userContext;

    private readonly IGamePickerProvider _gamePicker;

    private readonly IFileSystemHelper _fileSystemHelper;

    private readonly IUserConfigurationService _userConfigurationService;
    /// <summary>
    /// Owns the bulk commands built in OnSelectedItemsChanged. The whole set is disposed when the
    /// selection changes again and when the panel is disposed.
    /// </summary>
    private CompositeDisposable? _selectionDisposables;

    private readonly IAppActionService _appActionService;

    /// <summary>
    /// Read from AppBroker on each access rather than stored in a field.
    /// </summary>
    private Pelberia.Editor.ViewModel.Dialogs.IInfoDialogProvider InfoDialogProvider => AppBroker.InfoDialogProvider;
    private readonly IAssetViewModelSharedCommands _assetViewModelSharedCommands;

    public VideoAssetsPanelViewModel(
        PanelPlacement placement,
        AppBroker appBroker,
        InfrastructureBroker infrastructureBroker,
        ContextBroker contextBroker,
        DataBroker dataBroker,
        MediaSyncStatsViewModel mediaSyncStats,
        IAssetManager assetManager,
        IAssetPanesManager assetPanesManager,
        IGamePickerProvider gamePicker,
        PaneHeaderSharedActionsViewModel paneHeaderSharedActions,
        IFileSystemHelper fileSystemHelper,
        ISystemNotificationService systemNotificationService,
        LayoutOptionsViewModel layoutOptions,
        IAssetViewModelSharedCommands assetViewModelSharedCommands,
        IFilterOptionsProviderFactory filterOptionsProviderFactory)
        : base(placement, appBroker, infrastructureBroker)
    {
        _id = Guid.NewGuid().GetHashCode();

        Header = new HeaderViewModel("Video Assets", null);

        // Only the shared commands and the file system helper are null-checked; the other
        // dependencies are stored as given.
        _assetViewModelSharedCommands = assetViewModelSharedCommands ?? throw new ArgumentNullException(nameof(assetViewModelSharedCommands));

        _scopeAccess = contextBroker.ScopeAccess;
        _dialogService = infrastructureBroker.DialogService;
        _mvvm = infrastructureBroker.MvvmManager;
        _assetManager = assetManager;
        _assetPanesManager = assetPanesManager;
        _userContext = contextBroker.UserContext;
        _gamePicker = gamePicker;
        _fileSystemHelper = fileSystemHelper ?? throw new ArgumentNullException(nameof(fileSystemHelper));
        _userConfigurationService = contextBroker.UserConfigurationService;

        _appActionService = appBroker.AppActionService;
        // Registration lets the app action service route hotkeys to Execute.
        _appActionService.Register(this);

        LayoutOptions = layoutOptions;

        FilterOptionsProvider = filterOptionsProviderFactory.ForView(PresentationViewType.VideoAssetPanel);

        // Seeded before the CanConvert pipeline below subscribes, so that pipeline starts from a
        // command that reports false.
        ConvertCommand = NullCommand;

        PaneHeaderSharedActions = paneHeaderSharedActions;

        // True while an item is selected. This is the can-execute stream for Refresh, CreateEdit,
        // PickGame and PlayAsset.
        var filterCmd = this
            .WhenAnyValue(vm => vm.SelectedItem)
            .Select(item => item != null);

        // An edit refresh elsewhere triggers a full reload here (OnRefresh with no items), run on
        // the UI thread.
        EventManager.GetEvent<RefreshEditsEvent>()
            .SubscribeAsync(RefreshEditsEventHandler, ThreadOption.UIThread)
            .DisposeWith(Disposables);

        // Keeps each item's IsPlaying flag in step with whatever the media player loads.
        EventManager.GetEvent<MediaPlayerContentChangedEvent>()
            .Subscribe(MediaPlayerContentChangedEventHandler)
            .DisposeWith(Disposables);

        // Passes the current selection to OnRefresh. A selection of up to ten items refreshes just
        // those items; anything else reloads everything.
        RefreshCommand = ReactiveCommand.CreateFromTask(Refresh, filterCmd)
            .DisposeWith(Disposables);

        CreateEditCommand = ReactiveCommand.CreateFromTask(DoCreateEdit, filterCmd)
            .DisposeWith(Disposables);

        PickGameCommand = ReactiveCommand.CreateFromTask(DoPickGame, filterCmd)
            .DisposeWith(Disposables);

        // Enabled only while exactly one item is selected, because DoEditName renames a single
        // asset.
        EditNameCommand = ReactiveCommand.CreateFromTask(
            DoEditName,
            this.WhenAnyValue(x => x.IsSingleSelectedItem)
            ).DisposeWith(Disposables);

        // Adding is always allowed. Deleting follows CanDeleteFolder, which is re-evaluated
        // whenever the selected folder changes.
        AddNewFolderCommand = new AsyncCommand(DoAddNewFolder, CanAddNewFolder);

        DeleteFolderCommand = new AsyncCommand(DoDeleteFolder, CanDeleteFolder);

        // Recomputes CanOpenAsset after every selection change and every opened-pane change, plus
        // once at start, on the main thread. Only changes get through. For example, one selected
        // item that is already open in the current panel gives false.
        var currentPanelOpenCmd = Observable
            .Merge(
                SelectedItems.CollectionChangedNotificationStream().Select(_ => Unit.Default),
                _assetPanesManager.AssetOpenedChanged.Select(_ => Unit.Default)
            )
            .StartWith(Unit.Default)
            .ObserveOnMainThread(InfrastructureBroker.SchedulerProvider)
            .Select(_ => CanOpenAsset(PanelPlacement.CurrentPanel))
            .DistinctUntilChanged();

        OpenLogCommand = ReactiveCommand.Create(() => { OpenAsset(PanelPlacement.CurrentPanel); }, currentPanelOpenCmd)
            .DisposeWith(Disposables);

        // Takes the asset as its parameter and has no can-execute condition; a null parameter is
        // ignored by the handler.
        OpenAssetOriginalLocationFolderCommand = ReactiveCommand.Create<AssetViewModel>(DoOpenAssetOriginalLocationFolder)
            .DisposeWith(Disposables);


        // A newly created asset is first recorded in the selected folder and then scrolled to. The
        // filter is re-applied last, so that its folder check can already see the new membership.
        _assetManager.AssetCreated.ObserveOnMainThread(InfrastructureBroker.SchedulerProvider)
            .SubscribeAsync(async x =>
            {
                if (FolderService is not null)
                {
                    await FolderService.AddVideoAssetToFolder(x.Model.Id, VideoAssetsFolders.SelectedFolder);
                }

                RaiseScrollIntoView(x, true);
                RefreshItemsInCurrentFolder();
            }
            ).DisposeWith(Disposables);

        // ItemsSourceList mirrors the asset manager's contents for as long as this subscription
        // lives.
        _assetManager.Connect().PopulateIntoSourceList(ItemsSourceList).DisposeWith(Disposables);

        // The search box runs it with its text, which a parameterless ReactiveCommand refuses.
        FilterCommand = _mvvm.CreateCommand(DoFilter);

        // Also gated on having a selected item; DoPlayAsset itself returns early when the asset id
        // is empty.
        PlayAssetCommand = ReactiveCommand.Create(DoPlayAsset, filterCmd).DisposeWith(Disposables);

        // Mirrors whether any capture or upload job is active, which the panel exposes as
        // HasPendingOperation.
        mediaSyncStats.AssetJobStats.WhenAnyValue(vm => vm.HasAnyCaptureOrUploadJobs)
            .ObserveOnMainThread(InfrastructureBroker.SchedulerProvider)
            .Subscribe(hasJobs =>
            {
                HasPendingOperation = hasJobs;
            }).DisposeWith(Disposables);

        // ConvertCommand is replaced on every selection change. Switch drops the old command's
        // stream and follows the new one's CanExecute, starting with its current value, so
        // CanConvert always describes the live command.
        _canConvert = this.WhenAnyValue(x => x.ConvertCommand)
                            .Select(cmd =>
                                cmd.CanExecuteObservable()
                                    .Select(_ => cmd.CanExecute(null))
                                    .StartWith(cmd.CanExecute(null))
                                )
                            .Switch()
                            .ObserveOnMainThread(InfrastructureBroker.SchedulerProvider)
                            .ToProperty(this, x => x.CanConvert, initialValue: false)
                            .DisposeWith(Disposables);

        // Restores grid sorting from user configuration and writes sorting changes back. When
        // nothing is saved, the default is by Date, descending.
        ItemsProxy
            .ConfigureListProxySortingRestorer(contextBroker.UserConfigurationService,
                gridSortOptions => gridSortOptions.VideoAssetsSortDescriptions.OrDefaultIfNullOrEmpty(() =>
                    [
                        new SortDescription(nameof(AssetViewModel.Date), false)
                    ]),
                (gridSortOptions, sorting) => gridSortOptions.VideoAssetsSortDescriptions = sorting,
                infrastructureBroker.SchedulerProvider)
            .DisposeWith(Disposables);

        // A notification button for an asset scrolls to it if it is listed. The Videos panel is
        // brought forward in either case, even when no item matches the id.
        systemNotificationService.RegisterButtonAction("assets",
            assetId =>
            {
                var viewModel = Items.FirstOrDefault(x => x.AssetId == assetId);
                if (viewModel is not null)
                {
                    RaiseScrollIntoView(viewModel, true);
                }

                EventManager.Raise<SelectMainWindowTopRightPanelEvent, SelectMainWindowTopRightPanelEventArgs>(
                    new SelectMainWindowTopRightPanelEventArgs(SelectMainWindowTopRightPanelEventArgs
                        .MainWindowTopRightPanels.Videos));
            });

        // A new folder id switches delete to folder mode and clears the item selection. It also
        // re-evaluates DeleteFolderCommand and re-filters the items. Reselecting a folder with the
        // same id is ignored.
        this.WhenAnyValue(x => x.VideoAssetsFolders.SelectedFolder.Id)
            .DistinctUntilChanged()
            .Subscribe((_) =>
                {
                    _selectionType = SelectionType.Folder;
                    SelectedItem = null;
                    this.InvalidateCommand(DeleteFolderCommand);
                    RefreshItemsInCurrentFolder();
                })
            .DisposeWith(Disposables);

        // WhenAnyValue delivers the current value on subscription, before the folder tree exists,
        // hence the null check. The tree's initial value is set where it is built.
        InfoDialogProvider.WhenAnyValue(x => x.InfoButtonVisibilities)
            .Subscribe(states =>
            {
                if (VideoAssetsFolders != null)
                {
                    VideoAssetsFolders.CanShowInfoDialog = states[InfoDialogKind.VideoAssets];
                }
            })
            .DisposeWith(Disposables);

        // Runs for each folder view model. Its add command selects that folder first, so
        // DoAddNewFolder creates the new folder beneath it. Skip(1) drops the initial name, so
        // only real renames are saved. After saving, the folder is reselected by looking up its id
        // in the tree.
        _folderViewModelFactory = new FolderViewModelFactory(VideoAssetsRootFolderId, VideoAssetsSearchFolderId,
            folderViewModel =>
            {
                folderViewModel.SelectAndExecuteAddNewFolderCommand = ReactiveCommand.Create(() =>
                {
                    VideoAssetsFolders.SelectedFolder = folderViewModel;
                    AddNewFolderCommand.ExecuteIfCan();
                });

                folderViewModel.WhenAnyValue(x => x.Name).Skip(1).SubscribeAsync(async (folderName) =>
                {
                    await FolderService.RenameFolder(folderViewModel.Id, folderName);
                    VideoAssetsFolders.SelectedFolder = VideoAssetsFolders.GetFolder(folderViewModel.Id);
                }).DisposeWith(Disposables);
            });

        // The folder tree shares this panel's folder commands and folder menu, and takes its
        // info-dialog settings from the provider.
        FolderService = new VideoAssetsFolderService(dataBroker.DataProvider, dataBroker.DataAggregator);
        VideoAssetsFolders = new VideoAssetsFoldersViewModel("Video Assets Folders", FolderService,
            _folderViewModelFactory, FoldersMenuItems, new VideoAssetDropHandler())
        {
            AddNewFolderCommand = AddNewFolderCommand,
            DeleteFolderCommand = DeleteFolderCommand,
            ShowInfoDialogCommand = InfoDialogProvider.ShowInfoDialogCommand,
            ShowInfoDialogCommandParameter = InfoDialogKind.VideoAssets,
            CanShowInfoDialog = InfoDialogProvider.CanShow(InfoDialogKind.VideoAssets),
            InfoBubbleProvider = null
        };

        // The tree can request a re-filter, for example after its contents change.
        VideoAssetsFolders.RefreshEditsRequested.Subscribe(_ =>
        {
            RefreshItemsInCurrentFolder();
        }).DisposeWith(Disposables);

        // The permanent folders are registered last, once the tree and service are both wired.
        FolderService.AddPermanentFolder(VideoAssetsRootFolderId, "Desktop");
        FolderService.AddPermanentFolder(VideoAssetsSearchFolderId, "Display all Videos");
    }

    /// <summary>
    /// A null parameter is a no-op. A missing original file shows a message box instead of
    /// revealing the file.
    /// </summary>
    private void DoOpenAssetOriginalLocationFolder(AssetViewModel? assetViewModel)
    {
        if (assetViewModel is null)
        {
            return;
        }

        // Reads the original video path from the asset's local permanent map.
        var filePath = assetViewModel.AssetMap.LocalPermanent.OriginalVideoPath;

        if (!_fileSystemHelper.FileExists(filePath))
        {
            _dialogService.MessageBox("Failed to locate file", $"Cannot find original video file {filePath}");
            return;
        }

        AppBroker.Application.RevealFile(filePath);
    }

    /// <summary>
    /// Opens the create-edit dialog with the selected items and the last-used action and placement
    /// from view options. On cancel nothing changes. On accept, the choices are saved to
    /// configuration before the edit is created.
    /// </summary>
    private async Task DoCreateEdit()
    {
        var createVm = new CreateEditWithSelectionDialogViewModel(
            InfrastructureBroker,
            AppBroker,
            _scopeAccess,
            SelectedItems.Select(x => new SelectableItemViewModel(x, x.Name, x.Date)).ToArray())
        {
            Title = "Create Edit With Selected Videos",
            SelectedCreateAction = _scopeAccess.TryGetStoredSelectionAction(_userConfigurationService.Options.Current.ViewOptions
                .CreateEditWithSelectedAssetAction),
            SelectedPlacement = _userConfigurationService.Options.Current.ViewOptions
                .NewTimelineWithSelectedAssetOpenToPlacement
        };

        var resultViewModel = await _dialogService.NavigateToAsync(createVm);

        if (!resultViewModel.Accepted)
        {
            return;
        }

        _userConfigurationService.Options.Current.Update(x =>
        {
            x.CreateEditWithSelectedAssetAction = resultViewModel.SelectedCreateAction;
            x.NewTimelineWithSelectedAssetOpenToPlacement = resultViewModel.SelectedPlacement;
        });

        await _userConfigurationService.SaveViewOptions();

        // The dialog items wrap the AssetViewModels passed in above, so the cast recovers them.
        // CreateTimeline maps to a team-source edit and CreateCustomEdit to a custom edit; any
        // other action throws ArgumentOutOfRangeException when the reference is built.
        CreateEditAndRequestOpen(resultViewModel.Files.Select(x => (AssetViewModel)x.Item).ToArray(),
            resultViewModel.EditName,
            () => resultViewModel.SelectedCreateAction switch
            {
                CreateEditWithSelectionAction.CreateTimeline => new TeamSourceEditReference(),
                CreateEditWithSelectionAction.CreateCustomEdit => new CustomEditReference(),
                _ => throw new ArgumentOutOfRangeException($"Unhandled {resultViewModel.SelectedCreateAction}")
            },
            resultViewModel.SelectedPlacement);
    }

    /// <summary>
    /// Expects at least one item, since First throws on an empty list. The first item's source
    /// becomes the recording source and playlist type of the whole edit. Nothing opens here;
    /// OpenEditEvent asks its handlers to open the edit at the placement, with autoplay off.
    /// </summary>
    private void CreateEditAndRequestOpen(IReadOnlyList<AssetViewModel> selectedItems, string name,
        Func<AssetEditReferenceBase> createEditReference, PanelPlacement placement)
    {
        var recordingSource = selectedItems.First().Source;
        var assetIds = selectedItems.Select(a => a.AssetId).ToArray();

        var editReference = createEditReference();
        editReference.SportId = _userContext.Current.DefaultSport.Id;
        editReference.Title = name;
        editReference.RecordingSource = recordingSource;
        editReference.AssetIds = assetIds;
        editReference.PlaylistType = new TeamSourceEditPlaylistType(recordingSource);
        EventManager.Raise<OpenEditEvent, OpenEditEventArgs>(new OpenEditEventArgs(editReference,
            new TeamSourceEditFilterReference(name) { AutoPlay = false }, placement));
    }

    /// <summary>
    /// Returns early when there is no selection or the asset id is empty. Otherwise it asks the
    /// player to stream the asset from its start with seeking disabled, passing this panel's
    /// descriptor as the source panel.
    /// </summary>
    private void DoPlayAsset()
    {
        var assetId = SelectedItem?.AssetId;
        var assetName = SelectedItem?.Name;

        if (string.IsNullOrEmpty(assetId))
        {
            return;
        }

        EventManager.GetEvent<MediaPlayerLoadContentEvent>().Publish(
            new MediaPlayerLoadContentEventArgs(StreamPlaybackMode.SeekDisabled, true)
            {
                Content = new StreamMediaPlaybackSource(new HyperAssetLookup
                {
                    AssetID = assetId
                }, assetName),
                SeekMode = new SeekToStart(true),
                PlaylistType = new TeamSourceEditPlaylistType(SelectedItem.Source, true, false, PlaylistOpeningModes.None),
                Panel = GetDescriptor(),
            });
    }

    /// <summary>
    /// Set from the job stats subscription in the constructor; it raises change notification only
    /// when the value differs.
    /// </summary>
    public bool HasPendingOperation
    {
        get;
        private set => this.RaiseAndSetIfChanged(ref field, value);
    }

    /// <summary>
    /// True only for exactly one selected asset that is not already open at the placement. For
    /// example, two selected items, or one already open there, give false.
    /// </summary>
    private bool CanOpenAsset(PanelPlacement placement) =>
        SelectedItems.Count == 1 && !_assetPanesManager.IsOpenedAt(SelectedItems.First().AssetId, placement);

    /// <summary>
    /// Hands the current selection to OnRefresh, which decides between a targeted refresh and a
    /// full reload.
    /// </summary>
    public async Task Refresh()
    {
        await OnRefresh(SelectedItems);
    }

    /// <summary>
    /// The event arguments are ignored; any edit refresh causes a full reload.
    /// </summary>
    private async Task RefreshEditsEventHandler(EditTypeEventArgs arg)
    {
        await OnRefresh();
    }

    /// <summary>
    /// Opens the first selected asset; OpenLogCommand only enables this with exactly one selected.
    /// The pane itself is opened by the OpenAssetPaneEvent handlers.
    /// </summary>
    private void OpenAsset(PanelPlacement placement)
    {
        var viewModel = SelectedItems.FirstOrDefault();
        if (viewModel is null)
        {
            return;
        }

        EventManager.GetEvent<OpenAssetPaneEvent>().Publish(
            new OpenAssetPaneEventArgs(viewModel.AssetId, viewModel.Name, placement));
    }

    /// <summary>
    /// Only stream sources are matched, by asset id; other content kinds leave the flags alone. The
    /// old item is cleared before the new one is set, so if both are the same asset it ends up
    /// playing.
    /// </summary>
    private void MediaPlayerContentChangedEventHandler(MediaPlayerContentChangedEventArgs args)
    {
        if (args.OldContent is StreamMediaPlaybackSource oldStreamMediaPlaybackSource)
        {
            var oldItem = Items.FirstOrDefault(x => x.AssetId == oldStreamMediaPlaybackSource.AssetID);
            if (oldItem != null)
            {
                oldItem.IsPlaying = false;
            }
        }

        if (args.NewContent is StreamMediaPlaybackSource newStreamMediaPlaybackSource)
        {
            var newItem = Items.FirstOrDefault(x => x.AssetId == newStreamMediaPlaybackSource.AssetID);
            if (newItem != null)
            {
                newItem.IsPlaying = true;
            }
        }
    }

    /// <summary>
    /// Activate runs first so the selection type and the active-panel event reflect the new
    /// selection. The items are copied into an array, so each command acts on the selection as it
    /// was at this moment. The previous command set is disposed before the new one is built.
    /// </summary>
    protected override void OnSelectedItemsChanged()
    {
        Activate();

        this.RaisePropertyChanged(nameof(HasSelection));
        var items = SelectedItems.ToArray();

        _selectionDisposables?.Dispose();
        _selectionDisposables = new CompositeDisposable();

        // An empty selection gets NullCommand. Otherwise, each bulk command is enabled only when
        // CanExecuteForAll allows its operation for the snapshot.
        DownloadCommand = items.Length == 0
            ? NullCommand
            : ReactiveCommand.CreateFromTask(() =>
                {
                    return _assetViewModelSharedCommands.DownloadManyAsync(items);
                },
                _assetViewModelSharedCommands.CanExecuteForAll(items,
                    AssetViewModelBulkCanExecute.Download)).DisposeWith(_selectionDisposables);

        ConvertCommand = items.Length == 0
            ? NullCommand
            : ReactiveCommand.CreateFromTask(() =>
                {
                    return _assetViewModelSharedCommands.ConvertManyAsync(items);
                },
                _assetViewModelSharedCommands.CanExecuteForAll(items,
                    AssetViewModelBulkCanExecute.Convert)).DisposeWith(_selectionDisposables);

        SetGameTypeCommand = items.Length == 0
            ? NullCommand
            : ReactiveCommand.CreateFromTask((GameType gameType) =>
                {
                    return _assetViewModelSharedCommands.SetGameTypeManyAsync(items, gameType);
                },
                _assetViewModelSharedCommands.CanExecuteForAll(items,
                    AssetViewModelBulkCanExecute.SetGameType)).DisposeWith(_selectionDisposables);

        UploadCommand = items.Length == 0
            ? NullCommand
            : ReactiveCommand.CreateFromTask(() =>
                {
                    return _assetViewModelSharedCommands.UploadManyAsync(items);
                },
                _assetViewModelSharedCommands.CanExecuteForAll(items,
                    AssetViewModelBulkCanExecute.Upload)).DisposeWith(_selectionDisposables);

        ConvertAndUploadCommand = items.Length == 0
            ? NullCommand
            : ReactiveCommand.CreateFromTask(() =>
                {
                    return _assetViewModelSharedCommands.ConvertAndUploadManyAsync(items);
                },
                _assetViewModelSharedCommands.CanExecuteForAll(items,
                    AssetViewModelBulkCanExecute.ConvertAndUpload)).DisposeWith(_selectionDisposables);

        // Removes the local and cloud copies. AddConfirmation puts the confirm dialog in front of
        // the removal.
        DeleteFromSynergyCommand = items.Length == 0
            ? NullCommand
            : ReactiveCommand.CreateFromTask(() =>
                {
                    return _assetViewModelSharedCommands.DeleteLocalAndCloudManyAsync(items);
                },
                _assetViewModelSharedCommands.CanExecuteForAll(items,
                    AssetViewModelBulkCanExecute.DeleteLocalAndCloud
                    )).AddConfirmation((_) => ConfirmDeleteFromSynergy(items)).DisposeWith(_selectionDisposables);

        UnpickGameCommand = items.Length == 0
            ? NullCommand
            : ReactiveCommand.CreateFromTask(() =>
                {
                    return _assetViewModelSharedCommands.UnpickGameManyAsync(items);
                },
                _assetViewModelSharedCommands.CanExecuteForAll(items,
                    AssetViewModelBulkCanExecute.UnpickGame)).DisposeWith(_selectionDisposables);
    } 

    /// <summary>
    /// Returns whether the action was handled. Every branch requires this to be the active panel,
    /// so an inactive panel returns false. Rename also needs a selection, and other actions go to
    /// TryHandleFKey.
    /// </summary>
    public bool Execute(ActionKeys action, HotKey key)
    {
        return action switch
        {
            ActionKeys.DeleteSelectedClipsOrEdits when IsActivePanel => ExecuteDeleteSelectedAssetsOrFolderIfCan(),
            ActionKeys.AddSelectedClipsToEdit when IsActivePanel => TryHandleAddAssetsToEdit(),
            ActionKeys.EditSelection when IsActivePanel && HasSelection => EditNameCommand.ExecuteIfCan(),
            _ when IsActivePanel => TryHandleFKey(action),
            _ => false
        };
    }

    /// <summary>
    /// Asset mode runs the bulk delete and Folder mode runs folder delete. None returns false, and
    /// any other value throws.
    /// </summary>
    private bool ExecuteDeleteSelectedAssetsOrFolderIfCan()
    {
        return _selectionType switch
        {
            SelectionType.Asset =>
                DeleteFromSynergyCommand.ExecuteIfCan(),
            SelectionType.Folder => DeleteFolderCommand.ExecuteIfCan(),
            SelectionType.None => false,
            _ => throw new ArgumentOutOfRangeException()
        };
    }

    /// <summary>
    /// None returns false. Otherwise the panel manager maps the action to a target custom edit id.
    /// With no target, Reduce yields false; with one, the selection is sent there.
    /// </summary>
    private bool TryHandleFKey(ActionKeys action)
    {
        if (action == ActionKeys.None)
        {
            return false;
        }

        return PanelManager.GetTargetCustomEditIdForHandlingAction(action)
            .Map(editId => CopyAssetsToEditRequest(SelectedItems, editId))
            .Reduce(false);
    }

    /// <summary>
    /// An empty selection returns false. Otherwise the copy request is raised and true is returned
    /// whatever the handlers then do. A null Model gives a lookup with a null asset id.
    /// </summary>
    private bool CopyAssetsToEditRequest(IEnumerable<AssetViewModel> selection, string destinationCustomEditId)
    {
        if (selection is null || !selection.Any())
        {
            return false;
        }

        var args = new CopyAssetsToCustomEditRequestEventArgs(
            selection.Select(x => new HyperAssetLookup { AssetID = x.Model?.AssetId }),
            destinationCustomEditId);

        EventManager.Raise<CopyAssetsToCustomEditRequestEvent, CopyAssetsToCustomEditRequestEventArgs>(args);
        return true;
    }

    /// <summary>
    /// Sends the selection to the target recipient panel for this view type, to be inserted after
    /// all existing entries.
    /// </summary>
    private bool TryHandleAddAssetsToEdit()
    {
        if (IsActivePanel && HasSelection)
        {
            var destinationPanel = PanelManager.TargetRecepientPanel.ForViewType(PresentationViewType.VideoAssetPanel);
            return CopyAssetsRequest(SelectedItems, destinationPanel, InsertPosition.AfterAll);
        }

        return false;
    }

    private bool CopyAssetsRequest(IEnumerable<AssetViewModel> selection, PanelDescriptor destinationPanel,
        InsertPosition insertAt)
    {
        if (selection is null || !selection.Any())
        {
            return false;
        }

        var args = new CopyAssetsRequestEventArgs(
            selection.Select(x => new HyperAssetLookup { AssetID = x.Model?.AssetId }),
            destinationPanel, insertAt);
        EventManager.Raise<CopyAssetsRequestEvent, CopyAssetsRequestEventArgs>(args);
        return true;
    }

    /// <summary>
    /// Builds a new descriptor on each call, always carrying this instance's _id.
    /// </summary>
    public override PanelDescriptor GetDescriptor()
    {
        return new PanelDescriptor(PanelPlacement.VideoAssets) { Id = _id, PlaylistType = new PlaylistType() };
    }

    /// <summary>
    /// The selection is copied before the picker opens, so the chosen game applies to the items
    /// selected when the command started. A null result means cancel. The game is set one item at a
    /// time, so an exception stops the remaining items.
    /// </summary>
    private async Task DoPickGame()
    {
        var selectedItems = SelectedItems.ToArray();

        if (!selectedItems.Any())
        {
            return;
        }

        var game = await _gamePicker.PickGame();

        if (game is null)
        {
            return;
        }

        foreach (var item in selectedItems)
        {
            await _assetViewModelSharedCommands.SetGameAsync(item, game);
        }
    }

    /// <summary>
    /// Returns the user's answer from the confirm dialog; true lets the delete go ahead.
    /// </summary>
    private async Task<bool> ConfirmDeleteFromSynergy(AssetViewModel[] assets)
    {
        return await _dialogService.ConfirmDialogAsync("Synergy Editor", Strings.AssetButtonDeleteWarning, null, false);
    }

    /// <summary>
    /// After the base activation, picks delete mode from the current selection: Asset if any item
    /// is selected, otherwise Folder. It then announces the active panel along with whether it has
    /// a selection.
    /// </summary>
    public override void Activate()
    {
        base.Activate();

        _selectionType = SelectedItems.Any() ? SelectionType.Asset : SelectionType.Folder;

        RaiseActivePanelChangedEvent(HasSelection);
    }

    /// <summary>
    /// The grid's indexes are looked up through ItemsProxy, the view the grid shows, and each asset
    /// becomes a new media-sync view model. Any other drag data type throws ArgumentException.
    /// </summary>
    public ItemsSelectionData<AssetMediaSyncViewModel> GetDragData(DragData? data = null)
    {
        if (data is ItemsListDragData gridData)
        {
            return new ItemsSelectionData<AssetMediaSyncViewModel>(gridData.Indexes.Select((index) => ItemsProxy[index])
                .Select(GetAssetMediaSyncViewModel).ToArray(), PanelDescriptor.None);
        }

        throw new ArgumentException($"Drag data has to be {typeof(ItemsListDragData)}");
    }

    private AssetMediaSyncViewModel GetAssetMediaSyncViewModel(AssetViewModel assetViewModel)
    {
        return DependencyResolver.CreateInstance<AssetMediaSyncViewModel>(new HyperAssetLookup
        {
            AssetID = assetViewModel.AssetId
        });
    }

    /// <summary>
    /// Dragging out needs a selection. Dropped assets are never accepted, so AcceptDrop does
    /// nothing.
    /// </summary>
    public bool CanInitiateDragging(InitiateDraggingData data) => SelectedItems.Any();
    public bool CanAcceptDrop(ItemsSelectionData<AssetMediaSyncViewModel> draggedData, DropData? dropData = null) => false;

    public Task AcceptDrop(DropData dropData, ItemsSelectionData<AssetMediaSyncViewModel> draggedItems) =>
        Task.CompletedTask;

    public ICommand FilterCommand { get; }

    public Pelberia.Controls.IFilterOptionsProvider FilterOptionsProvider { get; }

    /// <summary>
    /// No selected folder, or the search folder, accepts every asset. The root folder uses root
    /// membership, and any other folder uses membership in that folder.
    /// </summary>
    private bool IsAssetForSelectedFolder(AssetViewModel asset)
    {
        if (VideoAssetsFolders.SelectedFolder == null ||
            VideoAssetsFolders.SelectedFolder.Id == _folderViewModelFactory.SearchFolderId)
        {
            return true;
        }

        if (VideoAssetsFolders.SelectedFolder.Id == _folderViewModelFactory.RootFolderId)
        {
            return FolderService.IsAssetInRootFolder(asset.Model.Id);
        }

        return FolderService.IsAssetInFolder(asset.Model.Id, VideoAssetsFolders.SelectedFolder.Id);
    }

    /// <summary>
    /// The folder check runs before the text check. Empty text passes every asset in the folder.
    /// Otherwise the asset passes when AnyWordStartsWith matches its name or its game description;
    /// null values are treated as empty.
    /// </summary>
    protected override Func<AssetViewModel, bool> GetFilter()
    {
        return (asset) =>
        {
            if (!IsAssetForSelectedFolder(asset))
            {
                return false;
            }

            if (string.IsNullOrEmpty(FilterText))
            {
                return true;
            }

            if ((asset.Name ?? string.Empty).AnyWordStartsWith(FilterText))
            {
                return true;
            }

            return (asset.GameDescription ?? string.Empty).AnyWordStartsWith(FilterText);
        };
    }

    /// <summary>
    /// Replaces the filter stored under ItemsProxy with a new one from GetFilter. Folder and text
    /// changes call this so the list is filtered again.
    /// </summary>
    private void RefreshItemsInCurrentFolder()
    {
        ItemsProxy.Filter.AddOrUpdate(ItemsProxy, GetFilter());
    }

    private bool CanAddNewFolder()
    {
        return true;
    }

    /// <summary>
    /// A null name means the dialog was cancelled. The new folder goes under the selected folder,
    /// or under the root when none is selected. Its ancestors are then expanded, if the tree
    /// already holds it, so that it is visible.
    /// </summary>
    private async Task DoAddNewFolder()
    {
        var name = await _dialogService.OpenEnterFolderNameDialogAsync(AddFolderDialogTitle, true);

        if (name is null)
        {
            return;
        }

        var folderId = VideoAssetsFolders.SelectedFolder?.Id ?? _folderViewModelFactory.RootFolderId;
        var newFolderRecordId = await FolderService.AddVideoAssetsFolder(name, folderId);
        VideoAssetsFolders
            .GetFolder(newFolderRecordId)
            ?.ExpandAllParents();
    }

    /// <summary>
    /// False when no folder is selected; otherwise the folder's own CanDelete decides.
    /// </summary>
    private bool CanDeleteFolder()
    {
        return VideoAssetsFolders.SelectedFolder?.CanDelete ?? false;
    }

    /// <summary>
    /// Returns when no folder model id is selected or the user declines. The parent is captured
    /// before deletion and selected only if the delete succeeds.
    /// </summary>
    private async Task DoDeleteFolder()
    {
        var folderId = VideoAssetsFolders.GetSelectedFolderModelId();
        if (folderId is null)
        {
            return;
        }

        var result = await _dialogService.ConfirmDialogAsync(Strings.DeleteFolderConfirmTitle,
            Strings.DeleteFolderConfirmMessage, null, true);
        if (!result)
        {
            return;
        }

        await WithBusy(async () =>
        {
            var parent = VideoAssetsFolders.SelectedFolder.Parent;
            var isFolderDeleted = await FolderService.DeleteVideoAssetFolder(folderId);
            if (isFolderDeleted)
            {
                VideoAssetsFolders.SelectedFolder = parent.Value;
            }
        });
    }

    /// <summary>
    /// The folder load runs through the dispatcher.
    /// </summary>
    private async Task LoadFolders()
    {
        await Dispatcher.InvokeAsync(async () => { await FolderService.LoadVideoAssetsFolders(); });
    }

    /// <summary>
    /// Unauthorized scope clears the list and stops. A missing, empty or over-ten selection
    /// triggers a full reload; otherwise only those items refresh (3 selected refresh 3, 11 reload
    /// all). The previous folder, or the search folder, is reselected afterwards. IsLoading is
    /// cleared in finally even when loading throws.
    /// </summary>
    private async Task OnRefresh(IEnumerable<AssetViewModel>? itemsToRefresh = null)
    {
        if (!_scopeAccess.IsAuthorized)
        {
            ItemsSourceList.Clear();
            return;
        }

        Dispatcher.BeginInvoke(() => this.IsLoading = true);
        try
        {
            SendStatusUpdate("Loading Video Assets...", null);
            var oldSelectedFolderId = VideoAssetsFolders.SelectedFolder?.Id;

            await LoadFolders();
            if (itemsToRefresh is null || itemsToRefresh.IsEmpty() || itemsToRefresh.Count() > 10)
            {
                await _assetManager.ReloadAsync(availableOnly: false);
            }
            else
            {
                await _assetManager.RefreshAsync(itemsToRefresh);
            }

            Dispatcher.BeginInvoke(() =>
            {
                VideoAssetsFolders.SelectedFolder = VideoAssetsFolders.GetFolder(oldSelectedFolderId ?? _folderViewModelFactory.SearchFolderId);
            });

            OnRefreshCompleted();
        }
        finally
        {
            Dispatcher.BeginInvoke(() => this.IsLoading = false);
        }
    }

    /// <summary>
    /// Refreshes scope-dependent state on the dispatcher once loading ends.
    /// </summary>
    private void OnRefreshCompleted()
    {
        Dispatcher.BeginInvoke(() =>
        {
            this.RaisePropertyChanged(nameof(CanManageEdits));
            PaneHeaderSharedActions.RefreshCommands();
        });
    }

    /// <summary>
    /// This panel offers no file-name drag data.
    /// </summary>
    FileNamesListData? IDragDropTarget<FileNamesListData>.GetDragData(DragData? data) => null;

    // Like dragged assets, dropped files are not taken by this panel.
    bool IDragDropTarget<FileNamesListData>.CanAcceptDrop(FileNamesListData draggedData, DropData? dropData) => false;

    Task IDragDropTarget<FileNamesListData>.AcceptDrop(DropData dropData, FileNamesListData draggedItems) =>
        Task.CompletedTask;

    /// <summary>
    /// Checks the single-selection rule again, because it may be reached without going through the
    /// command's guard. A null name means cancel; otherwise the new name is set on the view model.
    /// </summary>
    private async Task DoEditName()
    {
        if (!IsSingleSelectedItem)
        {
            return;
        }

        var vm = SelectedItems.First();

        var newName = await _dialogService.OpenEnterEditNameDialogAsync("Edit Name", vm.Name, true);

        if (newName != null)
        {
            vm.Name = newName;
        }
    }

    public bool CanManageEdits => _scopeAccess.ManageSourceEdits;

    /// <summary>
    /// False until the helper exists and has a value.
    /// </summary>
    public bool CanConvert => _canConvert?.Value ?? false;

    /// <summary>
    /// Enumerating builds the whole menu, so this reflects the current selection and command
    /// states.
    /// </summary>
    public bool CanShowMenu => this.MenuItems.Any();

    public override bool CanUserClose => false;

    public override bool IsHeaderBarVisible => false;

    public override bool IsHiddenInTabStrip => true;

    public override bool ShouldStopPlaybackOnDeactivated => true;

    /// <summary>
    /// Rebuilt on each enumeration. With a selection, it offers create edit, rename, the game items
    /// each command allows, bulk download and transfer, refresh, open log and delete. Upload
    /// appears only when Convert cannot run; Convert and Convert and Upload appear only when it
    /// can. Without a selection, it shows the folder menu.
    /// </summary>
    public IEnumerable<ContextMenuItemViewModel> MenuItems
    {
        get
        {
            if (SelectedItems.Any())
            {
                yield return new ContextMenuItemViewModel(Strings.CreateEditWithSelectedAssetsMenu,
                    CreateEditCommand);
                yield return ContextMenuItemViewModel.Splitter;

                yield return new ContextMenuItemViewModel("Edit...", EditNameCommand,
                    hotKey: AppBroker.AppActionService.TryGetHotkeyForAppAction(ActionKeys.EditSelection))
                {
                    IconResourceName = "Edit"
                };

                if (PickGameCommand.CanExecute(null))
                {
                    yield return new ContextMenuItemViewModel(Strings.AddGameMenu, PickGameCommand);
                }

                if (UnpickGameCommand.CanExecute(null))
                {
                    yield return new ContextMenuItemViewModel("Remove Game", UnpickGameCommand);
                }

                if (SetGameTypeCommand.CanExecute(null))
                {
                    // A submenu with one entry per listed game type, each running
                    // SetGameTypeCommand with its own type.
                    yield return new ContextMenuItemViewModel("Change Type", null, new[]
                    {
                        CreateContextMenuFromGameType(GameType.Basketball),
                        CreateContextMenuFromGameType(GameType.Hockey),
                        CreateContextMenuFromGameType(GameType.Soccer),
                        CreateContextMenuFromGameType(GameType.UnknownFilmRoom)
                    });
                }

                yield return ContextMenuItemViewModel.Splitter;

                yield return new ContextMenuItemViewModel("Download", DownloadCommand)
                {
                    IconResourceName = "CloudDownload"
                };

                if (ConvertCommand.CanExecute(null))
                {
                    yield return new ContextMenuItemViewModel("Convert", ConvertCommand);
                }

                if (!ConvertCommand.CanExecute(null))
                {
                    yield return new ContextMenuItemViewModel("Upload", UploadCommand)
                    {
                        IconResourceName = "CloudUpload"
                    };
                }

                if (ConvertCommand.CanExecute(null))
                {
                    yield return new ContextMenuItemViewModel("Convert and Upload", ConvertAndUploadCommand)
                    {
                        IconResourceName = "CloudUpload"
                    };
                }

                yield return ContextMenuItemViewModel.Splitter;

                yield return new ContextMenuItemViewModel("Refresh", RefreshCommand);
                yield return new ContextMenuItemViewModel("Open Log", OpenLogCommand);

                yield return ContextMenuItemViewModel.Splitter;

                yield return new ContextMenuItemViewModel("Delete", DeleteFromSynergyCommand,
                    hotKey: _appActionService.TryGetHotkeyForAppAction(ActionKeys.DeleteSelectedClipsOrEdits))
                {
                    IconResourceName = "TrashBin"
                };
            }
            else
            {
                foreach (var item in FoldersMenuItems)
                {
                    yield return item;
                }
            }
        }
    }

    /// <summary>
    /// Shared with the folder tree and with MenuItems when nothing is selected.
    /// </summary>
    private IEnumerable<ContextMenuItemViewModel> FoldersMenuItems
    {
        get
        {
            yield return new ContextMenuItemViewModel("New Folder", AddNewFolderCommand);
            yield return ContextMenuItemViewModel.Splitter;

            yield return new ContextMenuItemViewModel("Delete", DeleteFolderCommand,
                hotKey: _appActionService.TryGetHotkeyForAppAction(ActionKeys.DeleteSelectedClipsOrEdits))
            {
                IconResourceName = "TrashBin"
            };
        }
    }

    /// <summary>
    /// Passes the game type as the command parameter that SetGameTypeManyAsync receives.
    /// </summary>
    private ContextMenuItemViewModel CreateContextMenuFromGameType(GameType gameType)
    {
        return new ContextMenuItemViewModel(gameType.GetHumanReadableString(), SetGameTypeCommand, gameType);
    }

    /// <summary>
    /// The add menu offers only edit creation from the selection; CreateEditCommand is enabled only
    /// while an item is selected.
    /// </summary>
    public IEnumerable<ContextMenuItemViewModel> AddMenuItems
    {
        get
        {
            yield return new ContextMenuItemViewModel(Strings.CreateEditWithSelectedAssetsMenu, CreateEditCommand);
        }
    }

    public PaneHeaderSharedActionsViewModel PaneHeaderSharedActions { get; }

    public IVideoAssetsFolderService FolderService { get; }

    public LayoutOptionsViewModel LayoutOptions { get; }

    private readonly ObservableAsPropertyHelper<bool> _canConvert;

    /// <summary>
    /// Reactive so the constructor's WhenAnyValue chains on the selected folder see the tree once
    /// it is assigned.
    /// </summary>
    [Reactive]
    public partial VideoAssetsFoldersViewModel VideoAssetsFolders { get; set; }

    public ICommand RefreshCommand { get; }

    /// <summary>
    /// The bulk commands are reactive properties because each selection change replaces them, and
    /// bindings and the CanConvert pipeline must follow the replacement.
    /// </summary>
    [Reactive]
    public partial ICommand DownloadCommand { get; private set; }

    [Reactive]
    public partial ICommand ConvertCommand { get; private set; }

    [Reactive]
    public partial ICommand SetGameTypeCommand { get; private set; }

    [Reactive]
    public partial ICommand UploadCommand { get; private set; }

    [Reactive]
    public partial ICommand ConvertAndUploadCommand { get; private set; }

    public ICommand CreateEditCommand { get; }

    [Reactive]
    public partial ICommand DeleteLocalCommand { get; private set; }

    [Reactive]
    public partial ICommand DeleteFromSynergyCommand { get; private set; }

    public ICommand OpenLogCommand { get; }

    public ICommand PickGameCommand { get; }

    [Reactive]
    public partial ICommand UnpickGameCommand { get; private set; }

    public ICommand PlayAssetCommand { get; }

    public ICommand AddNewFolderCommand { get; }

    public IDelegateCommand DeleteFolderCommand { get; }

    public ReactiveCommand<Unit, Unit> EditNameCommand { get; }

    public ReactiveCommand<AssetViewModel, Unit> OpenAssetOriginalLocationFolderCommand { get; private set; }

    private string AddFolderDialogTitle => "Add Videos Folder";

    public override HeaderViewModel Header { get; }

    /// <summary>
    /// The current selection command set is disposed here because it is not held in the base
    /// Disposables.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        _selectionDisposables?.Dispose();
        _selectionDisposables = null;

        base.Dispose(disposing);
    }

    /// <summary>
    /// Which kind of target the delete hotkey acts on; None means nothing has set it yet.
    /// </summary>
    private enum SelectionType
    {
        None = 0,
        Asset = 1,
        Folder = 2,
    }
}
