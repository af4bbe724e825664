/*
 * Hosts one open edit as a dockable pane that can switch between several content views of that
 * edit: playlist, timeline, sequencer, matrix and media. Init resolves the edit through the
 * content management service and subscribes to edit changes, duration events and hotkey changes.
 * SetupViews then builds the view options and picks the starting one. Assigning View starts a
 * reactive pipeline that initializes the view, initializing the default view first when it is a
 * different one, and then publishes activation events. Edit, PlaylistType and the default and
 * recipient content view models are shared state that the command predicates, the context menu
 * builder and the header updates all read. Closing runs the base confirmation, then the auto-save
 * and publish prompts, raises CloseEditEvent and calls Unload, which detaches the PanelManager
 * handlers and unloads the initialized views.
 */
using Pelberia.Client;
using Pelberia.Client.Controls.ShotChart.ViewModels;
using Pelberia.Client.Skia.Services;
using Pelberia.Client.Telemetry;
using Pelberia.Data;
using Pelberia.Data.Commands;
using Pelberia.Data.Queries;
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.Infrastructure.SourceManager.Mvvm.Interfaces.Services;
using Pelberia.Editor.Infrastructure.SourceManager.Mvvm.Model;
using Pelberia.Editor.Infrastructure.SourceManager.Mvvm.Services.LiveCapture;
using Pelberia.Editor.Model;
using Pelberia.Editor.Model.Configuration;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.Model.Extensions;
using Pelberia.Editor.Model.Interfaces;
using Pelberia.Editor.Model.Services.Interfaces;
using Pelberia.Editor.Model.Tagging;
using Pelberia.Editor.Mvvm;
using Pelberia.Editor.Services;
using Pelberia.Editor.Services.Interfaces;
using Pelberia.Editor.ViewModel.Abstract;
using Pelberia.Editor.ViewModel.Brokers;
using Pelberia.Editor.ViewModel.Dialogs;
using Pelberia.Editor.ViewModel.Extensions;
using Pelberia.Editor.ViewModel.Interfaces;
using Pelberia.Editor.ViewModel.Interfaces.Dialog;
using Pelberia.Editor.ViewModel.Panels.Parts;
using Pelberia.Editor.ViewModel.Panels.Timeline;
using Pelberia.Editor.ViewModel.Resources;
using Pelberia.Editor.ViewModel.Services.HotKeys;
using Pelberia.Editor.ViewModel.Services.MediaUploadBatchClose;
using Pelberia.Editor.ViewModel.Services.TempEditAutoSaving;
using Pelberia.Editor.ViewModel.Telemetry;
using Pelberia.Editor.ViewModel.ViewModel.Main;
using Pelberia.Editor.ViewModel.ViewModel.Panels.Abstract;
using Pelberia.Editor.ViewModel.ViewModel.Panels.Content;
using DynamicData;
using DynamicData.Alias;
using DynamicData.Kernel;
using Microsoft.Extensions.DependencyInjection;
using ReactiveUI;
using Serilog;
using Pelberia.Editor.Infrastructure.Composition;
using Pelberia.Editor.Infrastructure.Extensions;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows.Input;
using LanvaLix.Editor;

namespace Pelberia.Editor.ViewModel.Panels
{
    public class DynamicPaneViewModel : PanelBaseViewModel, IDockableViewModel
    {
        /// <summary>
        /// Fallback id used before the edit has loaded: Unload reports it as unloaded and the
        /// undocked dialog is created with it when Edit has no stored id.
        /// </summary>
        private readonly string _openingEditId;
        private readonly IContentManagementService _contentManagementService;
        private readonly IScopeAccessProvider _scopeAccess;
        private readonly IDialogService _dialogService;
        /// <summary>
        /// When it has a value it wins over both the saved view type and the type preferred for the
        /// edit type in ResolveDefaultView.
        /// </summary>
        private readonly PresentationViewType? _defaultView;
        private readonly IDependencyInjectionContainer _container;
        private readonly IMvvmManager _mvvmManager;
        private readonly IPaneService _paneService;
        private readonly IMediaPlayerCurrentItemService _mediaPlayerCurrentItemService;
        private readonly ILiveCaptureStateService _liveCaptureStateService;
        private readonly IAppActionService _appActionService;
        private readonly IDefaultViewTypeRepository _defaultViewTypeRepository;
        private readonly IAutoSavedEditRegistry _autoSavedEditRegistry;
        private readonly IFnHotKeyManager _fnHotKeyManager;
        private readonly IEditMediaUploadReminder _mediaUploadReminder;
        private readonly IMediaUploadBatchCloseConfirmation _mediaUploadBatchCloseConfirmation;
        private readonly ITeamSitePublishService _teamSitePublishService;
        private readonly IReportDataService _boxScoreDataService;
        private readonly LayoutOptionsViewModel _layoutOptions;
        private readonly IDataAggregator _dataAggregator;
        private readonly IDataProvider _dataProvider;
        private readonly IUserContext _userContext;
        private PlaylistType _playlistType;
        /// <summary>
        /// Set by EditDeletedEventHandler. Closing then answers the auto-save question with a fixed
        /// result and skips the republish and upload prompts.
        /// </summary>
        private bool _isEditDeleted;
        /// <summary>
        /// Set at the end of FailedToInitializeView. HandleClosing then skips every save and
        /// publish confirmation for this pane.
        /// </summary>
        private bool _isFailedToInitialize;
        /// <summary>
        /// Once set, GetContextMenuItems yields nothing, so the pane offers no menu items after
        /// disposal.
        /// </summary>
        private bool _isDisposed;
        /// <summary>
        /// Set as the first step of Unload. Init checks it before and after its long awaits, so a
        /// pane closed while loading reports failure instead of marking itself initialized.
        /// </summary>
        private bool _unloading;
        private ulong? _duration;
        private CustomerEditState _edit;
        private bool _hasLiveCaptures;
        private bool _hasPlayingClip;
        private ActionKeys _functionKey;
        private PaneContentOption _view;
        /// <summary>
        /// Content of the first view option flagged IsDefault in SetupViews. The save, save-as and
        /// treat-as-saved commands only run when it implements the matching action interface.
        /// </summary>
        private IDockPaneContentViewModel _defaultContentViewModel;
        /// <summary>
        /// Set by SetupViews and cleared after the first view finishes initializing, so autoplay is
        /// tried at most once per setup. It is also cleared when no view can be resolved.
        /// </summary>
        private bool _tryAutoPlayOnOpen;
        /// <summary>
        /// Starts as the default content and is replaced in RaiseActivationEvents whenever a view
        /// flagged IsRecipient activates. RecepientPanel is derived from it.
        /// </summary>
        private IDockPaneContentViewModel _recepientContentViewModel;
        private bool _isInitialized;

        /// <summary>
        /// Read from the header, not the edit data, so it reflects the title passed to the last
        /// UpdateHeader call.
        /// </summary>
        public string EditTitle => Header.Title;

        public string EditId => Edit?.Data.Id;

        public bool IsInitialized
        {
            get => _isInitialized;
            private set => this.RaiseAndSetIfChanged(ref _isInitialized, value);
        }

        private bool _isDefaultRecipient;

        public bool IsDefaultRecipient
        {
            get => _isDefaultRecipient;
            private set => this.RaiseAndSetIfChanged(ref _isDefaultRecipient, value);
        }

        private void SetParentDialog(DialogViewModel parent)
        {
            ParentDialog = parent;
        }

        /// <summary>
        /// Null while no edit is loaded. Init and the close telemetry turn that case into
        /// "unknown".
        /// </summary>
        public EditType? EditType => Edit?.Data.EditType;

        public ulong? Duration
        {
            get => _duration;
            set => this.RaiseAndSetIfChanged(ref _duration, value);
        }

        public CustomerEditState Edit
        {
            get => _edit;
            set => this.RaiseAndSetIfChanged(ref _edit, value);
        }

        /// <summary>
        /// Set from the constructor and replaced with the undocked dialog in OnPaneStateChanged.
        /// Each content view receives the value current at the time it is created.
        /// </summary>
        public DialogViewModel ParentDialog { get; private set; }

        /// <summary>
        /// Passed on to the playlist content view and carried in every CloseEditEvent this pane
        /// raises.
        /// </summary>
        public bool CacheOnly { get; }

        /// <summary>
        /// Becomes true only on the first Activate that finds an initialized view. The fade-out
        /// alert request is therefore sent once, and the flag travels with the close events.
        /// </summary>
        public bool Activated { get; private set; }

        public bool HasLiveCaptures
        {
            get => _hasLiveCaptures;
            private set => this.RaiseAndSetIfChanged(ref _hasLiveCaptures, value);
        }

        public bool HasPlayingClip
        {
            get => _hasPlayingClip;
            private set => this.RaiseAndSetIfChanged(ref _hasPlayingClip, value);
        }

        public PlaylistType PlaylistType
        {
            get => _playlistType;
            private set => this.RaiseAndSetIfChanged(ref _playlistType, value);
        }

        public ActionKeys FunctionKey
        {
            get => _functionKey;
            set => this.RaiseAndSetIfChanged(ref _functionKey, value);
        }

        public PaneContentOption View
        {
            get => _view;

            set
            {
                // The early return on the same instance keeps a repeated assignment from
                // reselecting the pane and rewriting the stored default view type.
                if (ReferenceEquals(_view, value))
                {
                    return;
                }

                this.RaiseAndSetIfChanged(ref _view, value);

                // Assigning null clears the selection without persisting anything, so the
                // repository keeps the last real view type.
                if (_view is null)
                {
                    return;
                }

                // The pane service learns the selection and the type is stored as this pane's
                // default. ResolveDefaultView loads it back when it restores the saved type.
                _paneService.Select(PanelId.ToString(), value.ViewType);
                _defaultViewTypeRepository.SaveDefaultViewType(this);
            }
        }

        public override IEnumerable<ContextMenuItemViewModel> ContextMenuItems
        {
            get
            {
                // The groups below emit splitters unconditionally, so a group whose conditions are
                // all false leaves splitters next to each other. The list is materialized and
                // handed to RemoveRedundantSplitters before it is returned.
                var items = GetContextMenuItems().ToList();
                ContextMenuItemViewModel.RemoveRedundantSplitters(items);
                return items;
            }
        }

