/*
 * Holds the state and input logic of an interactive Skia canvas: a reactive list of shapes, the
 * selection derived from each shape's IsSelected flag, editing flags, grid and snapping settings,
 * and commands for delete, cut, copy, paste, duplicate, swap and appearance transfer. Mouse and
 * keyboard handlers convert view coordinates through scroll offset and scale, hit-test shapes from
 * the top down, and start an IShapeOperation that later mouse events drive until it finishes.
 * Deleting, duplicating, keyboard moves, swapping, pasting appearance and background changes are
 * each registered with History.Snapshot as an undo and redo pair and mark IsDirty. Derived view
 * models customise behaviour through the virtual hooks and switches. InitializeCanvas supplies the
 * control that the handlers redraw through.
 */
using System.Reactive.Linq;
using System.Windows.Input;
using Pelberia;
using Pelberia.Client.Controls.Operations;
using Pelberia.Client.Controls.Skia.ViewModels.PropertiesViewModels;
using Pelberia.Client.History;
using Pelberia.Client.Skia;
using Pelberia.Client.Skia.Extensions;
using Pelberia.Client.Skia.Helpers;
using Pelberia.Client.Skia.Interfaces;
using Pelberia.Client.Skia.Interop;
using Pelberia.Client.Skia.Operations;
using Pelberia.Client.Skia.Primitives;
using Pelberia.Client.Skia.Services;
using Pelberia.Client.Skia.Shapes;
using Pelberia.Client.Skia.Shapes.Interfaces;
using Pelberia.Client.Skia.Utilities;
using Pelberia.Client.Skia.ViewModels;
using Pelberia.Client.Skia.Views;
using Pelberia.Client.Telemetry;
using Pelberia.Controls.ViewModels;
using Pelberia.Editor.Model.Configuration;
using DynamicData;
using DynamicData.Binding;
using ReactiveUI;
using SkiaSharp;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Pelberia.Client.Skia.Shapes.Abstraction.Link;
using Pelberia.Client.Skia.Shapes.Abstraction.Line;

namespace Pelberia.Client.Controls.Skia.ViewModels;

/// <summary>
/// The clipboard receives this instance in SetSnapshot, PasteShapes and PasteAppearance, so it
/// works against the shapes and selection held here.
/// </summary>
public class CanvasViewModel : ViewModelWithHistory, IScalable, IShapeClipboardClient
{
    /// <summary>
    /// HasCustomScale compares Scale against this value, so at (1, 1) AdjustLocationWithScale
    /// leaves locations unchanged.
    /// </summary>
    protected static readonly SKPoint DefaultScale = new SKPoint(1F, 1F);

    private readonly IShapesClipboard _shapesClipboard;

    /// <summary>
    /// CloneShapes shifts a duplicate by this many canvas units on both axes when an offset is
    /// requested, so a shape at (100, 40) is duplicated at (120, 60); detached line control points
    /// get the same shift.
    /// </summary>
    private const int DuplicatedItemOffset = 20;

    protected readonly IShapeFactory _shapeFactory;
    protected readonly ISchedulerProvider _schedulerProvider;
    /// <summary>
    /// Used only by TryInvokeBeginClick; the constructor falls back to a new
    /// ClickOperationsProvider when none is passed in.
    /// </summary>
    private readonly IClickOperationsProvider _clickOperationsProvider;

    /// <summary>
    /// Splits changes of Shapes into added and removed item streams; the constructor uses them to
    /// hook and unhook the redraw handler and to notify and dispose removed shapes.
    /// </summary>
    protected readonly AddOrRemoveCollectionChangedNotifier<IShape> _shapesNotifier;

    protected IShapeFactory ShapeFactory => _shapeFactory;

    #region Mouse Handling

    // allows to check if a shape entered or left event wasn't raised before entered/mouse moved was raised, which could be avoided by checking IsHitTestVisible, but this property cannot be used here because it was already changed once a run on mouse leave or enter respectively
    private IShape? _lastHoveredShape;

    #endregion

    #region Hotkeys

    /// <summary>
    /// Paste-appearance has no ActionKeys value of its own, so KeyDown compares the incoming hotkey
    /// with this one in its default branch.
    /// </summary>
    public HotKey HotKeyPasteAppearance { get; } = new(
        HotKey.Configuration.CtrlOrCmdPlatformModifier | ModifierKeys.Alt,
        Key.V);

    public HotKey HotKeyCut { get; } = new(
        HotKey.Configuration.CtrlOrCmdPlatformModifier,
        Key.X);

    public HotKey HotKeyCopy { get; } = new(
        HotKey.Configuration.CtrlOrCmdPlatformModifier,
        Key.C);

    public HotKey HotKeyPaste { get; } = new(
        HotKey.Configuration.CtrlOrCmdPlatformModifier,
        Key.V);

    public HotKey HotKeyUndo { get; } = new(
        HotKey.Configuration.CtrlOrCmdPlatformModifier,
        Key.Z);

    public HotKey HotKeyRedo { get; } = new(
        HotKey.Configuration.CtrlOrCmdPlatformModifier,
        Key.Y);

    public HotKey HotKeyDuplicate { get; } = new(
        HotKey.Configuration.CtrlOrCmdPlatformModifier,
        Key.D);

    public HotKey HotKeyDelete { get; } = new(Key.Delete);

    #endregion

    public CanvasViewModel(
        IShapeFactory shapeFactory,
        IHotKeyValidator hotKeyValidator,
        IMultiLevelHistory history,
        ISchedulerProvider schedulerProvider,
        IShapesClipboard shapesClipboard,
        IPlatformDialogService platformDialogService,
        IClickOperationsProvider? clickOperationsProvider = null)
            : base(history)
    {
        // The recorder wraps the same history and has to exist before InitPropertyGroups runs,
        // because every property group view model receives it.
        HistoryActionsRecorder = new HistoryActionsRecorder(History);
        HotkeyValidator = hotKeyValidator;
        _shapeFactory =
            shapeFactory ?? throw new ArgumentNullException(nameof(shapeFactory));
        // The factory records into the same multi-level history as this view model.
        _shapeFactory.History = history;
        _schedulerProvider = schedulerProvider;
        _shapesClipboard = shapesClipboard;
        PlatformDialogService = platformDialogService;
        _clickOperationsProvider = clickOperationsProvider ?? new ClickOperationsProvider();
        Shapes = new SourceListExt<IShape>();
        SelectedShapes = [];
        // The selection is derived from the shapes rather than stored: AutoRefresh re-runs the
        // filter whenever a shape's IsSelected changes, and Do writes SelectedShapes at once, so
        // code that reads it right after a change already sees the new set. Only the
        // PropertyChanged notification passes through ThrottleWhenNotImmediate with 20 ms on the
        // task pool and is then raised on the UI thread.
        Shapes.GetObservable()
            .AutoRefresh(s => s.IsSelected)
            .Filter(s => s.IsSelected)
            .ToCollection()
            .Do(items => SelectedShapes = items)
            .ThrottleWhenNotImmediate(TimeSpan.FromMilliseconds(20), _schedulerProvider.TaskPool)
            .ObserveOnUI()
            .Subscribe(_ => this.RaisePropertyChanged(nameof(SelectedShapes)))
            .DisposeWith(_disposables);
        _shapesNotifier = new AddOrRemoveCollectionChangedNotifier<IShape>(Shapes.AsNotifyCollectionChanged(), Shapes)
            .DisposeWith(_disposables);
        // The null-conditional lets the validator be null; otherwise it is set up with the live
        // shape list.
        HotkeyValidator?.Setup(Shapes);

        // Emits the selection whenever SelectedShapes or NewShapeType changes; the combiner lambda
        // drops the shape type and keeps the selection, so switching the tool re-sends the same
        // selection. SelectedShapesCombiner lets derived classes rewrite it, and Publish shares
        // one upstream subscription among all subscribers.
        var selectedShapesObservable = this
            .WhenChanged(
                vm => vm.SelectedShapes,
                vm => vm.NewShapeType,
                (vm, i1, i2) => i1)
            .Select(SelectedShapesCombiner)
            .Publish();
        // Connect starts the shared upstream subscription; its disposable joins _disposables so
        // Dispose stops it.
        selectedShapesObservable.Connect().DisposeWith(_disposables);
        var newShapeTypeObservable = this.WhenAnyValue(vm => vm.NewShapeType);
        // All property groups receive the same published selection stream and the shape type
        // stream.
        InitPropertyGroups(selectedShapesObservable, newShapeTypeObservable);

        selectedShapesObservable
            .ObserveOnUI()
            .Skip(1)  // Skip the initially assigned selection
            .Subscribe(shapes => OnSelectedShapesChanged(shapes))
            .DisposeWith(_disposables);

        // Removed shapes that implement IRemovedAwareShape are notified on the task pool
        // scheduler.
        _shapesNotifier.ItemsRemovedObservable
            .Select(k => k.OfType<IRemovedAwareShape>())
            .ObserveOn(_schedulerProvider.TaskPool)
            .Subscribe(k => k.ForEach(s => s.OnShapeRemoved()))
            .DisposeWith(_disposables);

        // Removed shapes that implement IDisposable are disposed, also on the task pool scheduler.
        _shapesNotifier.ItemsRemovedObservable
            .Select(k => k.OfType<IDisposable>())
            .ObserveOn(_schedulerProvider.TaskPool)
            .Subscribe(k => k.ForEach(s => s.Dispose()))
            .DisposeWith(_disposables);
        // Each added shape's InvalidateVisual event redraws the canvas through
        // ShapeInvalidateVisual; the next subscription unhooks removed shapes so they stop
        // triggering redraws.
        _shapesNotifier.ItemsAddedObservable
            .Subscribe(k => k.ForEach(s => s.InvalidateVisual += ShapeInvalidateVisual))
            .DisposeWith(_disposables);
        _shapesNotifier.ItemsRemovedObservable
            .Subscribe(k => k.ForEach(s => s.InvalidateVisual -= ShapeInvalidateVisual))
            .DisposeWith(_disposables);
        // True once SelectedShapes has at least one element; the value is published on the main
        // thread scheduler.
        _hasSelection =
            this.WhenAny(
                    x => x.SelectedShapes,
                    selected => selected.Value.Any())
                .ToProperty(this, x => x.HasSelection, scheduler: _schedulerProvider.MainThread)
                .DisposeWith(_disposables);
        // Each command takes its enabled state from a WhenAnyValue on a computed Can* property.
        // Those properties have no backing field, so they only update through the explicit
        // RaisePropertyChanged subscriptions further down.
        DeleteCommand = ReactiveCommand
            .Create(DoDeleteCurrentShape, this.WhenAnyValue(x => x.CanDeleteCurrentShape), _schedulerProvider.CurrentThread)
            .DisposeWith(_disposables);
        CutCommand = ReactiveCommand
            .Create(DoCutCurrentShape, this.WhenAnyValue(x => x.CanCutCurrentShape), _schedulerProvider.CurrentThread)
            .DisposeWith(_disposables);
        CopyCommand = ReactiveCommand
            .Create(DoCopyCurrentShape, this.WhenAnyValue(x => x.CanCopyCurrentShape), _schedulerProvider.CurrentThread)
            .DisposeWith(_disposables);
        PasteCommand = ReactiveCommand
            .CreateFromTask(DoPasteCurrentShapeAsync, this.WhenAnyValue(x => x.CanPaste), _schedulerProvider.CurrentThread)
            .DisposeWith(_disposables);
        // Duplicate copies the selection into the clipboard and pastes it straight back, so it
        // replaces whatever the clipboard held before, just as Copy does.
        DuplicateCommand = ReactiveCommand
            .CreateFromTask(
                () =>
                {
                    DoCopyCurrentShape();
                    return DoPasteCurrentShapeAsync();
                },
                this.WhenAnyValue(x => x.CanDuplicate),
                _schedulerProvider.CurrentThread)
            .DisposeWith(_disposables);
        PasteAppearanceCommand = ReactiveCommand
            .Create(DoPasteAppearance, this.WhenAnyValue(x => x.CanPasteAppearance), _schedulerProvider.CurrentThread)
            .DisposeWith(_disposables);
        // The command parameter is the other textbox configuration whose tagging content is
        // exchanged with the selected shape's.
        SwapCommand = ReactiveCommand
            .Create<ITaggableTextBoxConfiguration>(DoSwapCurrentShape, this.WhenAnyValue(x => x.CanSwapCurrentShape), _schedulerProvider.CurrentThread)
            .DisposeWith(_disposables);
        // Flips the snap-to-shapes flag; the assignment's value, the new state, is the command
        // result.
        ToggleIsSnapToShapesEnabledCommand = ReactiveCommand.Create<bool>(() => IsSnapToShapesEnabled = !IsSnapToShapesEnabled)
            .DisposeWith(_disposables);
        
        // CanCopyCurrentShape and CanDuplicate depend on the selection and IsReadOnly, so both are
        // re-announced when either changes.
        this.WhenAnyValue(
            x => x.SelectedShapes,
            x => x.IsReadOnly).Subscribe(_ =>
        {
            this.RaisePropertyChanged(new[]
            {
                nameof(CanCopyCurrentShape),
                nameof(CanDuplicate),
            });
        }).DisposeWith(_disposables);
        
        // CanDeleteCurrentShape and CanDuplicate also depend on IsEditing and HasSelection, so
        // they are re-announced on those changes as well.
        this.WhenAnyValue(
            x => x.IsEditing,
            x => x.HasSelection,
            x => x.IsReadOnly).Subscribe(_ =>
        {
            this.RaisePropertyChanged(new[]
            {
                nameof(CanDeleteCurrentShape),
                nameof(CanDuplicate),
            });
        }).DisposeWith(_disposables);

        // Cut needs both copy and delete to be possible, so it is re-announced whenever the two
        // subscriptions above raise those properties.
        this.WhenAnyValue(
            x => x.CanCopyCurrentShape,
            x => x.CanDeleteCurrentShape,
            x => x.IsReadOnly).Subscribe(_ =>
        {
            this.RaisePropertyChanged(nameof(CanCutCurrentShape));
        }).DisposeWith(_disposables);
        
        // Paste availability follows the clipboard's own CanPaste, observed through the private
        // field path, together with editing state, selection and IsReadOnly.
        this.WhenAnyValue(
            x => x.IsEditing,
            x => x._shapesClipboard.CanPaste,
            x => x.SelectedShapes,
            x => x.IsReadOnly).Subscribe(_ =>
        {
            this.RaisePropertyChanged(new[]
            {
                nameof(CanPaste),
                nameof(CanPasteAppearance),
            });
        }).DisposeWith(_disposables);
        // Keyboard moves push onto _shapeMoving; only after 250 ms without a further move does the
        // last batch reach OnShapesMoveThrottled, so holding an arrow key runs the post-move work
        // once the key is released.
        _shapeMoving
            .Throttle(TimeSpan.FromMilliseconds(250), _schedulerProvider.TaskPool)
            .Subscribe(OnShapesMoveThrottled)
            .DisposeWith(_disposables);
        
        // ShouldShowLinks is computed from these three flags and has no backing field, so it is
        // re-announced when any of them changes.
        this.WhenAnyValue(
            x => x.IsEditing,
            x => x.IsDisplayLinksInTaggingEnabled,
            x => x.IsDisplayLinksInEditEnabled)
            .Subscribe(_ => this.RaisePropertyChanged(nameof(ShouldShowLinks)))
            .DisposeWith(_disposables);
        
        // The tool can only be toggled while editing; the enabled state is observed on the UI
        // thread.
        ToggleNewShapeTypeCommand =
            ReactiveCommand.Create<ShapeType>(DoToggleNewShapeType, this.WhenAnyValue(x => x.IsEditing).ObserveOnUI())
                .DisposeWith(_disposables);
        // Default settings: link creation on, minor grid 20 and major grid 100, and both grid
        // alphas at 128 out of 255.
        _isCreateLinksEnabled = true;
        MinorGridSize = 20;
        MajorGridSize = 100;
        MinorGridAlpha = 128;
        MajorGridAlpha = 128;
    }

