/*
 * A view model for the options dialog. It copies user options, jump-button operations and hotkey
 * assignments into editable properties, tracks each edit against a baseline taken when the values
 * were loaded, and writes everything back to the option and action stores when UpdateOptions runs.
 * The constructor loads values first, then wires commands and reactive subscriptions, and
 * registers change tracking last, because that step captures the baseline. LoadOptions reloads
 * from the stores and captures a new baseline. Every change-tracking path funnels into
 * RefreshPendingChanges. That method recomputes the per-field change flags, hotkey change markers,
 * hotkey conflicts and HasChanges, and HasChanges gates CanAccept.
 */
using System;
using System.Runtime.InteropServices;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Avalonia;
using DynamicData;
using DynamicData.Binding;
using Pelberia.Editor.Infrastructure.Utilities;
using Pelberia.Editor.ViewModel.Resources;
using ReactiveUI;
using ReactiveUI.SourceGenerators;
using Pelberia.Client;
using Pelberia.Client.Skia.Services;
using Serilog;
using Pelberia.Data;
using Pelberia.Editor.Model;
using Pelberia.Editor.Model.Configuration;
using Pelberia.Editor.Model.Extensions;
using Pelberia.Editor.Model.Services.Interfaces;
using Pelberia.Editor.Mvvm;
using Pelberia.Editor.Services;
using Pelberia.Editor.Services.Configuration;
using Pelberia.Editor.Services.Interfaces;
using Pelberia.Editor.Services.Sports;
using Pelberia.Editor.ViewModel.Abstract;
using Pelberia.Editor.ViewModel.Brokers;
using Pelberia.Editor.ViewModel.Interfaces;
using Pelberia.Editor.ViewModel.Services;
using Pelberia.Editor.ViewModel.Utilities;

namespace Pelberia.Editor.ViewModel.Dialogs
{
    public partial class OptionsDialogViewModel : DialogValidationViewModel
    {
        /// <summary>
        /// One read-only row of the system hotkey list. GetSystemHotkeys joins Shortcuts with " / "
        /// into the display text, and InfoTooltip stays null unless a row supplies one.
        /// </summary>
        private sealed record SystemHotkeyEntry(IReadOnlyList<string> Shortcuts, string InfoTooltip = null);

        /// <summary>
        /// These section names are the values written into AppAction.HotkeySection and the keys of
        /// HotkeySectionOrder, so renaming one here changes both the grouping and the sort key.
        /// </summary>
        private const string SystemSection = "System";
        private const string PlaybackSection = "Playback";
        private const string PlaybackPressAndHoldSection = "Playback (press & hold)";
        private const string PresentationSection = "Presentation";
        private const string ClipsSection = "Clips";
        private const string EditsSection = "Edits";
        private const string TaggingSection = "Tagging";

        /// <summary>
        /// Public tab indexes that callers can assign to SelectedTabIndex.
        /// </summary>
        public const int GeneralTabIndex = 0;
        public const int HotkeysTabIndex = 1;
        /// <summary>
        /// Description-to-shortcut rows appended to the hotkey list as non-editable entries. The
        /// modifier names are built through GetModifierName when this static field initializes, so
        /// they reflect HotKey.Configuration at that moment and are not recomputed later. Only the
        /// sequencer row carries a tooltip.
        /// </summary>
        private static readonly IReadOnlyDictionary<string, SystemHotkeyEntry> SystemHotkeysMap = new Dictionary<string, SystemHotkeyEntry>
        {
            {"Cut", new SystemHotkeyEntry(new[] { SystemHotKeys.Cut.ToString() })},
            {"Copy", new SystemHotkeyEntry(new[] { SystemHotKeys.Copy.ToString() })},
            {"Paste", new SystemHotkeyEntry(new[] { SystemHotKeys.Paste.ToString() })},
            {"Undo", new SystemHotkeyEntry(new[] { SystemHotKeys.Undo.ToString() })},
            {"Redo", new SystemHotkeyEntry(new[] { SystemHotKeys.Redo.ToString() })},
            {"Select all", new SystemHotkeyEntry(new[] { SystemHotKeys.SelectAll.ToString() })},
            {"Duplicate", new SystemHotkeyEntry(new[] { SystemHotKeys.Duplicate.ToString() })},
            {"Copy item", new SystemHotkeyEntry(new[] { $"[{GetModifierName(ModifierKeys.Shift)}]+ click and drag" })},
            {"Zoom video", new SystemHotkeyEntry(new[] { $"Hold [{GetModifierName(ModifierKeys.Alt)}] over video screen" })},
            {"Draw activation link", new SystemHotkeyEntry(new[] { $"[{GetModifierName(HotKey.Configuration.CtrlOrCmdPlatformModifier)}]+[{GetModifierName(ModifierKeys.Shift)}]+ click and drag" })},
            {"Draw deactivation link", new SystemHotkeyEntry(new[] { $"[{GetModifierName(HotKey.Configuration.CtrlOrCmdPlatformModifier)}]+[{GetModifierName(ModifierKeys.Alt)}]+ click and drag" })},
            {"Draw exclusive link", new SystemHotkeyEntry(new[] { $"[{GetModifierName(HotKey.Configuration.CtrlOrCmdPlatformModifier)}]+ click and drag" })},
            {"Add clip to target", new SystemHotkeyEntry(new[] { $"[{SystemHotKeys.F1}][{SystemHotKeys.F2}][{SystemHotKeys.F3}] ... [{SystemHotKeys.F12}]" })},
            {"Copy to Sequencer row", new SystemHotkeyEntry(new[] { $"[{SystemHotKeys.D1}][{SystemHotKeys.D2}][{SystemHotKeys.D3}] ... [{SystemHotKeys.D0}]" }, Strings.OptionsCopyToSequencerRowInfoTooltip)},
        };
        /// <summary>
        /// Actions grouped under Playback. GetHotkeySection tests the press-and-hold set before
        /// this one, so a key listed in both would land in the press-and-hold section.
        /// </summary>
        private static readonly HashSet<ActionKeys> PlaybackActionKeys =
        [

            ActionKeys.PlaybackRate,
            ActionKeys.LoopIn,
            ActionKeys.LoopOut,
            ActionKeys.MarkIn,
            ActionKeys.MarkOut,
            ActionKeys.QuickLoop,
            ActionKeys.MarkInLeft,
            ActionKeys.MarkOutLeft,
            ActionKeys.MarkInRight,
            ActionKeys.MarkOutRight,
            ActionKeys.DecreasePlaybackRate,
            ActionKeys.JumpToEnd,
            ActionKeys.MarkIn5SecondsLeft,
            ActionKeys.MarkOut5SecondsRight
        ];

        /// <summary>
        /// Actions grouped under "Playback (press &amp; hold)". This set is checked before the
        /// plain Playback set in GetHotkeySection.
        /// </summary>
        private static readonly HashSet<ActionKeys> PlaybackPressAndHoldActionKeys =
        [
            ActionKeys.BackStep,
            ActionKeys.ForwardStep,
            ActionKeys.KeyPlayOrPause,
            ActionKeys.JumpToStart,
            ActionKeys.PreviousFrame,
            ActionKeys.RateDown,
            ActionKeys.RateUp,
            ActionKeys.NextFrame,
            ActionKeys.NextBou
        ];

        /// <summary>
        /// Actions grouped under Presentation.
        /// </summary>
        private static readonly HashSet<ActionKeys> PresentationActionKeys =
        [
            ActionKeys.SwapVideo,
            ActionKeys.PxP,
            ActionKeys.Fullscreen
        ];

        /// <summary>
        /// Actions grouped under Clips. DropNote is listed here, but GetHotkeySection tests it
        /// earlier and places it in the System section instead.
        /// </summary>
        private static readonly HashSet<ActionKeys> ClipsActionKeys =
        [
            ActionKeys.AddClip,
            ActionKeys.ClipOnQuickLoop,
            ActionKeys.ClipOnCurrentAsset,
            ActionKeys.SmartClip,
            ActionKeys.SmartClipWithAssetSplit,
            ActionKeys.ShowCreateNew,
            ActionKeys.ShowCreateNewClips,
            ActionKeys.CutClip,
            ActionKeys.UpdateClip,
            ActionKeys.ToggleTargetBoard,
            ActionKeys.DropNote,
            ActionKeys.InsertKeyPlayOrPause
        ];

        /// <summary>
        /// Actions grouped under Edits. Any action found in none of the sets also falls back to
        /// this section in GetHotkeySection.
        /// </summary>
        private static readonly HashSet<ActionKeys> EditsActionKeys =
        [
            ActionKeys.ScrollTimelineLeft,
            ActionKeys.ScrollTimelineRight,
            ActionKeys.TimelineRateDown,
            ActionKeys.TimelineRateUp,
            ActionKeys.ZoomOut,
            ActionKeys.EnableTrimSlider,
            ActionKeys.ShowKineticText,
            ActionKeys.ShowPlaylistEvents,
            ActionKeys.PlayType,
            ActionKeys.ShowPlaylistPipForEditing
        ];

        /// <summary>
        /// Actions grouped under Tagging.
        /// </summary>
        private static readonly HashSet<ActionKeys> TaggingActionKeys =
        [
            ActionKeys.BigPlay,
            ActionKeys.ShowCreatePlaceHolder,
            ActionKeys.SetEventOutcome,
            ActionKeys.SetEventHomePlayer,
            ActionKeys.SetEventVisitorPlayer,
            ActionKeys.SetEventDetail,
            ActionKeys.SetEventZone,
            ActionKeys.ShowLinkToolset,
            ActionKeys.ShowQuickTagToolset
        ];