        private IEnumerable<ContextMenuItemViewModel> GetContextMenuItems()
        {
            // A disposed pane returns an empty sequence, not even Close.
            if (_isDisposed)
            {
                yield break;
            }

            if (Edit?.Data != null)
            {
                // Edit-specific items appear only once the current view has finished initializing.
                // While the view loads, the menu holds just the trailing splitter and Close.
                if (View?.IsInitialized ?? false)
                {
                    var content = View.Content;
                    if (content is TimelineContentViewViewModel timelineContent)
                    {
                        // Both timeline marker items also need CanEdit, so read-only or
                        // shared-as-viewer edits never show them even when the timeline supports
                        // segments or bookmarks.
                        if (timelineContent.TimelinePanel.Timeline.CanHaveSegments && CanEdit)
                        {
                            yield return new ContextMenuItemViewModel("Add Segment", timelineContent.TimelinePanel.AddNewSegmentCommand)
                            {
                                HotKey = _appActionService.TryGetHotkeyForAppAction(ActionKeys.AlternateColorMarker)
                            };
                        }

                        if (timelineContent.TimelinePanel.Timeline.CanHaveBookmarks && CanEdit)
                        {
                            yield return new ContextMenuItemViewModel("Add Bookmark", timelineContent.TimelinePanel.AddNewBookmarkCommand)
                            {
                                HotKey = _appActionService.TryGetHotkeyForAppAction(ActionKeys.AlternateImageMarker)
                            };
                        }
                    }

                    yield return ContextMenuItemViewModel.Splitter;

                    // Two items can carry the label "Save", but their predicates exclude each
                    // other. CanSaveEdit needs a transient playlist and an empty id, while
                    // CanTreatAsSaved needs a non-transient playlist with an id registered for
                    // auto-save, so at most one of them is shown.
                    if (CanSaveEdit(Edit.Data))
                    {
                        yield return new ContextMenuItemViewModel("Save", SaveEditCommand);
                    }

                    if (CanTreatAsSaved(Edit?.Data))
                    {
                        yield return new ContextMenuItemViewModel("Save", TreatAsSavedCommand);
                    }

                    if (CanSaveAsCustomEdit(Edit.Data))
                    {
                        yield return new ContextMenuItemViewModel("Save As Custom Edit", SaveAsCustomEditCommand);
                    }

                    if (CanDuplicateEdit(Edit.Data))
                    {
                        yield return new ContextMenuItemViewModel("Duplicate", DuplicateEditCommand);
                    }

                    yield return ContextMenuItemViewModel.Splitter;

                    // "Set Target" is listed for any custom, non-snapshot edit. Whether it runs is
                    // decided by SetAsDestinationCommand's own predicate, which also rejects a
                    // pane that is already the target.
                    if (IsPossibleDestination(Edit.Data))
                    {
                        yield return new ContextMenuItemViewModel("Set Target", SetAsDestinationCommand);
                    }

                    // The hotkey submenu is built from the manager's current assignments each time
                    // the menu is read.
                    if (IsCustomEdit(Edit.Data))
                    {
                        yield return GetSetOrRemoveFnHotKeysMenuItem();
                    }

                    yield return ContextMenuItemViewModel.Splitter;

                    // Share and Create Link share the CanShare gate. The share command's own
                    // predicate also requires the current user to own the edit or hold read-write
                    // sharing, so the item can be listed while its command reports it cannot run.
                    if (CanShare(Edit))
                    {
                        yield return new ContextMenuItemViewModel(Strings.ShareMenu, SendEditViaSynergyCommand);
                    }

                    if (CanShare(Edit))
                    {
                        yield return new ContextMenuItemViewModel(Strings.CreateLinkMenu, SendEditViaEmailCommand);
                    }

                    if (EditType == LanvaLix.Editor.EditType.TeamSourceEdit)
                    {
                        // The Team Site submenu appears when either command can run. Each child
                        // item keeps its own command, so the other child shows as unavailable.
                        if (TeamSitePublishCommand.CanExecute(null) || TeamSiteUnpublishCommand.CanExecute(null))
                        {
                            yield return new ContextMenuItemViewModel("Team Site", null,
                                [
                                    new ContextMenuItemViewModel("Publish", TeamSitePublishCommand),
                                    new ContextMenuItemViewModel("Unpublish", TeamSiteUnpublishCommand),
                                ]);
                        }
                    }
                    
                    // The Print submenu's children come from GetPrintContextMenuItems. The parent
                    // item itself has no command.
                    if (CanPrintEdit(Edit.Data))
                    {
                        yield return new ContextMenuItemViewModel("Print", null, GetPrintContextMenuItems())
                        {
                            IconResourceName = "Print"
                        };
                    }

                    if (CanImportEditXml(Edit.Data))
                    {
                        yield return new ContextMenuItemViewModel(Strings.ImportMenu, ImportEditXmlCommand);
                    }

                    if (CanExportEdit(Edit.Data))
                    {
                        yield return new ContextMenuItemViewModel(Strings.ExportMenu, ExportEditCommand)
                        {
                            HotKey = _appActionService.TryGetHotkeyForAppAction(ActionKeys.ExportGroup)
                        };
                    }
                }
            }

            // The splitter and Close are returned whenever the pane is not disposed, including
            // before the edit or view has loaded.
            yield return ContextMenuItemViewModel.Splitter;

            yield return new ContextMenuItemViewModel("Close", CloseByUserCommand);
        }

        private IEnumerable<ContextMenuItemViewModel> GetPrintContextMenuItems()
        {
            // User tags are always offered. Box score and shot chart are listed only when the
            // report data service finds the matching stats for the edit. The shot chart command
            // also needs the current view to be an IShotChartPanel.
            if (_boxScoreDataService.HasBoxScoreStats(Edit?.Data))
            {
                yield return new ContextMenuItemViewModel(Strings.BoxScoreMenu, PrintBoxScoreCommand);
            }

            yield return new ContextMenuItemViewModel(Strings.UserTagsMenu, PrintUserTagsCommand);

            if (_boxScoreDataService.HasShotChartStats(Edit?.Data))
            {
                yield return new ContextMenuItemViewModel(Strings.ShotChartMenu, PrintShotChartCommand);
            }
        }

        public ICommand DuplicateEditCommand { get; private set; }

        public IDelegateCommand TeamSitePublishCommand { get; }

        public IDelegateCommand TeamSiteUnpublishCommand { get; }

        public IDelegateCommand SaveEditCommand { get; private set; }

        public IDelegateCommand TreatAsSavedCommand { get; private set; }

        public IDelegateCommand SaveAsCustomEditCommand { get; private set; }

        public IDelegateCommand SendEditViaEmailCommand { get; private set; }

        public IDelegateCommand SendEditViaSynergyCommand { get; private set; }

        public IDelegateCommand ImportEditXmlCommand { get; private set; }

        public IDelegateCommand ExportEditCommand { get; private set; }

        public IDelegateCommand PrintBoxScoreCommand { get; private set; }

        public IDelegateCommand PrintUserTagsCommand { get; private set; }

        public IDelegateCommand PrintShotChartCommand { get; private set; }

        public IDelegateCommand SetAsDestinationCommand { get; }
        public IDelegateCommand<ActionKeys> SetOrRemoveFnHotKeyCommand { get; }

        public IDelegateCommand DockCommand { get; }

        public IDelegateCommand UndockCommand { get; }

        protected bool HasExportEditsPermission => _scopeAccess.SendToLocalMachine;

        protected bool HasShareEditPermission => _scopeAccess.EditsSharing;

        /// <summary>
        /// Null until some content view has become the recipient. It is compared against
        /// PanelManager's target in several places.
        /// </summary>
        public PanelDescriptor RecepientPanel => _recepientContentViewModel?.GetDescriptor();

        public UnresolvedAssetsViewModel UnresolvedAssetsViewModel { get; }

        /// <summary>
        /// Returning null removes title editing for composite playlists and for edits the user
        /// cannot change. The CanEdit subscription in the constructor raises a change on this
        /// property so bindings re-read it.
        /// </summary>
        public override ReactiveCommand<string, System.Reactive.Unit> TitleChangedCommand
            => PlaylistType.IsComposite || !CanEdit ? null : base.TitleChangedCommand;

        /// <summary>
        /// A null PlaylistType counts as not editable. For example, an editable playlist type on an
        /// edit shared read-only with the current user still gives false.
        /// </summary>
        public bool CanEdit => (PlaylistType?.CanEdit ?? false) && !IsReadOnlyForCurrentUser;

        private bool IsReadOnlyForCurrentUser
        {
            get
            {
                // With no edit loaded the pane is treated as read-only.
                if (Edit == null || Edit.IsSharedAsReadOnlyFor(_userContext.Current.UserId))
                {
                    return true;
                }

                // Team source edits are read-only for users without the ManageSourceEdits scope,
                // even when the playlist type allows editing.
                return Edit.Data.EditType == LanvaLix.Editor.EditType.TeamSourceEdit && !_scopeAccess.ManageSourceEdits;
            }
        }

        /// <summary>
        /// No share icon is shown until the pane is initialized and the edit has an owner id. After
        /// that, the share status is resolved for the current user.
        /// </summary>
        public override string IconResourceName =>
            IsInitialized && !string.IsNullOrEmpty(Edit?.Data.User?.Id)
                ? ResolveIconResourceName(Edit.GetShareStatusFor(_userContext.Current.UserId), IsReadOnlyForCurrentUser)
                : null;

        public override string IconToolTip =>
            IsInitialized && !string.IsNullOrEmpty(Edit?.Data.User?.Id)
                ? ResolveIconToolTip(Edit.GetShareStatusFor(_userContext.Current.UserId), IsReadOnlyForCurrentUser)
                : null;

        /// <summary>
        /// The guard on None only applies when the pane is read-only. For example, None with
        /// read-only gives the locked icon, None on an editable edit falls to the default arm and
        /// shows no icon, and SharedReadWrite gives "Share".
        /// </summary>
        internal static string ResolveIconResourceName(ShareStatus shareStatus, bool isReadOnlyForCurrentUser) => shareStatus switch
        {
            ShareStatus.None when isReadOnlyForCurrentUser => "LockLockedFilled",
            ShareStatus.SharingReadWrite or ShareStatus.SharingReadOnly => "ShareFilled",
            ShareStatus.SharedReadOnly => "LockLockedFilled",
            ShareStatus.SharedReadWrite => "Share",
            _ => null
        };

        /// <summary>
        /// The tooltip follows the same cases as the icon, but it splits the two "Sharing" states
        /// that share an icon into separate texts for editors and viewers.
        /// </summary>
        internal static string ResolveIconToolTip(ShareStatus shareStatus, bool isReadOnlyForCurrentUser) => shareStatus switch
        {
            ShareStatus.None when isReadOnlyForCurrentUser => "Read-Only",
            ShareStatus.SharingReadWrite => "You are sharing for Editors",
            ShareStatus.SharingReadOnly => "You are sharing for Viewers only",
            ShareStatus.SharedReadOnly => "Shared with you as Read-Only",
            ShareStatus.SharedReadWrite => "Shared with you with full access",
            _ => null
        };

        /// <summary>
        /// Both indicators are computed properties, so changes to the edit, share state or
        /// initialization must raise them by hand through this method.
        /// </summary>
        private void RaiseShareIndicatorPropertiesChanged()
        {
            this.RaisePropertyChanged(nameof(IconResourceName));
            this.RaisePropertyChanged(nameof(IconToolTip));
        }

        /// <summary>
        /// Filled once in SetupViews on the dispatcher. The placement, recipient, refresh and
        /// tagging handlers iterate it.
        /// </summary>
        public ObservableCollection<PaneContentOption> Views { get; } = [];