    protected IPlatformDialogService PlatformDialogService { get; private set; }

    protected IShapesClipboard ShapesClipboard => _shapesClipboard;

    /// <summary>
    /// Before InitializeCanvas supplies the control, the null-conditional turns the redraw into a
    /// no-op.
    /// </summary>
    protected void ShapeInvalidateVisual() =>CanvasVisualControl?.InvalidateVisual();

    #region History

    public IHistoryActionsRecorder HistoryActionsRecorder { get; }

    #endregion

    public IHotKeyValidator HotkeyValidator { get; private set; }

    /// <summary>
    /// Clears the selection after switching the tool, so no previously selected shape stays
    /// selected while the new shape type is active.
    /// </summary>
    private void DoToggleNewShapeType(ShapeType shapeType)
    {
        NewShapeType = shapeType;
        ResetSelection();
    }

    #region Commands

    public ICommand DeleteCommand { get; }

    public ICommand CutCommand { get; }

    public ICommand CopyCommand { get; }

    public ICommand PasteCommand { get; }

    public ICommand DuplicateCommand { get; }

    public ICommand PasteAppearanceCommand { get; }

    /// <summary>
    /// Command for toggling new shape type
    /// </summary>
    public ICommand ToggleNewShapeTypeCommand { get; }

    public ICommand SwapCommand { get; }

    public ICommand ToggleIsSnapToShapesEnabledCommand { get; }

    #endregion

    #region Colors

    private SKColor _backgroundColor = SKColors.Transparent;

    public virtual SKColor BackgroundColor
    {
        get => _backgroundColor;
        set => this.RaiseAndSetIfChanged(ref _backgroundColor, value);
    }

    #endregion Colors

    #region Change Properties

    public virtual bool SupportsRightClick => false;

    #endregion


    protected ICanvasVisualControl? CanvasVisualControl { get; private set; }

    /// <summary>
    /// Upper bound for keyboard moves and mouse moves when AllowCanvasOverflow is false; it is also
    /// passed to resize and drag operations.
    /// </summary>
    public virtual SKSize CanvasMaxPoint => new SKSize(1000000, 1000000);
    
    private ShapeType _newShapeType;

    /// <summary>
    /// Guards NewShapeType against reentrant changes while its change notification is being raised.
    /// </summary>
    private bool _isChangeInProgress;

    /// <summary>
    /// Shape type - create a new shape and select it when set. If NoneShapeType is set, just select without creating a
    /// new shape
    /// </summary>
    public ShapeType NewShapeType
    {
        get => _newShapeType;
        // A handler of the notification that sets NewShapeType again is ignored while the flag is
        // set, so the notification cannot recurse; setting the current value raises nothing.
        set
        {
            if (_newShapeType != value && !_isChangeInProgress)
            {
                _isChangeInProgress = true;
                _newShapeType = value;

                this.RaisePropertyChanged(nameof(NewShapeType));
                _isChangeInProgress = false;
            }
        }
    }

    public bool IsFullScreen { get; set; }

    /// <summary>
    /// Centres the tolerance rectangle on the click: with the default 10 by 10 tolerance a click at
    /// (50, 50) gives (45, 45, 55, 55), and IsClickInTolerance tests later points against it.
    /// </summary>
    protected void SetLastClickRectFromLocation(SKPoint location)
    {
        LastClickRect = new SKRect(
            location.X - (ClickTolerance.Width / 2),
            location.Y - (ClickTolerance.Height / 2),
            location.X + (ClickTolerance.Width / 2),
            location.Y + (ClickTolerance.Height / 2));
    }

    protected bool IsClickInTolerance(SKPoint point)
    {
        return LastClickRect.Contains(point);
    }

    protected virtual SKSize ClickTolerance => new SKSize(10, 10);

    protected SKRect LastClickRect { get; private set; } = SKRect.Empty;

    /// <summary>
    /// Whether the NewShapeType supports dragging the shape for creating
    /// before the mouse button is released or only by just clicking somewhere.
    /// </summary>
    /// <param name="shapeType"></param>
    /// <returns></returns>
    protected virtual bool SupportsDragToCreateOnMouseDown(ShapeType shapeType)
    {
        return true;
    }

    public virtual bool IsDirty { get; protected set; }

    private bool _isReadOnly;

    /// <summary>
    /// Whether the view model should be read-only
    /// </summary>
    public bool IsReadOnly
    {
        get => _isReadOnly;
        set => this.RaiseAndSetIfChanged(ref _isReadOnly, value);
    }

    /// <summary>
    /// Whether the view model should not allow new shape creation, changing
    /// or movement of the shapes. Mostly reflects the func support
    /// </summary>
    public override bool IsEditing
    {
        get => base.IsEditing;
        // The base flag is only true when the current shape type is also valid, while
        // editing-aware shapes get the requested value unchanged, so the two can differ.
        set
        {
            base.IsEditing = value && IsNewShapeTypeValid;

            foreach (var shape in Shapes.OfType<IEditingStateAwareShape>())
            {
                shape.IsEditing = value;
            }
        }
    }

    private bool _isClickingInteractionEnabled;

    public bool IsClickingInteractionEnabled
    {
        get => _isClickingInteractionEnabled;
        set => this.RaiseAndSetIfChanged(ref _isClickingInteractionEnabled, value);
    }

    private bool _isGridVisible;

    /// <summary>
    /// Whether the grid should be visible
    /// </summary>
    public bool IsGridVisible
    {
        get => _isGridVisible;
        set => this.RaiseAndSetIfChanged(ref _isGridVisible, value);
    }

    private bool _isSnapToGridEnabled;

    /// <summary>
    /// Whether to align shape bounds to grid on resizing or moving
    /// </summary>
    public bool IsSnapToGridEnabled
    {
        get => _isSnapToGridEnabled;
        set => this.RaiseAndSetIfChanged(ref _isSnapToGridEnabled, value);
    }

    private bool _isSnapToShapesEnabled;

    public bool IsSnapToShapesEnabled
    {
        get => _isSnapToShapesEnabled;
        set => this.RaiseAndSetIfChanged(ref _isSnapToShapesEnabled, value);
    }

    private bool _isDisplayLinksInTaggingEnabled;

    public bool IsDisplayLinksInTaggingEnabled
    {
        get => _isDisplayLinksInTaggingEnabled;
        set => this.RaiseAndSetIfChanged(ref _isDisplayLinksInTaggingEnabled, value);
    }
    
    private bool _isDisplayLinksInEditEnabled;

    public bool IsDisplayLinksInEditEnabled
    {
        get => _isDisplayLinksInEditEnabled;
        set => this.RaiseAndSetIfChanged(ref _isDisplayLinksInEditEnabled, value);
    }

    /// <summary>
    /// &amp;&amp; binds tighter than ||, so this reads as editing with edit links enabled, or not
    /// editing with tagging links enabled.
    /// </summary>
    public bool ShouldShowLinks => IsEditing && IsDisplayLinksInEditEnabled || !IsEditing && IsDisplayLinksInTaggingEnabled;

    private bool _isCreateLinksEnabled;

    public virtual bool IsCreateLinksEnabled
    {
        get => _isCreateLinksEnabled;
        set => this.RaiseAndSetIfChanged(ref _isCreateLinksEnabled, value);
    }

    private int _minorGridSize;

    /// <summary>
    /// The minor grid size in percent
    /// </summary>
    public int MinorGridSize
    {
        get => _minorGridSize;
        set => this.RaiseAndSetIfChanged(ref _minorGridSize, value);
    }

    private int _majorGridSize;

    /// <summary>
    /// The major grid size in percent
    /// </summary>
    public int MajorGridSize
    {
        get => _majorGridSize;
        set => this.RaiseAndSetIfChanged(ref _majorGridSize, value);
    }

    private byte _minorGridAlpha;

    public byte MinorGridAlpha
    {
        get => _minorGridAlpha;
        set => this.RaiseAndSetIfChanged(ref _minorGridAlpha, value);
    }

    private byte _majorGridAlpha;

    public byte MajorGridAlpha
    {
        get => _majorGridAlpha;
        set => this.RaiseAndSetIfChanged(ref _majorGridAlpha, value);
    }