        /// <summary>
        /// Sort order of sections in FilteredAppActions. A section missing from this map sorts with
        /// int.MaxValue, after all of these. OrderBy is stable, so rows inside one section keep
        /// their incoming order: editable actions in AppActions order, then system rows.
        /// </summary>
        private static readonly IReadOnlyDictionary<string, int> HotkeySectionOrder = new Dictionary<string, int>
        {
            [PlaybackSection] = 0,
            [PlaybackPressAndHoldSection] = 1,
            [PresentationSection] = 2,
            [ClipsSection] = 3,
            [EditsSection] = 4,
            [TaggingSection] = 5,
            [SystemSection] = 6
        };

        public IInfoDialogProvider InfoDialogProvider { get; }
        public ICommand ResetDefaultButtonNavigationOperationsCommand { get; }

        public override string Title => "Options";

        /// <summary>
        /// A null backing field means the user has chosen no new root, and the getter falls back to
        /// the root the locator currently stores. UpdateOptions acts only when the field holds a
        /// non-empty value, and LoadOptions sets it back to null.
        /// </summary>
        public string StorageRoot
        {
            get => _storageRoot ?? _storageLocator.StoredRoot;
            set => this.RaiseAndSetIfChanged(ref _storageRoot, value);
        }

        /// <summary>
        /// Decides whether the High entry in VideoQualityValues is enabled.
        /// </summary>
        private bool HasHighQualityVideoAccess => _scopeAccess.HighQualityVideo;

        /// <summary>
        /// Text such as "(3 selected)", produced by the observable built in the constructor.
        /// </summary>
        public string OptionsTextOverlayColumnDefaultVisibilitiesSummary => _optionsTextOverlayColumnDefaultVisibilitiesSummary.Value;

        /// <summary>
        /// Holds the per-action Key and AlternativeKey subscriptions. Assigning a new Disposable
        /// disposes the previous set, so subscriptions never pile up when AppActions is replaced.
        /// </summary>
        private readonly SerialDisposable _appActionKeyChangeSubscriptions = new();
        private readonly IOptionsProvider _options;
        private readonly IScopeAccessProvider _scopeAccess;
        private readonly IStorageLocator _storageLocator;
        private readonly IDialogService _dialogService;
        private readonly IAppConfigurationService _appConfigurationService;
        private readonly IFileSystemHelper _fileSystemHelper;
        private readonly IMediaCacheCleanupService _mediaCacheCleanupService;
        private readonly IClearCacheNowHandler _clearCacheNowHandler;
        private readonly IUserContext _userContext;
        private readonly ObservableAsPropertyHelper<string> _optionsTextOverlayColumnDefaultVisibilitiesSummary;
        /// <summary>
        /// Computed once from the user's default sport at construction, and used only to choose
        /// which default jump-button operations a reset loads.
        /// </summary>
        private readonly bool _isBaseballBasedSport;
        /// <summary>
        /// Blocks a second assign-hotkey dialog while one is open. AssignHotKeyResult clears it.
        /// </summary>
        private bool _assignHotKeyDialogOpened;
        /// <summary>
        /// Snapshot taken by LoadAppActions. Every hotkey reset rebuilds AppActions starting from a
        /// deep copy of this.
        /// </summary>
        private AppActionLayout _originalActions;
        /// <summary>
        /// Deep copy of AppActions taken at the last baseline capture. It stays null until the
        /// first capture, and HasAppActionsChanges reports no changes while it is null.
        /// </summary>
        private AppActionLayout _openedAppActionsBaseline;
        private string _storageRoot;
        /// <summary>
        /// Tracks the scalar options registered in InitPendingChangesTracking and calls
        /// RefreshPendingChanges when a tracked value moves.
        /// </summary>
        private readonly PendingChangeTracker _pendingChanges;
        /// <summary>
        /// One row per playlist column with its default visibility.
        /// UpdateOptionsTextOverlayDefaultVisibleColumns rebuilds it, and UpdateGeneralOptions and
        /// the change tracker both read it.
        /// </summary>
        public DynamicData.SourceList<BulkTextOverlayColumnDefaultVisibilityViewModel> OptionsTextOverlayColumnDefaultVisibilities { get; } = new();