        public DynamicPaneViewModel(
            Pelberia.Editor.Model.Events.PanelPlacement placement,
            PlaylistType playlistType,
            string title,
            bool cacheOnly,
            DialogViewModel parentDialog,
            PresentationViewType? defaultView,
            string openingEditId,
            AppBroker appBroker,
            InfrastructureBroker infrastructureBroker,
            ContextBroker contextBroker,
            DataBroker dataBroker,
            IDependencyInjectionContainer container,
            IMediaPlayerCurrentItemService mediaPlayerCurrentItemService,
            IContentManagementService contentManagement,
            IPaneService paneService,
            ILiveCaptureStateService liveCaptureStateService,
            IDefaultViewTypeRepository defaultViewTypeRepository,
            IAutoSavedEditRegistry autoSavedEditRegistry,
            IFnHotKeyManager fnHotKeyManager,
            IAssetManager assetManager,
            IEditMediaUploadReminder mediaUploadReminder,
            IMediaUploadBatchCloseConfirmation mediaUploadBatchCloseConfirmation,
            ITeamSitePublishService teamSitePublishService,
            IReportDataService boxScoreDataService,
            LayoutOptionsViewModel layoutOptions)
            : base(placement, appBroker, infrastructureBroker)
        {
            _scopeAccess = contextBroker.ScopeAccess;
            _openingEditId = openingEditId;
            // Some services are null-checked while others, and those read from the brokers, are
            // stored as given.
            _contentManagementService = contentManagement ?? throw new ArgumentNullException(nameof(contentManagement));
            _dialogService = infrastructureBroker.DialogService;
            _container = container ?? throw new ArgumentNullException(nameof(container));
            _mvvmManager = infrastructureBroker.MvvmManager;
            _paneService = paneService ?? throw new ArgumentNullException(nameof(paneService));
            _mediaPlayerCurrentItemService = mediaPlayerCurrentItemService ?? throw new ArgumentNullException(nameof(mediaPlayerCurrentItemService));
            _appActionService = appBroker.AppActionService;
            _defaultViewTypeRepository = defaultViewTypeRepository;
            _autoSavedEditRegistry = autoSavedEditRegistry ?? throw new ArgumentNullException(nameof(autoSavedEditRegistry));
            _fnHotKeyManager = fnHotKeyManager;
            _liveCaptureStateService = liveCaptureStateService;
            _mediaUploadReminder = mediaUploadReminder;
            _mediaUploadBatchCloseConfirmation = mediaUploadBatchCloseConfirmation ?? throw new ArgumentNullException(nameof(mediaUploadBatchCloseConfirmation));
            _teamSitePublishService = teamSitePublishService;
            _boxScoreDataService = boxScoreDataService;
            _layoutOptions = layoutOptions;

            _dataAggregator = dataBroker.DataAggregator;
            _dataProvider = dataBroker.DataProvider;
            var schedulerProvider = infrastructureBroker.SchedulerProvider;

            _userContext = contextBroker.UserContext;

            // PlaylistType is assigned before the header is set up because the header flags come
            // from it. A transient type gets the "*" prefix and italics, and a composite type gets
            // a title tooltip.
            PlaylistType = playlistType;

            Header.Title = title;
            Header.TitleToolTip = PlaylistType.IsComposite ? "Some ToolTip" : null;
            Header.PreTitle = playlistType.IsTransient ? "*" : null;
            Header.IsItalic = playlistType.IsTransient;
            Header.IsAutoTooltipCompositionEnabled = true;

            ParentDialog = parentDialog;
            _defaultView = defaultView;

            CacheOnly = cacheOnly;

            _container = container ?? throw new ArgumentNullException(nameof(container));

            // Created through the container and disposed with the pane. Its HasUnresolvedAsset
            // value drives the title error indicator through HandleHasUnresolvedAsset.
            UnresolvedAssetsViewModel = _container.CreateInstance<UnresolvedAssetsViewModel>().DisposeWith(Disposables);

            // Each non-null View selection is initialized, and Concat queues them so one
            // initialization finishes before the next starts. For example, opening a custom edit
            // straight into Matrix first initializes the default Playlist view with its flag set
            // to true, then Matrix with false.
            this.WhenAnyValue(x => x.View)
                .Where(option => option is not null)
                .SelectAsync(async option =>
                {
                    if (_defaultContentViewModel is not null)
                    {
                        var defaultView = Views.FirstOrDefault(o => ReferenceEquals(o.Content, _defaultContentViewModel));
                        // The default view is skipped when it is already initialized or is itself
                        // the selected option, so it is never initialized twice by this step.
                        if (defaultView is not null && !defaultView.IsInitialized && !ReferenceEquals(defaultView, option))
                        {
                            await defaultView.Initialize(EventManager, _autoSavedEditRegistry, true);
                        }
                    }

                    await option.Initialize(EventManager, _autoSavedEditRegistry, false);

                    // The view's autoplay runs on the dispatcher, and the flag is cleared after it
                    // so later view switches do not autoplay again.
                    if (_tryAutoPlayOnOpen)
                    {
                        await Dispatcher.InvokeAsync(option.Content.TryAutoPlay).ConfigureAwait(false);
                        _tryAutoPlayOnOpen = false;
                    }
                })
                .SubscribeOn(schedulerProvider.TaskPool)
                .Concat()
                .SubscribeOn(schedulerProvider.TaskPool)
                .ObserveOnMainThread(InfrastructureBroker.SchedulerProvider)
                .Subscribe(
                    _ =>
                    {
                        // Runs on the main thread after each view initializes, so the menu and the
                        // active-panel event reflect the view that just loaded.
                        RaiseActivationEvents();
                    },
                    ex => Dispatcher.InvokeAsync(async () =>
                    {
                        await FailedToInitializeView(ex);
                        await CloseCommand.ExecuteAsync();
                    }))
                .DisposeWith(Disposables);

            // The read-only flag on the playlist type depends on the edit id, the current user and
            // the ManageSourceEdits scope, so it is recomputed whenever any of them changes.
            this.WhenAnyValue(x => x.Edit.Data.Id, x => x._userContext.Current.UserId, x => x._scopeAccess.ManageSourceEdits)
                .Subscribe(a => SyncPlaylistTypeIsReadOnlyProperty())
                .DisposeWith(Disposables);

            // Each predicate reads Edit when it is evaluated, not when the command is built. The
            // Edit subscription below invalidates most of these commands when the edit is
            // replaced.
            SendEditViaEmailCommand = new AsyncCommand(DoShareViaEmail, () => CanSendEditViaEmail(Edit));
            SendEditViaSynergyCommand = _mvvmManager.CreateCommand(DoShareViaSynergy, () => CanSendEditViaSynergy(Edit));
            ImportEditXmlCommand = _mvvmManager.CreateCommand(DoImportEditXml, () => CanImportEditXml(Edit?.Data));
            ExportEditCommand = _mvvmManager.CreateCommand(DoExportEdit, () => CanExportEdit(Edit?.Data));
            PrintBoxScoreCommand = _mvvmManager.CreateCommand(DoPrintBoxScore, () => CanPrintEditBoxScore(Edit?.Data));
            PrintUserTagsCommand = _mvvmManager.CreateCommand(DoPrintUserTags, () => CanPrintEdit(Edit?.Data));
            PrintShotChartCommand = _mvvmManager.CreateCommand(DoPrintShotChart, () => CanPrintShotChart(Edit?.Data));
            SetAsDestinationCommand = _mvvmManager.CreateCommand(() => DoSetAsDestination(RecepientPanel), () => CanSetAsDestination(Edit?.Data));
            SetOrRemoveFnHotKeyCommand = _mvvmManager.CreateCommand<ActionKeys>(DoSetOrRemoveFnHotKey, CanSetOrRemoveFnHotKey);
            DuplicateEditCommand = _mvvmManager.CreateCommand(DoDuplicateEdit, () => CanDuplicateEdit(Edit?.Data));
            TeamSitePublishCommand = new AsyncCommand(DoTeamSitePublish, CanTeamSitePublish);
            TeamSiteUnpublishCommand = new AsyncCommand(DoTeamSiteUnpublish, CanTeamSiteUnpublish);
            // The three save commands also depend on _defaultContentViewModel, which stays null
            // until SetupViews, so they report false until the views exist.
            SaveAsCustomEditCommand = _mvvmManager.CreateCommand(DoSaveAsCustomEdit, () => CanSaveAsCustomEdit(Edit?.Data) && _defaultContentViewModel is ITimelineDockPaneActionContentViewModel);
            SaveEditCommand = _mvvmManager.CreateCommand(async () => await DoSaveEdit(), () => CanSaveEdit(Edit?.Data) && _defaultContentViewModel is IDockPaneActionContentViewModel);
            TreatAsSavedCommand = _mvvmManager.CreateCommand(DoTreatAsSavedEdit, () => CanTreatAsSaved(Edit?.Data) && _defaultContentViewModel is IDockPaneActionContentViewModel);
            UndockCommand = _mvvmManager.CreateCommand(Undock, CanUndock);
            DockCommand = _mvvmManager.CreateCommand(Dock);

            // Event subscriptions go into Disposables so they end with the pane. The UI-thread
            // options move the handlers onto the dispatcher.
            Disposables.Add(EventManager.GetEvent<CreateContentRowEvent>().SubscribeAsync(CreateContentRowEventHandler, ThreadOption.UIThread));
            Disposables.Add(EventManager.GetEvent<AddTagEvent>().SubscribeAsync(AddTagEventHandler, ThreadOption.UIThread));
            Disposables.Add(EventManager.GetEvent<RefreshEditContentsEvent>().SubscribeAsync(RefreshEditContentsEventHandler, ThreadOption.UIThread));
            Disposables.Add(EventManager.GetEvent<EditDeletedEvent>().Subscribe(EditDeletedEventHandler, ThreadOption.UIThread));
            // Playback changes arrive off the UI thread and are moved to the main thread before the
            // playing state is recomputed.
            Disposables.Add(_mediaPlayerCurrentItemService.MediaPlayerContent
                .ObserveOnMainThread(InfrastructureBroker.SchedulerProvider)
                .Subscribe(_ => UpdateHasPlayingClip(View)));
            // These two handlers run on the thread that raised the event, not on the UI thread.
            Disposables.Add(EventManager.GetEvent<AutoSavedEditRegistrationChangedEvent>().Subscribe(AutoSavedEditRegistrationChangedEventHandler, ThreadOption.PublisherThread));
            Disposables.Add(EventManager.GetEvent<EditViewChangedEvent>().Subscribe(EditIdChangedEventHandler, ThreadOption.PublisherThread));

            // These are plain .NET events, not kept in Disposables. Unload detaches them.
            PanelManager.DefaultRecepientPanelChanged += OnDefaultRecepientPanelChanged;
            PanelManager.PanelAlertRequested += OnPanelAlertRequested;
            PanelManager.EditsChanged += OnEditsChanged;

            // Every content view, initialized or not, follows the pane's placement.
            this.WhenAnyValue(x => x.Placement)
                .Subscribe(newPlacement =>
                {
                    foreach (var view in Views)
                    {
                        view.Content.Placement = newPlacement;
                    }
                })
                .DisposeWith(Disposables);

            this.WhenAnyValue(x => x.View)
                .Where(view => view is not null)
                .Subscribe(UpdateHasPlayingClip)
                .DisposeWith(Disposables);

            // Replacing Edit refreshes the id, the menu, the command states, the live capture flag
            // and the share indicators together, because all of them are computed from the edit.
            this.WhenAnyValue(x => x.Edit)
                .Subscribe(edit =>
                {
                    this.RaisePropertyChanged(nameof(EditId));
                    this.RaisePropertyChanged(nameof(ContextMenuItems));

                    this.InvalidateCommands(
                    [
                        SendEditViaEmailCommand, 
                        SendEditViaSynergyCommand,
                        ExportEditCommand,
                        SaveAsCustomEditCommand,
                        SaveEditCommand,
                        SetAsDestinationCommand
                    ]);

                    UndockCommand.RaiseCanExecuteChanged();

                    HasLiveCaptures = CheckForLiveCaptures(Edit?.Data);

                    RaiseShareIndicatorPropertiesChanged();
                })
                .DisposeWith(Disposables);

            // The post-title shows the temp marker and, in Playlist view, the duration, so it is
            // recomputed whenever any of these inputs changes.
            this.WhenAnyValue(vm => vm.Duration, vm => vm.PlaylistType, vm => vm.PlaylistType.IsTransient, vm => vm.View)
                .Subscribe(a => UpdatePostTitle())
                .DisposeWith(Disposables);

            this.WhenAnyValue(vm => vm.IsDocked)
                .Subscribe(_ => UndockCommand.RaiseCanExecuteChanged())
                .DisposeWith(Disposables);

            // The pane service's undock of this pane moves it into a window of its own.
            Observable.FromEvent<Pelberia.Editor.Services.PanelState>(h => _paneService.PaneStateChanged += h, h => _paneService.PaneStateChanged -= h)
                .Subscribe(OnPaneStateChanged)
                .DisposeWith(Disposables);

            // Ensures the live capture indicator is updated when live captures are started or stopped while the edit is open.
            _liveCaptureStateService.StateChanged
                .StartWith(new List<LiveCaptureTask>())
                .Select(x => Edit?.Data.ContainsLiveCapture(x) ?? false)
                .ObserveOnMainThread(InfrastructureBroker.SchedulerProvider)
                .Subscribe(a => HasLiveCaptures = CheckForLiveCaptures(Edit?.Data, a)).DisposeWith(Disposables);

            // The title indicator follows the unresolved-assets state for the whole life of the
            // pane.
            this.WhenAnyValue(x => x.UnresolvedAssetsViewModel.HasUnresolvedAsset)
                .Subscribe(HandleHasUnresolvedAsset)
                .DisposeWith(Disposables);

            this.WhenAnyValue(x => x.CanEdit)
                .Subscribe(_ =>
                {
                    this.RaisePropertyChanged(nameof(TitleChangedCommand));
                })
                .DisposeWith(Disposables);

            // Both share indicators depend on these three values, so any change to them makes the
            // bindings re-read the icon and tooltip.
            this.WhenAnyValue(x => x.CanEdit, x => x.IsInitialized, x => x.Edit)
                .Subscribe(_ =>
                {
                    RaiseShareIndicatorPropertiesChanged();
                })
                .DisposeWith(Disposables);

            // The initial post-title is set here because the subscriptions above may not fire
            // before the header is first shown.
            UpdatePostTitle();
        }