    private SKPoint _scale = DefaultScale;

    public virtual void ScaleToSize(SKSizeI size)
    {
    }

    public virtual SKPoint Scale
    {
        get => _scale;
        set => this.RaiseAndSetIfChanged(ref _scale, value);
    }

    public bool HasCustomScale
    {
        // Reports a custom scale only for a finite, non-NaN scale that differs from (1, 1); for a
        // NaN or infinite component AdjustLocationWithScale skips the division instead of
        // producing invalid coordinates.
        get
        {
            var scale = Scale;
            return
                scale != DefaultScale &&
                !float.IsNaN(scale.X) &&
                !float.IsInfinity(scale.X) &&
                !float.IsNaN(scale.Y) &&
                !float.IsInfinity(scale.Y);
        }
    }

    private bool _isSidebarExpanded;

    public bool IsSideBarExpanded
    {
        get => _isSidebarExpanded;
        set => this.RaiseAndSetIfChanged(ref _isSidebarExpanded, value);
    }

    /// <summary>Invoked when a shape changed position and can't detect position change of another shape getting the real position</summary>
    public event EventHandler<IEnumerable<IAnimatableShape>>? RefreshAnimationsRequest;

    protected void ForceRefreshAllProperties()
    {
        // Only SelectedShapes is re-announced, which makes listeners re-read the selection and the
        // values derived from it.
        this.RaisePropertyChanged(nameof(SelectedShapes));
    }

    protected void SetDirtyWithRefresh()
    {
        // Calls the control directly, so this expects InitializeCanvas to have supplied it.
        CanvasVisualControl.InvalidateVisual();
        ForceRefreshAllProperties();
        IsDirty = true;
    }

    protected void InvokeRefreshAnimationsRequest(IEnumerable<IAnimatableShape> shapes)
    {
        RefreshAnimationsRequest?.Invoke(this, shapes);
    }

    #region Data

    private readonly ObservableAsPropertyHelper<bool> _hasSelection;

    public bool HasSelection => _hasSelection.Value;

    public virtual ICanvasNativeOverlayProvider? NativeOverlayProvider => null;

    public SourceListExt<IShape> Shapes { get; }

    /// <summary>
    /// The list of selected shapes
    /// </summary>
    public IEnumerable<IShape> SelectedShapes { get; private set; }

    /// <summary>
    /// Collects every subscription and command created in the constructor and InitPropertyGroups;
    /// Dispose releases them after the shapes.
    /// </summary>
    protected readonly CompositeDisposable _disposables = new();

    protected virtual string CanvasFeatureName => "Canvas";

    private IShapeOperation? _activeOperation;

    /// <summary>
    /// The operation that mouse and key events are forwarded to; handlers clear it when it finishes
    /// or is no longer active, and mouse-down only starts a new creation when none is active.
    /// </summary>
    public IShapeOperation? ActiveOperation
    {
        get => _activeOperation;
        protected set => this.RaiseAndSetIfChanged(ref _activeOperation, value);
    }

    #endregion

    /// <summary>
    /// Returns all selected shapes, including all shape children of selected shells
    /// </summary>
    /// <returns></returns>
    public IDraggableShape[] GetSelectedDraggableShapesIncludingShellChildren()
    {
        // gets the selected (draggable) shapes including all shape children of selected shells
        var selectedDraggableShapes = SelectedShapes
            .Cast<IDraggableShape>()
            .ToArray();
        // Shell children are added only when at least one ShellShape is selected: an unselected
        // shape qualifies when its Parent is one of those shells, and Union removes duplicates.
        // Selecting shell S with children A and B returns S, A and B. The Cast above requires
        // every selected shape to implement IDraggableShape.
        if (SelectedShapes.OfType<ShellShape>().Any())
        {
            var shellShapes = SelectedShapes.OfType<ShellShape>().ToArray();
            selectedDraggableShapes = selectedDraggableShapes
                .Union(
                    Shapes
                        .Except(SelectedShapes)
                        .Where(shape => shape is IShapeWithParent { Parent: not null } child && shellShapes.Contains(child.Parent))
                        .Cast<IDraggableShape>())
                .ToArray();
        }

        return selectedDraggableShapes;
    }

    #region IShapeClipboard

    /// <summary>
    /// Creates a new shape of the type os the shapeType parameter. Depending on the
    /// implementation of the view model this might create an already existing shape.
    /// The caller is responsible for handling this.
    /// </summary>
    /// <param name="shapeType">The type of the shape</param>
    /// <returns>The created shape</returns>
    public IShape CreateNewShape(ShapeType shapeType)
    {
        using Activity? allocationTracer =
            OpenTelemetryClient.Instance.StartActivity(Telemetry.Keys.Activities.Canvas.Shapes.Create);

        // The activity is tagged with the canvas feature name and requested type; the Ok status is
        // set only when creation reaches its end, while the using declaration ends the activity
        // either way.
        allocationTracer?.SetTag(
            Telemetry.Keys.Properties.Feature,
            CanvasFeatureName);
        allocationTracer?.SetTag(
            Telemetry.Keys.Properties.Description,
            shapeType);

        // Every new shape gets a fresh Guid and stays IsBeingCreated until OnShapeCreated clears
        // it. InitializeConfiguration runs before UpdateShapeConfiguration, so derived adjustments
        // are in place when the configuration is processed.
        var result =
            ShapeFactory.Create(shapeType, Guid.NewGuid());
        result.IsVisible = true;
        result.IsBeingCreated = true;
        InitializeConfiguration(result, shapeType);
        UpdateShapeConfiguration(result);

        allocationTracer?.SetStatus(ActivityStatusCode.Ok);
        return result;
    }

    public IShape CreateNewShape()
    {
        // BeforeCreateNewShape receives the same NewShapeType immediately before the shape is
        // created.
        BeforeCreateNewShape(NewShapeType);
        return CreateNewShape(NewShapeType);
    }

    /// <summary>
    /// Add something to shape creation in the derived class
    /// </summary>
    /// <param name="shapeType"></param>
    protected virtual void BeforeCreateNewShape(ShapeType shapeType)
    {
        // no op - needed for additional model elements
    }

    /// <summary>
    /// Method to initialize the configuration of the new shape after the configuration instance is created but before the configuration informations are read
    /// </summary>
    /// <param name="result"></param>
    /// <param name="shapeType"></param>
    protected virtual void InitializeConfiguration(IResizableShape result, ShapeType shapeType)
    {
        // nop by default
        // can serve as an extension point,
        // for example, for adjusting the shape configuration properties of a shape
    }

    /// <summary>
    /// Deleting needs a writable canvas, editing mode and at least one selected shape.
    /// </summary>
    private bool CanDeleteCurrentShape => !IsReadOnly && IsEditing && HasSelection;

    private void DoDeleteCurrentShape()
    {
        // A materialised copy is passed, so removal does not run over the live SelectedShapes
        // sequence.
        DoDelete(SelectedShapes.ToList());
    }

    private bool CanCutCurrentShape => !IsReadOnly && CanCopyCurrentShape && CanDeleteCurrentShape;

    private void DoCutCurrentShape()
    {
        // Copy runs first so the clipboard snapshot is taken while the shapes are still in Shapes.
        DoCopyCurrentShape();
        DoDeleteCurrentShape();
    }

    /// <summary>
    /// Unlike the other Can* properties this ignores IsReadOnly, so copying works on a read-only
    /// canvas when any selected shape allows it.
    /// </summary>
    private bool CanCopyCurrentShape => SelectedShapes.Any(k => k.IsCopyEnabled);

    /// <summary>
    /// Hands the clipboard the selection together with clone pairs that GetDuplicatedPairs builds
    /// over the whole Shapes list, not only the selection; the clones keep their original positions
    /// because no offset is applied.
    /// </summary>
    public virtual void DoCopyCurrentShape()
    {
        // ReSharper disable once ConstantConditionalAccessQualifier
        _shapesClipboard.SetSnapshot(this, SelectedShapes, GetDuplicatedPairs(Shapes));
    }

    protected bool CanPasteShapes => !IsReadOnly && _shapesClipboard.CanPaste;

    public virtual bool CanPaste => CanPasteShapes;

    /// <summary>
    /// Pasting is done synchronously and a completed task is returned, which fits CreateFromTask
    /// and lets overrides be asynchronous; nothing happens when pasting is not possible.
    /// </summary>
    protected virtual Task DoPasteCurrentShapeAsync()
    {
        if (CanPasteShapes)
        {
            _shapesClipboard.PasteShapes(this);
        }

        return Task.CompletedTask;
    }

    /// <summary>
    /// The condition before the ? is the whole &amp;&amp; chain: read-only, not editing or an empty
    /// selection gives false without consulting the clipboard.
    /// </summary>
    public bool CanPasteAppearance => !IsReadOnly && IsEditing && SelectedShapes.Any() ? _shapesClipboard.CanPasteAppearance : false;

    public void DoPasteAppearance()
    {
        if (!CanPasteAppearance)
        {
            return;
        }

        _shapesClipboard.PasteAppearance(this);
    }

    /// <summary>
    /// One appearance record per selected shape is captured up front, so undo and redo act on the
    /// shapes selected at paste time even if the selection changes later. The history entry is
    /// registered before the first Do(true); Do(true) stores each shape's previous appearance while
    /// applying the source configuration, and Do(false) restores from those records.
    /// </summary>
    public void DoPasteAppearance(IShapeConfiguration sourceConfig)
    {
        var shapeAndAppearanceData = SelectedShapes
                    .Select(x => (x, CreateShapeAppearanceData()))
                    .ToList();

        void Do(bool doIt)
        {
            foreach (var (shape, shapeAppearanceData) in shapeAndAppearanceData)
            {
                if (doIt)
                {
                    shapeAppearanceData.SetAndCollectAppearance(shape, sourceConfig);
                }
                else
                {
                    shapeAppearanceData.RestoreAppearance(shape);
                }
            }
            SetDirtyWithRefresh();
        }

        History.Snapshot(() => Do(false), () => Do(true));
        Do(true);
    }

    /// <summary>
    /// Swapping needs exactly one selected shape that reports itself as a swapping shape.
    /// </summary>
    public bool CanSwapCurrentShape => SelectedShapes.Count() == 1 && SelectedShapes.First().IsShapeForSwapping();

    private void DoSwapCurrentShape(ITaggableTextBoxConfiguration other)
    {
        // The cast requires the selected shape's configuration to implement
        // ITaggableTextBoxConfiguration. Swapping is its own inverse, so undo and redo both run
        // the same swap, and the swap after Snapshot applies it now.
        var selected = (ITaggableTextBoxConfiguration)SelectedShapes.First().Configuration;
        History.Snapshot(() =>
        {
            selected.SwapTaggingContentWith(other);
            SetDirtyWithRefresh();
        }, () =>
        {
            selected.SwapTaggingContentWith(other);
            SetDirtyWithRefresh();
        });
        selected.SwapTaggingContentWith(other);
        SetDirtyWithRefresh();
    }

    /// <summary>
    /// Checks if a shape is in the shapes collection
    /// </summary>
    /// <param name="shape">The shape to check</param>
    /// <returns>Whether the shape is in the shapes collection</returns>
    public bool ContainsShape(IShape shape)
    {
        return Shapes.Contains(shape);
    }

    /// <summary>
    /// Creates instance of IShapeAppearanceData. Derived classes can override 
    /// </summary>
    /// <returns></returns>
    protected virtual IShapeAppearanceData CreateShapeAppearanceData()
    {
        return new ShapeAppearanceData();
    }

    /// <summary>
    /// Gets the maximum size used by any shape
    /// </summary>
    public virtual SKSize LayoutSize
    {
        get
        {
            // Uses the furthest right and bottom edges, measured from the origin: shapes at (50,
            // 50, 150, 80) and (200, 10, 260, 40) give (260, 80). An empty list gives
            // SKSize.Empty.
            return Shapes.Any() ? new SKSize(Shapes.Max(s => s.Bounds.Right), Shapes.Max(s => s.Bounds.Bottom)) : SKSize.Empty;
        }
    }