        /// <summary>
        /// Every service is resolved before any load runs. Of the injected parameters, only
        /// fileSystemHelper is checked for null.
        /// </summary>
        public OptionsDialogViewModel(AppBroker appBroker,
                                 ContextBroker contextBroker,
                                 InfrastructureBroker infrastructureBroker,
                                 IStorageLocator storageLocator,
                                 IAppConfigurationService appConfigurationService,
                                 IFileSystemHelper fileSystemHelper,
                                 IMediaCacheCleanupService mediaCacheCleanupService,
                                 IClearCacheNowHandler clearCacheNowHandler,
                                 IExportFolderProvider exportFolderProvider)
            : base(infrastructureBroker, appBroker)
        {
            _options = contextBroker.OptionsProvider;
            _scopeAccess = contextBroker.ScopeAccess;
            _storageLocator = storageLocator;
            _dialogService = infrastructureBroker.DialogService;
            _appConfigurationService = appConfigurationService;
            _fileSystemHelper = fileSystemHelper ?? throw new ArgumentNullException(nameof(fileSystemHelper));
            _mediaCacheCleanupService = mediaCacheCleanupService;
            _clearCacheNowHandler = clearCacheNowHandler;
            InfoDialogProvider = appBroker.InfoDialogProvider;
            var mvm = infrastructureBroker.MvvmManager;
            _userContext = contextBroker.UserContext;
            // Reads Current.DefaultSport directly, so construction needs a current user in the
            // user context.
            _isBaseballBasedSport = _userContext.Current.DefaultSport.IsBaseball() || _userContext.Current.DefaultSport.IsSoftball();
            // The tracker is tied to the view model's Disposables, so its subscriptions end with
            // the view model.
            _pendingChanges = new PendingChangeTracker(Disposables, RefreshPendingChanges);
            _appActionKeyChangeSubscriptions.DisposeWith(Disposables);

            // Both the clear-cache options and SlidesPostOrderValues must exist before
            // LoadGeneralOptions, because it looks up SelectedClearCache and
            // SelectedSlidesPostOrder in those two lists.
            InitClearCacheOptions();
            SlidesPostOrderValues = Enum.GetValues(typeof(SlidesPostOrder)).Cast<SlidesPostOrder>();
            LoadGeneralOptions();

            AssignHotKeyCommand = mvm.CreateCommand<AppAction>(k => AssignHotKey(k, false));
            AssignAlternateHotKeyCommand = mvm.CreateCommand<AppAction>(k => AssignHotKey(k, true));
            // The default layout is an EmptyAppActionLayout overlaid with the built-in default
            // layout type. DoResetDefaultHotKeysForActions asks for confirmation before anything
            // is replaced.
            ResetDefaultHotKeysCommand = mvm.CreateCommand(() =>
            {
                var defaultLayout = new EmptyAppActionLayout();
                defaultLayout.AddOrUpdate(new SynergyLayout());

                DoResetDefaultHotKeysForActions(defaultLayout);
            });
            OptionsResetAppDataRootCommand = mvm.CreateCommand(ResetAppDataRootHandler);
            ResetDefaultButtonNavigationOperationsCommand = mvm.CreateCommand(ResetNavigationOperationsHandler);
            BrowseAppDataRootCommand = new AsyncCommand(BrowseAppDataRootHandler);
            ClearCacheNowCommand = new AsyncCommand(ClearCacheNowHandler);
            GoToExportsCommand = infrastructureBroker.MvvmManager.CreateCommand(() =>
            {
                // The export folder is resolved, and created if needed, per user name only when
                // the command runs. A null current user passes a null name.
                var exportsDir = exportFolderProvider.GetOrCreateExportFolder(_userContext.Current?.UserName, "MyEdits");
                appBroker.Application.NavigateToUri(exportsDir);
            });
            GoToUserLogsCommand = infrastructureBroker.MvvmManager.CreateCommand(() => appBroker.Application.NavigateToUri(_storageLocator.Logs));
            GoToOfflineDatabaseCommand = infrastructureBroker.MvvmManager.CreateCommand(() =>
            {
                // The offline database directory depends on the current user, so it is looked up
                // each time the command runs rather than once.
                var offlineDatabasePath = _storageLocator.GetOfflineDatabaseDirectory(_userContext.Current);
                appBroker.Application.NavigateToUri(offlineDatabasePath);
            });
            SearchHotkeysCommand = mvm.CreateCommand(ApplyHotkeySearchFilter);

            // LoadAppActions runs before tracking is set up. Its RefreshPendingChanges call
            // therefore sees a null opened baseline, and HasAppActionsChanges returns false at
            // that point.
            LoadAppActions();
            InitNavigationTab();
            InitDataTab();

            // WhenAnyValue emits once on subscription, so the filtered list is built right away.
            // It is rebuilt whenever the search text changes or AppActions is replaced by a new
            // instance.
            this.WhenAnyValue(vm => vm.HotkeySearchText, vm => vm.AppActions)
                .Subscribe(_ => ApplyHotkeySearchFilter())
                .DisposeWith(Disposables);

            SetTextOverlayDefaultScreenLocationCommand = ReactiveCommand.Create<TextOverlayScreenLocation>(DoSetTextOverlayDefaultScreenLocation)
                                                  .DisposeWith(Disposables);

            // These four subscriptions make the Button*NavigationOperationSelected flags behave
            // like radio buttons. When one turns true the others are cleared, and the three
            // Selected* facade properties are re-raised so bindings read the newly selected
            // button's operation. Clearing the others re-enters their subscriptions with false,
            // which do nothing.
            this.WhenAnyValue(vm => vm.Button1NavigationOperationSelected)
                .Subscribe(value =>
                {
                    if (value)
                    {
                        Button3NavigationOperationSelected = Button4NavigationOperationSelected = Button2NavigationOperationSelected = false;
                        Pelberia.ReactiveExtensions.RaisePropertyChanged(this, nameof(SelectedBackForwardOperation));
                        Pelberia.ReactiveExtensions.RaisePropertyChanged(this, nameof(SelectedBackForwardOperationUnit));
                        Pelberia.ReactiveExtensions.RaisePropertyChanged(this, nameof(SelectedBackForwardOperationSignedValue));
                    }
                })
                .DisposeWith(Disposables);

            // Same radio behaviour, here for button 2.
            this.WhenAnyValue(vm => vm.Button2NavigationOperationSelected)
                .Subscribe(value =>
                {
                    if (value)
                    {
                        Button3NavigationOperationSelected = Button4NavigationOperationSelected = Button1NavigationOperationSelected = false;
                        Pelberia.ReactiveExtensions.RaisePropertyChanged(this, nameof(SelectedBackForwardOperation));
                        Pelberia.ReactiveExtensions.RaisePropertyChanged(this, nameof(SelectedBackForwardOperationUnit));
                        Pelberia.ReactiveExtensions.RaisePropertyChanged(this, nameof(SelectedBackForwardOperationSignedValue));
                    }
                })
                .DisposeWith(Disposables);

            // Same radio behaviour, here for button 3.
            this.WhenAnyValue(vm => vm.Button3NavigationOperationSelected)
                .Subscribe(value =>
                {
                    if (value)
                    {
                        Button2NavigationOperationSelected = Button4NavigationOperationSelected = Button1NavigationOperationSelected = false;
                        Pelberia.ReactiveExtensions.RaisePropertyChanged(this, nameof(SelectedBackForwardOperation));
                        Pelberia.ReactiveExtensions.RaisePropertyChanged(this, nameof(SelectedBackForwardOperationUnit));
                        Pelberia.ReactiveExtensions.RaisePropertyChanged(this, nameof(SelectedBackForwardOperationSignedValue));
                    }
                })
                .DisposeWith(Disposables);

            // Same radio behaviour, here for button 4.
            this.WhenAnyValue(vm => vm.Button4NavigationOperationSelected)
                .Subscribe(value =>
                {
                    if (value)
                    {
                        Button2NavigationOperationSelected = Button3NavigationOperationSelected = Button1NavigationOperationSelected = false;
                        Pelberia.ReactiveExtensions.RaisePropertyChanged(this, nameof(SelectedBackForwardOperation));
                        Pelberia.ReactiveExtensions.RaisePropertyChanged(this, nameof(SelectedBackForwardOperationUnit));
                        Pelberia.ReactiveExtensions.RaisePropertyChanged(this, nameof(SelectedBackForwardOperationSignedValue));
                    }
                })
                .DisposeWith(Disposables);

            // Skip(1) drops the value emitted on subscription, so the directory warning appears
            // only when StorageRoot changes later, through browse, reset or LoadOptions.
            this.WhenAnyValue(vm => vm.StorageRoot)
                .Skip(1)
                .Subscribe(o => this.InfoDialogProvider.ShowAppDirectoryWarningIfNeeded(o, _fileSystemHelper))
                .DisposeWith(Disposables);

            // A null selection maps to 0, the same Days value as the "Never" option. For example,
            // "After 1 month" gives 30.
            this.WhenAnyValue(vm => vm.SelectedClearCache)
                .Subscribe(value =>
                {
                    SelectedClearCacheValue = value?.Days ?? 0;
                })
                .DisposeWith(Disposables);

            // AutoRefresh without a selector re-emits when any property of a row changes. Each
            // emission recounts the visible rows, so three ticked columns give "(3 selected)".
            _optionsTextOverlayColumnDefaultVisibilitiesSummary = OptionsTextOverlayColumnDefaultVisibilities
                .Connect()
                .AutoRefresh()
                .Select(_ => $"({OptionsTextOverlayColumnDefaultVisibilities.Items.Count(static x => x.IsVisible)} selected)")
                .ObserveOnUI()
                .ToProperty(this, vm => vm.OptionsTextOverlayColumnDefaultVisibilitiesSummary, false)
                .DisposeWith(Disposables);

            // Registered last because it captures the baseline, which must see the fully loaded
            // values rather than defaults.
            InitPendingChangesTracking();
        }

        /// <summary>
        /// Sets the enum and the two Top/Left flags that UpdateGeneralOptions persists. For
        /// example, BottomRight clears both flags. Any value outside the four corners throws before
        /// the flags change, although the enum has already been assigned.
        /// </summary>
        private void DoSetTextOverlayDefaultScreenLocation(TextOverlayScreenLocation screenLocation)
        {
            OptionsTextOverlayDefaultScreenLocation = screenLocation;
            switch (screenLocation)
            {
                case TextOverlayScreenLocation.TopLeft:
                    OptionsTextOverlayDefaultScreenLocationTop = true;
                    OptionsTextOverlayDefaultScreenLocationLeft = true;
                    break;
                case TextOverlayScreenLocation.TopRight:
                    OptionsTextOverlayDefaultScreenLocationTop = true;
                    OptionsTextOverlayDefaultScreenLocationLeft = false;
                    break;
                case TextOverlayScreenLocation.BottomLeft:
                    OptionsTextOverlayDefaultScreenLocationTop = false;
                    OptionsTextOverlayDefaultScreenLocationLeft = true;
                    break;
                case TextOverlayScreenLocation.BottomRight:
                    OptionsTextOverlayDefaultScreenLocationTop = false;
                    OptionsTextOverlayDefaultScreenLocationLeft = false;
                    break;
                default:
                    throw new ArgumentOutOfRangeException($"Unhandled {screenLocation}");
            }
        }

        #region General tab properties

        [Reactive]
        public partial List<ItemWithIsEnabledViewModel<EditorVideoQuality>> VideoQualityValues { get; set; }

        [Reactive]
        public partial ItemWithIsEnabledViewModel<EditorVideoQuality> VideoQuality { get; set; }

        [Reactive]
        public partial IEnumerable<SlidesPostOrder> SlidesPostOrderValues { get; set; }

        [Reactive]
        public partial SlidesPostOrder SelectedSlidesPostOrder { get; set; }

        [Reactive]
        public partial bool OptionsAutoTitleEnabled { get; set; }

        [Reactive]
        public partial bool CowboyRemoteEnabled { get; set; }

        [Reactive]
        public partial bool OptionsAutoPauseEnabled { get; set; }

        [Reactive]
        public partial bool ForceOfflineEnabled { get; set; }

        [Reactive]
        public partial bool SportIconEnabled { get; set; }

        /// <summary>
        /// When this is false, ForceOfflineEnabled is neither tracked as a change nor written back.
        /// </summary>
        public bool AllowEditingForceOffline => _appConfigurationService.AllowForceOffline;

        /// <summary>
        /// When this is false, SportIconEnabled is neither tracked as a change nor written back.
        /// </summary>
        public bool AllowEditingSportIcon => _appConfigurationService.AllowSportIcon;

        #region AFE hi-jump buttons operations

        [Reactive]
        public partial IEnumerable<BackForwardUnit> UnitTypeValues { get; set; }

        [Reactive]
        public partial List<int> BackForwardAmountValues { get; set; }

        /// <summary>
        /// A facade over whichever button flag is true, tested in order 1 to 4, so only the first
        /// true flag counts. It returns null if no flag is set, and then the setter does nothing.
        /// </summary>
        public BackForwardOperation SelectedBackForwardOperation

        {
            get
            {
                BackForwardOperation operation = null;
                if (this.Button1NavigationOperationSelected)
                    operation = Button1NavigationOperation;
                else if (this.Button2NavigationOperationSelected)
                    operation = Button2NavigationOperation;
                else if (this.Button3NavigationOperationSelected)
                    operation = Button3NavigationOperation;
                else if (this.Button4NavigationOperationSelected)
                    operation = Button4NavigationOperation;

                return operation;
            }
            set
            {
                if (this.Button1NavigationOperationSelected)
                    Button1NavigationOperation = value;
                else if (this.Button2NavigationOperationSelected)
                    Button2NavigationOperation = value;
                else if (this.Button3NavigationOperationSelected)
                    Button3NavigationOperation = value;
                else if (this.Button4NavigationOperationSelected)
                    Button4NavigationOperation = value;
            }
        }

        /// <summary>
        /// The setter assigns a new copy of the selected operation with the new Unit rather than
        /// mutating the existing one. The Button property therefore gets a new reference, which
        /// fires its WhenAnyValue and the change tracker. The getter dereferences the selected
        /// operation, so some button must be selected.
        /// </summary>
        public BackForwardUnit SelectedBackForwardOperationUnit
        {
            get => SelectedBackForwardOperation.Unit;
            set => SelectedBackForwardOperation = new BackForwardOperation(SelectedBackForwardOperation) { Unit = value };
        }