        /// <summary>
        /// The flag is written onto the PlaylistType instance, which the content views also receive
        /// at creation. CanEdit is then raised because it reads the same read-only state.
        /// </summary>
        private void SyncPlaylistTypeIsReadOnlyProperty()
        {
            if (PlaylistType != null)
            {
                PlaylistType.IsReadOnly = IsReadOnlyForCurrentUser;
            }

            this.RaisePropertyChanged(nameof(CanEdit));
        }

        private void OnEditsChanged()
        {
            UndockCommand.RaiseCanExecuteChanged();
        }

        private void HandleHasUnresolvedAsset(bool value)
        {
            // Both header fields are cleared together when no asset is missing, so the indicator
            // never shows a tooltip without its icon.
            Header.TitleIndicatorToolTip = value ? "Includes unavailable video" : null;
            Header.TitleIndicatorIconResourceName = value ? "ErrorIndicatorFilled" : null;
        }

        public override PanelDescriptor GetDescriptor()
        {
            // Null when no view is selected or its content is missing. Callers such as Activate
            // dereference the result.
            return View?.Content?.GetDescriptor();
        }

        private void UpdateHasPlayingClip(PaneContentOption view)
        {
            // With no content to ask, the pane reports that nothing is playing.
            if (view?.Content == null)
            {
                HasPlayingClip = false;
                return;
            }

            var editDescriptor = view.Content.GetDescriptor();
            // Asks PanelManager whether the player's active edit matches this view's descriptor.
            // This method runs for each player content change and each view switch.
            HasPlayingClip = PanelManager.IsPlayingActiveEdit(editDescriptor);
        }

        protected override async Task DoTitleChangedAsync(string title)
        {
            // A null title or an unchanged one writes nothing to storage.
            if (title == null || Edit.Data.Title == title)
            {
                return;
            }

            // A clone with ids kept is changed and sent to the aggregator. Edit itself picks up
            // the new title later, through the EditChanges subscription set up in Init.
            var edit = (CustomerEditState)Edit.Clone(resetIds: false);
            edit.Data.Title = title;
            await _dataAggregator.Edits.Update(edit);
        }

        private void UpdatePostTitle()
        {
            var identifiers = new List<string>();

            // Both a transient playlist and an edit registered for auto-save count as temp edits
            // for the marker.
            var isTransient = PlaylistType?.IsTransient ?? false;
            var isRegisteredToBeAutoSaved = EditId != null && _autoSavedEditRegistry.IsRegistered(EditId);
            if (isTransient || isRegisteredToBeAutoSaved)
            {
                identifiers.Add(global::Pelberia.Editor.Model.Constants.CommonTexts.TempEdit);
            }

            if (View?.ViewType == PresentationViewType.Playlist)
            {
                // When the renderer returns null, for example with no duration yet, the
                // not-available text is shown instead.
                identifiers.Add(CommonDataRendererHelper.TimeSpanRenderer(Duration, CultureInfo.CurrentCulture, true, null, DurationDecimalPlaces.One)?.ToString() ?? global::Pelberia.Editor.Model.Constants.CommonTexts.NotAvailable);
            }

            // For example, a temp edit in Playlist view gets both parts joined by a comma inside
            // parentheses. A saved edit in Timeline view gets an empty post-title.
            Header.PostTitle = identifiers.Any() ? "(" + string.Join(", ", identifiers) + ")" : string.Empty;
        }

        private void OnDefaultRecepientPanelChanged(object sender, EventArgs args)
        {
            // The event can come from any thread. Invoke blocks until the recipient flag, the
            // command and each content view's recipient marker have been updated on the
            // dispatcher.
            Dispatcher.Invoke(() =>
            {
                IsDefaultRecipient = PanelManager.TargetRecepientPanel.Equals(RecepientPanel);
                this.InvalidateCommands(SetAsDestinationCommand);
                this.RaisePropertyChanged(nameof(ContextMenuItems));

                foreach (var view in Views)
                {
                    view.Content.IsPartOfDefaultRecepient = IsDefaultRecipient;
                }
            });
        }

        public async Task<bool> Init(EditReferenceBase editRef, EditFilterReference editFilterRef)
        {
            using var activity = OpenTelemetryClient.Instance.StartActivity(Keys.Activities.Edit.Init);
            activity?.SetTag(Keys.Properties.PanelPlacement, Placement);
            try
            {
                // Resolving gives the edit state and its clips. A null result ends Init with
                // false, and the pane stays uninitialized.
                var editData = await _contentManagementService.Resolve(editRef).ConfigureAwait(false);

                if (editData is null)
                {
                    activity?.SetStatus(ActivityStatusCode.Error, "No edit data");
                    return false;
                }

                Edit = editData.Item1;
                activity?.SetTag(Keys.Properties.EditId, EditId);
                activity?.SetTag(Keys.Properties.EditType, EditType.HasValue ? EditType.Value : "unknown");
                activity?.SetTag(Keys.Properties.EditCacheOnly, CacheOnly);
                activity?.SetTag(Keys.Properties.EditPlaylistTypeIsReadOnly, PlaylistType.IsReadOnly);
                activity?.SetTag(Keys.Properties.EditPlaylistTypeIsTransient, PlaylistType.IsTransient);
                activity?.SetTag(Keys.Properties.EditPlaylistTypeIsSnapshot, PlaylistType.IsSnapshot);
                activity?.SetTag(Keys.Properties.EditPlaylistTypeIsComposite, PlaylistType.IsComposite);
                activity?.SetTag(Keys.Properties.EditPlaylistTypeIsCreatedFromMatrix, PlaylistType.IsCreatedFromMatrix);
                activity?.SetTag(Keys.Properties.EditReferenceType, editRef.GetType());
                activity?.SetTag(Keys.Properties.EditCacheOnly, CacheOnly);

                // A non-transient edit already active at the same placement is refused. Transient
                // edits can be opened in more than one pane.
                if (!PlaylistType.IsTransient && PanelManager.HasActiveEdit(EditId, Placement))
                {
                    activity?.SetStatus(ActivityStatusCode.Error, "Edit is already active");
                    return false;
                }

                if (_unloading)
                {
                    activity?.SetStatus(ActivityStatusCode.Error, "Edit is unloading");
                    return false;
                }

                // Other components are told which edit this placement shows. An unsaved edit is
                // identified by its transient id.
                EventManager.Raise<EditViewChangedEvent, EditViewChangedEventArgs>(new EditViewChangedEventArgs(Placement, View?.ViewType ?? PresentationViewType.NotKnown, EditType.Value)
                {
                    EditId = EditId ?? Edit.TransientId.ToString(),
                    PlaylistType = PlaylistType,
                });

                // The id is passed as a function so the tracker sees an id that is assigned later.
                // Its callback marks the edit dirty in the auto-save registry under the transient
                // id, the current id and the title.
                new EditWriteTracker(_dataAggregator, () => EditId, () =>
                {
                    _autoSavedEditRegistry.SetDirty(Edit.TransientId, EditId, Edit.Data.Title);
                }).DisposeWith(Disposables);

                // Only changes equal to the resolved edit are applied. Edit.Update reports whether
                // anything changed, and only then are the header, menu, live capture flag and
                // read-only flag refreshed. The share indicators are refreshed for every change.
                _dataAggregator.EditChanges.Where(m => m.Equals(editData.Item1)).Subscribe(model =>
                {
                    // Don't apply unwanted changes on the object!
                    if (Edit.Update(model))
                    {
                        UpdateHeader(model.Data.Title);
                        this.RaisePropertyChanged(nameof(ContextMenuItems));
                        HasLiveCaptures = CheckForLiveCaptures(Edit.Data);
                        SyncPlaylistTypeIsReadOnlyProperty();
                    }

                    RaiseShareIndicatorPropertiesChanged();
                }).DisposeWith(Disposables);

                // CanProcessTotalDurationChange filters the events so only durations reported for
                // this edit's transient id update Duration.
                EventManager.GetEvent<TotalDurationChangedEvent>().Subscribe(OnTotalDurationChanged, ThreadOption.UIThread, null, CanProcessTotalDurationChange).DisposeWith(Disposables);

                // Hotkey changes for this edit's id rebuild the header, so the function key label
                // follows assignments made from other panes.
                _fnHotKeyManager.Connect().Where(x => x.CustomerEditId == EditId).Subscribe(x =>
                {
                    UpdateHeader(Header.Title);
                }).DisposeWith(Disposables);

                // An automatic function key is requested before the header is built. UpdateHeader
                // then reads the key back from the manager.
                FunctionKey = AssignFKey();

                UpdateHeader(Header.Title);

                // The views need Edit and the subscriptions above in place. The unresolved-assets
                // check runs after them on the ids of the edit's assets.
                await SetupViews(editData.Item1, editData.Item2, editFilterRef, editRef).ConfigureAwait(false);

                await UnresolvedAssetsViewModel.Init(Edit.Data.GetAssets().Select(a => a.AssetID).ToArray());

                // The pane may have been closed during the awaits above. In that case Init returns
                // false before marking itself initialized.
                if (_unloading)
                {
                    activity?.SetStatus(ActivityStatusCode.Error, "Edit is unloading");
                    return false;
                }

                activity?.SetStatus(ActivityStatusCode.Ok);

                // Set only after both unloading checks pass. The share icon and tooltip stay
                // hidden until this point.
                IsInitialized = true;

                // A stored edit goes to the top of File > Open Recents.
                if (TryGetRecentlyOpenItem() is { HasValue: true } recentlyOpenItem)
                {
                    EventManager.Raise<AddRecentlyOpenedItemEvent, RecentlyOpenedItemEventArgs>(new RecentlyOpenedItemEventArgs(recentlyOpenItem.Value));
                }

                return true;
            }
            catch (Exception ex)
            {
                // The failure dialog is started without waiting for it, and Init returns false.
                activity?.EnrichFromException(ex, "Init failed");
                FailedToInitializeView(ex).Forget(e => Log.Error(e, "Failed")); // Do not wait
            }

            return false;
        }