    /// <summary>
    /// Gets the shapes that are used for copy and drag operations in the current view model
    /// </summary>
    /// <param name="shapesToDuplicate"></param>
    /// <returns></returns>
    public List<IDraggableShape> GetDuplicatedShapesForCopyAndDrag(IEnumerable<IShape> shapesToDuplicate)
    {
        // Clones without offset, so the copies start exactly on their originals; OnDuplicate is
        // told addToShapes is false because the clones are not added to Shapes here.
        var duplicatedAndOriginalShapes = CloneShapes(shapesToDuplicate, false);
        OnDuplicate(duplicatedAndOriginalShapes, false);
        return duplicatedAndOriginalShapes
            .Select(x => x.Item2)
            .OfType<IDraggableShape>()
            .ToList();
    }

    /// <summary>
    /// Gets the shapes that are used for copy operations in the current view model
    /// and their original counterparts in a tuple
    /// </summary>
    /// <param name="shapesToDuplicate"></param>
    /// <returns></returns>
    private List<(IShape Original, IShape Duplicated)> GetDuplicatedPairs(IEnumerable<IShape> shapesToDuplicate)
    {
        // Same cloning as for drag copies, but the original of each clone is kept in the pair for
        // the clipboard.
        var duplicatedAndOriginalShapes = CloneShapes(shapesToDuplicate, false);
        OnDuplicate(duplicatedAndOriginalShapes, false);
        return duplicatedAndOriginalShapes;
    }

    /// <summary>
    /// Duplicating needs a writable canvas, editing mode and a copy-enabled shape in the selection.
    /// </summary>
    public bool CanDuplicate => !IsReadOnly && IsEditing && SelectedShapes.Any(x => x.IsCopyEnabled);

    public List<(IShape Original, IShape Duplicated)> DoDuplicate(IEnumerable<IShape> shapesToDuplicate)
    {
        using Activity? allocationTracer =
            OpenTelemetryClient.Instance.StartActivity(Telemetry.Keys.Activities.Canvas.Shapes.Duplicate);

        allocationTracer?.SetTag(
            Telemetry.Keys.Properties.Feature,
            CanvasFeatureName);

        // The input is materialised once so counting and cloning enumerate the same items; the
        // telemetry count includes only copy-enabled shapes, matching what CloneShapes actually
        // clones.
        var shapesList = shapesToDuplicate.ToList();
        allocationTracer?.SetTag(
            Telemetry.Keys.Properties.ItemsCount,
            shapesList.Count(k => k.IsCopyEnabled));

        var duplicatedAndOriginalShapes = CloneShapes(shapesList, true);
        var duplicatedShapes = duplicatedAndOriginalShapes
            .Select(x => x.Item2)
            .ToList();
        // The list length before the duplicates are appended. Redo inserts at this index when
        // enough shapes exist and appends otherwise: with 5 shapes and 2 duplicates the index is
        // 5, and after an undo the list holds 5 again, so redo appends them at the end.
        var redoInsertIndex = Shapes.Count;

        History.Snapshot(
            () =>
            {
                Shapes.RemoveAll(duplicatedShapes);
                IsDirty = true;
            },
            () =>
            {
                if (redoInsertIndex < Shapes.Count)
                {
                    Shapes.InsertRange(redoInsertIndex, duplicatedShapes);
                }
                else
                {
                    Shapes.AddRange(duplicatedShapes);
                }
                OnDuplicateExtraRedoStep(duplicatedShapes);
                IsDirty = true;
            });
        // The history entry is registered first, then the duplicates are added, selected and
        // passed to AdaptPastedShapes and OnDuplicate, which here receives addToShapes true.
        Shapes.AddRange(duplicatedShapes);
        SelectShapes(duplicatedShapes);
        AdaptPastedShapes(duplicatedShapes);
        OnDuplicate(duplicatedAndOriginalShapes);

        // build it again because some shapes may be moved to an off-canvas position in the Shapes shapes
        duplicatedShapes = duplicatedAndOriginalShapes.Select(x => x.Item2).ToList();

        IsDirty = true;

        allocationTracer?.SetStatus(ActivityStatusCode.Ok);
        return duplicatedAndOriginalShapes;
    }

    /// <summary>
    /// Takes shapes that are already cloned and adds them with the same undo and redo pairing as
    /// DoDuplicate; all of them are added, but only the copy-enabled ones end up selected.
    /// </summary>
    public void AddDuplicates(IEnumerable<IShape> duplicatedShapes)
    {
        using Activity? allocationTracer =
            OpenTelemetryClient.Instance.StartActivity(Telemetry.Keys.Activities.Canvas.Shapes.Duplicate);

        allocationTracer?.SetTag(
            Telemetry.Keys.Properties.Feature,
            CanvasFeatureName);

        var duplicatedShapesList = duplicatedShapes.ToList();
        allocationTracer?.SetTag(
            Telemetry.Keys.Properties.ItemsCount,
            duplicatedShapesList.Count(k => k.IsCopyEnabled));

        var redoInsertIndex = Shapes.Count;

        History.Snapshot(
            () =>
            {
                Shapes.RemoveAll(duplicatedShapesList);
                IsDirty = true;
            },
            () =>
            {
                if (redoInsertIndex < Shapes.Count)
                {
                    Shapes.InsertRange(redoInsertIndex, duplicatedShapesList);
                }
                else
                {
                    Shapes.AddRange(duplicatedShapesList);
                }
                OnDuplicateExtraRedoStep(duplicatedShapesList);
                IsDirty = true;
            });
        Shapes.AddRange(duplicatedShapesList);

        AdaptPastedShapes(duplicatedShapesList);

        var secondSelectionList = duplicatedShapesList
            .Where(k => k.IsCopyEnabled);
        SelectShapes(secondSelectionList);

        IsDirty = true;
        allocationTracer?.SetStatus(ActivityStatusCode.Ok);
    }

    protected virtual void AdaptPastedShapes(ICollection<IShape> shapes)
    {
        // no op - need for additional model elements
    }

    /// <summary>
    /// addToShapes tells overrides whether the duplicates were put into Shapes: true from
    /// DoDuplicate, false from the drag and clipboard helpers.
    /// </summary>
    protected virtual void OnDuplicate(List<(IShape Original, IShape Duplicated)> newShapes, bool addToShapes = true)
    {
        // no op - need for additional model elements
    }

    /// <summary>
    /// Runs inside every duplicate redo after the shapes are reinserted, and is also handed to
    /// DuplicateAndDragDropOperation.
    /// </summary>
    public virtual void OnDuplicateExtraRedoStep(IEnumerable<IShape> shapes)
    {
        // no op - need for additional model elements
    }

    /// <summary>
    /// Skips shapes with IsCopyEnabled false, so the result can be shorter than the input.
    /// Resizable clones are moved and sized to the original's bounds explicitly, shifted by
    /// DuplicatedItemOffset only when withOffset is true.
    /// </summary>
    private List<(IShape Original, IShape Duplicated)> CloneShapes(IEnumerable<IShape> shapesToDuplicate, bool withOffset)
    {
        var newShapes = new List<(IShape Original, IShape Duplicated)>();

        foreach (IShape shape in shapesToDuplicate.Where(k => k.IsCopyEnabled))
        {
            IShape newShape = CloneShape(shape);

            if (newShape is IResizableShape resizable)
            {
                var location = withOffset ? SKPoint.Add(shape.Bounds.Location, new SKSize(DuplicatedItemOffset, DuplicatedItemOffset)) : shape.Bounds.Location;
                resizable.MoveLocationTo(location, false);
                resizable.ChangeSizeTo(shape.Bounds.Width, shape.Bounds.Height, false);
            }

            // A detached control point does not follow the bounds, so it receives the same offset
            // separately.
            if (withOffset && newShape is ILineShape newLineShape && newLineShape.ControlPointIsDetached)
            {
                newLineShape.ControlPoint += new SKPoint(DuplicatedItemOffset, DuplicatedItemOffset);
            }

            newShapes.Add((shape, newShape));
        }

        return newShapes;
    }

    public IShape CloneShape(IShape selectedShape)
    {
        // The factory clones the shape as IResizableShape; visibility is copied separately and the
        // clone's configuration is then processed like that of a new shape.
        IResizableShape newShape = ShapeFactory.Clone(selectedShape as IResizableShape);
        newShape.IsVisible = selectedShape.IsVisible;

        UpdateShapeConfiguration(newShape);
        return newShape;
    }

    public void SelectShape(IShape shape, bool resetSelection = true, bool visibleOnly = false)
    {
        SelectShapes(new[] { shape }, resetSelection, visibleOnly);
    }

    /// <inheritdoc cref="ISynergyCanvasViewModel.ResetSelection"/>
    public void ResetSelection()
    {
        var isAnyChange = false;
        // Deselection happens inside Shapes.BatchEdit; PropertyChanged and a redraw are raised
        // only if at least one shape was actually deselected.
        Shapes.BatchEdit(s =>
        {
            foreach (var shape in s)
            {
                if (shape.IsSelected)
                {
                    shape.IsSelected = false;
                    isAnyChange = true;
                }
            }
        });
        if (isAnyChange)
        {
            this.RaisePropertyChanged(nameof(SelectedShapes));
            CanvasVisualControl?.InvalidateVisual();
        }
    }

    /// <summary>
    /// With resetSelection, every shape outside the new set is deselected first. The filter reduces
    /// to IsVisible || !visibleOnly, so visibleOnly true selects only visible shapes and false
    /// selects all; shapes already selected stay selected.
    /// </summary>
    public void SelectShapes(IEnumerable<IShape> shapes, bool resetSelection = true, bool visibleOnly = false)
    {
        if (resetSelection)
        {
            Shapes.BatchEdit(s =>
            {
                foreach (var shape in s.Except(shapes))
                {
                    shape.IsSelected = false;
                }
            });
        }
        this.RaisePropertyChanged(nameof(SelectedShapes));

        Shapes.BatchEdit(s =>
        {
            foreach (var shape in shapes.Where(x => x.IsVisible && visibleOnly || !visibleOnly))
            {
                shape.IsSelected = true;
            }
        });
        this.RaisePropertyChanged(nameof(SelectedShapes));
        CanvasVisualControl?.InvalidateVisual();
    }

    /// <summary>
    /// Override this when the shape configuration of the given type shall be operated, for example to store the configuration in the history
    /// </summary>
    /// <param name="shape"></param>
    protected virtual void UpdateShapeConfiguration(IShape shape) { }

    /// <summary>
    /// Override this when the shape configurations of the shapes each shall be operated, for example to store the configuration in the history
    /// </summary>
    public void UpdateShapeConfigurations()
    {
        // Runs the per-shape hook for every shape, then re-announces LayoutSize, since
        // configurations can change bounds.
        foreach (var shape in Shapes)
        {
            UpdateShapeConfiguration(shape);
        }

        this.RaisePropertyChanged(nameof(LayoutSize));
    }
    
    private void DoDelete(List<IShape> shapesToDelete)
    {
        using Activity? allocationTracer =
            OpenTelemetryClient.Instance.StartActivity(Telemetry.Keys.Activities.Canvas.Shapes.Delete);

        allocationTracer?.SetTag(
            Telemetry.Keys.Properties.Feature,
            CanvasFeatureName);

            // The reported count comes from OnDelete, so overrides decide how many shapes count as
            // deleted.
            var deletedShapesCount = OnDelete(shapesToDelete);
            allocationTracer?.SetTag(
                Telemetry.Keys.Properties.ItemsCount,
                deletedShapesCount);

        allocationTracer?.SetStatus(ActivityStatusCode.Ok);
    }

    protected virtual int OnDelete(List<IShape> shapesToDelete)
    {
        // Indexes are taken before removal, and undo reinserts in ascending index order so each
        // earlier insert restores the positions later ones expect: deleting B and D from [A, B, C,
        // D, E] leaves [A, C, E]; inserting B at 1 and then D at 3 gives [A, B, C, D, E].
        var shapesWithIndex = shapesToDelete
            .Select(s => (shape: s, index: Shapes.IndexOf(s)))
            .ToList();

        // Shapes are removed before the history entry is registered; redo removes the same list
        // again.
        Shapes.RemoveAll(shapesToDelete);

        History.Snapshot(
            () =>
            {
                foreach (var pair in shapesWithIndex.OrderBy(p => p.index))
                {
                    Shapes.Insert(pair.index, pair.shape);
                }

                IsDirty = true;
            },
            () =>
            {
                Shapes.RemoveAll(shapesToDelete);
                IsDirty = true;
            });

        IsDirty = true;
        this.RaisePropertyChanged(nameof(SelectedShapes));

        return shapesWithIndex.Count;
    }