        /// <summary>
        /// Same copy-then-assign pattern as the unit property, here for the signed amount.
        /// </summary>
        public int SelectedBackForwardOperationSignedValue
        {
            get => SelectedBackForwardOperation.SignedValue;
            set => SelectedBackForwardOperation = new BackForwardOperation(SelectedBackForwardOperation) { SignedValue = value };
        }

        /// <summary>
        /// Starts true so the facade properties have a selected button from the first read.
        /// </summary>
        [Reactive]
        public partial bool Button1NavigationOperationSelected { get; set; } = true;

        [Reactive]
        public partial bool Button2NavigationOperationSelected { get; set; }

        [Reactive]
        public partial bool Button3NavigationOperationSelected { get; set; }

        [Reactive]
        public partial bool Button4NavigationOperationSelected { get; set; }

        [Reactive]
        public partial BackForwardOperation Button1NavigationOperation { get; set; }

        [Reactive]
        public partial BackForwardOperation Button2NavigationOperation { get; set; }

        [Reactive]
        public partial BackForwardOperation Button3NavigationOperation { get; set; }

        [Reactive]
        public partial BackForwardOperation Button4NavigationOperation { get; set; }

        #endregion

        [Reactive]
        public partial List<int> ExtendInOutPointAmountValues { get; set; }

        [Reactive]
        public partial int ExtendInPoint { get; set; }

        [Reactive]
        public partial int ExtendOutPoint { get; set; }

        /// <summary>
        /// Replaced by a new instance on each hotkey reset. Subscriptions keyed on this property
        /// then refilter the list and resubscribe to key changes.
        /// </summary>
        [Reactive]
        public partial AppActionLayout AppActions { get; set; } = new();

        [Reactive]
        public partial string HotkeySearchText { get; set; }

        /// <summary>
        /// Editable actions that match the search plus matching system rows, ordered by
        /// HotkeySectionOrder. ApplyHotkeySearchFilter is its only writer.
        /// </summary>
        [Reactive]
        public partial IEnumerable<AppAction> FilteredAppActions { get; private set; }

        [Reactive]
        public partial int SelectedTabIndex { get; set; }

        public ICommand SearchHotkeysCommand { get; }

        [Reactive]
        public partial bool OptionsTextOverlayDisplayColumnHeader { get; set; }

        /// <summary>
        /// These two flags are the form that UpdateGeneralOptions persists.
        /// OptionsTextOverlayDefaultScreenLocation is derived from them on load and sets them in
        /// DoSetTextOverlayDefaultScreenLocation.
        /// </summary>
        internal bool OptionsTextOverlayDefaultScreenLocationTop { get; private set; }
        internal bool OptionsTextOverlayDefaultScreenLocationLeft { get; private set; }

        [Reactive]
        public partial TextOverlayScreenLocation OptionsTextOverlayDefaultScreenLocation { get; private set; }

        public ReactiveCommand<TextOverlayScreenLocation, Unit> SetTextOverlayDefaultScreenLocationCommand { get; set; }

        [Reactive]
        public partial bool DownloadReceivedEdits { get; set; }

        [Reactive]
        public partial bool LegacyCaching { get; set; }

        [Reactive]
        public partial bool VideoScrubbingWithMouseWheelEnabled { get; set; }

        [Reactive]
        public partial List<ClearCacheOption> ClearCacheOptions { get; set; }

        [Reactive]
        public partial ClearCacheOption SelectedClearCache { get; set; }

        [Reactive]
        public partial int SelectedClearCacheValue { get; set; }

        #endregion

        /// <summary>
        /// True when any tracked option or any hotkey assignment differs from the baseline.
        /// CanAccept combines it with HasErrors.
        /// </summary>
        [Reactive]
        public partial bool HasChanges { get; private set; }

        /// <summary>
        /// Set by RefreshHotkeyConflictIndicators. HotkeyConflictCount counts distinct conflicting
        /// hotkeys, not affected actions.
        /// </summary>
        [Reactive]
        public partial bool HasHotkeyConflicts { get; private set; }

        [Reactive]
        public partial int HotkeyConflictCount { get; private set; }

        [Reactive]
        public partial string HotkeyConflictTooltip { get; private set; }

        /// <summary>
        /// The *IsChanged flags below are set by the pending-change tracker, one per tracked
        /// option, so the view can mark each edited field.
        /// </summary>
        [Reactive]
        public partial bool OptionsAutoTitleEnabledIsChanged { get; private set; }

        [Reactive]
        public partial bool CowboyRemoteEnabledIsChanged { get; private set; }

        [Reactive]
        public partial bool OptionsAutoPauseEnabledIsChanged { get; private set; }

        [Reactive]
        public partial bool ForceOfflineEnabledIsChanged { get; private set; }

        [Reactive]
        public partial bool LegacyCachingIsChanged { get; private set; }

        [Reactive]
        public partial bool SportIconEnabledIsChanged { get; private set; }

        [Reactive]
        public partial bool VideoQualityIsChanged { get; private set; }

        [Reactive]
        public partial bool TextOverlayColumnsIsChanged { get; private set; }

        [Reactive]
        public partial bool TextOverlayDefaultScreenLocationIsChanged { get; private set; }

        [Reactive]
        public partial bool OptionsTextOverlayDisplayColumnHeaderIsChanged { get; private set; }

        [Reactive]
        public partial bool SelectedSlidesPostOrderIsChanged { get; private set; }

        [Reactive]
        public partial bool DownloadReceivedEditsIsChanged { get; private set; }

        [Reactive]
        public partial bool StorageRootIsChanged { get; private set; }

        [Reactive]
        public partial bool ClearCacheIntervalIsChanged { get; private set; }

        [Reactive]
        public partial bool Button1NavigationOperationIsChanged { get; private set; }

        [Reactive]
        public partial bool Button2NavigationOperationIsChanged { get; private set; }

        [Reactive]
        public partial bool Button3NavigationOperationIsChanged { get; private set; }

        [Reactive]
        public partial bool Button4NavigationOperationIsChanged { get; private set; }

        [Reactive]
        public partial bool ExtendInPointIsChanged { get; private set; }

        [Reactive]
        public partial bool ExtendOutPointIsChanged { get; private set; }

        [Reactive]
        public partial bool VideoScrubbingWithMouseWheelEnabledIsChanged { get; private set; }
        public ICommand AssignHotKeyCommand { get; }
        public ICommand AssignAlternateHotKeyCommand { get; }
        public IDelegateCommand ResetDefaultHotKeysCommand { get; }
        public ICommand OptionsResetAppDataRootCommand { get; }
        public ICommand BrowseAppDataRootCommand { get; }
        public IDelegateCommand ClearCacheNowCommand { get; }
        public ICommand GoToExportsCommand { get; }
        public ICommand GoToUserLogsCommand { get; }
        public ICommand GoToOfflineDatabaseCommand { get; }

        /// <summary>
        /// Passes the action key, a list built from the current actions and the alternate-slot flag
        /// to a non-modal dialog. The result arrives in AssignHotKeyResult.
        /// </summary>
        private void AssignHotKey(AppAction action, bool isAlternate)
        {
            if (_assignHotKeyDialogOpened)
                return;

            _assignHotKeyDialogOpened = true;

            var assignHotKeyVm = new AssignHotKeyDialogViewModel(InfrastructureBroker, AppBroker, action.ActionKey, AppActions.ToList(), isAlternate);
            _dialogService.NavigateTo(assignHotKeyVm, false, AssignHotKeyResult, this);
        }

        /// <summary>
        /// The guard is cleared first so another assignment can open even if nothing was modified.
        /// Returned actions are matched by ActionKey, and any without a match in the current list
        /// are skipped. Pending changes are refreshed in every case.
        /// </summary>
        private void AssignHotKeyResult(AssignHotKeyDialogViewModel vm)
        {
            _assignHotKeyDialogOpened = false;
            if (vm.AnyModifiedActions)
            {
                var actions = AppActions.ToList();
                foreach (var modAction in vm.ModifiedActions)
                {
                    var action = actions.FirstOrDefault(x => x.ActionKey == modAction.ActionKey);
                    if (action != null)
                    {
                        action.Key = modAction.Key;
                        action.AlternativeKey = modAction.AlternativeKey;
                    }
                }
            }
            RefreshPendingChanges();
        }

        /// <summary>
        /// Shows a confirmation dialog. Only an OK answer replaces AppActions, and cancelling
        /// leaves the current edits untouched.
        /// </summary>
        internal void DoResetDefaultHotKeysForActions(AppActionLayout defaultLayout)
        {
            _dialogService.ConfirmDialog(Strings.InformationTitle, Strings.ResetDefaultHotKeysConfirmMessage, ok =>
            {
                if (ok)
                {
                    ResetDefaultHotKeysForActions(defaultLayout);
                }
            }, this);
        }
        /// <summary>
        /// Rebuilds AppActions from the load-time snapshot, overlays the given layout, drops
        /// actions the layout lacks and sorts by the layout's order. The assignment on the first
        /// line notifies subscribers before the overlay, removal and sort happen. The explicit
        /// raise afterwards makes filtering and key-change subscriptions see the final contents.
        /// </summary>
        internal void ResetDefaultHotKeysForActions(AppActionLayout defaultLayout)
        {
            AppActions = _originalActions.DeepCopy();
            AppActions.AddOrUpdate(defaultLayout);

            foreach (var action in AppActions.ToList())
            {
                if (defaultLayout.Get(action.ActionKey) == null)
                {
                    AppActions.Remove(action.ActionKey);
                }
            }

            AppActions.Sort(defaultLayout);

            this.RaisePropertyChanged(nameof(AppActions));
            RefreshPendingChanges();
        }