        private void UpdateHeader(string editTitle)
        {
            // The key is always read back from the hotkey manager, so a value set on FunctionKey
            // beforehand is overwritten.
            FunctionKey = _fnHotKeyManager.GetHotKey(EditId);
            var isRegisteredToBeAutoSaved = EditId != null && _autoSavedEditRegistry.IsRegistered(EditId);
            var isTransient = PlaylistType.IsTransient || isRegisteredToBeAutoSaved;
            // Transient playlists never show a function key even when one is assigned. A saved
            // edit that is registered for auto-save shows both the key's name and the "*" prefix.
            var functionKeyText = !PlaylistType.IsTransient && FunctionKey != ActionKeys.None ? $"{FunctionKey}" : string.Empty;
            Header.FKey = functionKeyText;
            Header.PreTitle = isTransient ? "*" : null;
            Header.Title = editTitle;
            Header.IsItalic = isTransient;
            UpdatePostTitle();
            this.RaisePropertyChanged(nameof(EditTitle));
        }

        private void EditIdChangedEventHandler(EditViewChangedEventArgs args)
        {
            // A view that saves the edit (a temp edit's Playlist auto-save) works on its own copy; the pane's edit,
            // which its other views open from, takes the saved id as well.
            if (args is EditIdChangedEventArgs && args.Placement == Placement && Edit?.Data.Id == null)
            {
                Edit.Data.Id = args.EditId;
                this.RaisePropertyChanged(nameof(EditId));
            }
        }

        private void AutoSavedEditRegistrationChangedEventHandler(AutoSavedEditRegistrationEventArgs args)
        {
            // Unsaved edits have no id to match, so registration changes never affect their
            // header.
            if (EditId == null)
            {
                return;
            }

            if (Edit?.Data != null && EditId == args.EditId)
            {
                UpdateHeader(Edit.Data.Title);
                // CanEdit is raised as well because the header state and the command predicates
                // both depend on the registration.
                this.RaisePropertyChanged(nameof(CanEdit));
            }
        }

        public void Unload()
        {
            _unloading = true;

            // The count includes this pane, so the automatic hotkey is released only when this is
            // the last pane holding the edit.
            if (PanelManager.OpeningOrActiveEditCountFor(EditId) <= 1 && !string.IsNullOrEmpty(EditId))
            {
                _fnHotKeyManager.TryRemoveAutomaticHotKey(EditId);
            }

            PanelManager.DefaultRecepientPanelChanged -= OnDefaultRecepientPanelChanged;
            PanelManager.PanelAlertRequested -= OnPanelAlertRequested;
            PanelManager.EditsChanged -= OnEditsChanged;

            // If this pane was the target recipient, PanelManager is told to clear it.
            PanelManager.ClearTargetRecepientPanel(RecepientPanel);

            // Unloading is reported under both the stored id, or the opening id before load, and
            // the transient id. RaiseEditUnloaded skips empty ids.
            RaiseEditUnloaded(Edit?.Data?.Id ?? _openingEditId);

            RaiseEditUnloaded(Edit?.TransientId.ToString());

            // A view still initializing is cancelled before the contents are unloaded; a view never
            // initialized has no edit loaded, so only the initialized ones are unloaded.
            View?.CancelInitialization(true);

            // Only initialized views are unloaded.
            Views.Where(v => v.IsInitialized).ForEach(v => v.Content.Unload());

            base.Dispose();

            // The menu is raised last so that bindings rebuild it from the disposed state.
            this.RaisePropertyChanged(nameof(ContextMenuItems));
        }

        private void RaiseEditUnloaded(string editId)
        {
            // Empty ids raise nothing, which covers a pane closed before any edit was resolved.
            if (string.IsNullOrEmpty(editId))
            {
                return;
            }

            EventManager.Raise<EditViewChangedEvent, EditViewChangedEventArgs>(new EditViewChangedEventArgs(Placement, PresentationViewType.NotKnown, EditType)
            {
                IsUnloaded = true,
                EditId = editId,
                PlaylistType = PlaylistType,
            });
        }

        public bool CanProcessTotalDurationChange(TotalDurationChangedEventArgs args)
        {
            // Used as the filter for TotalDurationChangedEvent in Init, matching on the transient
            // id so unsaved edits are handled too.
            return args.EditTransientId == _edit.TransientId;
        }

        public void OnTotalDurationChanged(TotalDurationChangedEventArgs args)
        {
            Duration = args.TotalDuration;
        }

        private bool RaiseActivationEvents()
        {
            // Returns false until a view is selected and initialized. Activate relies on this to
            // delay its first-activation work.
            if (View == null)
            {
                return false;
            }

            if (!View.IsInitialized)
            {
                return false;
            }

            this.RaisePropertyChanged(nameof(ContextMenuItems));

            var descriptor = View.Content.GetDescriptor();

            // Only content implementing IPanelWithSelection can report a selection. Other content
            // is announced with no selection.
            var hasSelection = false;
            if (View.Content is IPanelWithSelection selectionPanel)
            {
                hasSelection = selectionPanel.HasSelection;
            }

            EventManager.GetEvent<ActivePanelChangedEvent>().Publish(new PanelChangedEventArgs(descriptor)
            {
                HasSelection = hasSelection
            });

            if (View.IsRecipient)
            {
                // The old recipient descriptor is captured before the content is replaced. If the
                // target pointed at this pane's previous recipient view, it is moved to the newly
                // activated one. A target held by another pane is left alone.
                var descriptorInternal = RecepientPanel;
                _recepientContentViewModel = View.Content;
                if (PanelManager.TargetRecepientPanel.Equals(descriptorInternal))
                {
                    PanelManager.SetTargetRecepientPanel(RecepientPanel);
                }
            }

            return true;
        }

        public Task ActivateView(CancellationToken cancellation)
        {
            // Returns null when no view is selected. Activate does not wait on the returned task.
            return View?.Content.Activate(cancellation);
        }

        public override void Activate()
        {
            base.Activate();
            // The pane's chosen view (its playlist, timeline, ...) takes the keys with the pane.
            ActivateView(CancellationToken.None);

            // The fade-out alert request is sent only on the first successful activation.
            if (RaiseActivationEvents() && !Activated)
            {
                Activated = true;

                PanelManager.RequestPanelAlert(EditId, GetDescriptor().Placement, AlertMode.FadeOut);
            }
        }

        public async Task FailedToInitializeView(Exception ex)
        {
            Logger.Warning(ex, "Edit failed to initialize view");

            // An expired account takes precedence over the exception type and gets its own dialog.
            var user = await _dataProvider.User.GetUser();
            if (user.Expires < DateTime.Now)
            {
                Logger.Warning("User expired {Expires}", user.Expires);
                await _dialogService.MessageBoxAsync("Failed to Load Edit", "Your Edit failed to send because your account has expired. Please contact Brightfield Support.");
            }
            else
            {
                // These three exception types carry a message meant for the user, which is shown
                // as is. Any other exception gets a generic retry message.
                switch (ex)
                {
                    case NotSupportedInOfflineModeException:
                        await _dialogService.MessageBoxAsync("Failed to Load Edit", ex.Message);
                        break;
                    case InvalidOperationForSelectedSportException:
                        await _dialogService.MessageBoxAsync("Failed to Load Edit", ex.Message);
                        break;
                    case TeamSitePlaylistNotAvailableException:
                        await _dialogService.MessageBoxAsync("Failed to Load Edit", ex.Message);
                        break;
                    default:
                        await _dialogService.MessageBoxAsync("Failed to Load Edit", "An unexpected problem prevented this edit from opening without errors. Please try to open it again.");
                        break;
                }
            }

            _isFailedToInitialize = true;
        }

        private async Task CreateContentRowEventHandler(CreateContentRowEventArgs args)
        {
            // Panes the current user cannot edit ignore row creation entirely.
            if (!CanEdit)
            {
                return;
            }

            var createdContentRows = new List<CreatedContentRow>();
            foreach (var target in args.Rows)
            {
                // Only rows aimed at this pane's Media view are handled. Each is raised again
                // aimed at a tagging view of the same pane.
                if (target.Panel is not null && target.Panel.Equals(Views.FirstOrDefault(v => v.ViewType == PresentationViewType.Media)?.Content.GetDescriptor()))
                {
                    var panel = Views.Where(v => v.IsInitialized && v.SupportsTagging)
                        .Select(v => v.Content)
                        .Where(v => v is IHasActivePanel { IsActivePanel: true })
                        .Select(v => v.GetDescriptor())
                        .FirstOrDefault();

                    // When no initialized tagging view reports itself as the active panel, the
                    // rows go to the default content view.
                    panel ??= _defaultContentViewModel.GetDescriptor();

                    createdContentRows.Add(new CreatedContentRow(target.ButtonShapeType)
                    {
                        StartTime = target.StartTime,
                        EndTime = target.EndTime,
                        MediaSource = target.MediaSource,
                        Title = target.Title,
                        Color = target.Color,
                        ContentType = target.ContentType,
                        CustomerEvent = target.CustomerEvent,
                        Tags = target.Tags,
                        RequesterId = target.RequesterId,
                        Panel = panel
                    });
                }
            }


            // No event is raised when none of the rows were aimed at this pane's Media view.
            if (createdContentRows.Any())
            {
                EventManager.Raise<CreateContentRowEvent, CreateContentRowEventArgs>(new CreateContentRowEventArgs([.. createdContentRows], args.UsedTemplateId));
            }
        }

        private async Task AddTagEventHandler(TagActionEventArgs args)
        {
            if (!CanEdit)
            {
                return;
            }

            if (args.Panel == null)
            {
                return;
            }

            // Tags applied in this pane's Media view are passed on to the pane's recipient
            // content.
            if (args.Panel.Equals(Views.FirstOrDefault(v => v.ViewType == PresentationViewType.Media)?.Content.GetDescriptor()))
            {
                EventManager.Raise<AddTagEvent, TagActionEventArgs>(new TagActionEventArgs
                {
                    TaggableContentIds = args.TaggableContentIds,
                    Tags = args.Tags,
                    Panel = RecepientPanel,
                    UsedTemplateId = args.UsedTemplateId,
                });
            }
        }