    #endregion

    #region Input handling

    /// <summary>
    /// Method that should be called when a key was pressed on the canvas - returns whether the key action was handled
    /// </summary>
    /// <param name="action"></param>
    /// <param name="hotKey"></param>
    public virtual bool KeyDown(ActionKeys action, HotKey hotKey)
    {
        // A hotkey without a key is never handled.
        if (hotKey.IsNone)
        {
            return false;
        }

        // The active operation sees the key first; when it handles it and is no longer active it
        // is cleared, so the next key reaches the canvas again. Layout is invalidated in either
        // case.
        if (ActiveOperation?.KeyDown(action, hotKey) == true)
        {
            if (!ActiveOperation.IsActive())
            {
                ActiveOperation = null;
            }
            CanvasVisualControl.InvalidateLayout();
            return true;
        }

        // Outside editing, or where selecting is not allowed, only undo and redo are served.
        if (!IsEditing || !IsSelectShapeAllowed)
        {
            return action switch
            {
                ActionKeys.Undo => UndoCommand.ExecuteIfCan(),
                ActionKeys.Redo => RedoCommand.ExecuteIfCan(),
                _ => false
            };
        }

        // Delegate keyboard events to the selected shape if its interactive.
        // E.g. if a textbox is selected - the keyboard shall be switch to its control
        if (SelectedShapes.Count() == 1 && SelectedShapes.First() is IKeyboardInteractive shape)
        {
            if (shape.KeyDown(hotKey))
            {
                return true;
            }
        }

        switch (action)
        {
            // Arrow keys move by one unit, or by MinorGridSize when snapping to the grid;
            // MoveSelectedShapes returns false only when nothing is selected.
            case ActionKeys.MoveUp:
                return MoveSelectedShapes(0, -1);
            case ActionKeys.MoveDown:
                return MoveSelectedShapes(0, 1);
            case ActionKeys.MoveLeft:
                return MoveSelectedShapes(-1, 0);
            case ActionKeys.MoveRight:
                return MoveSelectedShapes(1, 0);
            case ActionKeys.Delete:
                // Delete is always reported as handled, even when the delete command cannot run.
                DeleteCommand.ExecuteIfCan();
                return true;
            case ActionKeys.Cut:
                return CutCommand.ExecuteIfCan();
            case ActionKeys.Copy:
                return CopyCommand.ExecuteIfCan();
            case ActionKeys.Paste:
                return PasteCommand.ExecuteIfCan();
            case ActionKeys.Undo:
                return UndoCommand.ExecuteIfCan();
            case ActionKeys.Redo:
                return RedoCommand.ExecuteIfCan();
            // The Add action key duplicates the selection through the duplicate command.
            case ActionKeys.Add:
                return DuplicateCommand.ExecuteIfCan();
            case ActionKeys.SelectAll:
                // Select-all first deselects everything and then selects only visible shapes.
                SelectShapes(Shapes, true, true);
                return true;
            default:
                if (hotKey == HotKeyPasteAppearance)
                {
                    return PasteAppearanceCommand.ExecuteIfCan();
                }

                return false;
        }
    }

    private bool MoveSelectedShapes(int stepX, int stepY)
    {
        if (SelectedShapes == null || !SelectedShapes.Any())
        {
            return false;
        }

        // With snapping on and MinorGridSize 20, MoveLeft gives a distance of (-20, 0); with
        // snapping off it is (-1, 0).
        var xd = stepX * (IsSnapToGridEnabled ? MinorGridSize : 1);
        var yd = stepY * (IsSnapToGridEnabled ? MinorGridSize : 1);
        var distance = new SKPoint(xd, yd);

        // gets the selected (draggable) shapes including all shape children of selected shells
        var draggableShapes = GetSelectedDraggableShapesIncludingShellChildren();
        // Bounds are recorded before any grid alignment, so undo restores the exact geometry from
        // before the key press, including shapes that the alignment changed.
        var shapesWithOriginalBounds = draggableShapes
            .Select(s => (s, s.Bounds))
            .ToList();
        var alignedShapes = new List<(IDraggableShape shape, SKRect bounds)>();

        // Alignable shapes lying off the grid are snapped to it first; those whose bounds changed
        // are remembered so redo can reapply the same aligned bounds before moving.
        if (IsSnapToGridEnabled)
        {
            foreach (var shape in draggableShapes.Where(x => x.IsAlignableToGrid))
            {
                var adjustedBounds = SnapToGridUtilities.AlignBoundsToGridIfEnabled(IsSnapToGridEnabled, shape.Bounds, MinorGridSize);
                if (adjustedBounds != shape.Bounds)
                {
                    shape.SetBounds(adjustedBounds);
                    alignedShapes.Add((shape, adjustedBounds));
                }
            }
        }

        // The distance is corrected so the combined bounds stay on the canvas: if the moved left
        // edge would be -5, distance.X grows by 5 and the group stops at 0. The far edge is only
        // checked when the near one is not crossed and overflow is not allowed; a right edge at
        // CanvasMaxPoint.Width + 7 shortens distance.X by 7.
        var allDraggableShapesOverallBounds =
            draggableShapes.GetOverallBoundingBoxIfMoved(distance);
        if (allDraggableShapesOverallBounds.Left < 0)
        {
            distance.X -= allDraggableShapesOverallBounds.Left;
        }
        else if (!AllowCanvasOverflow)
        {
            if (allDraggableShapesOverallBounds.Right > CanvasMaxPoint.Width)
            {
                distance.X -= allDraggableShapesOverallBounds.Right - CanvasMaxPoint.Width;
            }
        }

        if (allDraggableShapesOverallBounds.Top < 0)
        {
            distance.Y -= allDraggableShapesOverallBounds.Top;
        }
        else if (!AllowCanvasOverflow)
        {
            if (allDraggableShapesOverallBounds.Bottom > CanvasMaxPoint.Height)
            {
                distance.Y -= allDraggableShapesOverallBounds.Bottom - CanvasMaxPoint.Height;
            }
        }

        // When neither a move nor an alignment happened, no history entry is recorded.
        if (distance == SKPoint.Empty && !alignedShapes.Any())
        {
            return true; // Handled, so no one else does
        }

        // Do(true) reapplies aligned bounds, clears the drag state and moves each shape by the
        // corrected distance, shifting detached control points as well; Do(false) puts the
        // recorded original bounds back. Both redraw, mark the canvas dirty and feed _shapeMoving.
        void Do(bool doIt)
        {
            if (doIt)
            {
                var doUpdate = false;
                foreach (var (shape, bounds) in alignedShapes)
                {
                    shape.SetBounds(bounds);
                    doUpdate = true;
                }

                foreach (var draggableShape in draggableShapes)
                {
                    draggableShape.DragState = DragDropState.None;
                    draggableShape.MoveLocationBy(distance, true);

                    if (draggableShape is ILineShape { ControlPointIsDetached: true } lineShape)
                    {
                        lineShape.ControlPoint += distance;
                    }

                    doUpdate = true;
                }

                if (doUpdate)
                {
                    CanvasVisualControl.InvalidateVisual();
                    CanvasVisualControl.InvalidateLayout();
                    IsDirty = true;
                    _shapeMoving.OnNext(draggableShapes.ToArray());
                }
            }
            else
            {
                foreach (var (shape, bounds) in shapesWithOriginalBounds)
                {
                    shape.SetBounds(bounds);
                }

                CanvasVisualControl.InvalidateVisual();
                CanvasVisualControl.InvalidateLayout();
                IsDirty = true;
                _shapeMoving.OnNext(draggableShapes.ToArray());
            }
        }

        // The entry is registered under the name MoveSelected before the move is applied by the
        // call below.
        History.Snapshot(() => Do(false), () => Do(true), "MoveSelected");

        Do(true);
        return true;
    }

    /// <summary>A throttled action that is called to refresh the polygons within the shell shape</summary>
    private readonly Subject<IDraggableShape[]> _shapeMoving = new();

    /// <summary>
    /// Receives the last batch after keyboard moves pause: drag states are reset, the canvas
    /// redraws and OnShapesMoved updates LayoutSize and IsDirty.
    /// </summary>
    private void OnShapesMoveThrottled(IDraggableShape[] shapes)
    {
        foreach (var shape in shapes)
        {
            shape.DragState = DragDropState.None;
        }

        CanvasVisualControl.InvalidateVisual();
        OnShapesMoved(shapes);
    }

    /// <summary>
    /// Completes a creation started with CreateNewShape: clears IsBeingCreated, passes on the
    /// editing state, selects the shape if it asks for it, runs its Created callback and
    /// re-announces LayoutSize. A live freehand shape returns before IsDirty is set, so it does not
    /// mark the canvas as changed.
    /// </summary>
    public virtual void OnShapeCreated(IShape newShape)
    {
        newShape.IsBeingCreated = false;

        if (newShape is IEditingStateAwareShape editingStateAwareShape)
        {
            editingStateAwareShape.IsEditing = IsEditing;
        }

        if (newShape.ShouldSelectAfterCreate)
        {
            SelectShape(newShape, true, false);
        }

        newShape.Created();

        if (ShouldExpandSideBarOnShapeCreated)
        {
            IsSideBarExpanded = true;
        }

        this.RaisePropertyChanged(nameof(LayoutSize));

        if (newShape is IFreeHandDrawableShape { IsLive: true })
        {
            return;
        }

        IsDirty = true;
    }

    public virtual void UndoOnShapeCreated(IShape newShape)
    {
        IsDirty = true;
    }

    /// <summary>
    /// Called by resize and drag callbacks and by the throttled keyboard move, so LayoutSize is
    /// re-announced after each of them.
    /// </summary>
    public virtual void OnShapesMoved(IEnumerable<IResizableShape> draggableShapes)
    {
        this.RaisePropertyChanged(nameof(LayoutSize));
        IsDirty = true;
    }

    /// <summary>
    /// Gets the shapes to be drawn in a sorted drawing order.
    /// </summary>
    public virtual IEnumerable<IShape> ShapesInDrawOrder => Shapes.Where(shape => shape?.IsVisible == true).OrderBy(x => x.Configuration.OrderId).ToList();

    /// <summary>
    /// Gets the shapes to be considered for finding a hit in a sorted hit order.
    /// </summary>
    public IEnumerable<IShape> ShapesInHitPriorityOrder => ShapesInDrawOrder.Reverse();

    /// <summary>
    /// Tests selectable, visible shapes topmost first, the reverse of the draw order by
    /// Configuration.OrderId. Selected shapes are tried first, but an Inside hit is ignored in that
    /// pass, so a handle of a selected shape wins over shapes above it; a plain inside click falls
    /// through to the second pass, which returns the first shape hit in any part. hitPoint reports
    /// the part that was hit.
    /// </summary>
    public IShape? GetHitShape(SKPoint location, out ShapePartHit hitPoint)
    {
        hitPoint = ShapePartHit.None;

        var shapes = ShapesInHitPriorityOrder.Where(x => x.IsSelectable && x.IsVisible).ToArray();
        // First of all, except selected shape, because it may overlap with other shapes
        foreach (var shape in shapes.Where(
                     x => x.IsSelected))
        {
            if (shape.HitTest(location, out hitPoint))
            {
                if (hitPoint != ShapePartHit.Inside) // Inside just a supporting selection frame
                {
                    return shape; // Split and move or resize shape
                }
            }
        }

        // If we're still here, let's just try other shapes. We're not interested in the unselected shape thumb
        foreach (var shape in shapes)
        {
            if (shape.HitTest(location, out hitPoint))
            {
                return shape;
            }
        }

        return null;
    }