        /// <summary>
        /// Shows the default root, but nothing is applied until UpdateOptions.
        /// </summary>
        private void ResetAppDataRootHandler()
        {
            StorageRoot = _storageLocator.DefaultRoot;
        }
        /// <summary>
        /// The folder dialog opens at the current root. A cancelled or empty result leaves
        /// StorageRoot unchanged.
        /// </summary>
        private async Task BrowseAppDataRootHandler()
        {
            var data = await _dialogService.OpenFolderDialogAsync(StorageRoot);
            if (!string.IsNullOrEmpty(data))
            {
                StorageRoot = data;
            }
        }
        /// <summary>
        /// Days 0 stands for "Never". LoadGeneralOptions matches a stored value against these Days,
        /// and any other stored number leaves SelectedClearCache null, which then yields 0.
        /// </summary>
        private void InitClearCacheOptions()
        {
            ClearCacheOptions = new List<ClearCacheOption>
            {
                new(7, "After 1 week"),
                new(30, "After 1 month"),
                new(180, "After 6 months"),
                new(0, "Never"),
            };
        }
        /// <summary>
        /// WithBusy is passed so the handler can mark the view model busy while the cache is
        /// cleared.
        /// </summary>
        private async Task ClearCacheNowHandler()
        {
            await _clearCacheNowHandler.ClearCacheNow(WithBusy);
        }

        /// <summary>
        /// Builds the signed amount choices from -15 to -1, then 1 to 15, with no zero: 30 entries.
        /// For example, Range(1,15) reversed gives 15..1, and negating gives -15..-1. In/out
        /// extension amounts run from 1 to 15.
        /// </summary>
        private void InitNavigationTab()
        {
            UnitTypeValues = Enum.GetValues(typeof(BackForwardUnit)).Cast<BackForwardUnit>();

            BackForwardAmountValues = Enumerable.Range(1, 15).Reverse().Select(x => -x)
                                       .Concat(Enumerable.Range(1, 15))
                                       .ToList();
            this.RaisePropertyChanged(nameof(BackForwardAmountValues));
            ExtendInOutPointAmountValues = Enumerable.Range(1, 15).ToList();

            LoadBackForwardButtonsOperations();
        }

        /// <summary>
        /// The High entry is enabled only with high-quality video access. LoadPlaybackOptions must
        /// run after this list exists because it selects from it.
        /// </summary>
        private void InitDataTab()
        {
            VideoQualityValues = new List<ItemWithIsEnabledViewModel<EditorVideoQuality>>
            {
                new ItemWithIsEnabledViewModel<EditorVideoQuality>
                {
                    IsEnabled = true,
                    ItemValue = EditorVideoQuality.Medium,
                    Name = "Standard"
                },
                new ItemWithIsEnabledViewModel<EditorVideoQuality>
                {
                    IsEnabled = HasHighQualityVideoAccess,
                    ItemValue = EditorVideoQuality.High,
                    Name = "High"
                }
            };

            LoadPlaybackOptions();
        }

        /// <summary>
        /// Rebuilds the editable hotkey list from deep copies of the saved actions, so edits here
        /// do not touch the service until UpdateOptions. The reset call then uses a layout made of
        /// an empty layout plus the saved actions. It drops any action outside that layout and
        /// orders by it, without the confirmation the reset command asks for.
        /// </summary>
        private void LoadAppActions()
        {
            AppActions.Clear();
            AppActions.AddOrUpdate(new EmptyAppActionLayout());
            // Clones AppActionService.Actions dictionary items to another dictionary so changes won't be saved to the main service
            AppActions.AddOrUpdate(AppActionService.Actions.Select(a => a.DeepCopy()));
            _originalActions = AppActions.DeepCopy();

            var emptyAppActionActions = new EmptyAppActionLayout();
            emptyAppActionActions.AddOrUpdate(AppActionService.Actions);
            ResetDefaultHotKeysForActions(emptyAppActionActions);
        }

        /// <summary>
        /// Editable actions come from the layout's own filter, and their section is reassigned each
        /// run. System rows match when the search is blank, when any word of the description starts
        /// with the text, or when the shortcut text contains it ignoring case. For example, "DRAG"
        /// matches "Copy item" and the three draw-link rows through their shortcut text.
        /// </summary>
        private void ApplyHotkeySearchFilter()
        {
            var editableActions = AppActions.Filter(HotkeySearchText).ToList();
            foreach (var action in editableActions)
            {
                action.HotkeySection = GetHotkeySection(action);
            }

            var filteredSystemHotkeys = GetSystemHotkeys()
                .Where(row =>
                    string.IsNullOrWhiteSpace(HotkeySearchText) ||
                    (row.Description ?? string.Empty).AnyWordStartsWith(HotkeySearchText) ||
                    (row.ShortcutDisplayText ?? string.Empty).Contains(HotkeySearchText, StringComparison.OrdinalIgnoreCase))
                .ToList();

            editableActions.AddRange(filteredSystemHotkeys);

            FilteredAppActions = editableActions
                .OrderBy(action => HotkeySectionOrder.GetValueOrDefault(action.HotkeySection, int.MaxValue))
                .ToList();
        }

        /// <summary>
        /// The first matching arm wins. System rows and DropNote go to System, and press-and-hold
        /// is tested before Playback. Anything unlisted, or a null action, falls to Edits.
        /// </summary>
        private static string GetHotkeySection(AppAction action) =>
            action switch
            {
                not null when action.IsSystemHotkey => SystemSection,
                not null when action.ActionKey == ActionKeys.DropNote => SystemSection,
                not null when PlaybackPressAndHoldActionKeys.Contains(action.ActionKey) => PlaybackPressAndHoldSection,
                not null when PlaybackActionKeys.Contains(action.ActionKey) => PlaybackSection,
                not null when PresentationActionKeys.Contains(action.ActionKey) => PresentationSection,
                not null when ClipsActionKeys.Contains(action.ActionKey) => ClipsSection,
                not null when EditsActionKeys.Contains(action.ActionKey) => EditsSection,
                not null when TaggingActionKeys.Contains(action.ActionKey) => TaggingSection,
                _ => EditsSection
            };

        /// <summary>
        /// Creates new rows on every call. All rows share ActionKeys.Info and are marked
        /// IsSystemHotkey, so conflict detection, change markers, key-change subscriptions and
        /// saving all skip them. Segments are parsed from the joined display text.
        /// </summary>
        private static IEnumerable<AppAction> GetSystemHotkeys()
        {
            return SystemHotkeysMap.Select(x =>
            {
                var shortcutDisplayText = string.Join(" / ", x.Value.Shortcuts);
                return new AppAction(ActionKeys.Info)
                {
                    Description = x.Key,
                    ShortcutDisplayText = shortcutDisplayText,
                    IsSystemHotkey = true,
                    HotkeySection = SystemSection,
                    InfoTooltip = x.Value.InfoTooltip,
                    SystemHotkeySegments = SystemHotkeySegmentParser.ParseShortcutSegments(shortcutDisplayText).ToList()
                };
            });
        }

        /// <summary>
        /// Uses the configured display name for a modifier and falls back to the enum name when
        /// none is configured.
        /// </summary>
        private static string GetModifierName(ModifierKeys modifier) =>
            HotKey.Configuration.ModifierNames.TryGetValue(modifier, out var name)
                ? name
                : modifier.ToString();

        /// <summary>
        /// Clones the stored operations so edits in the dialog do not reach the stored options
        /// until UpdateSourceBackForwardOperations assigns them back.
        /// </summary>
        private void LoadBackForwardButtonsOperations()
        {
            Button1NavigationOperation = _options.Current.Button1NavigationOperation.Clone();
            Button2NavigationOperation = _options.Current.Button2NavigationOperation.Clone();
            Button3NavigationOperation = _options.Current.Button3NavigationOperation.Clone();
            Button4NavigationOperation = _options.Current.Button4NavigationOperation.Clone();

            AttachBackForwardButtonsOperationsPropertyChanged();
        }

        /// <summary>
        /// Loads cloned baseball/softball defaults. The change tracker then compares them with the
        /// baseline, so a reset shows as a pending change.
        /// </summary>
        private void LoadDefaultBaseballButtonsOperations()
        {
            Button1NavigationOperation = AppUserOptionsDefaults.Button1NavigationOperationBaseballDefault.Clone();
            Button2NavigationOperation = AppUserOptionsDefaults.Button2NavigationOperationBaseballDefault.Clone();
            Button3NavigationOperation = AppUserOptionsDefaults.Button3NavigationOperationBaseballDefault.Clone();
            Button4NavigationOperation = AppUserOptionsDefaults.Button4NavigationOperationBaseballDefault.Clone();

            AttachBackForwardButtonsOperationsPropertyChanged();
        }

