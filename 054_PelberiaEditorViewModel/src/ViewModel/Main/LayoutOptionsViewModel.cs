/*
 * Holds the editor's pane layout as bindable properties and keeps it in step with a layout
 * repository. The constructor loads the stored options, migrates them to version 3.0, repairs bad
 * heights and widths, and copies them into the properties. It then wires drag commands and change
 * subscriptions that write the whole layout back through SaveToSettings. Pane heights are kept as
 * two string sets, one for the theater view modes and one for every other mode. ToModel refreshes
 * the set for the current mode before building a fresh LayoutOptions. A view-mode event from the
 * media player placement service saves, swaps the active height set and saves again.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using ReactiveUI;
using ReactiveUI.SourceGenerators;
using ReactiveUI.Validation.Helpers;
using Serilog;
using Splat;
using Pelberia.Client;
using Pelberia.Client.Helper;
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.Model.Configuration;
using Pelberia.Editor.Model.Model.Configuration;
using Pelberia.Editor.ViewModel.Interfaces;
using Pelberia.Editor.Services;

namespace Pelberia.Editor.ViewModel.ViewModel.Main
{
    public partial class LayoutOptionsViewModel : ReactiveObject, IClosingAwareViewModel
    {
        /// <summary>
        /// Fixed pixel height added for the player's control strip when UpdatePaneSizesToOptimal
        /// sizes the top pane.
        /// </summary>
        public const double PlayerControlPanelInitialHeight = 100;

        /// <summary>
        /// Share of the root width given to the top-left pane by UpdatePaneSizesToOptimal; the
        /// top-right pane gets the rest (0.55).
        /// </summary>
        public const double PlayerPaneWidthRatio = 0.45;

        /// <summary>
        /// Height-to-width factor (0.5625) that turns the player's width into the video height it
        /// needs.
        /// </summary>
        public const double TargetVideoRatio = 9.0 / 16.0;

        /// <summary>
        /// Lower bound on the width used for the video height in UpdatePaneSizesToOptimal, so a
        /// narrow window still reserves height for a 505-wide player.
        /// </summary>
        public const double EditPaneMinWidth = 505;

        /// <summary>
        /// Minimum width in pixels below which a sidebar pane is collapsed instead of resized.
        /// </summary>
        private const double CollapseSidebarPaneThreshold = 30;

        public const double TopLeftPaneMinWidth = 505;

        public const double TopRightPaneMinWidth = 230;

        public const double TopRightPaneMinHeight = 200;

        public const double BottomPaneMinHeight = 180;

        public const double BottomLeftPaneMinWidth = 505;

        public const double BottomRightPaneMinWidth = 505;

        private readonly ILayoutOptionsRepository _layoutOptionsRepository;

        private readonly Pelberia.Editor.Services.IMediaPlayerPlacementService _mediaPlayerPlacementService;

        /// <summary>
        /// Untouched copy of what the repository returned, or null if it returned null. ToModel
        /// copies the *InitialHeight and *InitialWidth fields from it, so those values pass through
        /// unchanged on every save.
        /// </summary>
        private readonly LayoutOptions _originalLayoutOptions;

        /// <summary>
        /// Starts at the enum's default value and changes only in
        /// OnMediaPlayerPlacementServiceViewModeChanged. ToModel reads it to decide which cached
        /// height set to refresh.
        /// </summary>
        private AppViewMode _viewMode;

        /// <summary>
        /// These eight fields cache the four split heights per mode as strings. Only the set for
        /// the current mode is refreshed from the live properties; the other set keeps its last
        /// value so both can be saved.
        /// </summary>
        private string _lastTopPaneHeight;

        private string _lastTopPaneHeightForTheaterMode;

        private string _lastBottomPaneHeight;

        private string _lastBottomPaneHeightForTheaterMode;

        private string _lastTopLeftTopPaneHeight;

        private string _lastTopLeftTopPaneHeightForTheaterMode;

        private string _lastTopLeftBottomPaneHeight;

        private string _lastTopLeftBottomPaneHeightForTheaterMode;

        #region Commands
        /// <summary>
        /// Each drag command takes the new (Left, Right) lengths after a splitter drag. It returns
        /// the pair the view should keep, which differs from the input when a sidebar is collapsed.
        /// </summary>
        public ReactiveCommand<(CommonGridLength Left, CommonGridLength Right), (CommonGridLength Left, CommonGridLength Right)> FoldersPaneDragCompleted { get; }
        public ReactiveCommand<(CommonGridLength Left, CommonGridLength Right), (CommonGridLength Left, CommonGridLength Right)> TaggingTemplatePreviewPaneDragCompleted { get; }
        public ReactiveCommand<(CommonGridLength Left, CommonGridLength Right), (CommonGridLength Left, CommonGridLength Right)> TaggingTemplateFoldersPaneDragCompleted { get; }
        public ReactiveCommand<(CommonGridLength Left, CommonGridLength Right), (CommonGridLength Left, CommonGridLength Right)> VideoAssetsFoldersPaneDragCompleted { get; }
        public ReactiveCommand<(CommonGridLength Left, CommonGridLength Right), (CommonGridLength Left, CommonGridLength Right)> SacsGameFoldersPaneDragCompleted { get; }
        public ReactiveCommand<(CommonGridLength Left, CommonGridLength Right), (CommonGridLength Left, CommonGridLength Right)> MessagesPaneDragCompleted { get; }
        #endregion
        /// <summary>
        /// Owns every command and subscription made in the constructor, including the view-mode
        /// event handler; disposing it stops all automatic saving.
        /// </summary>
        public CompositeDisposable Disposables { get; } = new();

        #region Properties
        /// <summary>
        /// Measured size of the root pane. UpdatePaneSizesToOptimal falls back to WindowModeWidth
        /// or WindowModeHeight when a dimension here is 0.
        /// </summary>
        [Reactive] public partial Rectangle RootPaneRect { get; set; }
        [Reactive] public partial CommonGridLength TopLeftPaneWidth { get; set; }
        [Reactive] public partial CommonGridLength BottomLeftPaneWidth { get; set; }
        [Reactive] public partial CommonGridLength TopLeftTopPaneHeight { get; set; }
        [Reactive] public partial CommonGridLength TopLeftBottomPaneHeight { get; set; }
        [Reactive] public partial CommonGridLength TopRightPaneWidth { get; set; }
        [Reactive] public partial CommonGridLength BottomRightPaneWidth { get; set; }
        [Reactive] public partial CommonGridLength TopPaneHeight { get; set; }
        [Reactive] public partial CommonGridLength BottomPaneHeight { get; set; }
        [Reactive] public partial CommonGridLength EditFoldersPaneWidth { get; set; }
        [Reactive] public partial bool IsEditFoldersPaneExpanded { get; set; }
        [Reactive] public partial bool IsTaggingTemplateDocked { get; set; }
        [Reactive] public partial bool IsTaggingTemplatePinned { get; set; }
        [Reactive] public partial bool IsLivePreviewPinned { get; set; }
        [Reactive] public partial bool IsTaggingPropertiesPinned { get; set; }
        [Reactive] public partial bool IsPlayerPinned { get; set; }
        [Reactive] public partial bool IsEditPinned { get; set; }
        /// <summary>
        /// These three are plain properties with no change notification and no subscription, so
        /// they reach storage only when some other trigger calls SaveToSettings.
        /// </summary>
        public bool CachedIsVideosTabVisible { get; set; }
        public bool CachedIsTaggingTemplatesTabVisible { get; set; }
        public bool CachedIsSACSTabVisible { get; set; }
        /// <summary>
        /// Fallback size (1300 x 800) used by UpdatePaneSizesToOptimal before RootPaneRect has been
        /// measured; neither value is written by ToModel.
        /// </summary>
        [Reactive] public partial int WindowModeWidth { get; set; } = 1300;
        [Reactive] public partial int WindowModeHeight { get; set; } = 800;
        [Reactive] public partial CommonGridLength TaggingTemplatesPreviewPaneWidth { get; set; }
        [Reactive] public partial bool IsTaggingTemplatesPreviewExpanded { get; set; }
        [Reactive] public partial CommonGridLength TaggingTemplatesFoldersPaneWidth { get; set; }
        [Reactive] public partial bool IsTaggingTemplatesFoldersExpanded { get; set; }
        [Reactive] public partial CommonGridLength VideoAssetsFoldersPaneWidth { get; set; }
        [Reactive] public partial bool IsVideoAssetsFoldersExpanded { get; set; }
        [Reactive] public partial CommonGridLength SacsGamesFoldersPaneWidth { get; set; }
        [Reactive] public partial bool IsSacsGamesFoldersPaneExpanded { get; set; }
        [Reactive] public partial CommonGridLength MessagesSubjectsPaneWidth { get; set; }
        #endregion
        /// <summary>
        /// Current layout format version; a new Version(3, 0) is created on each read and stamped
        /// on every migrated and saved model.
        /// </summary>
        public static Version Version => new(3, 0);
        public LayoutOptionsViewModel(
            ILayoutOptionsRepository layoutOptionsRepository,
            IMediaPlayerPlacementService mediaPlayerPlacementService,
            ISchedulerProvider schedulerProvider)
        {
            _layoutOptionsRepository = layoutOptionsRepository;
            _mediaPlayerPlacementService = mediaPlayerPlacementService;
            // The same instance is later changed in place by Migrate and UpdateFromModel, which is
            // why the untouched clone below is taken first.
            LayoutOptions layoutOptions = _layoutOptionsRepository.LoadLayoutOptions();

            _originalLayoutOptions = (LayoutOptions?)layoutOptions?.Clone();

            // Migrate runs before UpdateFromModel so the properties are filled from a version-3.0
            // model.
            layoutOptions = Migrate(layoutOptions, out var wasResetToDefaults);

            // This runs before any save subscription exists, so filling the properties here
            // triggers no save; the Skip(1) calls below also drop the value each subscription sees
            // at once.
            UpdateFromModel(layoutOptions);

            // Only for a fresh or reset layout: WhenAnyValue fires immediately, so optimal sizes
            // are computed right away, at first from the 1300 x 800 fallback. They are computed
            // again on every later RootPaneRect change for the life of this object.
            if (wasResetToDefaults)
            {
                this.WhenAnyValue(x => x.RootPaneRect)
                    .Subscribe(_ =>
                    {
                        UpdatePaneSizesToOptimal();
                    })
                    .DisposeWith(Disposables);
            }

            // Collapse rule: if the dragged folders pane is under 30 pixels wide, the pane is
            // marked collapsed and EditFoldersPaneWidth keeps its old value, which is returned so
            // the last usable width survives. Example: a drag to 12 returns the stored width; a
            // drag to 40 stores and returns 40.
            FoldersPaneDragCompleted = ReactiveCommand.Create<(CommonGridLength Left, CommonGridLength Right), (CommonGridLength Left, CommonGridLength Right)>(
                tuple =>
                {
                    if (tuple.Left.Value < CollapseSidebarPaneThreshold)
                    {
                        IsEditFoldersPaneExpanded = false;
                        return (EditFoldersPaneWidth, tuple.Right);
                    }
                    EditFoldersPaneWidth = tuple.Left;
                    return tuple;
                })
            .DisposeWith(Disposables);

            // Skip(1) drops the value WhenAnyValue emits on subscribe, so loading the layout does
            // not save it straight back. Throttle waits until drags pause for 0.2 s before
            // writing, and the save then runs on the UI thread.
            this.WhenAnyValue(x => x.EditFoldersPaneWidth)
                .Skip(1)
                .Throttle(TimeSpan.FromSeconds(0.2), schedulerProvider.TaskPool)
                .ObserveOnUI()
                .Subscribe(_ => SaveToSettings())
                .DisposeWith(Disposables);

            // Expanded flags are saved at once without throttling, including the collapse made by
            // the drag command above.
            this.WhenAnyValue(x => x.IsEditFoldersPaneExpanded)
                .Skip(1)
                .Subscribe(_ => SaveToSettings())
                .DisposeWith(Disposables);

            // Same collapse rule as the folders pane, but tested on the Right length, because this
            // command stores the right-hand side as the preview width.
            TaggingTemplatePreviewPaneDragCompleted = ReactiveCommand.Create<(CommonGridLength Left, CommonGridLength Right), (CommonGridLength Left, CommonGridLength Right)>(
                tuple =>
                {
                    if (tuple.Right.Value < CollapseSidebarPaneThreshold)
                    {
                        IsTaggingTemplatesPreviewExpanded = false;
                        return (tuple.Left, TaggingTemplatesPreviewPaneWidth);
                    }
                    TaggingTemplatesPreviewPaneWidth = tuple.Right;
                    return tuple;
                })
            .DisposeWith(Disposables);

            this.WhenAnyValue(x => x.TaggingTemplatesPreviewPaneWidth)
                .Skip(1)
                .Throttle(TimeSpan.FromSeconds(0.2), schedulerProvider.TaskPool)
                .ObserveOnUI()
                .Subscribe(_ => SaveToSettings())
                .DisposeWith(Disposables);

            this.WhenAnyValue(x => x.IsTaggingTemplatesPreviewExpanded)
                .Skip(1)
                .Subscribe(_ => SaveToSettings())
                .DisposeWith(Disposables);

            // Same collapse rule as FoldersPaneDragCompleted, applied to the tagging-template
            // folders pane on the left side.
            TaggingTemplateFoldersPaneDragCompleted = ReactiveCommand.Create<(CommonGridLength Left, CommonGridLength Right), (CommonGridLength Left, CommonGridLength Right)>(
                tuple =>
                {
                    if (tuple.Left.Value < CollapseSidebarPaneThreshold)
                    {
                        IsTaggingTemplatesFoldersExpanded = false;
                        return (TaggingTemplatesFoldersPaneWidth, tuple.Right);
                    }
                    TaggingTemplatesFoldersPaneWidth = tuple.Left;
                    return tuple;
                })
            .DisposeWith(Disposables);

            this.WhenAnyValue(x => x.TaggingTemplatesFoldersPaneWidth)
                .Skip(1)
                .Throttle(TimeSpan.FromSeconds(0.2), schedulerProvider.TaskPool)
                .ObserveOnUI()
                .Subscribe(_ => SaveToSettings())
                .DisposeWith(Disposables);

            this.WhenAnyValue(x => x.IsTaggingTemplatesFoldersExpanded)
                .Skip(1)
                .Subscribe(_ => SaveToSettings())
                .DisposeWith(Disposables);

            // Same collapse rule, applied to the video-assets folders pane on the left side.
            VideoAssetsFoldersPaneDragCompleted = ReactiveCommand.Create<(CommonGridLength Left, CommonGridLength Right), (CommonGridLength Left, CommonGridLength Right)>(
                tuple =>
                {
                    if (tuple.Left.Value < CollapseSidebarPaneThreshold)
                    {
                        IsVideoAssetsFoldersExpanded = false;
                        return (VideoAssetsFoldersPaneWidth, tuple.Right);
                    }
                    VideoAssetsFoldersPaneWidth = tuple.Left;
                    return tuple;
                })
            .DisposeWith(Disposables);

            this.WhenAnyValue(x => x.VideoAssetsFoldersPaneWidth)
                .Skip(1)
                .Throttle(TimeSpan.FromSeconds(0.2), schedulerProvider.TaskPool)
                .ObserveOnUI()
                .Subscribe(_ => SaveToSettings())
                .DisposeWith(Disposables);

            this.WhenAnyValue(x => x.IsVideoAssetsFoldersExpanded)
                .Skip(1)
                .Subscribe(_ => SaveToSettings())
                .DisposeWith(Disposables);

            // Same collapse rule, applied to the games folders pane on the left side.
            SacsGameFoldersPaneDragCompleted = ReactiveCommand.Create<(CommonGridLength Left, CommonGridLength Right), (CommonGridLength Left, CommonGridLength Right)>(
                tuple =>
                {
                    if (tuple.Left.Value < CollapseSidebarPaneThreshold)
                    {
                        IsSacsGamesFoldersPaneExpanded = false;
                        return (SacsGamesFoldersPaneWidth, tuple.Right);
                    }
                    SacsGamesFoldersPaneWidth = tuple.Left;
                    return tuple;
                })
            .DisposeWith(Disposables);

            this.WhenAnyValue(x => x.SacsGamesFoldersPaneWidth)
                .Skip(1)
                .Throttle(TimeSpan.FromSeconds(0.2), schedulerProvider.TaskPool)
                .ObserveOnUI()
                .Subscribe(_ => SaveToSettings())
                .DisposeWith(Disposables);

            this.WhenAnyValue(x => x.IsSacsGamesFoldersPaneExpanded)
                .Skip(1)
                .Subscribe(_ => SaveToSettings())
                .DisposeWith(Disposables);

            // No collapse threshold here: any left width, even below 30, is stored as the messages
            // subjects width.
            MessagesPaneDragCompleted = ReactiveCommand.Create<(CommonGridLength Left, CommonGridLength Right), (CommonGridLength Left, CommonGridLength Right)>(
                tuple =>
                {
                    var left = tuple.Left;
                    MessagesSubjectsPaneWidth = left;
                    return tuple;
                })
            .DisposeWith(Disposables);

            this.WhenAnyValue(x => x.MessagesSubjectsPaneWidth)
                .Skip(1)
                .Throttle(TimeSpan.FromSeconds(0.2), schedulerProvider.TaskPool)
                .ObserveOnUI()
                .Subscribe(_ => SaveToSettings())
                .DisposeWith(Disposables);

            // The handler is attached on subscribe and detached when Disposables is disposed. Its
            // calls are moved to the UI thread because it sets bound properties and saves.
            Disposables.Add(Observable.FromEventPattern<ViewModeChangedEventArgs>(
                    h => _mediaPlayerPlacementService.ViewModeChanged += h,
                    h => _mediaPlayerPlacementService.ViewModeChanged -= h)
                .ObserveOnUI()
                .Subscribe(x => OnMediaPlayerPlacementServiceViewModeChanged(x.EventArgs)));
        }

        /// <summary>
        /// Besides saving, ToModel refreshes the cached height strings for the current view mode,
        /// so calling this also changes state used by the next save.
        /// </summary>
        public void SaveToSettings()
        {
            LayoutOptions model = ToModel();
            _layoutOptionsRepository.SaveLayoutOptions(model);
        }

        /// <summary>
        /// Saves synchronously and returns an already completed task with true, so this object
        /// never holds up closing.
        /// </summary>
        public Task<bool> GetClosingTask()
        {
            this.SaveToSettings();
            return Task.FromResult(true);
        }

        /// <summary>
        /// Migrates the stored layout options to the current version,
        /// resetting them to defaults when they are missing or older than version 2.0.
        /// </summary>
        private static LayoutOptions Migrate(
            LayoutOptions layoutOptions,
            out bool wasResetToDefaults)
        {
            LayoutOptions model = layoutOptions;
            wasResetToDefaults = false;

            // Missing options or a missing or pre-2.0 version discard the stored layout for
            // defaults, marked as 2.0 so the 3.0 step below still runs on them.
            if(model?.Version == null || model.Version < new Version(2, 0))
            {
                model = LayoutOptions.NewWithDefaults();
                model.Version = new Version(2, 0);
                wasResetToDefaults = true;
            }

            // Example: a stored 2.5 layout keeps its sizes but gets four pinned flags forced true
            // and becomes 3.0; a reset layout goes through this step as well.
            if (model.Version < new Version(3, 0))
            {
                model.IsEditPinned = true;
                model.IsTaggingTemplatePinned = true;
                model.IsPlayerPinned = true;
                model.IsTaggingPropertiesPinned = true;
                model.Version = new Version(3, 0);
            }

            // Any version, including one newer than 3.0, ends up stamped with the current Version.
            model.Version = Version;
            return model;
        }

        /// <summary>
        /// Example with RootPaneRect 0 x 0 and the 1300 x 800 fallback: max(1300 × 0.45, 505) =
        /// 585, times 0.5625 = 329.06, plus 100 and 2.5 gives 431.56. That is 0.539 of 800 for the
        /// top pane and 0.461 for the bottom pane. At a width of 1000, 450 is raised to 505.
        /// </summary>
        private void UpdatePaneSizesToOptimal()
        {
            TopLeftPaneWidth = new CommonGridLength(PlayerPaneWidthRatio, true);
            // Reads TopLeftPaneWidth back, so it must be set first.
            TopRightPaneWidth = new CommonGridLength(1 - TopLeftPaneWidth.Value, true);

            // A zero measured dimension means the root pane has not been laid out yet, so the
            // window-mode size stands in.
            double _modeWidth = this.RootPaneRect.Width != 0 ? this.RootPaneRect.Width : this.WindowModeWidth;
            double _modeHeight = this.RootPaneRect.Height != 0 ? this.RootPaneRect.Height : this.WindowModeHeight;

            double _topPaneHeight =
                Math.Max(_modeWidth * this.TopLeftPaneWidth.Value, EditPaneMinWidth) * TargetVideoRatio +
                LayoutOptionsViewModel.PlayerControlPanelInitialHeight +
                2.5;

            TopPaneHeight = new CommonGridLength(_topPaneHeight / _modeHeight, true);
            BottomPaneHeight = new CommonGridLength(1 - TopPaneHeight.Value, true);
        }

        private LayoutOptions ToModel()
        {
            // Theater and TheaterWide share one height set; every other mode writes to the normal
            // set. The set not in use keeps the strings last loaded or recorded for it.
            switch (_viewMode)
            {
                case AppViewMode.Theater:
                case AppViewMode.TheaterWide:
                {
                    _lastTopPaneHeightForTheaterMode = TopPaneHeight.ToString();
                    _lastBottomPaneHeightForTheaterMode = BottomPaneHeight.ToString();
                    _lastTopLeftTopPaneHeightForTheaterMode = TopLeftTopPaneHeight.ToString();
                    _lastTopLeftBottomPaneHeightForTheaterMode = TopLeftBottomPaneHeight.ToString();
                    break;
                }
                default:
                {
                    _lastTopPaneHeight = TopPaneHeight.ToString();
                    _lastBottomPaneHeight = BottomPaneHeight.ToString();
                    _lastTopLeftTopPaneHeight = TopLeftTopPaneHeight.ToString();
                    _lastTopLeftBottomPaneHeight = TopLeftBottomPaneHeight.ToString();
                    break;
                }
            }
            // Builds a new model from defaults each time, so LayoutOptions fields not assigned
            // here keep their default values.
            return LayoutOptions.NewWithDefaults().With(o =>
            {
                o.TopPaneHeight = _lastTopPaneHeight;
                o.TopPaneHeightForTheaterMode = _lastTopPaneHeightForTheaterMode;
                o.BottomPaneHeight = _lastBottomPaneHeight;
                o.BottomPaneHeightForTheaterMode = _lastBottomPaneHeightForTheaterMode;
                o.TopLeftPaneWidth = TopLeftPaneWidth.ToString();
                o.TopRightPaneWidth = TopRightPaneWidth.ToString();
                o.BottomLeftPaneWidth = BottomLeftPaneWidth.ToString();
                o.BottomRightPaneWidth = BottomRightPaneWidth.ToString();
                o.TopLeftTopPaneHeight = _lastTopLeftTopPaneHeight;
                o.TopLeftTopPaneHeightForTheaterMode = _lastTopLeftTopPaneHeightForTheaterMode;
                o.TopLeftBottomPaneHeight = _lastTopLeftBottomPaneHeight;
                o.TopLeftBottomPaneHeightForTheaterMode = _lastTopLeftBottomPaneHeightForTheaterMode;
                o.EditFoldersPaneWidth = EditFoldersPaneWidth.ToString();
                o.IsEditFoldersPaneExpanded = IsEditFoldersPaneExpanded;

                o.IsTaggingTemplateDocked = IsTaggingTemplateDocked;
                o.IsTaggingTemplatePinned = IsTaggingTemplatePinned;
                o.IsTaggingPropertiesPinned = IsTaggingPropertiesPinned;
                o.IsLivePreviewPinned = IsLivePreviewPinned;
                o.IsPlayerPinned = IsPlayerPinned;
                o.IsEditPinned = IsEditPinned;
                o.CachedIsVideosTabVisible = CachedIsVideosTabVisible;
                o.CachedIsTaggingTemplatesTabVisible = CachedIsTaggingTemplatesTabVisible;
                o.CachedIsSACSTabVisible = CachedIsSACSTabVisible;
                o.TaggingTemplatesPreviewPaneWidth = TaggingTemplatesPreviewPaneWidth.ToString();
                o.IsTaggingTemplatesPreviewExpanded = IsTaggingTemplatesPreviewExpanded;
                o.TaggingTemplatesFoldersPaneWidth = TaggingTemplatesFoldersPaneWidth.ToString();
                o.IsTaggingTemplatesFoldersExpanded = IsTaggingTemplatesFoldersExpanded;
                o.VideoAssetsFoldersPaneWidth = VideoAssetsFoldersPaneWidth.ToString();
                o.IsVideoAssetsFoldersExpanded = IsVideoAssetsFoldersExpanded;
                o.SacsGamesFoldersPaneWidth = SacsGamesFoldersPaneWidth.ToString();
                o.IsSacsGamesFoldersPaneExpanded = IsSacsGamesFoldersPaneExpanded;
                o.MessagesSubjectsPaneWidth = MessagesSubjectsPaneWidth.ToString();
                o.Version = Version;

                // With no original model, the initial-size fields stay at their defaults.
                if (_originalLayoutOptions != null)
                {
                    o.BottomLeftPaneInitialHeight = _originalLayoutOptions.BottomLeftPaneInitialHeight;
                    o.LeftPaneInitialWidth = _originalLayoutOptions.LeftPaneInitialWidth;
                    o.RightPaneInitialWidth = _originalLayoutOptions.RightPaneInitialWidth;
                    o.TopPaneInitialHeight = _originalLayoutOptions.TopPaneInitialHeight;
                    o.BottomPaneInitialHeight = _originalLayoutOptions.BottomPaneInitialHeight;
                    o.TopLeftPaneInitialWidth = _originalLayoutOptions.TopLeftPaneInitialWidth;
                    o.TopRightPaneInitialWidth = _originalLayoutOptions.TopRightPaneInitialWidth;
                    o.BottomLeftPaneInitialWidth = _originalLayoutOptions.BottomLeftPaneInitialWidth;
                    o.BottomRightPaneInitialWidth = _originalLayoutOptions.BottomRightPaneInitialWidth;
                    o.TopLeftTopPaneInitialHeight = _originalLayoutOptions.TopLeftTopPaneInitialHeight;
                    o.TopLeftBottomPaneInitialHeight = _originalLayoutOptions.TopLeftBottomPaneInitialHeight;
                }
            });
        }

        /// <summary>
        /// Repairs the model in place first, so the caches and properties below never take the
        /// heights or widths those checks reject.
        /// </summary>
        private void UpdateFromModel(LayoutOptions model)
        {
            ResetDefaultHeightsIfCorrupted(model);
            ResetDefaultPaneWidthsIfMismatched(model);

            // Both mode sets are cached, but only the normal-mode heights are applied to the
            // properties below.
            _lastTopPaneHeight = model.TopPaneHeight;
            _lastTopPaneHeightForTheaterMode = model.TopPaneHeightForTheaterMode;
            _lastBottomPaneHeight = model.BottomPaneHeight;
            _lastBottomPaneHeightForTheaterMode = model.BottomPaneHeightForTheaterMode;

            _lastTopLeftTopPaneHeight = model.TopLeftTopPaneHeight;
            _lastTopLeftTopPaneHeightForTheaterMode = model.TopLeftTopPaneHeightForTheaterMode;
            _lastTopLeftBottomPaneHeight = model.TopLeftBottomPaneHeight;
            _lastTopLeftBottomPaneHeightForTheaterMode = model.TopLeftBottomPaneHeightForTheaterMode;

            // Only these eight values are guarded against null; a null keeps the property's
            // current value.
            if (model.TopPaneHeight != null)
                TopPaneHeight = CommonGridLength.FromString(model.TopPaneHeight);

            if (model.BottomPaneHeight != null)
                BottomPaneHeight = CommonGridLength.FromString(model.BottomPaneHeight);

            if (model.TopLeftPaneWidth != null)
                TopLeftPaneWidth = CommonGridLength.FromString(model.TopLeftPaneWidth);

            if (model.TopRightPaneWidth != null)
                TopRightPaneWidth = CommonGridLength.FromString(model.TopRightPaneWidth);

            if (model.BottomLeftPaneWidth != null)
                BottomLeftPaneWidth = CommonGridLength.FromString(model.BottomLeftPaneWidth);

            if (model.BottomRightPaneWidth != null)
                BottomRightPaneWidth = CommonGridLength.FromString(model.BottomRightPaneWidth);

            if (model.TopLeftTopPaneHeight != null)
                TopLeftTopPaneHeight = CommonGridLength.FromString(model.TopLeftTopPaneHeight);

            if (model.TopLeftBottomPaneHeight != null)
                TopLeftBottomPaneHeight = CommonGridLength.FromString(model.TopLeftBottomPaneHeight);

            EditFoldersPaneWidth = CommonGridLength.FromString(model.EditFoldersPaneWidth);
            IsEditFoldersPaneExpanded = model.IsEditFoldersPaneExpanded;

            IsTaggingTemplateDocked = model.IsTaggingTemplateDocked;
            IsTaggingTemplatePinned = model.IsTaggingTemplatePinned;
            IsTaggingPropertiesPinned = model.IsTaggingPropertiesPinned;
            IsPlayerPinned = model.IsPlayerPinned;
            IsEditPinned = model.IsEditPinned;
            CachedIsVideosTabVisible = model.CachedIsVideosTabVisible;
            CachedIsTaggingTemplatesTabVisible = model.CachedIsTaggingTemplatesTabVisible;
            CachedIsSACSTabVisible = model.CachedIsSACSTabVisible;
            IsLivePreviewPinned = model.IsLivePreviewPinned;
            TaggingTemplatesPreviewPaneWidth = CommonGridLength.FromString(model.TaggingTemplatesPreviewPaneWidth);
            IsTaggingTemplatesPreviewExpanded = model.IsTaggingTemplatesPreviewExpanded;
            TaggingTemplatesFoldersPaneWidth = CommonGridLength.FromString(model.TaggingTemplatesFoldersPaneWidth);
            IsTaggingTemplatesFoldersExpanded = model.IsTaggingTemplatesFoldersExpanded;
            VideoAssetsFoldersPaneWidth = CommonGridLength.FromString(model.VideoAssetsFoldersPaneWidth);
            IsVideoAssetsFoldersExpanded = model.IsVideoAssetsFoldersExpanded;
            SacsGamesFoldersPaneWidth = CommonGridLength.FromString(model.SacsGamesFoldersPaneWidth);
            IsSacsGamesFoldersPaneExpanded = model.IsSacsGamesFoldersPaneExpanded;
            MessagesSubjectsPaneWidth = CommonGridLength.FromString(model.MessagesSubjectsPaneWidth);
        }

        /// <summary>
        /// Order matters. The first save records the current heights under the old mode because
        /// _viewMode has not changed yet. The reload then returns the values just saved, and the
        /// new mode's set is applied. The second save records that set under the new mode. Setting
        /// _viewMode before the first save would write the old heights into the new mode's slot.
        /// </summary>
        private void OnMediaPlayerPlacementServiceViewModeChanged(ViewModeChangedEventArgs args)
        {
            SaveToSettings();

            _viewMode = args.NewViewMode;
            var layoutOptions = _layoutOptionsRepository.LoadLayoutOptions();

            switch (_viewMode)
            {
                case AppViewMode.Theater:
                case AppViewMode.TheaterWide:
                {
                    TopPaneHeight = CommonGridLength.FromString(layoutOptions.TopPaneHeightForTheaterMode);
                    BottomPaneHeight = CommonGridLength.FromString(layoutOptions.BottomPaneHeightForTheaterMode);
                    TopLeftTopPaneHeight = CommonGridLength.FromString(layoutOptions.TopLeftTopPaneHeightForTheaterMode);
                    TopLeftBottomPaneHeight = CommonGridLength.FromString(layoutOptions.TopLeftBottomPaneHeightForTheaterMode);
                    break;
                }
                default:
                {
                    TopPaneHeight = CommonGridLength.FromString(layoutOptions.TopPaneHeight);
                    BottomPaneHeight = CommonGridLength.FromString(layoutOptions.BottomPaneHeight);
                    TopLeftTopPaneHeight = CommonGridLength.FromString(layoutOptions.TopLeftTopPaneHeight);
                    TopLeftBottomPaneHeight = CommonGridLength.FromString(layoutOptions.TopLeftBottomPaneHeight);
                    break;
                }
            }

            SaveToSettings();
        }

        /// <summary>
        /// Each height group is replaced as a whole when any one of its four values fails
        /// IsCorrupted. Example: a normal TopPaneHeight of "0" resets all four normal heights and
        /// leaves the theater set alone.
        /// </summary>
        internal static void ResetDefaultHeightsIfCorrupted(LayoutOptions model)
        {
            var defaults = LayoutOptions.NewWithDefaults();

            var args = new[]
            {
                model.TopPaneHeight,
                model.BottomPaneHeight,
                model.TopLeftTopPaneHeight,
                model.TopLeftBottomPaneHeight
            };

            if (args.Any(IsCorrupted))
            {
                model.TopPaneHeight = defaults.TopPaneHeight;
                model.BottomPaneHeight = defaults.BottomPaneHeight;
                model.TopLeftTopPaneHeight = defaults.TopLeftTopPaneHeight;
                model.TopLeftBottomPaneHeight = defaults.TopLeftBottomPaneHeight;
                Log.Logger.Information("Restored default heights: {FieldNames}",
                    $"{nameof(model.TopPaneHeight)}, {nameof(model.BottomPaneHeight)}, " +
                    $"{nameof(model.TopLeftTopPaneHeight)}, {nameof(model.TopLeftBottomPaneHeight)}");
            }

            var argsForTheaterMode = new[]
            {
                model.TopPaneHeightForTheaterMode,
                model.BottomPaneHeightForTheaterMode,
                model.TopLeftTopPaneHeightForTheaterMode,
                model.TopLeftBottomPaneHeightForTheaterMode
            };

            if (argsForTheaterMode.Any(IsCorrupted))
            {
                model.TopPaneHeightForTheaterMode = defaults.TopPaneHeightForTheaterMode;
                model.BottomPaneHeightForTheaterMode = defaults.BottomPaneHeightForTheaterMode;
                model.TopLeftTopPaneHeightForTheaterMode = defaults.TopLeftTopPaneHeightForTheaterMode;
                model.TopLeftBottomPaneHeightForTheaterMode = defaults.TopLeftBottomPaneHeightForTheaterMode;
                Log.Logger.Information("Restored default heights: {FieldNames}",
                    $"{nameof(model.TopPaneHeightForTheaterMode)}, {nameof(model.BottomPaneHeightForTheaterMode)}, " +
                    $"{nameof(model.TopLeftTopPaneHeightForTheaterMode)}, {nameof(model.TopLeftBottomPaneHeightForTheaterMode)}");
            }
        }

        /// <summary>
        /// Each of the five widths is checked on its own and replaced by its default when its '*'
        /// usage differs from the default's. Example: a default containing '*' and a stored "250"
        /// gives back the default. Both strings must be non-null, since Contains is called on each.
        /// </summary>
        internal static void ResetDefaultPaneWidthsIfMismatched(LayoutOptions model)
        {
            var defaults = LayoutOptions.NewWithDefaults();

            if (IsMismatched(defaults.EditFoldersPaneWidth, model.EditFoldersPaneWidth))
            {
                model.EditFoldersPaneWidth = defaults.EditFoldersPaneWidth;
                Log.Logger.Information("Restored default widths: {FieldName}", nameof(model.EditFoldersPaneWidth));
            }
            if (IsMismatched(defaults.SacsGamesFoldersPaneWidth, model.SacsGamesFoldersPaneWidth))
            {
                model.SacsGamesFoldersPaneWidth = defaults.SacsGamesFoldersPaneWidth;
                Log.Logger.Information("Restored default widths: {FieldName}", nameof(model.SacsGamesFoldersPaneWidth));
            }
            if (IsMismatched(defaults.TaggingTemplatesFoldersPaneWidth, model.TaggingTemplatesFoldersPaneWidth))
            {
                model.TaggingTemplatesFoldersPaneWidth = defaults.TaggingTemplatesFoldersPaneWidth;
                Log.Logger.Information("Restored default widths: {FieldName}", nameof(model.TaggingTemplatesFoldersPaneWidth));
            }
            if (IsMismatched(defaults.VideoAssetsFoldersPaneWidth, model.VideoAssetsFoldersPaneWidth))
            {
                model.VideoAssetsFoldersPaneWidth = defaults.VideoAssetsFoldersPaneWidth;
                Log.Logger.Information("Restored default widths: {FieldName}", nameof(model.VideoAssetsFoldersPaneWidth));
            }
            if (IsMismatched(defaults.TaggingTemplatesPreviewPaneWidth, model.TaggingTemplatesPreviewPaneWidth))
            {
                model.TaggingTemplatesPreviewPaneWidth = defaults.TaggingTemplatesPreviewPaneWidth;
                Log.Logger.Information("Restored default widths: {FieldName}", nameof(model.TaggingTemplatesPreviewPaneWidth));
            }
        }

        /// <summary>
        /// Example: null, "", "-3" and "0" count as corrupted, while "0*" and "0.5*" do not,
        /// because the zero test is an exact string match.
        /// </summary>
        private static bool IsCorrupted(string height) =>
            string.IsNullOrEmpty(height) || height.StartsWith('-') || height == "0";

        /// <summary>
        /// True when exactly one of the two strings contains '*'; the rest of each string is not
        /// compared.
        /// </summary>
        private static bool IsMismatched(string first, string second) => first.Contains('*') != second.Contains('*');
    }
}