    /// <summary>
    /// Switches for derived canvases; the defaults keep shapes within CanvasMaxPoint, allow
    /// editing, selecting and creating, and leave the side bar alone.
    /// </summary>
    public virtual bool AllowCanvasOverflow => false;

    public virtual bool IsNewShapeTypeValid => true;

    public virtual bool CanEdit => true;

    public virtual bool ShouldExpandSideBarOnShapeCreated => false;

    public virtual bool ShouldExpandSideBarOnShapeSelected => false;

    public virtual bool IsSelectShapeAllowed => true;

    public virtual bool IsCreateShapeAllowed => true;

    #region Shape Operations

    public IShapeOperation? TryInvokeBeginClick(
        IActionableShape shape,
        ICanvasVisualControl visualRefresher,
        ExecuteShapeCommandArgs executeShapeCommandArgs)
    {
        // Delegates to the provider chosen in the constructor.
        return _clickOperationsProvider.TryInvokeBeginClick(shape, visualRefresher, executeShapeCommandArgs);
    }

    #endregion

    public void InitializeCanvas(ICanvasVisualControl canvasVisualControl)
    {
        // Supplies the control that the handlers redraw and lay out through, and whose
        // PlatformService sets the cursor.
        CanvasVisualControl = canvasVisualControl;
    }

    protected override void Dispose(bool disposing)
    {
        // Base disposal runs first; shapes and subscriptions are released only on explicit
        // disposal, not when disposing is false.
        base.Dispose(disposing);

        if (!disposing)
        {
            return;
        }

        // Shapes still in the list are disposed here, because the removal pipeline only disposes
        // shapes that were removed.
        Shapes.OfType<IDisposable>().ForEach(k => k.Dispose());

        _disposables.Dispose();
    }

    /// <summary>
    /// Chooses the creation operation from the new shape: freehand types start at the scroll- and
    /// scale-adjusted pointer without grid or shape alignment, multi-line shapes start at the
    /// aligned point, and all others become resizable shapes dragged out from the aligned point
    /// with optional snapping rulers built from every drawn shape. The cancel callbacks turn an
    /// abandoned creation into a selection of the shape under the press.
    /// </summary>
    private void CreateNewShape(
        MouseEventData eventData,
        IShape? hitShape,
        ShapePartHit hitPart,
        SKPoint alignedLocation)
    {
        var newShape = CreateNewShape();

        if (NewShapeType.IsAnyFreeHand())
        {
            var adjustedLocation = AdjustLocationWithScaleAndOffset(eventData.Location);
            ActiveOperation = new CreateFreeHandOperation(
                newShape as IFreeHandDrawableShape,
                adjustedLocation,
                Shapes,
                CanvasVisualControl,
                History,
                onFinish: () =>
                {
                    OnShapeCreated(newShape);
                },
                undoOnFinish: () =>
                {
                    UndoOnShapeCreated(newShape);
                },
                onCancelled: () =>
                {
                    // On cancel, an inside hit on a shell selects it alone, while any other shape
                    // keeps the current selection when multi-select modifiers are held.
                    if (hitShape is ShellShape shapeHit)
                    {
                        if (hitPart == ShapePartHit.Inside && NewShapeType != ShapeType.None && IsSelectShapeAllowed)
                        {
                            SelectShape(shapeHit);
                        }
                    }
                    else if (hitShape is not null)
                    {
                        if (hitPart == ShapePartHit.Inside && NewShapeType != ShapeType.None && IsSelectShapeAllowed)
                        {
                            SelectShape(hitShape, !eventData.IsMultiSelecting());
                        }
                    }
                });
        }
        else if (newShape is IMultiLineShape multiLineShape)
        {
            // A multi-point line (or region) is built click by click from the press point.
            ActiveOperation = new CreateMultiLineOperation(multiLineShape, Shapes, CanvasVisualControl, History, alignedLocation, eventData.ModifierKeys,
                onFinish: () => OnShapeCreated(newShape),
                undoOnFinish: () => UndoOnShapeCreated(newShape));
        }
        else
        {
            var rsList = _isSnapToShapesEnabled
                ? new SnappingRulers(ShapesInDrawOrder.ToArray())
                : null;
            ActiveOperation = new CreateElementOperation<IResizableShape>(
                newShape as IResizableShape,
                alignedLocation,
                Shapes,
                rsList,
                CanvasVisualControl,
                History,
                onFinish: () => OnShapeCreated(newShape),
                undoOnFinish: () => UndoOnShapeCreated(newShape),
                onCancelled: () =>
                {
                    if (hitShape is ShellShape shapeHit)
                    {
                        if (hitPart == ShapePartHit.Inside && NewShapeType != ShapeType.None && IsSelectShapeAllowed)
                        {
                            SelectShape(shapeHit);
                        }
                    }
                    else if (hitShape is not null)
                    {
                        if (hitPart == ShapePartHit.Inside && NewShapeType != ShapeType.None && IsSelectShapeAllowed)
                        {
                            SelectShape(hitShape, !eventData.IsMultiSelecting());
                        }
                    }
                });
        }
    }

    /// <summary>
    /// With scale (2, 2) the point (100, 50) becomes (50, 25); without a custom scale the point is
    /// returned unchanged.
    /// </summary>
    public SKPoint AdjustLocationWithScale(SKPoint location)
    {
        if (HasCustomScale)
        {
            location = new SKPoint(location.X / Scale.X, location.Y / Scale.Y);
        }

        return location;
    }

    private SKPoint AdjustLocationWithOffset(SKPoint location)
    {
        // Offsets come from IScrollContext only when this instance implements it, and are 0
        // otherwise.
        var horizontalOffset = (this as IScrollContext)?.HorizontalOffset ?? 0;
        var verticalOffset = (this as IScrollContext)?.VerticalOffset ?? 0;

        return new SKPoint((float)(location.X + horizontalOffset), (float)(location.Y + verticalOffset));
    }

    /// <summary>
    /// The offset is added before dividing by the scale: view X 100 with offset 30 and scale 2
    /// gives canvas X 65.
    /// </summary>
    public SKPoint AdjustLocationWithScaleAndOffset(SKPoint location)
    {
        return AdjustLocationWithScale(AdjustLocationWithOffset(location));
    }

    public MouseEventData AdjustLocationWithScaleAndOffset(MouseEventData eventData)
    {
        // Works on a clone, so the caller's event data keeps its view coordinates.
        eventData = eventData.Clone();
        eventData.Location = AdjustLocationWithScaleAndOffset(eventData.Location);

        return eventData;
    }

    public virtual bool ShouldSelectShapeInsteadDrawing(IShape hitShape) => false;

    /// <summary>
    /// A right click, or a left click with the alternate right-click modifiers, selects only the
    /// hit shape if it was unselected, or clears the selection over empty space, unless
    /// multi-selecting. It reports the click as handled unless a link is being created, in which
    /// case mouse-down carries on into the edit path.
    /// </summary>
    public bool TryHandleRightClick(MouseEventData eventData, IShape? hitShape, bool isMultiSelecting, bool isCreatingLink)
    {
        var isAlternateRightClick =
            eventData.ModifierKeys.IsAlternateRightClick(eventData.Button == MouseButton.Left);

        if (eventData.Button == MouseButton.Right || isAlternateRightClick)
        {
            // Context menu shows only in editing mode. So, we can select a new shape on a right-click
            if (hitShape is not null && !hitShape.IsSelected && !isMultiSelecting)
            {
                SelectShape(hitShape, true, true);
            }
            else if (hitShape is null && !isMultiSelecting)
            {
                ResetSelection();
            }

            return !isCreatingLink;
        }

        return false;
    }

    #region Alignment

    public SKRect AlignBoundsToGrid(SKRect bounds)
    {
        // Passes the snap flag and the minor grid size to the shared grid utility.
        return SnapToGridUtilities.AlignBoundsToGridIfEnabled(IsSnapToGridEnabled, bounds, MinorGridSize);
    }

    public SKPoint AlignLocationToGrid(SKPoint location)
    {
        return SnapToGridUtilities.AlignLocationToGridIfEnabled(IsSnapToGridEnabled, location, MinorGridSize);
    }
    
    public SKPoint AlignLocationToShapes(SKPoint location, params IShape[] exceptShapes)
    {
        // Snapping targets are the snapping points of all visible shapes except the ones passed
        // in, typically those being placed.
        var otherShapes = ShapesInDrawOrder.Except(exceptShapes)
            .SelectMany(s => s.GetSnappingPoints()).ToArray();
        return SnapToGridUtilities.AlignLocationToShapesIfEnabled(IsSnapToShapesEnabled, location, otherShapes);
    }

    #endregion

    /// <summary>
    /// Picks the cursor in priority order: the live freehand tool with telestrate shows an arrow,
    /// or a laser dot in full screen over empty space; in editing with a creatable tool, empty
    /// space or the unselected inside of a shell shows a cross; Alt over a copyable draggable shape
    /// shows drag-copy; otherwise the hovered shape's own cursor or one derived from the hit part,
    /// and an arrow over empty space.
    /// </summary>
    public void SetCursor(IShape? hoveredShape, ShapePartHit partHit, ModifierKeys modifierKeys)
    {
        bool isHoveringShape = hoveredShape is not null;

        var cursor =
            CanUseTelestrate && NewShapeType == ShapeType.FreeHandLive
                ? isHoveringShape || !IsFullScreen ? SkiaCursorType.Arrow : SkiaCursorType.LaserDot
                : IsEditing && NewShapeType != ShapeType.None && IsCreateShapeAllowed && (!isHoveringShape ||
                                                             hoveredShape is ShellShape &&
                                                             partHit == ShapePartHit.Inside &&
                                                             !SelectedShapes.Contains(hoveredShape))
                    ? SkiaCursorType.Cross
                    : hoveredShape is IDraggableShape && hoveredShape.IsCopyEnabled
                                                            && modifierKeys.HasFlag(ModifierKeys.Alt)
                    ? SkiaCursorType.DragCopy
                    : isHoveringShape
                        ? hoveredShape.GetCursor(partHit) ?? partHit.GetCursorFromPartHit()
                        : SkiaCursorType.Arrow;

        CanvasVisualControl.PlatformService.SetCursor(cursor);
    }

    #endregion

    /// <summary>
    /// Creates the shape and runs the double-click operation at once, using the default size for
    /// the type, variant and minor grid and the target bounds adjusted to the new shape; creation
    /// and its undo report through OnShapeCreated and UndoOnShapeCreated.
    /// </summary>
    public void CreateNewShapeAtLocation(ShapeType shapeType, SKPoint location, SKRect bounds, string? shapeVariant = null)
    {
        var newShape = CreateNewShape(shapeType);
        var defaultShapeSize = ShapeDefaultSizeResolver.GetDefaultSizeForShape(shapeType, MinorGridSize, shapeVariant);
        bounds = ShapeParentBoundsResolver.AdjustParentBoundsByShape(bounds, newShape, defaultShapeSize);

        DoubleClickShapeOperation doubleClickShapeOperation = new(
            CanvasVisualControl,
            Shapes,
            newShape,
            location,
            new ValueTuple<bool, int>(IsSnapToGridEnabled, MinorGridSize),
            History, defaultShapeSize,
            bounds!,
            OnShapeCreated,
            UndoOnShapeCreated);
        doubleClickShapeOperation.Execute();
    }

    protected virtual string? GetShapeVariantName() => null;

    #region Mouse Handling

    public virtual void HandleOnMouseDown(MouseEventData eventData)
    {
        var isMultiSelecting = eventData.IsMultiSelecting();
        var isCreatingLink = eventData.IsCreatingLink();

        var adjustedLocation = AdjustLocationWithScaleAndOffset(eventData.Location);
        // The hit shape is told about the press first, with adjusted coordinates, and the canvas
        // redraws when it reports a change.
        var hitShape = GetHitShape(adjustedLocation, out var hitPart);
        if (hitShape?.OnMousePressedDown(AdjustLocationWithScaleAndOffset(eventData)) ==
            true)
        {
            CanvasVisualControl.InvalidateVisual();
        }
        // The press point is grid-aligned over empty space and over alignable shapes; a shape that
        // opts out of grid alignment keeps the raw point.
        var alignedLocation = (hitShape?.IsAlignableToGrid ?? true)
            ? AlignLocationToGrid(adjustedLocation) : adjustedLocation;

        // A handled right click ends here, so no creation, drag or resize starts.
        if (TryHandleRightClick(eventData, hitShape, isMultiSelecting, isCreatingLink))
        {
            return;
        }

        // Outside editing only the shape notification and the right-click selection happen.
        if (IsEditing)
        {
            HandleEditMode(eventData, hitShape, hitPart, adjustedLocation, alignedLocation, isMultiSelecting, isCreatingLink);
        }
    }