        /// <summary>
        /// Loads cloned defaults for all other sports, following the same pattern as the baseball
        /// variant.
        /// </summary>
        private void LoadDefaultSportsButtonsOperations()
        {
            Button1NavigationOperation = AppUserOptionsDefaults.Button1NavigationOperationSportsDefault.Clone();
            Button2NavigationOperation = AppUserOptionsDefaults.Button2NavigationOperationSportsDefault.Clone();
            Button3NavigationOperation = AppUserOptionsDefaults.Button3NavigationOperationSportsDefault.Clone();
            Button4NavigationOperation = AppUserOptionsDefaults.Button4NavigationOperationSportsDefault.Clone();

            AttachBackForwardButtonsOperationsPropertyChanged();
        }

        /// <summary>
        /// Re-raises all four button properties and the three facade properties, so bindings on the
        /// selected button's unit and amount read the new objects.
        /// </summary>
        private void AttachBackForwardButtonsOperationsPropertyChanged()
        {
            this.RaisePropertyChanged(nameof(Button1NavigationOperation));
            this.RaisePropertyChanged(nameof(Button2NavigationOperation));
            this.RaisePropertyChanged(nameof(Button3NavigationOperation));
            this.RaisePropertyChanged(nameof(Button4NavigationOperation));

            this.RaisePropertyChanged(nameof(SelectedBackForwardOperation));
            this.RaisePropertyChanged(nameof(SelectedBackForwardOperationUnit));
            this.RaisePropertyChanged(nameof(SelectedBackForwardOperationSignedValue));
        }

        /// <summary>
        /// Assigns each stored operation only where the != comparison reports a difference from the
        /// edited one. Unchanged buttons keep their stored instance.
        /// </summary>
        private void UpdateSourceBackForwardOperations()
        {
            if (_options.Current.Button1NavigationOperation != Button1NavigationOperation)
                _options.Current.Button1NavigationOperation = Button1NavigationOperation;

            if (_options.Current.Button2NavigationOperation != Button2NavigationOperation)
                _options.Current.Button2NavigationOperation = Button2NavigationOperation;

            if (_options.Current.Button3NavigationOperation != Button3NavigationOperation)
                _options.Current.Button3NavigationOperation = Button3NavigationOperation;

            if (_options.Current.Button4NavigationOperation != Button4NavigationOperation)
                _options.Current.Button4NavigationOperation = Button4NavigationOperation;
        }

        /// <summary>
        /// Writes the dialog values into the stored general options in one Update call.
        /// ForceOffline and ShowSportIcon are written only when editing them is allowed, so
        /// otherwise the stored values stay as they were.
        /// </summary>
        private void UpdateGeneralOptions()
        {
            _options.Current.Update(x =>
            {
                x.AutoTitleEnabled = OptionsAutoTitleEnabled;
                x.CowboyRemoteEnabled = CowboyRemoteEnabled;
                x.AutoPauseEnabled = OptionsAutoPauseEnabled;

                if (AllowEditingForceOffline)
                {
                    x.ForceOffline = ForceOfflineEnabled;
                }

                if (AllowEditingSportIcon)
                {
                    x.ShowSportIcon = SportIconEnabled;
                }

                x.DownloadReceivedEdits = DownloadReceivedEdits;
                x.ClearCacheAfterDays = SelectedClearCacheValue;
                x.TextOverlayDisplayColumnHeader = OptionsTextOverlayDisplayColumnHeader;
                x.TextOverlayDefaultScreenLocationTop = OptionsTextOverlayDefaultScreenLocationTop;
                x.TextOverlayDefaultScreenLocationLeft = OptionsTextOverlayDefaultScreenLocationLeft;
                x.ExtendInPoint = ExtendInPoint;
                x.ExtendOutPoint = ExtendOutPoint;
                x.LegacyCaching = LegacyCaching;

                // Starts from the stored set, or an empty one, and adds visible column ids and
                // removes hidden ones. Ids stored for columns not listed here survive. For
                // example, stored {A, X} with row A hidden and row B visible becomes {X, B}.
                x.TextOverlayDefaultVisibleColumns = OptionsTextOverlayColumnDefaultVisibilities.Items
                    .Aggregate(x.TextOverlayDefaultVisibleColumns ?? ImmutableHashSet<string>.Empty, (accumulator, item) =>
                    {
                        return item.IsVisible
                            ? accumulator.Add(item.ColumnId)
                            : accumulator.Remove(item.ColumnId);
                    });

                x.VideoScrubbingWithMouseWheelEnabled = VideoScrubbingWithMouseWheelEnabled;

                x.SlidesPostOrder = SelectedSlidesPostOrder;
            });
        }
        /// <summary>
        /// Copies stored general options into the bound properties. The screen-location enum is
        /// derived from the two stored flags, and the column rows are rebuilt from the stored
        /// visible set. SelectedSlidesPostOrder falls back to the enum's default value when no
        /// entry matches.
        /// </summary>
        private void LoadGeneralOptions()
        {
            OptionsAutoTitleEnabled = _options.Current.GeneralOptions.AutoTitleEnabled;
            CowboyRemoteEnabled = _options.Current.GeneralOptions.CowboyRemoteEnabled;
            ForceOfflineEnabled = _options.Current.GeneralOptions.ForceOffline;
            SportIconEnabled = _options.Current.GeneralOptions.ShowSportIcon;
            DownloadReceivedEdits = _options.Current.GeneralOptions.DownloadReceivedEdits;
            OptionsAutoPauseEnabled = _options.Current.GeneralOptions.AutoPauseEnabled;
            SelectedClearCache = ClearCacheOptions.FirstOrDefault(o => o.Days == _options.Current.GeneralOptions.ClearCacheAfterDays);
            OptionsTextOverlayDisplayColumnHeader = _options.Current.GeneralOptions.TextOverlayDisplayColumnHeader;
            OptionsTextOverlayDefaultScreenLocationTop = _options.Current.GeneralOptions.TextOverlayDefaultScreenLocationTop;
            OptionsTextOverlayDefaultScreenLocationLeft = _options.Current.GeneralOptions.TextOverlayDefaultScreenLocationLeft;
            ExtendInPoint = _options.Current.GeneralOptions.ExtendInPoint;
            ExtendOutPoint = _options.Current.GeneralOptions.ExtendOutPoint;
            LegacyCaching = _options.Current.GeneralOptions.LegacyCaching;
            VideoScrubbingWithMouseWheelEnabled = _options.Current.GeneralOptions.VideoScrubbingWithMouseWheelEnabled;
            UpdateOptionsTextOverlayDefaultScreenLocation(OptionsTextOverlayDefaultScreenLocationTop, OptionsTextOverlayDefaultScreenLocationLeft);

            UpdateOptionsTextOverlayDefaultVisibleColumns(_options.Current.GeneralOptions.TextOverlayDefaultVisibleColumns);

            SelectedSlidesPostOrder = SlidesPostOrderValues.FirstOrDefault(x => x == _options.Current.GeneralOptions.SlidesPostOrder);
        }

        /// <summary>
        /// Builds one row per playlist column for the current user, marked visible when its id is
        /// in the stored set; a null set marks every row hidden. Edit replaces the rows in a single
        /// batch.
        /// </summary>
        private void UpdateOptionsTextOverlayDefaultVisibleColumns(ImmutableHashSet<string> textOverlayDefaultVisibleColumns)
        {
            var viewModels = PlaylistViewsProvider.GetColumns(_userContext)
               .Select(column => new BulkTextOverlayColumnDefaultVisibilityViewModel(
                           column.Id,
                           column.Header,
                           textOverlayDefaultVisibleColumns?.Contains(column.Id) ?? false))
               .ToList();

            OptionsTextOverlayColumnDefaultVisibilities.Edit(list =>
            {
                list.Clear();
                list.AddRange(viewModels);
            });
        }

        /// <summary>
        /// Stores the selected quality item converted to its enum value.
        /// </summary>
        private void UpdatePlaybackOptions()
        {
            _options.Current.Update(x =>
            {
                x.VideoQuality = (EditorVideoQuality)VideoQuality;
            });
        }

        /// <summary>
        /// Leaves VideoQuality null when the stored quality matches no entry in VideoQualityValues.
        /// </summary>
        private void LoadPlaybackOptions()
        {
            VideoQuality = VideoQualityValues.FirstOrDefault(x => (EditorVideoQuality)x == _options.Current.PlaybackOptions.VideoQuality);
        }

        /// <summary>
        /// Passes the notification on to the current options object; nothing in this view model
        /// changes.
        /// </summary>
        public void RaiseForceOfflineChanged()
        {
            _options.Current.RaiseForceOfflineChanged();
        }

        /// <summary>
        /// Reloads every editable value from the stores and clears the pending root override. It
        /// then captures a new baseline, so HasChanges returns to false.
        /// </summary>
        internal void LoadOptions()
        {
            LoadBackForwardButtonsOperations();
            LoadAppActions();
            LoadGeneralOptions();
            LoadPlaybackOptions();
            StorageRoot = null;
            CaptureOpenedValuesBaseline();
        }

        public void PrepareForDisplay()
        {
            LoadOptions();
        }

        /// <summary>
        /// Accept stays disabled until at least one value differs from the baseline and validation
        /// reports no errors.
        /// </summary>
        protected override bool CanAccept()
        {
            return !HasErrors && HasChanges;
        }