        private async Task RefreshEditContentsEventHandler(RefreshEditContentsEventArgs args)
        {
            if (!_scopeAccess.IsAuthorized)
            {
                return;
            }

            // An empty EditId in the event refreshes every pane. Otherwise only panes showing that
            // edit refresh.
            if (!string.IsNullOrEmpty(args.EditId) && args.EditId != EditId)
            {
                return;
            }

            // All initialized views refresh in parallel, and the callback receives this pane's
            // descriptor only after all of them have finished.
            await Task.WhenAll(Views.Where(v => v.IsInitialized).Select(v => v.Content.Refresh()));

            args.OnRefreshCompleted?.Invoke(GetDescriptor());
        }

        private void EditDeletedEventHandler(EditDeletedEventArgs args)
        {
            // The flag only affects closing. The pane stays open after its edit is deleted.
            if (args.EditIds.Contains(EditId))
            {
                _isEditDeleted = true;
            }
        }

        private bool CanUndock()
        {
            // Undocking needs a docked pane with an edit loaded. An unsaved edit can always be
            // undocked. A saved edit can be undocked only when no undocked pane already opens or
            // shows it. The IsDocked, Edit and EditsChanged handlers re-evaluate this.
            if (!IsDocked)
            {
                return false;
            }

            if (Edit == null)
            {
                return false;
            }

            if (string.IsNullOrEmpty(EditId))
            {
                return true;
            }

            return !PanelManager.HasOpeningOrActiveEdit(EditId, Pelberia.Editor.Model.Events.PanelPlacement.Undocked);
        }

        public virtual void Undock()
        {
            // Only asks the pane service. The docked state changes later, in OnPaneStateChanged.
            _paneService.Undock(PanelId.ToString());
        }

        public virtual void Dock()
        {
            _paneService.Dock(PanelId.ToString(), Pelberia.Editor.Model.Events.PanelPlacement.Dynamic);
        }

        public override void SetDocked(bool isDocked)
        {
            using var activity = OpenTelemetryClient.Instance.StartActivity(isDocked ? Keys.Activities.Infrastructure.Dock : Keys.Activities.Infrastructure.Undock);
            activity?.SetTag(Keys.Properties.Description, View?.ViewType ?? PresentationViewType.NotKnown);

            base.SetDocked(isDocked);
            // The header bar is visible only while docked.
            IsHeaderBarVisible = isDocked;
            activity?.SetStatus(ActivityStatusCode.Ok);
        }

        protected override void OnPaneStateChanged(Pelberia.Editor.Services.PanelState ps)
        {
            // The pane service reports every pane, so the ones for other panes are ignored.
            if (PanelId.ToString() != ps.PanelId)
            {
                return;
            }

            // Any placement other than Undocked counts as docked.
            var isDocked = ps.PanelPlacement != Pelberia.Editor.Model.Events.PanelPlacement.Undocked;
            if (IsDocked != isDocked)
            {
                SetDocked(isDocked);
                if (!IsDocked)
                {
                    // Undocking wraps this pane in a new dialog, which becomes its ParentDialog,
                    // and navigates to it.
                    var panelViewModel = new Dialogs.EditPaneDialogViewModel(PanelId.ToString(), Edit?.Data.Id ?? _openingEditId, this, InfrastructureBroker, AppBroker, _layoutOptions, _paneService);
                    SetParentDialog(panelViewModel);
                    _dialogService.NavigateTo<Dialogs.EditPaneDialogViewModel>(() => panelViewModel);
                }
            }
        }

        private PresentationViewType GetPreferredViewTypeForEditType(LanvaLix.Editor.EditType? editType)
        {
            // Custom edits open in Playlist. Every other edit type, including a null type, opens
            // in Timeline.
            return editType == LanvaLix.Editor.EditType.Custom ? PresentationViewType.Playlist : PresentationViewType.Timeline;
        }

        private PaneContentOption ResolveDefaultView(IList<PaneContentOption> views, bool restoreSavedType)
        {
            // Precedence is the explicit default view, then the saved type, then the type
            // preferred for the edit type. The saved type is used only when restoring is allowed
            // and it is known.
            var viewType = PresentationViewType.NotKnown;
            if (restoreSavedType)
            {
                viewType = _defaultViewTypeRepository.LoadDefaultViewType(this);
            }

            if (viewType == PresentationViewType.NotKnown)
            {
                viewType = GetPreferredViewTypeForEditType(Edit.Data.EditType);
            }

            if (_defaultView.HasValue)
            {
                viewType = _defaultView.Value;
            }

            // When the chosen type is disabled or missing, the first enabled option in list order
            // is used. For example, a team source edit whose timeline scope is off falls back from
            // Timeline to the next enabled option.
            return views.Where(v => v.IsEnabled).FirstOrDefault(v => v.ViewType == viewType) ?? views.FirstOrDefault(v => v.IsEnabled);
        }

        private async Task SetupViews(CustomerEditState edit, IEnumerable<CustomerClipState> clips, EditFilterReference editFilterRef, EditReferenceBase editRef)
        {
            // Autoplay is armed here and consumed by the View pipeline after the first view
            // initializes.
            _tryAutoPlayOnOpen = true;
            PresentationViewType[] viewTypes;

            if (editRef.OverridenAvailableViews != null)
            {
                var viewTypesList = new List<PresentationViewType>();
                // The loop runs over the enum's values, so the overridden views come out in enum
                // order, not in the order the reference lists them.
                foreach (var viewType in Enum.GetValues(typeof(PresentationViewType)).OfType<PresentationViewType>())
                {
                    if (editRef.OverridenAvailableViews.Contains(viewType))
                    {
                        viewTypesList.Add(viewType);
                    }
                }

                viewTypes = viewTypesList.ToArray();
            }
            else
            {
                // Custom edits get a Sequencer view and list Playlist first. Other edit types
                // start with Timeline.
                viewTypes = edit.Data.EditType != LanvaLix.Editor.EditType.Custom
                    ? [ PresentationViewType.Timeline, PresentationViewType.Playlist, PresentationViewType.Matrix, PresentationViewType.Media ]
                    : [ PresentationViewType.Playlist, PresentationViewType.Sequencer, PresentationViewType.Timeline, PresentationViewType.Matrix, PresentationViewType.Media ];
            }

            var views = new List<PaneContentOption>();
            foreach (var viewType in viewTypes)
            {
                switch (viewType)
                {
                    case PresentationViewType.Playlist:
                        // Only custom edits make the playlist the default view, the recipient and
                        // the default destination. For other edit types it is a plain extra view.
                        if (edit.Data.EditType == LanvaLix.Editor.EditType.Custom)
                        {
                            views.Add(CreatePlaylistContentView(edit, clips, editFilterRef, isPlaylistDefault: true, isPlaylistRecipient: true, isPlaylistDefaultDestination: true));
                        }
                        else
                        {
                            views.Add(CreatePlaylistContentView(edit, clips, editFilterRef, isPlaylistDefault: false, isPlaylistRecipient: false, isPlaylistDefaultDestination: false));
                        }

                        break;
                    
                    case PresentationViewType.Timeline:
                        // Timeline is always flagged default, but _defaultContentViewModel takes
                        // the first flagged option in list order. A custom edit therefore keeps
                        // Playlist as its default.
                        views.Add(CreateTimelineContentView(edit, clips, editFilterRef, isDefault: true));
                        break;
                    
                    case PresentationViewType.Sequencer:
                        views.Add(CreateSequencerContentView(edit, clips, editFilterRef));
                        break;

                    case PresentationViewType.Matrix:
                        views.Add(CreateMatrixContentView(edit, clips, editRef));
                        break;

                    case PresentationViewType.Media:
                        // Media is added only for custom and team source edits, even when an
                        // override list names it.
                        if (edit.Data.EditType is LanvaLix.Editor.EditType.Custom or LanvaLix.Editor.EditType.TeamSourceEdit)
                        {
                            views.Add(CreateMediaContentView(edit));
                        }

                        break;
                }
            }

            // The recipient starts as the default content until a recipient view activates.
            _defaultContentViewModel = views.FirstOrDefault(x => x.IsDefault)?.Content;
            _recepientContentViewModel = _defaultContentViewModel;

            // Views and View are set on the dispatcher. Assigning View there starts the
            // initialization pipeline built in the constructor.
            await Dispatcher.InvokeAsync(() =>
            {
                Views.AddRange(views);

                // Playlists created from a matrix do not restore a saved view type, so they open
                // in the explicit or edit-type default.
                var restoreSavedType = !PlaylistType.IsCreatedFromMatrix;
                View = ResolveDefaultView(Views, restoreSavedType);

                if (View == null)
                {
                    // With no enabled view nothing is initialized, so autoplay is disarmed here.
                    _tryAutoPlayOnOpen = false;
                }
            }).ConfigureAwait(false);
        }

        private PaneContentOption CreatePlaylistContentView(CustomerEditState edit, IEnumerable<CustomerClipState> clips, EditFilterReference editFilterRef, bool isPlaylistDefault, bool isPlaylistRecipient, bool isPlaylistDefaultDestination)
        {
            // The playlist view gets a clone of the edit with ids kept, while timeline, sequencer
            // and matrix share the pane's edit instance.
            var playlist = _container.CreateInstance<PlaylistContentViewViewModel>(PlaylistType, Placement, (CustomerEditState)edit.Clone(resetIds: false), clips, editFilterRef);
            playlist.CacheOnly = CacheOnly;

            playlist.SetParentDialog(ParentDialog);

            if (isPlaylistDefaultDestination)
            {
                // The playlist becomes the target only when no target is set yet and
                // CanSetAsDestination allows it.
                TrySetAsDefaultDestination(edit, playlist.GetDescriptor());
            }

            var view = new PaneContentOption(playlist)
            {
                IsDefault = isPlaylistDefault,
                IsRecipient = isPlaylistRecipient,
                SupportsTagging = true
            };

            return view;
        }

        private PaneContentOption CreateSequencerContentView(CustomerEditState edit, IEnumerable<CustomerClipState> clips, EditFilterReference editFilterRef)
        {
            var sequencer = _container.CreateInstance<SequencerContentViewViewModel>(PlaylistType, Placement, edit, clips, editFilterRef);

            sequencer.SetParentDialog(ParentDialog);

            var view = new PaneContentOption(sequencer)
            {
                IsRecipient = true,
                IsEnabled = _scopeAccess.CustomEditSequencer,
                SupportsTagging = true,
            };

            return view;
        }

        private PaneContentOption CreateTimelineContentView(CustomerEditState edit, IEnumerable<CustomerClipState> clips, EditFilterReference editFilterRef, bool isDefault)
        {
            var timeline = _container.CreateInstance<TimelineContentViewViewModel>(PlaylistType, Placement, edit, clips, editFilterRef);

            timeline.SetParentDialog(ParentDialog);

            var view = new PaneContentOption(timeline)
            {
                IsDefault = isDefault,
                IsEnabled = Edit.Data.EditType switch
                {
                    LanvaLix.Editor.EditType.Custom => _scopeAccess.CustomEditTimeline,
                    LanvaLix.Editor.EditType.TeamSourceEdit => _scopeAccess.TeamSourceEditTimeline,
                    _ => true,
                },
                SupportsTagging = true,
            };

            return view;
        }