    private void HandleEditMode(MouseEventData eventData, IShape? hitShape, ShapePartHit hitPart, SKPoint location, SKPoint alignedLocation, bool isMultiSelecting, bool isCreatingLink)
    {
        // Nothing is edited when neither telestrating nor editing is possible.
        if (!CanUseTelestrate && !CanEdit)
        {
            return;
        }

        // A press on empty space without a usable shape type starts a rubber-band selection that
        // replaces the current selection with visible shapes.
        if (hitShape is null && (NewShapeType == ShapeType.None || !IsNewShapeTypeValid))
        {
            if (IsSelectShapeAllowed)
            {
                ActiveOperation = new SelectElementsOperation(
                    location,
                    Shapes,
                    CanvasVisualControl,
                    selectedShapesSetter: (shapes) => SelectShapes(shapes, true, true));
                return;
            }
        }

        // A press inside an unselected shape without multi-select selects it when no tool is
        // chosen, or when a tool is chosen but ShouldSelectShapeInsteadDrawing prefers selecting
        // that shape.
        if (hitShape is not null && !isMultiSelecting && !hitShape.IsSelected && hitPart == ShapePartHit.Inside)
        {
            if (NewShapeType != ShapeType.None && IsNewShapeTypeValid && ShouldSelectShapeInsteadDrawing(hitShape))
            {
                SelectShape(hitShape);
            }
            else if (NewShapeType == ShapeType.None && IsSelectShapeAllowed)
            {
                SelectShape(hitShape);
            }
        }

        // Creation starts over empty space, inside an unselected shell when the tool is neither
        // Shell nor None, or inside any unselected shape with a valid tool; the two cases with a
        // hit shape are excluded while a link is being created.
        if (hitShape is null && IsCreateShapeAllowed ||
            hitShape is ShellShape && !isCreatingLink && hitPart == ShapePartHit.Inside && !hitShape.IsSelected &&
            NewShapeType != ShapeType.Shell && NewShapeType != ShapeType.None && IsNewShapeTypeValid && IsCreateShapeAllowed ||
            (!isCreatingLink && hitShape is not null && !hitShape.IsSelected && hitPart == ShapePartHit.Inside &&
             NewShapeType != ShapeType.None && IsNewShapeTypeValid && IsCreateShapeAllowed))
        {
            // A new operation starts only when none is active and the tool supports drag-to-create
            // on press; the start point is then also snapped to nearby shapes.
            if (!ActiveOperation.IsActive() && SupportsDragToCreateOnMouseDown(NewShapeType))
            {
                alignedLocation = AlignLocationToShapes(alignedLocation);
                CreateNewShape(eventData, hitShape, hitPart, alignedLocation);
            }
        }
        else if (hitPart == ShapePartHit.Inside)
        {
            // Inside hits that did not start a creation go on to linking or dragging.
            HandleCreateLinkOrDragDrop(eventData, hitShape, isMultiSelecting, isCreatingLink, location, alignedLocation);
        }
        else
        {
            // Any other hit part is a handle and starts a resize of all selected resizable shapes;
            // the selector point is searched within 10 units of the press, falling back to the
            // aligned point, and snapping rulers leave out the selected shapes.
            if (hitShape is IResizableShape resizable && IsSelectShapeAllowed)
            {
                var resizableShapes = SelectedShapes
                    .OfType<IResizableShape>().ToArray();
                var selectorPoint = resizable.FindSelectorPoint(hitPart, location, 10) ?? alignedLocation;

                var rsList = _isSnapToShapesEnabled
                    // ReSharper disable once ConstantConditionalAccessQualifier
                    ? new SnappingRulers(ShapesInDrawOrder.Except(SelectedShapes).ToArray())
                    : null;
                ActiveOperation = resizable.BeginResize(
                    resizableShapes,
                    selectorPoint,
                    CanvasMaxPoint,
                    rsList,
                    CanvasVisualControl, hitPart,
                    History,
                    () => OnShapesMoved(new[] { resizable }),
                    () => OnShapesMoved(new[] { resizable }));
            }
        }
    }

    private void HandleCreateLinkOrDragDrop(MouseEventData eventData, IShape? hitShape, bool isMultiSelecting, bool isCreatingLink, SKPoint location, SKPoint alignedLocation)
    {
        // The state before this press decides the multi-select toggle-off and the link deselect
        // further down.
        var wasSelected = hitShape!.IsSelected;
        if (!wasSelected && IsSelectShapeAllowed)
        {
            // The selection is replaced unless multi-select or the alternate right-click modifiers
            // are held, in which case the shape is added to it.
            SelectShape(
                hitShape,
                !isMultiSelecting && !eventData.ModifierKeys.IsAlternateRightClick(eventData.Button == MouseButton.Left),
                true);
        }

        // Linking needs the link gesture on a linkable shape with linking enabled, and modifiers
        // other than exactly Ctrl unless the configuration is an exclusive linkable one.
        if (isCreatingLink && hitShape is ILinkableShape linkableShape && linkableShape.IsLinkingEnabled &&
            (eventData.ModifierKeys != ModifierKeys.Ctrl || linkableShape.Configuration is IExclusiveLinkableShapeConfiguration))
        {
            if (eventData.Button == MouseButton.Left)
            {
                if (IsCreateLinksEnabled)
                {
                    IShape newShape = CreateNewShape(ShapeType.Link);
                    ActiveOperation = new CreateLinkOperation(
                        newShape as ILinkShape,
                        linkableShape,
                        Shapes,
                        CanvasVisualControl,
                        History,
                        location,
                        ShouldShowLinks,
                        eventData.ModifierKeys,
                        onFinish: () => OnShapeCreated(newShape),
                        undoOnFinish: () => UndoOnShapeCreated(newShape));
                    // When a multi-select press starts on an already selected shape, the link
                    // operation is told to deselect it if the link never gets started, matching
                    // the toggle-off below.
                    if ((isMultiSelecting) && (wasSelected))
                    {
                        ((CreateLinkOperation)ActiveOperation).ShapeToDeselectIfNotInitiated =
                            linkableShape;
                    }
                }

                // A left press in linking mode ends here even when link creation is disabled, so
                // no drag starts.
                return;
            }
        }

        // A multi-select press on a shape that was already selected deselects it, toggling it out
        // of the selection.
        if (isMultiSelecting && wasSelected)
        {
            hitShape.IsSelected = false;
            CanvasVisualControl.InvalidateVisual();
        }

        var bounds = hitShape.Bounds;
        var gridAlignedBounds = AlignBoundsToGrid(bounds);
        // The grid-aligned bounds go to the drag only when they differ from the current bounds and
        // the shape is alignable; otherwise null is passed.
        SKRect? alignedBounds = gridAlignedBounds != bounds && hitShape.IsAlignableToGrid
            ? gridAlignedBounds
            : null;

        // Dragging starts only with no modifier or with Alt alone; Alt drags copies of the
        // selection instead of the shapes themselves.
        if (hitShape is IDraggableShape draggableShape && eventData.ModifierKeys is ModifierKeys.None or ModifierKeys.Alt)
        {
            var draggableShapes = GetSelectedDraggableShapesIncludingShellChildren();

            if (eventData.ModifierKeys == ModifierKeys.Alt)
            {
                // Rulers for a copy drag include all drawn shapes, while a plain drag leaves out
                // the selected ones.
                var snappingRulers = _isSnapToShapesEnabled
                    // ReSharper disable once ConstantConditionalAccessQualifier
                    ? new SnappingRulers(ShapesInDrawOrder.ToArray())
                    : null;
                // The operation makes its copies with GetDuplicatedShapesForCopyAndDrag, calls
                // OnDuplicateExtraRedoStep on redo and selects the copies through the last
                // callback.
                ActiveOperation = new DuplicateAndDragDropOperation(
                    draggableShape,
                    draggableShapes,
                    Shapes,
                    alignedLocation,
                    CanvasMaxPoint,
                    snappingRulers,
                    CanvasVisualControl,
                    CanvasVisualControl.PlatformService,
                    History,
                    AllowCanvasOverflow,
                    wasDragged =>
                    {
                        if (wasDragged)
                        {
                            OnShapesMoved(draggableShapes);
                        }
                    },
                    () => OnShapesMoved(draggableShapes),
                    () => OnShapesMoved(draggableShapes),
                    GetDuplicatedShapesForCopyAndDrag,
                    OnDuplicateExtraRedoStep,
                    shapes =>
                    {
                        SelectShapes(shapes, true);
                    }
                );
            }
            else
            {
                var snappingRulers = _isSnapToShapesEnabled
                    // ReSharper disable once ConstantConditionalAccessQualifier
                    ? new SnappingRulers(ShapesInDrawOrder.Except(SelectedShapes).ToArray())
                    : null;
                ActiveOperation = new DragDropOperation(draggableShape,
                    draggableShapes,
                    alignedLocation,
                    CanvasMaxPoint,
                    alignedBounds,
                    snappingRulers,
                    CanvasVisualControl,
                    CanvasVisualControl.PlatformService,
                    History,
                    AllowCanvasOverflow,
                    wasDragged =>
                    {
                        if (wasDragged)
                        {
                            OnShapesMoved(draggableShapes);
                        }
                    },
                    () =>
                    {
                        OnShapesMoved(draggableShapes);
                    }, () =>
                    {
                        OnShapesMoved(draggableShapes);
                    });
            }
        }
    }

    public virtual void HandleOnMouseUp(MouseEventData eventData)
    {
        var adjustedLocation = AdjustLocationWithScaleAndOffset(eventData.Location);
        // ActiveOperation is cleared before Finish runs, so an operation that Finish itself
        // assigns is not overwritten afterwards.
        IShapeOperation? operation = ActiveOperation;
        if (operation.IsActive())
        {
            operation.MouseUp(adjustedLocation, eventData);

            if (operation.ShouldFinishOnMouseUp)
            {
                ActiveOperation = null;
                operation.Finish(adjustedLocation);
            }

            CanvasVisualControl.InvalidateLayout();
        }

        // After the operation, the shape under the pointer receives the release and the cursor is
        // refreshed.
        var hitShape = GetHitShape(adjustedLocation, out var hitPoint);
        if (hitShape?.OnMouseReleased(AdjustLocationWithScaleAndOffset(eventData)) ==
            true)
        {
            CanvasVisualControl.InvalidateVisual();
        }

        SetCursor(hitShape, hitPoint, eventData.ModifierKeys);
    }