        /// <summary>
        /// Writes changes back in a fixed order: jump buttons, hotkeys, general options, playback
        /// options, storage root. The baseline is recaptured at the end, so the dialog then shows
        /// no pending changes.
        /// </summary>
        internal void UpdateOptions()
        {
            UpdateSourceBackForwardOperations();

            if (HasAppActionsChanges())
            {
                // Assigned empty hotkey values (when save changes button was pressed) will remain empty in AppActions therefore they will be saved as empty in user settings
                var savedActions = AppActions
                    .Where(action => !action.IsSystemHotkey)
                    .Where(action =>
                    {
                        var savedAction = AppActionService.Actions.Get(action.ActionKey);
                        return savedAction == null ||
                               action.Key != savedAction.Key ||
                               action.AlternativeKey != savedAction.AlternativeKey;
                    })
                    .ToList();
                // Saved actions with no counterpart in the dialog list are removed from the
                // service. The service is then sorted into the dialog's order.
                var deletedActions = AppActionService.Actions.Where(savedAction => AppActions.Get(savedAction.ActionKey) == null).ToList();
                AppActionService.Actions.AddOrUpdate(savedActions);
                deletedActions.ForEach(deletedAction => AppActionService.Actions.Remove(deletedAction.ActionKey));
                AppActionService.Actions.Sort(AppActions);
            }

            UpdateGeneralOptions();
            UpdatePlaybackOptions();

            if (!string.IsNullOrEmpty(_storageRoot))
            {
                _storageRoot = _storageRoot.Replace("file://", string.Empty);
                if (_storageRoot != _storageLocator.StoredRoot)
                {
                    // A rejected directory shows an error message, and an accepted one shows the
                    // application-directory warning.
                    if (!_storageLocator.SetRootDirectory(_storageRoot))
                    {
                        _dialogService.MessageBox("Synergy Editor", "Application data directory could not be used");
                    }
                    else
                    {
                        _dialogService.MessageBox(Strings.ApplicationDirectoryTitle, Strings.ApplicationDirectoryWarning);
                    }
                }
            }

            CaptureOpenedValuesBaseline();
        }

        /// <summary>
        /// Asks for confirmation, and only an OK answer resets the four jump buttons.
        /// </summary>
        private void ResetNavigationOperationsHandler()
        {
            _dialogService.ConfirmDialog("Synergy Editor", "Jump buttons settings will reset to their default values. Continue?", ok =>
            {
                if (!ok)
                {
                    return;
                }
                ResetDefaultButtonNavigationOperationsHandler();
            }, this);
        }

        /// <summary>
        /// Chooses the default set from the sport flag computed at construction, not from the
        /// current user at the time of the reset.
        /// </summary>
        private void ResetDefaultButtonNavigationOperationsHandler()
        {
            if (_isBaseballBasedSport)
            {
                LoadDefaultBaseballButtonsOperations();
                return;
            }

            LoadDefaultSportsButtonsOperations();
        }

        /// <summary>
        ///     There are 4 possible screen locations in the Options
        ///     1. Top Left
        ///     2. Top Right
        ///     3. Bottom Left
        ///     4. Bottom Right
        /// </summary>
        public void UpdateOptionsTextOverlayDefaultScreenLocation(bool isTop, bool isLeft)
        {
            // Maps the two flags to one of four corners, and every combination is covered. For
            // example, isTop false and isLeft true gives BottomLeft.
            OptionsTextOverlayDefaultScreenLocation = isTop switch
            {
                true when isLeft => TextOverlayScreenLocation.TopLeft,
                true when !isLeft => TextOverlayScreenLocation.TopRight,
                false when isLeft => TextOverlayScreenLocation.BottomLeft,
                false when !isLeft => TextOverlayScreenLocation.BottomRight
            };
        }

        /// <summary>
        /// Each Track call takes a value getter, a setter for that field's IsChanged flag and a
        /// trigger observable. Some also take an enable predicate, a custom equality or a baseline
        /// copier. The tracker compares each value with its baseline whenever a trigger fires.
        /// </summary>
        private void InitPendingChangesTracking()
        {
            _pendingChanges.Track(() => OptionsAutoTitleEnabled,
                    changed => OptionsAutoTitleEnabledIsChanged = changed,
                    this.WhenAnyValue(vm => vm.OptionsAutoTitleEnabled).Select(_ => Unit.Default));

            _pendingChanges.Track(() => CowboyRemoteEnabled,
                    changed => CowboyRemoteEnabledIsChanged = changed,
                    this.WhenAnyValue(vm => vm.CowboyRemoteEnabled).Select(_ => Unit.Default));

            _pendingChanges.Track(() => OptionsAutoPauseEnabled,
                    changed => OptionsAutoPauseEnabledIsChanged = changed,
                    this.WhenAnyValue(vm => vm.OptionsAutoPauseEnabled).Select(_ => Unit.Default));

            // The enable predicate keeps this field from counting as changed when force-offline
            // editing is not allowed.
            _pendingChanges.Track(() => ForceOfflineEnabled,
                    changed => ForceOfflineEnabledIsChanged = changed,
                    this.WhenAnyValue(vm => vm.ForceOfflineEnabled).Select(_ => Unit.Default),
                    () => AllowEditingForceOffline);

            _pendingChanges.Track(() => LegacyCaching,
                    changed => LegacyCachingIsChanged = changed,
                    this.WhenAnyValue(vm => vm.LegacyCaching).Select(_ => Unit.Default));

            _pendingChanges.Track(() => SportIconEnabled,
                    changed => SportIconEnabledIsChanged = changed,
                    this.WhenAnyValue(vm => vm.SportIconEnabled).Select(_ => Unit.Default),
                    () => AllowEditingSportIcon);

            // A null selection compares as the default quality value.
            _pendingChanges.Track(() => VideoQuality?.ItemValue ?? default(EditorVideoQuality),
                    changed => VideoQualityIsChanged = changed,
                    this.WhenAnyValue(vm => vm.VideoQuality).Select(_ => Unit.Default));

            // Re-evaluates when any row's IsVisible changes. The comparison uses set equality, so
            // row order does not matter.
            _pendingChanges.Track(GetCurrentTextOverlayVisibleColumnIds,
                    changed => TextOverlayColumnsIsChanged = changed,
                    OptionsTextOverlayColumnDefaultVisibilities.Connect()
                        .AutoRefresh(x => x.IsVisible)
                        .Select(_ => Unit.Default),
                    equals: (current, baseline) => current.SetEquals(baseline));

            _pendingChanges.Track(() => OptionsTextOverlayDefaultScreenLocation,
                    changed => TextOverlayDefaultScreenLocationIsChanged = changed,
                    this.WhenAnyValue(vm => vm.OptionsTextOverlayDefaultScreenLocation).Select(_ => Unit.Default));

            _pendingChanges.Track(() => OptionsTextOverlayDisplayColumnHeader,
                    changed => OptionsTextOverlayDisplayColumnHeaderIsChanged = changed,
                    this.WhenAnyValue(vm => vm.OptionsTextOverlayDisplayColumnHeader).Select(_ => Unit.Default));

            _pendingChanges.Track(() => SelectedSlidesPostOrder,
                    changed => SelectedSlidesPostOrderIsChanged = changed,
                    this.WhenAnyValue(vm => vm.SelectedSlidesPostOrder).Select(_ => Unit.Default));

            _pendingChanges.Track(() => DownloadReceivedEdits,
                    changed => DownloadReceivedEditsIsChanged = changed,
                    this.WhenAnyValue(vm => vm.DownloadReceivedEdits).Select(_ => Unit.Default));

            _pendingChanges.Track(() => NormalizeStorageRoot(StorageRoot),
                    changed => StorageRootIsChanged = changed,
                    this.WhenAnyValue(vm => vm.StorageRoot).Select(_ => Unit.Default));

            _pendingChanges.Track(() => SelectedClearCacheValue,
                    changed => ClearCacheIntervalIsChanged = changed,
                    this.WhenAnyValue(vm => vm.SelectedClearCacheValue).Select(_ => Unit.Default));

            // The baseline is stored as a clone, keeping it a separate instance from the live
            // operation. The same applies to buttons 2 to 4.
            _pendingChanges.Track(() => Button1NavigationOperation,
                    changed => Button1NavigationOperationIsChanged = changed,
                    this.WhenAnyValue(vm => vm.Button1NavigationOperation).Select(_ => Unit.Default),
                    captureBaseline: operation => operation?.Clone());

            _pendingChanges.Track(() => Button2NavigationOperation,
                    changed => Button2NavigationOperationIsChanged = changed,
                    this.WhenAnyValue(vm => vm.Button2NavigationOperation).Select(_ => Unit.Default),
                    captureBaseline: operation => operation?.Clone());

            _pendingChanges.Track(() => Button3NavigationOperation,
                    changed => Button3NavigationOperationIsChanged = changed,
                    this.WhenAnyValue(vm => vm.Button3NavigationOperation).Select(_ => Unit.Default),
                    captureBaseline: operation => operation?.Clone());

            _pendingChanges.Track(() => Button4NavigationOperation,
                    changed => Button4NavigationOperationIsChanged = changed,
                    this.WhenAnyValue(vm => vm.Button4NavigationOperation).Select(_ => Unit.Default),
                    captureBaseline: operation => operation?.Clone());

            _pendingChanges.Track(() => ExtendInPoint,
                    changed => ExtendInPointIsChanged = changed,
                    this.WhenAnyValue(vm => vm.ExtendInPoint).Select(_ => Unit.Default));

            _pendingChanges.Track(() => ExtendOutPoint,
                    changed => ExtendOutPointIsChanged = changed,
                    this.WhenAnyValue(vm => vm.ExtendOutPoint).Select(_ => Unit.Default));

            _pendingChanges.Track(() => VideoScrubbingWithMouseWheelEnabled,
                    changed => VideoScrubbingWithMouseWheelEnabledIsChanged = changed,
                    this.WhenAnyValue(vm => vm.VideoScrubbingWithMouseWheelEnabled).Select(_ => Unit.Default));

            // Selection flags and AppActions replacement only trigger a refresh. They have no
            // IsChanged flag of their own.
            _pendingChanges.ObserveChanges(
                this.WhenAnyValue(vm => vm.Button1NavigationOperationSelected).Select(_ => Unit.Default),
                this.WhenAnyValue(vm => vm.Button2NavigationOperationSelected).Select(_ => Unit.Default),
                this.WhenAnyValue(vm => vm.Button3NavigationOperationSelected).Select(_ => Unit.Default),
                this.WhenAnyValue(vm => vm.Button4NavigationOperationSelected).Select(_ => Unit.Default),
                this.WhenAnyValue(vm => vm.AppActions).Select(_ => Unit.Default));

            // Each new AppActions instance gets fresh per-action key subscriptions. WhenAnyValue
            // also emits the initial instance.
            this.WhenAnyValue(vm => vm.AppActions)
                .Subscribe(SubscribeToAppActionKeyChanges)
                .DisposeWith(Disposables);

            // Captured after all tracks are registered, so every tracked value starts as
            // unchanged.
            CaptureOpenedValuesBaseline();
        }