        private PaneContentOption CreateMatrixContentView(CustomerEditState edit, IEnumerable<CustomerClipState> clips, EditReferenceBase editRef)
        {
            MatrixContentViewViewModel matrix = null;

            // A composite matrix reference gets the composite view model with its member edits and
            // this pane. Its option is then flagged default.
            if (editRef is CompositeMatrixEditReference compositeMatrix)
            {
                matrix = _container.CreateInstance<CompositeMatrixContentViewViewModel>(PlaylistType, Placement, edit, clips, compositeMatrix.Edits, this);
            }
            else
            {
                matrix = _container.CreateInstance<MatrixContentViewViewModel>(PlaylistType, Placement, edit, clips);
            }

            matrix.SetParentDialog(ParentDialog);

            var view = new PaneContentOption(matrix)
            {
                IsEnabled = _scopeAccess.Matrix,
                IsDefault = editRef is CompositeMatrixEditReference
            };
            return view;
        }

        private PaneContentOption CreateMediaContentView(CustomerEditState edit)
        {
            // The media view also works on a clone with ids kept.
            var media = _container.CreateInstance<MediaContentViewViewModel>(PlaylistType, Placement, (CustomerEditState)edit.Clone(resetIds: false));

            media.SetParentDialog(ParentDialog);

            var view = new PaneContentOption(media);
            return view;
        }

        private void TrySetAsDefaultDestination(CustomerEditState edit, PanelDescriptor recepient)
        {
            // The destination is claimed only while no panel holds it, so opening a second custom
            // edit does not take it from the first.
            if (CanSetAsDestination(edit.Data) &&
                PanelManager.TargetRecepientPanel.Equals(PanelDescriptor.None))
            {
                DoSetAsDestination(recepient);
            }
        }

        private ActionKeys AssignFKey()
        {
            // Only custom edits the user can change get an automatic function key. For all others
            // the result is None.
            if (!CanEdit || Edit.Data.EditType != LanvaLix.Editor.EditType.Custom)
            {
                return ActionKeys.None;
            }

            // The manager returns a pair, and only its second item, the key, is used.
            var result = _fnHotKeyManager.TrySetNextAutomaticHotKey(EditId);

            return result.Item2;
        }

        private bool CheckForLiveCaptures(CustomerEdit edit, bool? hasCaptures = null)
        {
            // Only team source edits can contain live captures. A value pushed from the live
            // capture stream is used as is, otherwise the edit is checked against the service's
            // running captures.
            if (edit is not null && edit.EditType == LanvaLix.Editor.EditType.TeamSourceEdit)
            {
                return hasCaptures ?? Edit?.Data.ContainsLiveCapture(_liveCaptureStateService.RunningLiveCaptures) ?? false;
            }

            return false;
        }

        private bool CanSendEditViaSynergy(CustomerEditState edit)
        {
            // Beyond the general sharing rules, this command also needs the current user to own
            // the edit or hold read-write sharing.
            return CanShare(edit) && edit.IsOwnedByOrSharedAsReadWriteFor(_userContext.Current.UserId);
        }

        private bool CanSendEditViaEmail(CustomerEditState edit)
        {
            return CanShare(edit);
        }

        private bool IsCustomEdit(CustomerEdit edit)
        {
            return edit?.EditType == LanvaLix.Editor.EditType.Custom;
        }

        private bool IsPossibleDestination(CustomerEdit edit)
        {
            // Custom edits are possible destinations unless the playlist is a snapshot.
            return IsCustomEdit(edit) && !PlaylistType.IsSnapshot;
        }

        private bool CanSetAsDestination(CustomerEdit edit)
        {
            // Also false when this pane is already the target, so the command cannot set the same
            // target twice.
            return IsPossibleDestination(edit) && PlaylistType?.CanEdit == true && !PanelManager.TargetRecepientPanel.Equals(RecepientPanel);
        }

        private bool CanSaveAsCustomEdit(CustomerEdit edit)
        {
            // Offered for non-custom edits or composite playlists, and only with the
            // ManageSourceEdits scope.
            return edit != null && (edit.EditType != LanvaLix.Editor.EditType.Custom || PlaylistType.IsComposite) && _scopeAccess.ManageSourceEdits;
        }

        private bool CanSaveEdit(CustomerEdit edit)
        {
            return edit != null &&
                PlaylistType.IsTransient &&
                !PlaylistType.IsComposite &&
                string.IsNullOrEmpty(edit.Id);
        }

        private bool CanTreatAsSaved(CustomerEdit edit)
        {
            return edit != null &&
                !PlaylistType.IsTransient &&
                !string.IsNullOrEmpty(edit.Id) &&
                _autoSavedEditRegistry.IsRegistered(edit.Id);
        }

        private bool CanShare(CustomerEditState edit)
        {
            if (!HasShareEditPermission)
            {
                return false;
            }

            if (edit?.Data == null)
            {
                return false;
            }

            // Transient playlists cannot be shared even with permission and a loaded edit.
            if (PlaylistType.IsTransient)
            {
                return false;
            }

            return true;
        }

        private bool CanImportEditXml(CustomerEdit edit)
        {
            // Only non-composite, non-snapshot team source edits can import edit XML.
            return edit?.EditType == LanvaLix.Editor.EditType.TeamSourceEdit && !PlaylistType.IsComposite && !PlaylistType.IsSnapshot;
        }

        private bool CanExportEdit(CustomerEdit edit)
        {
            if (edit is null)
            {
                return false;
            }

            // Composite playlists and non-snapshot playlists need the export permission. A
            // non-composite snapshot can never be exported.
            if (PlaylistType.IsComposite || !PlaylistType.IsSnapshot)
            {
                return HasExportEditsPermission;
            }

            return false;
        }

        private bool CanPrintEditBoxScore(CustomerEdit edit)
        {
            return CanPrintEdit(edit) && _boxScoreDataService.HasBoxScoreStats(edit);
        }

        private bool CanPrintEdit(CustomerEdit edit)
        {
            // Composite playlists print without a stored id. Any other edit needs a non-empty id.
            if (PlaylistType.IsComposite)
            {
                return true;
            }

            return !string.IsNullOrEmpty(edit?.Id);
        }

        private bool CanPrintShotChart(CustomerEdit edit)
        {
            // Shot charts are never printed for composite playlists, and the current view must be
            // an IShotChartPanel.
            return CanPrintEdit(edit) && !PlaylistType.IsComposite && _boxScoreDataService.HasShotChartStats(edit) && View?.Content is IShotChartPanel;
        }

        private bool CanDuplicateEdit(CustomerEdit edit)
        {
            // Only stored, non-snapshot custom edits can be duplicated.
            if (edit is null || PlaylistType.IsTransient || PlaylistType.IsSnapshot)
            {
                return false;
            }

            return edit.EditType == LanvaLix.Editor.EditType.Custom;
        }

        private ContextMenuItemViewModel GetSetOrRemoveFnHotKeysMenuItem()
        {
            return new ContextMenuItemViewModel("Target Hotkey", null, SetOrRemoveFnHotKeysMenuItems);
        }

        /// <summary>
        /// The "(in use)" suffix marks a key assigned to any edit, this one included. The checkmark
        /// marks only the key assigned to this edit.
        /// </summary>
        private IEnumerable<ContextMenuItemViewModel> SetOrRemoveFnHotKeysMenuItems => _fnHotKeyManager.GetHotKeyAssignmentStates().Select(assignment => new ContextMenuItemViewModel((!string.IsNullOrEmpty(assignment.EditId) ? $"{assignment.ActionKey} (in use)" : $"{assignment.ActionKey}"), SetOrRemoveFnHotKeyCommand, assignment.ActionKey)
        {
            IsCheckable = true,
            IsChecked = EditId == assignment.EditId,
        });

        private bool CanSetOrRemoveFnHotKey(ActionKeys actionKey)
        {
            // Requires a stored custom edit the user can change and a key the manager lists as
            // valid.
            return IsCustomEdit(Edit?.Data) && !string.IsNullOrEmpty(EditId) && _fnHotKeyManager.ValidHotKeys.Contains(actionKey) && CanEdit;
        }

        private void DoSetOrRemoveFnHotKey(ActionKeys actionKey)
        {
            // Choosing the key already assigned to this edit removes it. Any other key is set
            // manually in its place.
            if (_fnHotKeyManager.GetHotKey(EditId) == actionKey)
            {
                _fnHotKeyManager.RemoveHotKey(EditId);
            }
            else
            {
                _fnHotKeyManager.SetManualHotKey(actionKey, EditId);
            }

            UpdateHeader(Header.Title);
            this.RaisePropertyChanged(nameof(ContextMenuItems));
        }

        private void DoDuplicateEdit()
        {
            // Duplication is left to the DuplicateEditsEvent handler, which receives this pane's
            // edit state.
            EventManager.Raise<DuplicateEditsEvent, EditStatesEventArgs>(new EditStatesEventArgs([Edit]));
        }

        protected void DoImportEditXml()
        {
            EventManager.Raise<BrowseAndImportEditXmlEvent, BrowseAndImportEditXmlEventArgs>(new BrowseAndImportEditXmlEventArgs(EditId));
        }

        protected void DoExportEdit()
        {
            // The current view's descriptor is used when it implements the action interface.
            // Otherwise the recipient content's descriptor is used.
            var panel = View.Content is IDockPaneActionContentViewModel
                ? View.Content.GetDescriptor()
                : _recepientContentViewModel.GetDescriptor();

            // The last argument is true for non-composite playlists and false for composite ones.
            EventManager.Raise<ShareEditRequestEvent, ShareEditRequestEventArgs>(new ExportEditRequestEventArgs(panel, ShareEditRequestEventArgs.OperationType.Export, false, PlaylistType.IsComposite ? false : true));
        }

        protected void DoShareViaSynergy()
        {
            EventManager.Raise<ShareEditRequestEvent, ShareEditRequestEventArgs>(new ShareEditRequestEventArgs(RecepientPanel, ShareEditRequestEventArgs.OperationType.Send));
        }

        protected async Task DoShareViaEmail()
        {
            // The upload reminder is awaited before the link request is raised.
            await _mediaUploadReminder.RemindAndUploadWhenSharingUrl(Edit, Edit.Data.Title);
            EventManager.Raise<ShareEditRequestEvent, ShareEditRequestEventArgs>(new ShareEditRequestEventArgs(RecepientPanel, ShareEditRequestEventArgs.OperationType.Link));
        }

        private void DoPrintUserTags()
        {
            EventManager.Raise<PrintUserTagsEvent, PrintEditEventArgs>(new PrintEditEventArgs()
            {
                Edits =
                [
                    GetPrintData()
                ],
            });
        }

        private PrintEditData GetPrintData()
        {
            // Content can supply its own print data. Otherwise only the edit data is printed.
            if (View.Content is ICustomPrintableContent customPrintable)
            {
                return customPrintable.GetEditPrintData();
            }

            return new PrintEditData()
            {
                Edit = Edit.Data,
            };
        }

        private void DoPrintBoxScore()
        {
            EventManager.Raise<PrintBoxScoreEvent, PrintEditEventArgs>(new PrintEditEventArgs
            {
                Edits =
                [
                    GetPrintData()
                ],
            });
        }