    public virtual void HandleOnMouseMove(MouseEventData eventData)
    {
        var adjustedLocation = AdjustLocationWithScaleAndOffset(eventData.Location);
        var adjustedEventData = AdjustLocationWithScaleAndOffset(eventData);
        var operation = ActiveOperation;
        // While an operation runs, the pointer is grid-aligned when the operation asks for it and
        // clamped to CanvasMaxPoint unless overflow is allowed, then forwarded with the
        // click-range flag and modifiers; the operation also picks the cursor.
        if (operation.IsActive())
        {
            if (operation.IsAlignableToGrid)
            {
                adjustedLocation = AlignLocationToGrid(adjustedLocation);
            }
            if (!AllowCanvasOverflow)
            {
                adjustedLocation = adjustedLocation.ClampToSize(CanvasMaxPoint);
            }
            operation.MouseMove(adjustedLocation, eventData.IsWithinClickRange, eventData.ModifierKeys);
            CanvasVisualControl.PlatformService.SetCursor(operation.GetCursor());
        }
        else
        {
            var hitShape = GetHitShape(adjustedLocation, out var hitPoint);
            // The previously hovered shape gets OnMouseLeft once the pointer is over a different
            // shape or empty space.
            if (_lastHoveredShape is not null && _lastHoveredShape != hitShape)
            {
                _lastHoveredShape.OnMouseLeft(adjustedEventData);
            }
            _lastHoveredShape = hitShape;
            if (hitShape?.OnMouseMoved(adjustedEventData) == true)
            {
                CanvasVisualControl.InvalidateVisual();
            }

            // Drag-hover states change only on transitions: a shape becomes Hovered when it is
            // under the pointer and accepts drag-drop hovering, and drops back to None when the
            // pointer leaves it, so the canvas redraws only on those changes.
            var isDragHoverShape = (hitShape as IDraggableShape)?.GetCanBeDragDropHovered(adjustedLocation) == true;
            foreach (var shape in Shapes.OfType<IDraggableShape>())
            {
                if (shape.DragState == DragDropState.None && hitShape == shape && isDragHoverShape ||
                    shape.DragState == DragDropState.Hovered && hitShape != shape)
                {
                    shape.DragState = hitShape == shape && isDragHoverShape ? DragDropState.Hovered : DragDropState.None;
                    CanvasVisualControl.InvalidateVisual();
                }
            }

            SetCursor(hitShape, hitPoint, eventData.ModifierKeys);
        }
    }

    public virtual void HandleOnMouseDoubleClick(MouseEventData eventData)
    {
        var adjustedLocation = AdjustLocationWithScaleAndOffset(eventData.Location);
        var operation = ActiveOperation;
        // A double click first finishes any running operation, clearing ActiveOperation before
        // Finish.
        if (operation.IsActive())
        {
            ActiveOperation = null;
            operation.Finish(adjustedLocation);
            CanvasVisualControl.InvalidateLayout();
        }

        var hitShape = GetHitShape(adjustedLocation, out var hitPoint);
        if (hitShape?.OnMousePressedDoubleClick(AdjustLocationWithScaleAndOffset(eventData)) == true)
        {
            CanvasVisualControl.InvalidateVisual();
        }
        SetCursor(hitShape, hitPoint, eventData.ModifierKeys);

        // Outside editing the double click is also handled as a press.
        if (!IsEditing)
        {
            HandleOnMouseDown(eventData);
        }
    }

    public virtual void HandleOnMouseScroll(int deltaX, int deltaY, MouseEventData eventData)
    {
        // no op - scroll isn't supported in the base view model
    }

    public virtual void HandleOnMouseLeave(MouseEventData eventData)
    {
        // Leaving the canvas clears every drag-hover state so no shape stays highlighted.
        foreach (var shape in Shapes.OfType<IDraggableShape>())
        {
            if (shape.DragState == DragDropState.Hovered)
            {
                shape.DragState = DragDropState.None;
            }
        }

        CanvasVisualControl.InvalidateVisual();
    }
    #endregion
    #region Shape Configuration Changes

    /// <summary>
    /// Event that is raised when the shape configurations of the selected shapes are changed
    /// </summary>
    public event EventHandler? ShapeConfigurationChanged;

    public BorderThicknessPropertiesViewModel BorderThicknessProperties { get; private set; }

    public BorderColorPropertiesViewModel BorderColorProperties { get; protected set; }

    public FillPropertiesViewModel FillProperties { get; private set; }

    public FillStylePropertiesViewModel FillStyleProperties { get; private set; }

    public TextColorPropertiesViewModel TextColorProperties { get; protected set; }

    public TextPropertiesViewModel TextProperties { get; protected set; }

    public ICommand SetFillColorCommand { get; private set; }

    /// <summary>
    /// Command for setting the given outline color
    /// </summary>
    public ICommand SetOutlineColorCommand { get; private set; }

    /// <summary>Command for setting the background color</summary>
    public ICommand SetBackgroundColorCommand { get; private set; }

    /// <summary>
    /// Command for setting the name of the shape to its auto tagged name
    /// </summary>
    public ICommand ResetDisplayNameToAutoTagCommand { get; private set; }

    /// <summary>
    /// Command for setting the border style of the selected shapes
    /// </summary>
    public ReactiveCommand<PresetStyleViewModel, Unit> SetBorderStyleCommand { get; private set; }

    /// <summary>
    /// Method that should be called when shape configurations have changed
    /// </summary>
    protected virtual void OnShapeConfigurationChanged()
    {
        // The event is raised before IsDirty is set.
        ShapeConfigurationChanged?.Invoke(this, EventArgs.Empty);
        IsDirty = true;
    }

    /// <summary>
    /// Initializes the shape configuration change properties of the view model
    /// </summary>
    private void InitPropertyGroups(IObservable<IEnumerable<IShape>> selectedShapesObservable, IObservable<ShapeType> newShapeTypeObservable)
    {
        // Each group receives the shared selection stream, the shape type stream, the recorder and
        // the schedulers, and every value it sets raises ShapeConfigurationChanged and marks the
        // canvas dirty; FillProperties also receives the shape factory.
        BorderThicknessProperties = new BorderThicknessPropertiesViewModel(
            selectedShapesObservable,
            newShapeTypeObservable,
            HistoryActionsRecorder,
            _schedulerProvider);
        BorderThicknessProperties.PropertySet += (sender, args) => OnShapeConfigurationChanged();
        BorderColorProperties = new BorderColorPropertiesViewModel(
            selectedShapesObservable,
            newShapeTypeObservable,
            HistoryActionsRecorder,
            _schedulerProvider);
        BorderColorProperties.PropertySet += (sender, args) => OnShapeConfigurationChanged();
        TextColorProperties = new TextColorPropertiesViewModel(
            selectedShapesObservable,
            newShapeTypeObservable,
            HistoryActionsRecorder,
            _schedulerProvider);
        TextColorProperties.PropertySet += (sender, args) => OnShapeConfigurationChanged();
        FillProperties = new FillPropertiesViewModel(
            selectedShapesObservable,
            newShapeTypeObservable,
            HistoryActionsRecorder,
            _schedulerProvider,
            ShapeFactory);
        FillProperties.PropertySet += (sender, args) => OnShapeConfigurationChanged();
        FillStyleProperties = new FillStylePropertiesViewModel(
            selectedShapesObservable,
            newShapeTypeObservable,
            HistoryActionsRecorder,
            _schedulerProvider);
        FillStyleProperties.PropertySet += (sender, args) => OnShapeConfigurationChanged();

        SetFillColorCommand = CreateCommand<SKColor>(SetFillColor).DisposeWith(_disposables);
        SetOutlineColorCommand = CreateCommand<SKColor>(SetOutlineColor).DisposeWith(_disposables);
        SetBackgroundColorCommand = CreateCommand<SKColor>(SetBackgroundColor).DisposeWith(_disposables);
        SetBorderStyleCommand = CreateCommand<PresetStyleViewModel>(SetBorderStyle).DisposeWith(_disposables);

        // The derived hook runs after the base groups and colour commands exist.
        InitSpecificPropertyGroups(selectedShapesObservable, newShapeTypeObservable);

        ResetDisplayNameToAutoTagCommand = CreateCommand(ResetDisplayNameToAutoTag).DisposeWith(_disposables);
    }

    /// <summary>
    /// Called when the selected shapes changed
    /// </summary>
    /// <param name="selectedShapes"></param>
    protected virtual void OnSelectedShapesChanged(IEnumerable<IShape> selectedShapes) {}

    /// <summary>
    /// This can be overwrited to alter SelectedShapes by nested ViewModel
    /// </summary>
    /// <param name="selectedShapes"></param>
    public virtual IEnumerable<IShape> SelectedShapesCombiner(IEnumerable<IShape> selectedShapes) => selectedShapes;

    /// <summary>
    /// Method that should be overridden by derived classes to initialize additional shape configuration change properties
    /// </summary>
    /// <param name="selectedShapesObservable"></param>
    /// <param name="newShapeTypeObservable"></param>
    protected virtual void InitSpecificPropertyGroups(IObservable<IEnumerable<IShape>> selectedShapesObservable, IObservable<ShapeType> newShapeTypeObservable) { }

    /// <summary>
    /// Helper method for creating a command
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="execute"></param>
    /// <param name="canExecute"></param>
    /// <returns></returns>
    protected static ReactiveCommand<T, Unit> CreateCommand<T>(Action<T> execute, IObservable<bool>? canExecute = null)
    {
        // Commands from these helpers deliver their results on the current-thread scheduler.
        return ReactiveCommand.Create(execute, canExecute, Scheduler.CurrentThread);
    }

    /// <summary>
    /// Helper method for creating a command whose execute function does not require a parameter
    /// </summary>
    /// <param name="execute"></param>
    /// <returns></returns>
    protected static ReactiveCommand<Unit, Unit> CreateCommand(Action execute)
    {
        return ReactiveCommand.Create(execute, null, Scheduler.CurrentThread);
    }

    public virtual void SetFillColor(SKColor fillColor)
    {
        // Transparent sets transparency to 100. When transparency is already 100 or more, picking
        // a colour resets it to 0 and uses the colour as given. Otherwise the colour keeps the
        // current transparency: at 25 the alpha is (byte)(255 × 0.75) = 191, and a missing
        // transparency counts as 0, giving 255.
        if (fillColor == SKColors.Transparent)
        {
            FillProperties.FillTransparency.Value = 100;
            FillProperties.Fill.Value = SKColors.Transparent;
        }
        else if (FillProperties.FillTransparency.Value >= 100)
        {
            FillProperties.FillTransparency.Value = 0;
            FillProperties.Fill.Value = fillColor;
        }
        else
        {
            var transparency = FillProperties.FillTransparency.Value.GetValueOrDefault();
            var alpha = (byte)(255f * ((100f - transparency) / 100f));
            FillProperties.Fill.Value = fillColor.WithAlpha(alpha);
        }
    }

    protected virtual void SetOutlineColor(SKColor color)
    {
        // Follows the same three cases as SetFillColor, applied to the border colour and its
        // transparency.
        if (color == SKColors.Transparent)
        {
            BorderColorProperties.BorderColorTransparency.Value = 100;
            BorderColorProperties.BorderColor.Value = SKColors.Transparent;
        }
        else if (BorderColorProperties.BorderColorTransparency.Value >= 100)
        {
            BorderColorProperties.BorderColorTransparency.Value = 0;
            BorderColorProperties.BorderColor.Value = color;
        }
        else
        {
            var transparency = BorderColorProperties.BorderColorTransparency.Value.GetValueOrDefault();
            var alpha = (byte)(255f * ((100f - transparency) / 100f));
            BorderColorProperties.BorderColor.Value = color.WithAlpha(alpha);
        }
    }

    private void SetBackgroundColor(SKColor color)
    {
        // The colour is applied first and then registered with the old and new value for undo and
        // redo.
        var oldColor = BackgroundColor;

        BackgroundColor = color;
        IsDirty = true;

        History.Snapshot(() =>
        {
            BackgroundColor = oldColor;
            IsDirty = true;
        }, () =>
        {
            BackgroundColor = color;
            IsDirty = true;
        });
    }

    /// <summary>
    /// Sets the border style of the selected shapes
    /// </summary>
    /// <param name="presetStyleViewModel">The border style</param>
    protected virtual void SetBorderStyle(PresetStyleViewModel presetStyleViewModel)
    {
        // SKColor.Parse reads the preset's colour string and throws when it cannot be parsed; the
        // thickness follows, and the transparency value is refreshed after the colour changed.
        BorderColorProperties.BorderColor.Value = SKColor.Parse(presetStyleViewModel.BorderColor);
        BorderThicknessProperties.BorderThickness.Value = presetStyleViewModel.BorderThickness;
        BorderColorProperties.BorderColorTransparency.RefreshValue();
    }

    /// <summary>
    /// Resets the name of the shape to its auto tag, so that it is no longer custom applied.
    /// This is true if the user explicitly sets a shape name and then resets it to its auto tag by clicking the name.
    /// </summary>
    private void ResetDisplayNameToAutoTag()
    {
        TextProperties.CustomTextApplied.Value = false;
    }

    #endregion
}