        /// <summary>
        /// Watches Key and AlternativeKey on every editable action. Skip(1) ignores the value
        /// emitted on subscription, so only real edits trigger a refresh. Handing the new set to
        /// the SerialDisposable disposes the set for the previous instance.
        /// </summary>
        private void SubscribeToAppActionKeyChanges(AppActionLayout actions)
        {
            var subscriptions = new CompositeDisposable();

            if (actions is not null)
            {
                foreach (var action in actions
                    .Where(action => !action.IsSystemHotkey))
                {
                    action
                        .WhenAnyValue(a => a.Key, a => a.AlternativeKey)
                        .Skip(1)
                        .Subscribe(_ => RefreshPendingChanges())
                        .DisposeWith(subscriptions);
                }
            }

            _appActionKeyChangeSubscriptions.Disposable = subscriptions;
        }

        /// <summary>
        /// Saves a deep copy of AppActions and the tracker baselines together, then refreshes so
        /// every change marker and HasChanges reflect the new baseline.
        /// </summary>
        private void CaptureOpenedValuesBaseline()
        {
            _openedAppActionsBaseline = AppActions.DeepCopy();
            _pendingChanges.CaptureBaseline();
            RefreshPendingChanges();
        }

        /// <summary>
        /// Change markers are refreshed before conflicts, and the conflict state is compared before
        /// and after. HasChanges is reassigned and commands are re-evaluated only when either the
        /// change state or the conflict state differs from before.
        /// </summary>
        private void RefreshPendingChanges()
        {
            _pendingChanges.Refresh();
            RefreshHotkeyChangeIndicators();
            var hasHotkeyConflictsBefore = HasHotkeyConflicts;
            RefreshHotkeyConflictIndicators();

            var hasChanges = _pendingChanges.HasChanges || HasAppActionsChanges();
            if (hasChanges != HasChanges || hasHotkeyConflictsBefore != HasHotkeyConflicts)
            {
                HasChanges = hasChanges;
                RefreshCommands();
            }
        }

        /// <summary>
        /// Marks each key slot changed against the opened baseline. An action missing from the
        /// baseline counts as changed only when that slot has an assignment.
        /// </summary>
        private void RefreshHotkeyChangeIndicators()
        {
            foreach (var action in AppActions.Where(action => !action.IsSystemHotkey))
            {
                var openedAction = _openedAppActionsBaseline?.Get(action.ActionKey);
                action.IsKeyChanged = openedAction == null
                    ? action.HasKeyAssignment
                    : action.Key != openedAction.Key;
                action.IsAlternativeKeyChanged = openedAction == null
                    ? action.HasAlternativeKeyAssignment
                    : action.AlternativeKey != openedAction.AlternativeKey;
            }
        }

        /// <summary>
        /// Counts every non-empty hotkey across both slots of every editable action, and a hotkey
        /// used more than once is a conflict. For example, if A.Key and B.AlternativeKey are both
        /// Ctrl+K, the count is 2: both slots are flagged and HotkeyConflictCount is 1. The same
        /// key in both slots of one action also counts as a conflict.
        /// </summary>
        private void RefreshHotkeyConflictIndicators()
        {
            var editableActions = AppActions
                .Where(action => !action.IsSystemHotkey)
                .ToList();

            var hotkeyUsageCount = new Dictionary<HotKey, int>();
            foreach (var action in editableActions)
            {
                if (action.Key != HotKey.None)
                {
                    hotkeyUsageCount[action.Key] = hotkeyUsageCount.GetValueOrDefault(action.Key) + 1;
                }

                if (action.AlternativeKey != HotKey.None)
                {
                    hotkeyUsageCount[action.AlternativeKey] = hotkeyUsageCount.GetValueOrDefault(action.AlternativeKey) + 1;
                }
            }

            var conflictedHotkeys = hotkeyUsageCount
                .Where(pair => pair.Value > 1)
                .Select(pair => pair.Key)
                .ToHashSet();

            foreach (var action in editableActions)
            {
                action.IsKeyConflict = action.Key != HotKey.None && conflictedHotkeys.Contains(action.Key);
                action.KeyConflictTooltip = action.IsKeyConflict
                    ? BuildHotkeyConflictTooltip(action, false, action.Key, editableActions)
                    : string.Empty;

                action.IsAlternativeKeyConflict = action.AlternativeKey != HotKey.None && conflictedHotkeys.Contains(action.AlternativeKey);
                action.AlternativeKeyConflictTooltip = action.IsAlternativeKeyConflict
                    ? BuildHotkeyConflictTooltip(action, true, action.AlternativeKey, editableActions)
                    : string.Empty;
            }

            HotkeyConflictCount = conflictedHotkeys.Count;
            HasHotkeyConflicts = HotkeyConflictCount > 0;
            HotkeyConflictTooltip = HotkeyConflictCount switch
            {
                0 => string.Empty,
                1 => "There is a hotkey conflict",
                _ => $"There are {HotkeyConflictCount} hotkey conflicts"
            };
        }

        /// <summary>
        /// Lists every other slot holding this hotkey while leaving out the slot itself. For
        /// example, an action with F5 in both slots gets "X (alternate)" on its primary slot and
        /// "X" on its alternate slot. The result is empty if nothing else matches.
        /// </summary>
        private static string BuildHotkeyConflictTooltip(
            AppAction currentAction,
            bool isAlternateSlot,
            HotKey hotkey,
            IEnumerable<AppAction> editableActions)
        {
            var tooltipLines = new List<string>();
            foreach (var action in editableActions)
            {
                if (action.Key == hotkey && (action != currentAction || isAlternateSlot))
                {
                    tooltipLines.Add(action.Description);
                }

                if (action.AlternativeKey == hotkey && !(action == currentAction && isAlternateSlot))
                {
                    tooltipLines.Add($"{action.Description} (alternate)");
                }
            }

            return tooltipLines.Count > 0
                ? "Already assigned to:\r\n" + tooltipLines.ToJoinedString(Environment.NewLine)
                : string.Empty;
        }

        /// <summary>
        /// Returns true on the first action whose keys differ from the baseline, or a new action
        /// that has any assignment. A new action with no assignment does not count. Last, it
        /// reports a change if any non-system baseline action is no longer present.
        /// </summary>
        private bool HasAppActionsChanges()
        {
            if (_openedAppActionsBaseline is null)
            {
                return false;
            }

            foreach (var action in AppActions.Where(action => !action.IsSystemHotkey))
            {
                var openedAction = _openedAppActionsBaseline.Get(action.ActionKey);
                if (openedAction == null)
                {
                    if (action.HasKeyAssignment || action.HasAlternativeKeyAssignment)
                    {
                        return true;
                    }

                    continue;
                }

                if (action.Key != openedAction.Key || action.AlternativeKey != openedAction.AlternativeKey)
                {
                    return true;
                }
            }

            return _openedAppActionsBaseline.Any(openedAction =>
                !openedAction.IsSystemHotkey &&
                AppActions.Get(openedAction.ActionKey) == null);
        }

        /// <summary>
        /// The current visible column ids as a set, compared with the baseline through SetEquals.
        /// </summary>
        private ImmutableHashSet<string> GetCurrentTextOverlayVisibleColumnIds()
        {
            return OptionsTextOverlayColumnDefaultVisibilities.Items
                .Where(item => item.IsVisible)
                .Select(item => item.ColumnId)
                .ToImmutableHashSet();
        }

        private static string NormalizeStorageRoot(string storageRoot) =>
            (storageRoot ?? string.Empty).Replace("file://", string.Empty, StringComparison.OrdinalIgnoreCase);
    }
}