        private void DoPrintShotChart()
        {
            var shotChart = (View.Content as IShotChartPanel)?.ShotChart;
            // CanPrintShotChart already requires an IShotChartPanel, so this throw is reached only
            // if the view changes between the check and the execution.
            if (shotChart is null)
            {
                throw new InvalidCastException(nameof(View) + " must be of type " + nameof(IShotChartPanel));
            }

            EventManager.Raise<PrintShotChartEvent, PrintCustomDrawingEventArgs>(new PrintCustomDrawingEventArgs
            {
                ShowZones = shotChart.IsZoningEnabled,
                ShotCharts =
                [
                    new PrintShotChartData()
                    {
                        EditId = EditId,
                        Title = EditTitle,
                    }
                ],
            });
        }

        private void DoSaveAsCustomEdit()
        {
            (_defaultContentViewModel as ITimelineDockPaneActionContentViewModel)?.SaveAsCustomEdit();
        }

        private async Task DoSaveEdit()
        {
            // Initialized non-default views are cleared before the default view saves the edit.
            Views
                .Where(v => v.IsInitialized && !v.IsDefault)
                .ForEach(v => v.Content.Clear());

            await (_defaultContentViewModel as IDockPaneActionContentViewModel).SaveEdit();

            // After saving, the edit may now qualify for an automatic function key, and the
            // header, menu and destination are refreshed to match.
            FunctionKey = AssignFKey();
            UpdateHeader(Header.Title);
            this.RaisePropertyChanged(nameof(ContextMenuItems));

            TrySetAsDefaultDestination(Edit, RecepientPanel);
        }

        private void DoTreatAsSavedEdit()
        {
            // When auto-save is disabled the command does nothing.
            if (_autoSavedEditRegistry.AutoSaveEnabled)
            {
                _autoSavedEditRegistry.TreatAsSaved(EditId);
                UpdateHeader(Edit.Data.Title);
                this.InvalidateCommands(TreatAsSavedCommand);
            }
        }

        private bool CanTeamSitePublish()
        {
            // Composite playlists are excluded from publishing and unpublishing. The service
            // decides the rest.
            return Edit != null && !PlaylistType.IsComposite && _teamSitePublishService.CanPublish(Edit);
        }

        private async Task DoTeamSitePublish()
        {
            await Edit.PublishToTeamSiteWithDialog(InfrastructureBroker, AppBroker, _teamSitePublishService, _dataProvider, _mediaUploadReminder);
        }

        private bool CanTeamSiteUnpublish()
        {
            return Edit != null && !PlaylistType.IsComposite && _teamSitePublishService.CanUnpublish([Edit]);
        }

        private async Task DoTeamSiteUnpublish()
        {
            await _teamSitePublishService.Unpublish([Edit], true);
        }

        private void DoSetAsDestination(PanelDescriptor recepient)
        {
            // The target change is queued on the dispatcher without waiting, so callers such as
            // TrySetAsDefaultDestination return before it takes effect.
            Dispatcher.BeginInvoke(() =>
            {
                PanelManager.SetTargetRecepientPanel(recepient);
            });
        }

        public void SetAsDefaultDestination()
        {
            DoSetAsDestination(RecepientPanel);
        }

        protected override async Task<bool> OnClosingAsync()
        {
            using var activity = OpenTelemetryClient.Instance.StartActivity(Keys.Activities.Edit.Close);
            activity?.SetTag(Keys.Properties.PanelPlacement, Placement);
            activity?.SetTag(Keys.Properties.EditId, EditId);
            activity?.SetTag(Keys.Properties.EditType, EditType.HasValue ? EditType.Value : "unknown");

            // A refusal from any prompt keeps the pane open and skips the close event and the
            // unload.
            if (!await HandleClosing())
            {
                return false;
            }

            // The close event is raised before Unload, while the edit id and placement are still
            // valid.
            EventManager.Raise<CloseEditEvent, CloseEditEventArgs>(new CloseEditEventArgs([EditId], Placement, CacheOnly, Activated)
            {
                PlaylistType = PlaylistType,
            });

            Unload();

            activity?.SetStatus(ActivityStatusCode.Ok);
            return true;
        }

        private async Task<bool> HandleClosing()
        {
            if (await base.OnClosingAsync() == false) // prevents infinite loop
            {
                return false;
            }

            // Prompts are shown only for stored edits that initialized. Unsaved edits and panes
            // that failed to load close without asking.
            if (Edit?.Data?.Id is not null && !_isFailedToInitialize)
            {
                if (!await HandleClosingConfirmSaveIfNeeded())
                {
                    return false;
                }

                if (!await HandleClosingConfirmPublishIfNeeded())
                {
                    return false;
                }
            }

            return true;
        }

        private async Task<bool> HandleClosingConfirmSaveIfNeeded()
        {
            if (_autoSavedEditRegistry.AutoSaveEnabled)
            {
                if (_isEditDeleted)
                {
                    // For a deleted edit, the fixed answer 1 matches the index of "No" in the
                    // keep-saved confirmation's buttons, and the delete callback does nothing.
                    await _autoSavedEditRegistry.Unregister(Edit.TransientId, () => Task.FromResult<int?>(1), _ => Task.CompletedTask);
                }
                else
                {
                    var continueClosing = await _autoSavedEditRegistry.Unregister(Edit.TransientId, ShowKeepSavedEditConfirmation, Delete);

                    // A null result from Unregister means the user cancelled, so closing stops.
                    if (continueClosing == null)
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        private async Task<bool> HandleClosingConfirmPublishIfNeeded()
        {
            if (!_isEditDeleted)
            {
                // The republish question is asked only when the edit changed after its last
                // publish and the user has not opted out.
                if (ShouldAskCloseWithoutRepublishConfirmation())
                {
                    if (!await ShowCloseWithoutPublishConfirmation())
                    {
                        return false;
                    }
                }

                // The per-pane upload reminder is skipped when a batch close has already handled
                // it.
                if (!_mediaUploadBatchCloseConfirmation.SkipPerPanelUploadReminder)
                {
                    await _mediaUploadReminder.RemindAndUploadWhenClosing(Edit);
                }
            }

            return true;
        }

        private bool ShouldAskCloseWithoutRepublishConfirmation()
        {
            if (IsUpdatedAfterLastPublishedDate())
            {
                // A missing preference counts as "ask".
                var doNotAskCloseWithoutRepublishQuestion = Edit.Data.GetDoNotAskCloseWithoutRepublishQuestion() ?? false;
                return !doNotAskCloseWithoutRepublishQuestion;
            }

            return false;
        }

        private async Task<bool> ShowCloseWithoutPublishConfirmation()
        {
            bool doNotAskAgainSet = false;
            var buttons = new[] { "OK", "Cancel" };
            var answer = await _dialogService.MessageBoxAsync(
                "Team Site Publish",
                "Do you want to close without re-publishing this Timeline?", 
                buttons, 
                null, 
                true, 
                false,
                true, 
                () => { doNotAskAgainSet = true; },
                Strings.DoNotAskAgain);

            // The do-not-ask choice is saved whatever the user answered.
            if (doNotAskAgainSet)
            {
                await SaveDoNotAskCloseWithoutRepublishQuestionAsync();
            }

            // The answer is a button index. A dismissed dialog gives null and keeps the pane open.
            return answer.HasValue && buttons[answer.Value] == "OK";
        }

        private async Task SaveDoNotAskCloseWithoutRepublishQuestionAsync()
        {
            try
            {
                Edit.Data.SetDoNotAskCloseWithoutRepublishQuestion(true);

                // A failed update is only logged, so the dialog's answer still decides whether the
                // pane closes.
                await _dataAggregator.Edits.Update(Enumerable.Repeat(Edit, 1));
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error updating extended data of edit {Title} {EditId}", Edit.Data.Title, Edit.Data.Id);
            }
        }

        private bool IsUpdatedAfterLastPublishedDate()
        {
            try
            {
                var lastPublishedDate = _teamSitePublishService.GetLastPublishedDate(Edit);
                // An edit never published counts as not updated. For example, an edit updated
                // after its last publish date returns true.
                return lastPublishedDate.HasValue && Edit.Data.Updated > lastPublishedDate;
            }
            catch (InvalidOperationException ex)
            {
                // When the publish date cannot be determined, the republish question is skipped.
                Log.Logger.Error(ex, "Cannot determine if edit {EditId} was published", EditId);
                return false;
            }
        }

        private Task<int?> ShowKeepSavedEditConfirmation()
        {
            // A result the registry already holds as a common answer is reused instead of asking
            // again.
            if (_autoSavedEditRegistry.TryGetCommonConfirmResult(out var result))
            {
                return Task.FromResult<int?>(result);
            }

            return _dialogService.MessageBoxAsync(
                "Brightfield Editor",
                $"Changes have been made to the temp edit:{Environment.NewLine}{Environment.NewLine}{EditTitle}{Environment.NewLine}{Environment.NewLine}Do you want to save it permanently?",
                ["Yes", "No", "Cancel"],
                null,
                true,
                false,
                false);
        }

        private async Task Delete(string id)
        {
            Serilog.Log.Information("Deleting edit {EditId}", id);

            var editIds = new[] { id };
            await _dataAggregator.Edits.Delete(editIds);

            // Every pane holding the deleted id is told to close. The null placement means the
            // close event is not limited to this pane's placement.
            EventManager.Raise<CloseEditEvent, CloseEditEventArgs>(new CloseEditEventArgs(editIds, null, CacheOnly, Activated));
        }

        private void OnPanelAlertRequested(object sender, PanelAlertEventArgs e)
        {
            // Alerts match on edit id and on either this placement or All.
            if (e.EditId == EditId && (e.Placement == Placement || e.Placement == PanelPlacement.All))
            {
                Alert(e.Mode);
            }
        }

        public void Alert(AlertMode mode)
        {
            switch (mode)
            {
                case AlertMode.Flash:
                    AlertFlash();
                    break;

                case AlertMode.MaintainUntilCancelled:
                    IsAlert = true;
                    break;

                case AlertMode.FadeOut:
                    IsAlert = false;
                    break;

                default:
                    // Any mode other than the three handled ones throws.
                    throw new NotSupportedException($"Unknown {mode}");
            }
        }

        private void AlertFlash()
        {
            // The flash runs on a pool thread: the alert is set, and cleared again 500 ms later.
            Task.Run(async () =>
            {
                IsAlert = true;
                await Task.Delay(500);
                IsAlert = false;
            });
        }

        protected override void Dispose(bool disposing)
        {
            if (!_isDisposed)
            {
                // The flag only gates the context menu. Releasing resources is left to the base
                // class.
                _isDisposed = true;
            }

            base.Dispose(disposing);
        }

        public Optional<RecentlyOpenItem> TryGetRecentlyOpenItem()
        {
            // No recent item is produced for unsaved edits, edits of unknown type or panes with no
            // edit.
            if (string.IsNullOrEmpty(EditId) || !EditType.HasValue || Edit is null)
            {
                return null;
            }

            // Custom edits are recorded as custom edits. Every other edit type is recorded as a
            // team edit.
            return new RecentlyOpenItem(Edit.Data.Title, EditId, EditType.Value == LanvaLix.Editor.EditType.Custom ? RecentlyOpenItemType.CustomEdit : RecentlyOpenItemType.TeamEdit, Placement, Edit.GetIconResourceName());
        }
    }
}
