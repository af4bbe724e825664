/*
 * Sets up the tagging canvas view model. The constructor stores the injected services, creates the
 * scroll model and the commands, and connects reactive subscriptions that keep derived properties,
 * zoom, link selectability and undo history in step with editing state, selection and layout. Each
 * subscription is added to _disposables, so disposing the view model tears them down. The
 * constructor ends by building the tag hierarchy on a background task. Exclusive link execution
 * records in-flight shape pairs in a locked list so that mutually linked shapes do not keep
 * triggering each other.
 */
using ReactiveUI;
using Serilog;
using SkiaSharp;
using Pelberia;
using Pelberia.Client;
using Pelberia.Client.Controls.Tagging.Hierarchy;
using Pelberia.Client.Controls.Tagging.ViewModels.Persistence;
using Pelberia.Client.Controls.Tagging.ViewModels.ViewModels;
using Pelberia.Client.Controls.Skia.ViewModels;
using Pelberia.Client.Controls.Skia.ViewModels.PropertiesViewModels;
using Pelberia.Client.Controls.Operations;
using Pelberia.Client.Controls.Tagging.ViewModels.Utils;
using Pelberia.Client.History;
using Pelberia.Client.Skia;
using Pelberia.Client.Skia.Operations;
using Pelberia.Client.Skia.Primitives;
using Pelberia.Client.Skia.Services;
using Pelberia.Client.Skia.Shapes;
using Pelberia.Client.Skia.Shapes.Abstraction.Link;
using Pelberia.Client.Skia.Shapes.Interfaces;
using Pelberia.Client.Skia.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Pelberia.Client.Controls.Tagging.ViewModels
{
    public partial class TaggingCanvasViewModel
        : CanvasViewModel, ITaggingElement, IScrollContext, ITaggingCanvas
    {
        private readonly ICollection<BasePropertyGroupViewModel> _stylePropertyGroups = new List<BasePropertyGroupViewModel>();
        /// <summary>
        /// Pairs (from, to) of shapes currently being run through an exclusive link. It is only
        /// touched under its own lock in DoExclusiveLinkAction, and a pair in either direction
        /// blocks a repeat trigger.
        /// </summary>
        private readonly List<KeyValuePair<IShape, IShape>> _exclusiveLinksInExecution = new List<KeyValuePair<IShape, IShape>>();

        /// <summary>
        /// Zoom bounds. When either bound changes, the subscription below clamps the current scale
        /// into the new range.
        /// </summary>
        private float _minScale = 0.15f;
        private float _maxScale = 1.6f;
        private SKPoint _scale = DefaultScale;

        /// <summary>
        /// All property groups in the side panel start expanded.
        /// </summary>
        private bool _isLinksGroupExpanded = true;
        private bool _isLinksOptionsGroupExpanded = true;
        private bool _isVideoGroupExpanded = true;
        private bool _isImageGroupExpanded = true;
        private bool _isPositionGroupExpanded = true;
        private bool _isCurvePointGroupExpanded = true;
        private bool _isColorGroupExpanded = true;
        private bool _isTextStyleGroupExpanded = true;
        private bool _isOutlineGroupExpanded = true;
        /// <summary>
        /// The properties panel starts docked, with the Tags tab selected.
        /// </summary>
        private bool _isPropertiesDocked = true;
        private TaggingPropertiesTabEnum _selectedPropertiesTab = TaggingPropertiesTabEnum.Tags;

        public TaggingCanvasViewModel(
            ITaggingShapeFactory shapeFactory,
            IHotKeyValidator hotkeyValidator,
            ICommand saveCommand,
            IMultiLevelHistory history,
            ITagHierarchyRepository tagHierarchyRepository,
            IPlatformDialogService platformDialogService,
            ITaggingClickOperationsProvider clickOperationsProvider,
            ISchedulerProvider schedulerProvider,
            ITaggingShapesClipboard taggingShapesClipboard,
            ITagPicker tagPicker,
            IClipboardProvider clipboardProvider,
            IFileSystemHelper fileSystemHelper
            )
        : base(shapeFactory, hotkeyValidator, history, schedulerProvider, taggingShapesClipboard, platformDialogService, clickOperationsProvider)
        {
            BackgroundColor = DefaultBackgroundColor;
            _tagHierarchyRepository = tagHierarchyRepository;
            _tagPicker = tagPicker;
            SaveCommand = saveCommand;
            _clipboardProvider = clipboardProvider;
            _fileSystemHelper = fileSystemHelper;

            // The scroll model is owned by this view model and is disposed with it.
            ScrollViewModel = new ScrollViewModel();
            _disposables.Add(ScrollViewModel);

            // Any scroll offset change redraws the canvas. The null check covers the time before a
            // visual control is attached.
            ScrollViewModel
                .WhenAnyValue(o => o.HorizontalOffset, o => o.VerticalOffset)
                .Subscribe(_ => CanvasVisualControl?.InvalidateVisual())
                .DisposeWith(_disposables);

            // The scroll extent mirrors the layout size, which itself follows Scale further down.
            this.WhenAnyValue(o => o.LayoutSize)
                .Subscribe(l => ScrollViewModel.Extent = l)
                .DisposeWith(_disposables);

            InitCommands();

            // The combined condition reduces to editing || enabled. For example, not editing with
            // clicking enabled gives true, and both false gives false. The value starts as false
            // and is published on the main thread.
            canUseTaggingMode = this.WhenAnyValue(@_ => @_.IsEditing, @_ => @_.IsClickingInteractionEnabled, (editing, enabled) => editing || enabled && !editing)
                .ToProperty(this, @_ => @_.CanUseTaggingMode, false, _schedulerProvider.MainThread)
                .DisposeWith(_disposables);

            // The sidebar is visible exactly while editing.
            _isSideBarVisible = this.WhenAnyValue(
                    @_ => @_.IsEditing)
                .ToProperty(this, x => x.IsSideBarVisible)
                .DisposeWith(_disposables);

            // The canvas starts with the drag-to-select tool, and the tool is selected again every
            // time edit mode is entered.
            SelectDragToSelectTool();

            // Uses Scheduler.Immediate, so results are delivered synchronously on the calling
            // thread. Unlike the other commands, it is not added to _disposables.
            ShowTagsHierarchyCommand = ReactiveCommand.Create(
                DoShowTagsHierarchy,
                outputScheduler: Scheduler.Immediate);

            AddUserTagCommand = ReactiveCommand
                .CreateFromTask(DoAddUserTag)
                .DisposeWith(_disposables);

            SetBackgroundTransparencyCommand = ReactiveCommand
                .Create<TransparencyValue>(DoSetBackgroundTransparency, outputScheduler: _schedulerProvider.CurrentThread)
                .DisposeWith(_disposables);

            TogglePinDialogCommand = ReactiveCommand
                .Create(() => IsDialogPinned = !IsDialogPinned)
                .DisposeWith(_disposables);

            // The bool command parameter is not used by the lambda. Each execution simply flips
            // the current value.
            ToggleIsSnapToGridEnabledCommand = ReactiveCommand.Create<bool>(
                    () => IsSnapToGridEnabled = !IsSnapToGridEnabled)
                .DisposeWith(_disposables);

            ToggleIsDisplayLinksInTaggingEnabledCommand = ReactiveCommand.Create<bool>(
                    () => IsDisplayLinksInTaggingEnabled = !IsDisplayLinksInTaggingEnabled)
                .DisposeWith(_disposables);

            ToggleIsDisplayLinksInEditEnabledCommand = ReactiveCommand.Create<bool>(
                    () => IsDisplayLinksInEditEnabled = !IsDisplayLinksInEditEnabled)
                .DisposeWith(_disposables);

            // Adds the factor to both axes. For example, Scale (1.0, 1.0) with factor 0.1 becomes
            // (1.1, 1.1), and a negative factor zooms out.
            ScaleByCommand = ReactiveCommand.Create<float>(
                    (factor) => Scale = new SKPoint(Scale.X + factor, Scale.Y + factor))
                .DisposeWith(_disposables);

            ToggleIsDisplayHotkeyEnabledCommand = ReactiveCommand.Create<bool>(() => IsDisplayHotkeyEnabled = !IsDisplayHotkeyEnabled, outputScheduler: _schedulerProvider.CurrentThread)
                .DisposeWith(_disposables);

            DeleteAllLinksCommand = ReactiveCommand
                .Create(DoDeleteAllLinks, outputScheduler: _schedulerProvider.CurrentThread)
                .DisposeWith(_disposables);

            DeleteSelectedLinksCommand = ReactiveCommand
                .Create(DoDeleteSelectedLinks, outputScheduler: _schedulerProvider.CurrentThread)
                .DisposeWith(_disposables);

            // Newly added shapes, whether added singly or as a range, have conflicting hotkeys
            // removed. Removals, moves and other change reasons are ignored.
            Shapes.GetObservable()
                .Subscribe(changeSet =>
                {
                    foreach (var c in changeSet)
                    {
                        switch (c.Reason)
                        {
                            case DynamicData.ListChangeReason.Add:
                                // A single added item is wrapped in an array so that both cases
                                // share one method.
                                RemoveConflictingHotKeys(new[] { c.Item.Current });
                                break;
                            case DynamicData.ListChangeReason.AddRange:
                                RemoveConflictingHotKeys(c.Range);
                                break;
                            default:
                                // No action for other types of changes
                                break;
                        }
                    }
                })
                .DisposeWith(_disposables);

            // Background color changes are recorded in History, and the setter lambda is how undo
            // and redo restore a previous color.
            this.WhenAnyValue(vm => vm.BackgroundColor)
                .ObserveWithHistory(
                    (color) => BackgroundColor = color,
                    currentValue: BackgroundColor,
                    history: History)
                .DisposeWith(_disposables);

            this.WhenAnyValue(vm => vm.IsDisplayHotkeyEnabled)
                .ObserveWithHistory(
                    (val) => IsDisplayHotkeyEnabled = val,
                    currentValue: IsDisplayHotkeyEnabled,
                    history: History)
                .DisposeWith(_disposables);

            // On entering edit mode, buttons still in progress are finished and sustained labels
            // are disarmed, so no runtime interaction carries over into editing.
            this.WhenAnyValue(@_ => @_.IsEditing)
                .Where(state => state)
                .Subscribe(a =>
                {
                    FinishButtonsInProgress(false);
                    DisarmAllSustainedLabels();
                })
                .DisposeWith(_disposables);

            // WhenAnyValue also emits the current value at once, so link selectability is set
            // immediately and not only after the first toggle.
            this.WhenAnyValue(@_ => @_.IsEditing)
                .Subscribe(OnIsEditingChanged)
                .DisposeWith(_disposables);

            // These three computed properties depend on selection and the chosen shape type, so
            // they are re-raised whenever either changes.
            this.WhenAnyValue(x => x.HasSelection, x => x.NewShapeType)
                .Subscribe(a =>
                {
                    this.RaisePropertyChanged(
                        nameof(IsDrawingToolSelected),
                        nameof(IsPropertiesTabEnabled),
                        nameof(CanStyle));
                })
                .DisposeWith(_disposables);

            _styleTabVisible = this.WhenAnyValue(o => o.HasSelection)
                .ToProperty(this, x => x.StyleTabVisible, false, _schedulerProvider.MainThread)
                .DisposeWith(_disposables);

            // A scale change alters the layout size. That in turn updates the scroll extent and
            // the shapes bounding box through the subscriptions on LayoutSize.
            this.WhenAnyValue(o => o.Scale)
                .Subscribe(a => this.RaisePropertyChanged(nameof(LayoutSize)))
                .DisposeWith(_disposables);

            // Only the X scale is checked. For example, with Scale 2.0 and MaxScale set to 1.6,
            // the clamp gives 1.6, which differs from 2.0, so Scale becomes (1.6, 1.6). If the
            // scale is already in range, the clamped value equals it and nothing is set.
            this.WhenAnyValue(o => o.MinScale, o => o.MaxScale)
                .Select(o => _scale.X.Clamp(o.Item1, o.Item2))
                .Where(o => !_scale.X.NearEqualTo(o, float.Epsilon))
                .Subscribe(o => Scale = new SKPoint(o, o))
                .DisposeWith(_disposables);

            this.WhenAnyValue(o => o.LayoutSize)
                .Subscribe(a => this.RaisePropertyChanged(nameof(ShapesBoundingBox)))
                .DisposeWith(_disposables);

            this.WhenAnyValue(o => o.IsEditing, o => o.ToggleModeShortcut)
                .Subscribe(a => this.RaisePropertyChanged(nameof(ToggleModeTooltip)))
                .DisposeWith(_disposables);

            // Pushes the show-hotkey flag into the configuration of every ButtonShape, then
            // redraws so the change becomes visible.
            this.WhenAnyValue(vm => vm.IsDisplayHotkeyEnabled)
                .Subscribe(newValue =>
                {
                    Shapes.OfType<ButtonShape>().ForEach(s => s.Configuration.ShowHotkey = newValue);

                    CanvasVisualControl?.InvalidateVisual();
                })
                .DisposeWith(_disposables);

            this.WhenAnyValue(vm => vm.IsEditing)
                .Where(isEditing => isEditing)
                .Subscribe(a => SelectDragToSelectTool())
                .DisposeWith(_disposables);

            // Toggling edit mode nudges the zoom by one tick: entering edit mode gives Scale.X
            // minus ScaleTickFrequency, and leaving gives Scale.X plus it. Skip(1) ignores the
            // initial emission, changes made while Initializing are suppressed, and Scale is set
            // on the UI thread.
            this.WhenAnyValue(o => o.IsEditing)
                .Select(o => Scale.X + (o ? -ScaleTickFrequency : ScaleTickFrequency))
                .Skip(1)
                .Where(a => !Initializing)
                .ObserveOnUI()
                .Subscribe(scaleFactor => Scale = new SKPoint(
                    (float)scaleFactor,
                    (float)scaleFactor))
                .DisposeWith(_disposables);

            // Becoming read-only forces edit mode off. Clearing read-only does not turn editing
            // back on.
            this.WhenAnyValue(o => o.IsReadOnly)
                .Where(ro => ro)
                .Subscribe(ro => IsEditing = false)
                .DisposeWith(_disposables);

            this.WhenAnyValue(o => o.LayoutSize)
                .Subscribe(o => ScrollViewModel.Extent = o)
                .DisposeWith(_disposables);

            // The first false value of Initializing is dropped, so only a later return to false
            // zooms to fit. The shapes are snapshotted with ToArray at that moment.
            this.WhenAnyValue(o => o.Initializing)
                .Where(o => !o)
                .Skip(1)
                .ObserveOnUI()
                .Subscribe(a => this.ZoomOutToFit(Shapes.ToArray()))
                .DisposeWith(_disposables);

            // The handler's lifetime is tied to this view model through _disposables.
            new TaggingWorkspaceOnSidebarExpandedHandler(this).DisposeWith(_disposables);

            // The effective background appears to depend on window transparency, so
            // BackgroundColor is re-raised to make bindings read it again.
            this.WhenAnyValue(x => x.WindowTransparency)
                .Subscribe(a => this.RaisePropertyChanged(nameof(BackgroundColor)))
                .DisposeWith(_disposables);

            ExecuteInitializationTask();
        }

        /// <summary>
        /// Save shortcut: S with the platform's Ctrl or Cmd modifier.
        /// </summary>
        public HotKey HotKeySave { get; } = new HotKey(HotKey.Configuration.CtrlOrCmdPlatformModifier, Key.S);

        protected void ExecuteInitializationTask()
        {
            // Builds the hierarchy on the thread pool. Callers can await InitializationTask to
            // know when TaggingHierarchy is ready.
            InitializationTask = Task.Run(RegenerateHierarchy);
        }

        /// <summary>
        /// Because this runs on a pool thread, the property change for TaggingHierarchy is raised
        /// off the UI thread. The shared OtherTagCreator receives the hierarchy before this view
        /// model's own field is set.
        /// </summary>
        private void RegenerateHierarchy()
        {
            var taggingHierarchy = TagHierarchyContainerViewModel.Create(_tagHierarchyRepository);
            TagsConfiguration.OtherTagCreator.TaggingHierarchy = taggingHierarchy;

            _taggingHierarchy = taggingHierarchy;
            this.RaisePropertyChanged(nameof(TaggingHierarchy));
        }

        /// <summary>
        /// Link shapes can be selected only in edit mode.
        /// </summary>
        private void OnIsEditingChanged(bool isEditing)
        {
            foreach (var link in Shapes.OfType<ILinkShape>())
            {
                link.IsSelectable = isEditing;
            }
        }

        /// <summary>
        /// Forwards shape action data to ElementActionInvoked listeners. Nothing happens if there
        /// are none.
        /// </summary>
        private void DoElementAction(BaseShapeActionData data)
        {
            ElementActionInvoked?.Invoke(data);
        }

        /// <summary>
        /// The source shape's configuration is cast directly to
        /// IExclusiveLinkableShapeConfiguration, which throws if it does not implement that
        /// interface. Linked ids are matched against each shape's Id.ToString().
        /// </summary>
        private void DoExclusiveLinkAction(ExecuteLinkCommandArgs args)
        {
            foreach (var linkedShapeId in ((IExclusiveLinkableShapeConfiguration)args.FromShape.Configuration).ExclusiveLinkIds)
            {
                // Ensure we aren't running anything accidentally
                if (Shapes.OfType<IActionableShape>().OfType<IAnimatableShape>().FirstOrDefault(k => k.Id.ToString() == linkedShapeId) is IAnimatableShape toShape)
                {
                    // The lock is held for the whole click, including any nested exclusive link
                    // triggered from it. A nested call on the same thread re-enters the lock,
                    // because Monitor locks are reentrant, and so sees the pair that is already
                    // recorded.
                    lock (_exclusiveLinksInExecution)
                    {
                        // Only activated targets run. For example, if A and B link to each other,
                        // A triggering B records (A, B). When B then tries to trigger A, the
                        // reversed check matches (A, B), so the loop stops there.
                        if (toShape.IsActivated && !_exclusiveLinksInExecution.Any(k => (k.Key == args.FromShape && k.Value == toShape) || (k.Key == toShape && k.Value == args.FromShape)))
                        {
                            var item = new KeyValuePair<IShape, IShape>(args.FromShape, toShape);
                            _exclusiveLinksInExecution.Add(item);
                            // Begins the target's click with ExclusiveLink as the source, passing
                            // along the source shape and its action data. Finish is called
                            // straight away when a click is returned, so the whole click completes
                            // inside the lock.
                            TryInvokeBeginClick((IActionableShape)toShape, CanvasVisualControl, new ExecuteShapeCommandArgs(ShapeExecutionSource.ExclusiveLink, null, args.FromShape, args.FromActionData))?.Finish();
                            // The pair is removed once the click finishes, so the same link can
                            // fire again later.
                            _exclusiveLinksInExecution.Remove(item);
                        }
                    }
                }
            }
        }
    }
}
