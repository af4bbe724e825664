/*
 * Drives the text overlay editor that sits over a media player: it keeps a list of timed overlay
 * shapes, shows or hides each one as the player position moves, and hands auto-pause marker
 * positions to the player. Shape, selection and player changes arrive through reactive
 * subscriptions set up in Init, and the shape-related ones funnel into UpdateTextOverlayFrames,
 * UpdateVisibleShapesMarkers and UpdateVisibleShapes. Formatting edits go through property group
 * view models. When nothing is selected those groups work on LastSelectedFormattingShape, which
 * also receives the chosen tool's appearance from ApplyCustomTool and seeds each new shape in
 * InitializeConfiguration. A library of tool menus picks the shape type to draw, and a floating
 * property flyout follows the single selected shape.
 */
using Avalonia.Input;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Threading.Tasks;
using Avalonia.Threading;
using ReactiveUI.SourceGenerators;
using Serilog;
using Pelberia.Client.Controls.Skia.ViewModels;
using Pelberia.Client.Controls.Skia.ViewModels.PropertiesViewModels;
using Pelberia.Client.Controls.TextOverlay.ViewModels.Enums;
using Pelberia.Client.Controls.TextOverlay.ViewModels.Extensions;
using Pelberia.Client.Controls.TextOverlay.ViewModels.Helpers;
using Pelberia.Client.Controls.TextOverlay.ViewModels.PropertyViewModels;
using Pelberia.Client.Controls.TextOverlay.ViewModels.Shapes;
using Pelberia.Client.Extensions;
using Pelberia.Client.History;
using Pelberia.Client.Skia.Interop;
using Pelberia.Client.Skia.Layout;
using Pelberia.Client.Skia.Operations;
using Pelberia.Client.Skia.Primitives;
using Pelberia.Client.Skia.Shapes;
using Pelberia.Client.Skia.Shapes.Abstraction;
using Pelberia.Client.Skia.Shapes.Abstraction.Line;
using Pelberia.Client.Skia.Shapes.Enums;
using Pelberia.Client.Skia.Shapes.Interfaces;
using Pelberia.Client.Skia.Utilities;
using Pelberia.Editor.ViewModel.Dialogs.TextOverlays;
using ReactiveUI;
using SkiaSharp;
using System.IO;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows.Input;
using DynamicData;
using DynamicData.Binding;
using Path = System.IO.Path;
using ImageShape = Pelberia.Client.Controls.TextOverlay.ViewModels.Shapes.ImageShape;

namespace Pelberia.Client.Controls.TextOverlay.ViewModels;

public abstract partial class TextOverlayCanvasViewModel : CanvasViewModel, IOpenEditTextOverlayFlyoutRequestor
{
    /// <summary>
    /// The user's tool library. ChooseTool searches it for the first item of a shape type, and the
    /// rename, delete, add and restore actions each change it and then call SaveToolBarSetup.
    /// </summary>
    public ObservableCollection<OverlayLibraryItemViewModel> TextOverlayMenuTools { get; } = new();

    /// <summary>
    /// Passes null as the second base argument and gives the base a history whose MaxLevel is
    /// int.MaxValue. IsEditing starts false and TextOverlayFrames starts empty until the
    /// subscriptions in Init compute them. Init throws ArgumentNullException when player is null.
    /// </summary>
    protected TextOverlayCanvasViewModel(IPlatformDialogService platformDialogService,
                                         ITextOverlayMediaPlayer player,
                                         ITextOverlayClickOperationsProvider clickOperationsProvider,
                                         ISchedulerProvider schedulerProvider,
                                         ITextOverlayShapesClipboard textOverlayShapesClipboard,
                                         ITextOverlayShapeFactory shapeFactory)
        : base(shapeFactory,
               null,
               new MultilevelHistory {MaxLevel = int.MaxValue},
               schedulerProvider,
               textOverlayShapesClipboard,
               platformDialogService,
               clickOperationsProvider)
    {
        IsEditing = false;
        BackgroundColor = SKColors.Transparent;
        TextOverlayFrames = Array.Empty<double>();
        Init(player);
    }

    public abstract ISimpleTextOverlayProvider SimpleTextOverlayProvider { get; }

    public abstract bool CanUserEditSimpleTextOverlay { get; }

    protected abstract Task DoSaveBulkTextOverlayProperties();

    /// <summary>
    /// Every subscription is added to _disposables, so disposing that composite drops them all
    /// together. MediaPlayer is assigned first because several subscriptions below read it.
    /// </summary>
    private void Init(ITextOverlayMediaPlayer player)
    {
        MediaPlayer = player ?? throw new ArgumentNullException(nameof(player));
        InitializeShapePropertyFlyoutTracking();

        // A visibility flip only re-raises ShapesInDrawOrder, so the drawing list is read again.
        Shapes.GetObservable()
              .WhenPropertyChanged(shape => shape.IsVisible)
              .ObserveOn(_schedulerProvider.TaskPool)
              .Subscribe(OnShapeIsVisibleChanged)
              .DisposeWith(_disposables);

        // Turns the player's AutoPauseMarkerHit event into an observable. The add lambda attaches
        // the handler on subscribe and the remove lambda detaches it on dispose.
        Observable.FromEvent<string>(h => MediaPlayer.AutoPauseMarkerHit += h,
                                     h => MediaPlayer.AutoPauseMarkerHit -= h)
                  .ObserveOn(_schedulerProvider.TaskPool)
                  .Subscribe(OnAutoPauseMarkerHit)
                  .DisposeWith(_disposables);

        // Any add, remove or change in the shape list recomputes the timeline frames, then pushes
        // marker positions to the player, then reapplies visibility at the current position.
        Shapes.GetObservable()
              .ObserveOn(_schedulerProvider.TaskPool)
              .Subscribe(_ =>
                         {
                             UpdateTextOverlayFrames();
                             UpdateVisibleShapesMarkers();
                             UpdateVisibleShapes(MediaPlayer.Position);
                         })
              .DisposeWith(_disposables);

        // Handlers are attached when shapes enter the collection and detached when they leave, so
        // removed shapes stop marking the canvas dirty. OfType skips shapes that are not editable.
        _shapesNotifier.ItemsAddedObservable
                       .Select(k => k.OfType<IEditableShape>())
                       .ObserveOn(_schedulerProvider.TaskPool)
                       .Subscribe(k => k.ForEach(s => s.ConfigurationChanged += ShapeOnConfigurationChanged))
                       .DisposeWith(_disposables);

        _shapesNotifier.ItemsRemovedObservable
                       .Select(k => k.OfType<IEditableShape>())
                       .ObserveOn(_schedulerProvider.TaskPool)
                       .Subscribe(k => k.ForEach(s => s.ConfigurationChanged -= ShapeOnConfigurationChanged))
                       .DisposeWith(_disposables);

        // Text boxes forward key presses to ShapeOnTextBoxKeyDown for the bold, italic and
        // underline shortcuts, and the handler is detached again on removal.
        _shapesNotifier.ItemsAddedObservable
                       .Select(k => k.OfType<TextBoxEditableShape>())
                       .ObserveOn(_schedulerProvider.TaskPool)
                       .Subscribe(k => k.ForEach(s => s.TextBoxKeyDown += ShapeOnTextBoxKeyDown))
                       .DisposeWith(_disposables);

        _shapesNotifier.ItemsRemovedObservable
                       .Select(k => k.OfType<TextBoxEditableShape>())
                       .ObserveOn(_schedulerProvider.TaskPool)
                       .Subscribe(k => k.ForEach(s => s.TextBoxKeyDown -= ShapeOnTextBoxKeyDown))
                       .DisposeWith(_disposables);

        // Shapes without an overlay configuration are filtered out. A change to in-time, duration
        // or timing mode on any remaining shape reruns the same three updates as a list change,
        // because frames, markers and visibility all depend on timing.
        Shapes.GetObservable()
              .Filter(o => o.TextOverlayConfiguration() != null)
              .Transform(o => o.TextOverlayConfiguration()!)
              .WhenAnyPropertyChanged(nameof(ITextOverlayShapeConfiguration.DurationTime),
                                      nameof(ITextOverlayShapeConfiguration.InTime),
                                      nameof(ITextOverlayShapeConfiguration.TimingMode))
              .ObserveOn(_schedulerProvider.TaskPool)
              .Subscribe(_ =>
                         {
                             UpdateTextOverlayFrames();
                             UpdateVisibleShapesMarkers();
                             UpdateVisibleShapes(MediaPlayer.Position);
                         })
              .DisposeWith(_disposables);

        // The player position drives visibility on every change, and the subscription is made on a
        // new thread.
        MediaPlayer.WhenAnyValue(p => p.Position)
                   .SubscribeOn(NewThreadScheduler.Default)
                   .Subscribe(position =>
                              {
                                  // _autoPausedPosition is multiplied by 1000 to put it on the
                                  // millisecond scale of Position, and a drift of more than 50 ms
                                  // ends the auto-pause. For example, a pause recorded at 12.5
                                  // becomes 12500, so a position of 12540 keeps it and 12600
                                  // resets it.
                                  if (IsAutoPaused && Math.Abs(_autoPausedPosition * 1000 - position) > 50)
                                  {
                                      ResetAutoPause();
                                  }

                                  UpdateVisibleShapes(position);
                              })
                   .DisposeWith(_disposables);

        // The canvas is shown only while the player has content.
        MediaPlayer.WhenAnyValue(p => p.HasContent)
                   .Subscribe(hasContent => IsVisible = hasContent)
                   .DisposeWith(_disposables);

        // Editing needs the player paused, with content, and with either overlay editing or
        // telestration available. Throttling on the task pool lets a burst of changes settle for
        // 50 ms before the result is applied on the UI thread.
        this.WhenAnyValue(vm => vm.MediaPlayer.IsPaused,
                          vm => vm.MediaPlayer.CanTextOverlay,
                          vm => vm.MediaPlayer.HasContent,
                          vm => vm.CanUseTelestrate)
            .Select(tuple => tuple.Item1 && (tuple.Item2 || tuple.Item4) && tuple.Item3)
            .Throttle(TimeSpan.FromMilliseconds(50), _schedulerProvider.TaskPool)
            .ObserveOnUI()
            .Subscribe(editing =>
                       {
                           IsEditing = editing;
                           UpdateVisibleShapes(MediaPlayer.Position);
                       })
            .DisposeWith(_disposables);

        MediaPlayer.WhenAnyValue(x => x.IsPlaying)
                   .Subscribe(OnPlayerIsPlayingChanged)
                   .DisposeWith(_disposables);

        CloseEditTextOverlayButtonFlyoutCommand = CreateCommand(DoCloseEditTextOverlayButtonFlyout).DisposeWith(_disposables);
        RevertAndCloseEditTextOverlayButtonFlyoutCommand = CreateCommand(DoRevertAndCloseEditTextOverlayButtonFlyout).DisposeWith(_disposables);

        // Opening the flyout captures the current simple overlay text so
        // DoRevertAndCloseEditTextOverlayButtonFlyout can put it back. Nothing is captured when
        // the user may not edit it.
        this.WhenAnyValue(vm => vm.IsEditTextOverlayButtonFlyoutOpen)
            .Subscribe(isOpen =>
                       {
                           if (isOpen && CanUserEditSimpleTextOverlay)
                           {
                               _originalSimpleTextOverlay = SimpleTextOverlayProvider.SimpleTextOverlay;
                           }
                       })
            .DisposeWith(_disposables);

        // CanResetBulkTextOverlayProperties and CanSaveBulkTextOverlayProperties are computed from
        // SelectedShapes, so their change notices are raised here by hand on every selection
        // change.
        this.WhenAnyValue(x => x.SelectedShapes)
            .Subscribe(_ => this.RaisePropertyChanged(nameof(CanResetBulkTextOverlayProperties), nameof(CanSaveBulkTextOverlayProperties)))
            .DisposeWith(_disposables);

        // The bulk style panel shows when either save or reset is available.
        this.WhenAnyValue(x => x.CanSaveBulkTextOverlayProperties, x => x.CanResetBulkTextOverlayProperties)
            .Subscribe(values =>
                       {
                           var (canSave, canReset) = values;
                           CanShowBulkTextOverlayStyle = canSave | canReset;
                       })
            .DisposeWith(_disposables);

        // StickerType is computed from NewShapeType, so its notice is raised as well.
        this.WhenAnyValue(x => x.NewShapeType)
            .Subscribe(_ => this.RaisePropertyChanged(nameof(StickerType)))
            .DisposeWith(_disposables);
    }

    #region Properties propagation to shapes and properties

    /// <summary>
    /// Holds the formatting for the next shape. SelectedShapesCombiner routes property edits to it
    /// when nothing is selected, SaveLastSelectedFormatting copies the selected shapes' formatting
    /// into it, and InitializeConfiguration flushes it onto each new shape.
    /// </summary>
    public readonly IShape LastSelectedFormattingShape = new TextOverlayDefaultSettingsShape(new TextOverlayDefaultSettingsShapeConfiguration());

    /// <summary>
    /// Holds the Bounds subscription for the one shape that the property flyout follows. Assigning
    /// a new Disposable disposes the previous one.
    /// </summary>
    private readonly SerialDisposable _shapePropertyFlyoutShapeSubscription = new();
    #endregion

    #region Properties initialization and menu commands

    /// <summary>
    /// The order matters. Base setup runs first, then InTime moves to the player position, then
    /// every property group copies its values from CurrentDefaultFormattingShape onto the new
    /// shape. OrderId becomes the current shape count, so if three shapes hold 0, 1 and 2 the new
    /// one gets 3.
    /// </summary>
    protected override void InitializeConfiguration(IResizableShape shape, ShapeType shapeType)
    {
        base.InitializeConfiguration(shape, shapeType);
        AdjustTimingPropertiesForNewShape(shape);
        var fromShapes = new[] {CurrentDefaultFormattingShape};
        _allPropertyGroups.ForEach(g => g.Flush(shape, fromShapes));
        OverlayConfiguration(shape).OrderId = Shapes.Count;
    }

    /// <summary>
    /// Creates each shape-specific property group and registers it in _allPropertyGroups. Its
    /// PropertySet event is hooked to OnShapeConfigurationChanged, which saves formatting and
    /// refreshes the flyout.
    /// </summary>
    protected override void InitSpecificPropertyGroups(IObservable<IEnumerable<IShape>> selectedShapesObservable,
                                                       IObservable<ShapeType> newShapeTypeObservable)
    {
        base.InitSpecificPropertyGroups(selectedShapesObservable, newShapeTypeObservable);

        ArrowProperties = AddGroupToAll(new ArrowPropertiesViewModel(selectedShapesObservable, newShapeTypeObservable, HistoryActionsRecorder, _schedulerProvider));
        ArrowProperties.PropertySet += (sender, args) =>
                                       {
                                           OnShapeConfigurationChanged();
                                       };

        DashTypeProperties = AddGroupToAll(new DashTypePropertiesViewModel(selectedShapesObservable, newShapeTypeObservable, HistoryActionsRecorder, _schedulerProvider));
        DashTypeProperties.PropertySet += (sender, args) =>
                                          {
                                              OnShapeConfigurationChanged();
                                          };

        LineProperties = AddGroupToAll(new LinePropertiesViewModel(selectedShapesObservable, newShapeTypeObservable, HistoryActionsRecorder, _schedulerProvider));
        LineProperties.PropertySet += (sender, args) =>
                                      {
                                          OnShapeConfigurationChanged();
                                      };

        ImageProperties = AddGroupToAll(new ImagePropertiesViewModel(selectedShapesObservable, newShapeTypeObservable, HistoryActionsRecorder, _schedulerProvider));
        ImageProperties.PropertySet += (sender, args) =>
                                       {
                                           OnShapeConfigurationChanged();
                                       };

        StickerProperties = AddGroupToAll(new StickerPropertiesViewModel(selectedShapesObservable, newShapeTypeObservable, HistoryActionsRecorder, _schedulerProvider));
        StickerProperties.PropertySet += (sender, args) =>
                                         {
                                             // A sticker change also sets the border colour to the
                                             // sticker's last colour before the change is passed
                                             // on.
                                             BorderColorProperties.BorderColor.Value = StickerProperties.LastStickerColor;
                                             OnShapeConfigurationChanged();
                                         };

        SpotlightProperties = AddGroupToAll(new SpotlightPropertiesViewModel(selectedShapesObservable, newShapeTypeObservable, HistoryActionsRecorder, _schedulerProvider));
        SpotlightProperties.PropertySet += (sender, args) =>
                                           {
                                               OnShapeConfigurationChanged();
                                           };

        TextProperties = AddGroupToAll(new EditableTextPropertiesViewModel(selectedShapesObservable, newShapeTypeObservable, HistoryActionsRecorder, _schedulerProvider, () => CanvasMaxPoint));
        TextProperties.PropertySet += (sender, args) =>
                                      {
                                          OnShapeConfigurationChanged();
                                      };

        LayoutProperties = AddGroupToAll(new LayoutPropertiesViewModel(selectedShapesObservable, newShapeTypeObservable, this, HistoryActionsRecorder, _schedulerProvider));
        LayoutProperties.PropertySet += (sender, args) =>
                                        {
                                            OnShapeConfigurationChanged();
                                        };

        TimingProperties = AddGroupToAll(new TimingPropertiesViewModel(selectedShapesObservable, newShapeTypeObservable, HistoryActionsRecorder, _schedulerProvider, AdjustTimingPropertiesForNewShape));
        TimingProperties.PropertySet += (sender, args) =>
                                        {
                                            OnShapeConfigurationChanged();
                                        };

        AllProperties = AddGroupToAll(new AllPropertiesViewModel(selectedShapesObservable, newShapeTypeObservable, HistoryActionsRecorder, _schedulerProvider));
        AllProperties.PropertySet += (sender, args) =>
                                   {
                                       OnShapeConfigurationChanged();
                                   };

        OverlayLibrary = AddGroupToAll(new OverlayLibraryViewModel(selectedShapesObservable, newShapeTypeObservable, this, HistoryActionsRecorder, _schedulerProvider));
        OverlayLibrary.PropertySet += (sender, args) => { OnShapeConfigurationChanged(); };

        // Groups created by the base class are registered too, so Flush and FlushIfEditable also
        // reach them.
        AddGroupToAll(BorderThicknessProperties);
        AddGroupToAll(BorderColorProperties);
        AddGroupToAll(FillProperties);
        AddGroupToAll(FillStyleProperties);
        AddGroupToAll(TextColorProperties);
        AddGroupToAll(TextProperties);

        // The selection menu stands for ShapeType.None, and ChooseTool(ShapeType.None) returns to
        // it.
        ShapeSelectionMenu = AddTabToAll(new TextOverlayShapeMenuViewModel(this, MenuKind.ShapeSelection, ShapeType.None)
                                         {
                                             Name = "Selection"
                                         });

        // The telestrate tool is kept out of TextOverlayMenuTools and _allMenus. ChooseTool
        // reaches it only through ShapeType.FreeHandDrawLive.
        TelestrateTool = new OverlayLibraryItemViewModel(this, MenuKind.FreeHandLive, ShapeType.FreeHandDrawLive, GetPropertiesFor(ShapeType.FreeHandDrawLive))
                         {
                             Name = "Telestrate",
                             AppearanceData = new TextOverlayCanvasShapeAppearanceData
                                              {
                                                  Fill = SKColors.Transparent,
                                                  BorderColor = SKColor.Parse("#FFFFC107"),
                                                  BorderThickness = 4,
                                                  FillStyle = FillStyle.BackgroundRectangle
                                              }
                         };

        AllPropertiesMenu = AddTabToAll(new TextOverlayNonShapeMenuViewModel(this, MenuKind.AllProperties, AllProperties)
                                        {
                                            Name = "Item Properties",
                                            UndockOnOpen = true
                                        });
        // The one properties menu is titled after what edits currently target: the tool when a
        // shape tool is chosen, otherwise the selected item.
        this.WhenAnyValue(x => x.IsShapeMenuSelected)
            .Subscribe(isToolSelected => { AllPropertiesMenu.Name = isToolSelected ? "Tool Properties" : "Item Properties"; })
            .DisposeWith(_disposables);

        // IsShapeMenuSelected is computed from CustomizedToolMenu, so its notice is raised here.
        this.WhenAnyValue(x => x.CustomizedToolMenu)
            .Subscribe(_ => this.RaisePropertyChanged(nameof(IsShapeMenuSelected)))
            .DisposeWith(_disposables);

        // Edits to the default formatting shape are written back into the current library tool
        // only while nothing is selected and ApplyCustomTool is not the one making them. Otherwise
        // formatting copied from a selection, or a tool's own appearance being restored, would be
        // saved into the tool.
        LastSelectedFormattingShape.Configuration.PropertyChanged += (_, _) =>
                                                                                                {
                                                                                                    if (SelectedShapes.Any()
                                                                                                     || _isApplyingCustomTool)
                                                                                                    {
                                                                                                        return;
                                                                                                    }

                                                                                                    UpdateCurrentToolAndRequestSave();
                                                                                                };

        // Adds a clone of a default tool to the library; the command takes the prototype item as
        // its parameter.
        AddDefaultOverlayToolToLibraryCommand = ReactiveCommand.CreateFromTask<OverlayLibraryItemViewModel>(DoAddDefaultOverlayToolToLibrary);

        // Starts empty, and derived classes fill it through the protected setter.
        DefaultOverlayLibraryItems = Array.Empty<OverlayLibraryItemViewModel>();

        SetTextColorCommand = CreateCommand<SKColor>(color => { TextColorProperties.TextColor.Value = color; }).DisposeWith(_disposables);

        // The ordering commands can run only when the canvas is not read-only and exactly one
        // shape is selected.
        var canUseMenuCommands = this.WhenAnyValue(x => x.SelectedShapes)
                                     .Select(shapes => !IsReadOnly && shapes.Count() == 1);

        // Moves the shape one slot up. After Remove the list is one item shorter, so inserting at
        // OrderId + 1, capped at Count, places it just after its old upper neighbour. For example,
        // with A0, B1, C2 and A selected, removal leaves B, C and insertion at 1 gives B, A, C.
        // OrderIds are then renumbered from list order.
        IncreaseOrderIdCommand = CreateCommand<object>(_ =>
                                                       {
                                                           foreach (var shape in SelectedShapes.ToArray()
                                                                                               .OrderBy(x => OverlayConfiguration(x).OrderId)
                                                                                               .ToArray())
                                                           {
                                                               Shapes.Remove(shape);
                                                               Shapes.Insert(Math.Min(OverlayConfiguration(shape).OrderId + 1, Shapes.Count), shape);
                                                           }

                                                           if (SelectedShapes.Any())
                                                           {
                                                               RegenerateOrderIds();
                                                           }
                                                       },
                                                       canUseMenuCommands).DisposeWith(_disposables);

        // Works the other way round. In A, B, C, selecting B1 removes it to leave A, C, and it is
        // inserted at max(0, 0) = 0, giving B, A, C.
        DecreaseOrderIdCommand = CreateCommand<object>(_ =>
                                                       {
                                                           foreach (var shape in SelectedShapes.ToArray()
                                                                                               .OrderByDescending(x => OverlayConfiguration(x).OrderId)
                                                                                               .ToArray())
                                                           {
                                                               Shapes.Remove(shape);
                                                               Shapes.Insert(Math.Max(OverlayConfiguration(shape).OrderId - 1, 0), shape);
                                                           }

                                                           if (SelectedShapes.Any())
                                                           {
                                                               RegenerateOrderIds();
                                                           }
                                                       },
                                                       canUseMenuCommands).DisposeWith(_disposables);

        // Inserting at Count after removal puts the shape last in the list, so renumbering gives
        // it the highest OrderId.
        BringToFrontCommand = CreateCommand<object>(_ =>
                                                    {
                                                        foreach (var shape in SelectedShapes.ToArray()
                                                                                            .OrderBy(x => OverlayConfiguration(x).OrderId)
                                                                                            .ToArray())
                                                        {
                                                            Shapes.Remove(shape);
                                                            Shapes.Insert(Shapes.Count, shape);
                                                        }

                                                        if (SelectedShapes.Any())
                                                        {
                                                            RegenerateOrderIds();
                                                        }
                                                    },
                                                    canUseMenuCommands).DisposeWith(_disposables);
        // Inserting at 0 puts the shape first, so renumbering gives it OrderId 0.
        SendToBackCommand = CreateCommand<object>(_ =>
                                                  {
                                                      foreach (var shape in SelectedShapes.ToArray()
                                                                                          .OrderByDescending(x => OverlayConfiguration(x).OrderId)
                                                                                          .ToArray())
                                                      {
                                                          Shapes.Remove(shape);
                                                          Shapes.Insert(0, shape);
                                                      }

                                                      if (SelectedShapes.Any())
                                                      {
                                                          RegenerateOrderIds();
                                                      }
                                                  },
                                                  canUseMenuCommands).DisposeWith(_disposables);

        //Image
        SelectImagePathCommand = ReactiveCommand.CreateFromTask(async _ =>
                                                                {
                                                                    var path = await PlatformDialogService.BrowseFile(null);
                                                                    if (path == null)
                                                                    {
                                                                        return;
                                                                    }

                                                                    ImageProperties.ImagePath.Value = path;
                                                                    ImageProperties.ImageOriginalFileName.Value = Path.GetFileNameWithoutExtension(ImageProperties.ImagePath.Value);
                                                                },
                                                                this.WhenAnyValue(x => x.IsReadOnly)
                                                                    .Select(ro => !ro))
                                               .DisposeWith(_disposables);

        //Timing
        SetModeCommand = CreateCommand<TimingMode>(mode => TimingProperties.Mode.Value = mode).DisposeWith(_disposables);

        ToggleTextEditFontStyleCommand = CreateCommand<TextEditFontStyleKind>(ToggleTextEditFontStyle).DisposeWith(_disposables);
        SetHorizontalAlignmentCommand = CreateCommand<SKTextAlign>(align => TextProperties.HorizontalAlignment.Value = align).DisposeWith(_disposables);
        SetVerticalAlignmentCommand = CreateCommand<VerticalAlignment?>(align => TextProperties.VerticalAlignment.Value = align).DisposeWith(_disposables);
        SetArrowDirectionCommand = CreateCommand<ArrowDirection?>(direction => ArrowProperties.ArrowDirection.Value = direction).DisposeWith(_disposables);
        SetLineElementTypeCommand = CreateCommand<LineElementTypes?>(type => LineProperties.LineElementType.Value = type).DisposeWith(_disposables);
        SetDashTypeCommand = CreateCommand<StrokeTypes?>(type => DashTypeProperties.DashType.Value = type).DisposeWith(_disposables);

        PauseCommand = CreateCommand<object>(_ => MediaPlayer.Pause()).DisposeWith(_disposables);

        // Reset and save follow the computed CanReset and CanSave flags, which the selection
        // subscription in Init keeps current.
        ResetBulkTextOverlayPropertiesCommand = CreateCommand<object>(_ => DoResetBulkTextOverlayProperties(),
                                                                      this.WhenAnyValue(x => x.CanResetBulkTextOverlayProperties)).DisposeWith(_disposables);

        SaveBulkTextOverlayPropertiesCommand = ReactiveCommand.CreateFromTask(DoSaveBulkTextOverlayProperties, this.WhenAnyValue(x => x.CanSaveBulkTextOverlayProperties))
                                                              .DisposeWith(_disposables);

        ToggleMenuCommand = CreateCommand<ToggleTextOverlayMenuParameter>(DoToggleMenu).DisposeWith(_disposables);
        UndockMenuCommand = CreateCommand<TextOverlayMenuViewModel>(DoUndockMenu).DisposeWith(_disposables);

        SetLineIsStraightCommand = CreateCommand<bool>(DoSetLineIsStraight).DisposeWith(_disposables);
        // Shape properties can open only when the properties menu has an editable group and at
        // least one shape is selected.
        var canOpenShapeProperties = this.WhenAnyValue(x => x.AllPropertiesMenu.IsAnyGroupEditable, x => x.SelectedShapes)
                                         .Select(values => values.Item1 && values.Item2.Any());

        OpenShapePropertiesCommand = CreateCommand<object>(_ => DoOpenShapeProperties(),
                                                           canOpenShapeProperties).DisposeWith(_disposables);

        OpenToolPropertiesCommand = CreateCommand<OverlayLibraryItemViewModel>(DoOpenToolProperties).DisposeWith(_disposables);

        RenameToolMenuCommand = ReactiveCommand.CreateFromTask<TextOverlayMenuViewModel>(DoRenameToolMenu).DisposeWith(_disposables);
        DeleteToolMenuCommand = ReactiveCommand.CreateFromTask<TextOverlayMenuViewModel>(DoDeleteToolMenu).DisposeWith(_disposables);
        RestoreInitialOverlayLibraryItemsCommand = ReactiveCommand.CreateFromTask(async () => await DoRestoreInitialOverlayLibraryItems()).DisposeWith(_disposables);

        // Refreshes all property groups once every group exists.
        InitConfigurationDefaults();
    }

    private void DoSetLineIsStraight(bool isStraight)
    {
        LineProperties.IsStraight.Value = isStraight;
    }

    /// <summary>
    /// Only library items can be renamed. A null name, which is what the base AskForName returns,
    /// leaves the tool untouched and nothing is saved.
    /// </summary>
    private async Task DoRenameToolMenu(TextOverlayMenuViewModel toolMenu)
    {
        if (toolMenu is not OverlayLibraryItemViewModel currentTool)
        {
            return;
        }

        string? newName = await AskForName(currentTool.Name);
        if (newName == null)
        {
            return;
        }

        currentTool.Name = newName;
        await SaveToolBarSetup();
    }

    /// <summary>
    /// Returns null here, so renaming does nothing unless a derived class asks the user.
    /// </summary>
    protected virtual Task<string?> AskForName(string currentToolItemName) => Task.FromResult<string?>(null);

    /// <summary>
    /// Removes a library item and saves the toolbar; other menu kinds are ignored.
    /// </summary>
    private async Task DoDeleteToolMenu(TextOverlayMenuViewModel toolMenu)
    {
        if (toolMenu is not OverlayLibraryItemViewModel menu)
        {
            return;
        }

        TextOverlayMenuTools.Remove(menu);
        await SaveToolBarSetup();
    }

    /// <summary>
    /// After confirmation, switches to the selection tool before the library is cleared. The
    /// library is then filled with fresh clones of the default items marked IsInitial and saved.
    /// </summary>
    private async Task DoRestoreInitialOverlayLibraryItems()
    {
        if (!await ConfirmRestoreInitialOverlayLibraryItems())
        {
            return;
        }

        ChooseTool(ShapeType.None);

        var initialItems = DefaultOverlayLibraryItems.Where(x => x.IsInitial)
                                                     .Select(CloneToolFromPrototype);

        TextOverlayMenuTools.Clear();
        TextOverlayMenuTools.AddRange(initialItems);
        await SaveToolBarSetup();
    }

    /// <summary>
    /// Confirms without asking unless a derived class overrides it.
    /// </summary>
    protected virtual Task<bool> ConfirmRestoreInitialOverlayLibraryItems() => Task.FromResult(true);

    /// <summary>
    /// Switches to the chosen library item through ToggleMenuCommand, then opens or focuses the
    /// properties menu.
    /// </summary>
    private void DoOpenToolProperties(TextOverlayMenuViewModel toolMenu)
    {
        if (toolMenu is not OverlayLibraryItemViewModel menu)
        {
            return;
        }

        var toggleParams = new ToggleTextOverlayMenuParameter(menu, false, true);
        ToggleMenuCommand.Execute(toggleParams);
        AllPropertiesMenu.OpenOrFocus();
    }

    #endregion

    #region Tool Menu Configuration

    /// <summary>
    /// Position at which the last auto-pause marker fired, compared after scaling by 1000 in the
    /// position handler. ResetAutoPause sets it back to 0.
    /// </summary>
    private double _autoPausedPosition;

    /// <summary>
    /// True only inside ApplyCustomTool, so the formatting changes it causes are not written back
    /// into the tool.
    /// </summary>
    private bool _isApplyingCustomTool;

    public IEnumerable<LineArrowTypes> AvailableArrowTypes => Enum.GetValues<LineArrowTypes>().Cast<LineArrowTypes>();

    /// <summary>
    /// Rebuilds the current library tool's appearance from the default formatting shape and asks
    /// for a save. Tools that are not library items, such as the selection menu, are skipped.
    /// </summary>
    private void UpdateCurrentToolAndRequestSave()
    {
        if (CustomizedToolMenu is not OverlayLibraryItemViewModel currentTool)
        {
            return;
        }

        var newTool = CreateToolFromSelectedMenuTool();
        if (newTool == null)
        {
            return;
        }

        currentTool.AppearanceData = newTool.AppearanceData;
        RequestSaveToolbar();
    }

    /// <summary>
    /// Hook for derived classes; it does nothing here.
    /// </summary>
    protected virtual void RequestSaveToolbar()
    {
    }

    private void DoOpenShapeProperties()
    {
        AllPropertiesMenu.OpenOrFocus();
    }

    /// <summary>
    /// Closes the add-tool flyout, adds a fresh clone of the chosen default to the library, and
    /// saves.
    /// </summary>
    private async Task DoAddDefaultOverlayToolToLibrary(OverlayLibraryItemViewModel overlayLibraryItemViewModel)
    {
        IsAddDefaultOverlayToolFlyoutOpen = false;
        TextOverlayMenuTools.Add(CloneToolFromPrototype(overlayLibraryItemViewModel));
        await SaveToolBarSetup();
    }

    /// <summary>
    /// Builds a new library item from a prototype, copying its kind, shape type, name, appearance,
    /// selection action and flyout flag, and looks up the property groups for its shape type. The
    /// custom command is created anew, so a sticker command acts on the clone rather than on the
    /// prototype.
    /// </summary>
    protected OverlayLibraryItemViewModel CloneToolFromPrototype(OverlayLibraryItemViewModel overlayLibraryItemViewModel)
    {
        var result = new OverlayLibraryItemViewModel(this, overlayLibraryItemViewModel.Kind, overlayLibraryItemViewModel.ShapeType, GetPropertiesFor(overlayLibraryItemViewModel.ShapeType))
                     {
                         Name = overlayLibraryItemViewModel.Name,
                         AppearanceData = overlayLibraryItemViewModel.AppearanceData,
                         OnSelectedAction = overlayLibraryItemViewModel.OnSelectedAction,
                         HasFlyout = overlayLibraryItemViewModel.HasFlyout
                     };
        result.CustomCommand = GetCustomCommandForShapeType(result);

        return result;
    }

    /// <summary>
    /// Image tools open a file dialog when selected, and the returned task is not awaited. Other
    /// types have no action.
    /// </summary>
    public Action? GetOnSelectedActionForShapeType(ShapeType shapeType) =>
        shapeType switch
        {
            ShapeType.Image => () => SelectPathAndCreateImageShapeAsync(),
            _ => null
        };

    /// <summary>
    /// Only the sticker tool has a flyout, and DoToggleMenu does not switch tools for menus with a
    /// flyout.
    /// </summary>
    protected static bool GetHasFlyoutForShapeType(ShapeType shapeType) =>
        shapeType switch
        {
            ShapeType.Sticker => true,
            _ => false
        };

    /// <summary>
    /// Sticker tools get a command that creates a sticker of the chosen type through the given menu
    /// item; other types get none.
    /// </summary>
    public ICommand? GetCustomCommandForShapeType(TextOverlayShapeMenuViewModel item) =>
        item.ShapeType switch
        {
            ShapeType.Sticker => ReactiveCommand.Create<StickerTypes>(i => SelectAndCreateStickerShapeAsync(i, item)),
            _ => null
        };

    /// <summary>
    /// Returns null when no tool is chosen or when the tool's shape type has no menu kind. A
    /// throwaway shape of the tool's type is built, with a new id and empty bounds, so the tool's
    /// appearance can be merged with the current default formatting for that kind of shape.
    /// </summary>
    private OverlayLibraryItemViewModel? CreateToolFromSelectedMenuTool()
    {
        if (CustomizedToolMenu == null)
        {
            return null;
        }

        var menuKind = CustomizedToolMenu.ShapeType.GetMenuKind();
        if (menuKind == null)
        {
            return null;
        }

        var configuration = _shapeFactory.CreateConfiguration(CustomizedToolMenu.ShapeType);
        var shape = _shapeFactory.Create(CustomizedToolMenu.ShapeType, Guid.NewGuid(), configuration, SKRect.Empty);

        var appearanceData = CustomizedToolMenu.AppearanceData.CreateMergedWith(LastSelectedFormattingShape.Configuration, shape);
        var result = new OverlayLibraryItemViewModel(this,
                                                     CustomizedToolMenu.Kind,
                                                     CustomizedToolMenu.ShapeType,
                                                     GetPropertiesFor(CustomizedToolMenu.ShapeType))
                     {
                         Name = CustomizedToolMenu.Name,
                         AppearanceData = appearanceData,
                         OnSelectedAction = CustomizedToolMenu.OnSelectedAction,
                         HasFlyout = CustomizedToolMenu.HasFlyout
                     };
        result.CustomCommand = GetCustomCommandForShapeType(result);
        return result;
    }

    /// <summary>
    /// Lists the property groups that a tool for the given shape type shows. Types not listed,
    /// including None, get an empty array.
    /// </summary>
    public BasePropertyGroupViewModel[] GetPropertiesFor(ShapeType line) =>
        line switch
        {
            ShapeType.Text =>
            [
                TextProperties,
                BorderThicknessProperties,
                BorderColorProperties,
                FillProperties,
                FillStyleProperties,
                TextColorProperties,
                LayoutProperties,
                TimingProperties
            ],
            ShapeType.Rectangle =>
            [
                BorderThicknessProperties,
                BorderColorProperties,
                FillProperties,
                FillStyleProperties,
                LayoutProperties,
                TimingProperties
            ],
            ShapeType.Ellipse =>
            [
                BorderThicknessProperties,
                BorderColorProperties,
                FillProperties,
                FillStyleProperties,
                LayoutProperties,
                TimingProperties
            ],
            ShapeType.Line =>
            [
                LineProperties,
                BorderThicknessProperties,
                BorderColorProperties,
                LayoutProperties,
                TimingProperties
            ],
            ShapeType.Arrow =>
            [
                ArrowProperties,
                BorderThicknessProperties,
                BorderColorProperties,
                FillProperties,
                FillStyleProperties,
                LayoutProperties,
                TimingProperties
            ],
            ShapeType.Freehand =>
            [
                BorderThicknessProperties,
                BorderColorProperties,
                LayoutProperties,
                TimingProperties
            ],
            ShapeType.FreeHandDrawLive =>
            [
                BorderThicknessProperties,
                BorderColorProperties,
                LayoutProperties,
                TimingProperties
            ],
            ShapeType.Image =>
            [
                ImageProperties,
                BorderThicknessProperties,
                BorderColorProperties,
                LayoutProperties,
                TimingProperties
            ],
            ShapeType.Sticker =>
            [
                StickerProperties,
                BorderColorProperties,
                LayoutProperties,
                TimingProperties
            ],
            ShapeType.Spotlight =>
            [
                SpotlightProperties,
                FillProperties,
                LayoutProperties,
                TimingProperties
            ],
            ShapeType.PointerToPoint =>
            [
                BorderThicknessProperties,
                BorderColorProperties,
                LayoutProperties,
                TimingProperties
            ],
            ShapeType.PointerTailed =>
            [
                LineProperties,
                BorderThicknessProperties,
                BorderColorProperties,
                LayoutProperties,
                TimingProperties
            ],
            ShapeType.TailedRectangle =>
            [
                BorderThicknessProperties,
                BorderColorProperties,
                FillProperties,
                LayoutProperties,
                TimingProperties
            ],
            ShapeType.TailedTextBox =>
            [
                TextProperties,
                BorderThicknessProperties,
                BorderColorProperties,
                FillProperties,
                FillStyleProperties,
                TextColorProperties,
                LayoutProperties
            ],
            _ => Array.Empty<BasePropertyGroupViewModel>()
        };

    #endregion

    /// <summary>
    /// Prototype items offered for adding to the library; those marked IsInitial form the set that
    /// a restore puts back.
    /// </summary>
    [Reactive]
    public partial IEnumerable<OverlayLibraryItemViewModel> DefaultOverlayLibraryItems { get; protected set; }

    #region Media player operations

    #region Media Player Configuration

    /// <summary>
    /// Set once in Init, which rejects null.
    /// </summary>
    protected ITextOverlayMediaPlayer MediaPlayer { get; private set; }
    /// <summary>
    /// Marker positions last sent to the player, kept so an unchanged set is not sent again.
    /// </summary>
    private AutoPauseMarkerPosition[] _lastAutoPauseMarkerPositions = [];

    #endregion

    [Reactive]
    public partial string? SimpleTextOverlayTooltip { get; set; }

    /// <summary>
    /// Sorted, distinct in-times in milliseconds of the timed shapes, recomputed by
    /// UpdateTextOverlayFrames.
    /// </summary>
    [Reactive]
    public partial IEnumerable<double>? TextOverlayFrames { get; set; }

    /// <summary>
    /// Live freehand shapes, shapes without an overlay configuration and full-clip shapes have no
    /// start point on the timeline, so they are left out. Two shapes that both start at 1500 ms
    /// give a single 1500 entry.
    /// </summary>
    private void UpdateTextOverlayFrames()
    {
        TextOverlayFrames = Shapes.Where(x => x is not FreeHandDrawShape
                                              {
                                                  IsLive: true
                                              })
                                  .Select(x => x.TextOverlayConfiguration())
                                  .Where(x => x is not null && x.TimingMode != TimingMode.DisplayForFullClip)
                                  .Select(x => x.InTime.TotalMilliseconds)
                                  .Distinct()
                                  .OrderBy(x => x)
                                  .ToArray();
    }

    #endregion

    #region Shapes Configuration

    /// <summary>
    /// Any shape configuration change marks the canvas as unsaved.
    /// </summary>
    private void ShapeOnConfigurationChanged()
    {
        IsDirty = true;
    }

    /// <summary>
    /// Ignored unless text formatting is editable. The modifier must match exactly, Command on
    /// macOS and Control elsewhere, so Control+Shift+B is not taken. Each toggle turns null (mixed
    /// values) into true and otherwise flips the value. Handled keys are marked so the text box
    /// does not process them too.
    /// </summary>
    internal void ShapeOnTextBoxKeyDown(KeyEventArgs args)
    {
        if (!TextProperties.IsEditable)
        {
            return;
        }

        var shortcutModifier = PlatformHelper.IsOsx ? KeyModifiers.Meta : KeyModifiers.Control;
        if (args.Key == Key.B && args.KeyModifiers == shortcutModifier)
        {
            TextProperties.IsBold.Value = !TextProperties.IsBold.Value ?? true;
            args.Handled = true;
            return;
        }

        if (args.Key == Key.I && args.KeyModifiers == shortcutModifier)
        {
            TextProperties.IsItalic.Value = !TextProperties.IsItalic.Value ?? true;
            args.Handled = true;
            return;
        }

        if (args.Key == Key.U && args.KeyModifiers == shortcutModifier)
        {
            TextProperties.IsUnderline.Value = !TextProperties.IsUnderline.Value ?? true;
            args.Handled = true;
        }
    }

    #endregion

    #region Undocked windows

    /// <summary>
    /// Set by the view. DoUndockMenu calls it with the null-forgiving operator, so it must be set
    /// before UndockMenuCommand runs.
    /// </summary>
    public Action<TextOverlayMenuViewModel>? UndockMenuAction { get; set; }

    private void DoUndockMenu(TextOverlayMenuViewModel menu)
    {
        UndockMenuAction!(menu);
    }

    /// <summary>
    /// The undocked menus are collected into a list before any window is closed, so closing, which
    /// may change IsUndocked, does not alter the pass.
    /// </summary>
    public void CloseUndockedMenuWindows()
    {
        AllMenus.Where(m => m.IsUndocked)
                .ToList()
                .ForEach(m => m.CloseUndockedWindow());
    }

    #endregion

    #region Formatting properties

    /// <summary>
    /// The selection is copied and cleared first, so the default values written to the property
    /// groups land on LastSelectedFormattingShape through SelectedShapesCombiner rather than on the
    /// shapes. The shapes are then reset by configuration type, the hook runs, and the original
    /// selection is restored before the change is passed on.
    /// </summary>
    private void DoResetBulkTextOverlayProperties()
    {
        var selectedShapes = SelectedShapes.ToList();
        ResetSelection();
        ApplyDefaultsToFormattingProperties();
        ApplyDefaultsToShapes(selectedShapes);
        OnResetFormatting(selectedShapes);
        SelectShapes(selectedShapes);
        OnShapeConfigurationChanged();
    }

    /// <summary>
    /// Hook for derived classes; it receives the shapes that were just reset.
    /// </summary>
    protected virtual void OnResetFormatting(IEnumerable<IShape> selectedShapes)
    {
    }

    /// <summary>
    /// Uses the TextBox default configuration as the source for every formatting group, including
    /// border, fill and thickness. The cast throws if the factory returns another configuration
    /// type.
    /// </summary>
    private void ApplyDefaultsToFormattingProperties()
    {
        var defaultConfiguration = (IEditableTextBoxConfiguration)ShapeFactory.GetDefaultConfiguration(ShapeType.TextBox);

        TextProperties.FamilyName.Value = defaultConfiguration.FamilyName;
        TextProperties.FontSize.Value = defaultConfiguration.FontSize;
        TextProperties.IsBold.Value = defaultConfiguration.IsBold;
        TextProperties.IsItalic.Value = defaultConfiguration.IsItalic;
        TextProperties.IsUnderline.Value = defaultConfiguration.IsUnderline;
        TextProperties.IsStroked.Value = defaultConfiguration.IsStroked;
        TextPropertiesAsEditable.WrapText.Value = defaultConfiguration.WrapText;
        TextPropertiesAsEditable.AutoShrinkText.Value = defaultConfiguration.AutoShrinkText;
        TextProperties.HorizontalAlignment.Value = defaultConfiguration.HorizontalAlignment;
        TextProperties.VerticalAlignment.Value = defaultConfiguration.VerticalAlignment;
        BorderColorProperties.BorderColor.Value = defaultConfiguration.BorderColor;
        FillProperties.Fill.Value = defaultConfiguration.Fill;
        FillStyleProperties.FillStyle.Value = defaultConfiguration.FillStyle;
        TextColorProperties.TextColor.Value = defaultConfiguration.Color;
        BorderThicknessProperties.BorderThickness.Value = defaultConfiguration.BorderThickness;
    }

    /// <summary>
    /// Shapes are grouped by the runtime type of their configuration. Each group is reset through
    /// its first member's configuration when that implements IResettableConfiguration; other groups
    /// stay as they are.
    /// </summary>
    private void ApplyDefaultsToShapes(IEnumerable<IShape> selectedShapes)
    {
        foreach (var shapeGroup in selectedShapes.GroupBy(shape => shape.Configuration.GetType()))
        {
            if (shapeGroup.First()
                          .Configuration is IResettableConfiguration resettableConfiguration)
            {
                resettableConfiguration.ResetToDefaults(shapeGroup, ShapeFactory.GetDefaultConfiguration);
            }
        }
    }

    #endregion

    #region Undock routine

    /// <summary>
    /// True when a shape tool other than the selection tool is chosen.
    /// </summary>
    public bool IsShapeMenuSelected
    {
        get
        {
            var menu = CustomizedToolMenu;
            return menu is
                   {
                       ShapeType: not ShapeType.None
                   };
        }
    }

    #endregion

    /// <summary>
    /// Restores a tool's stored appearance onto LastSelectedFormattingShape, so new shapes take it.
    /// A missing tool or the selection tool returns at once, and missing appearance data is logged.
    /// If changeTool is true, the caller has already switched to the tool. If it is false, the
    /// switch goes through ChooseTool, which comes back here with true, so the calls do not loop.
    /// </summary>
    protected void ApplyCustomTool(TextOverlayShapeMenuViewModel? tool, bool changeTool)
    {
        if (tool is not {ShapeType: not ShapeType.None})
        {
            return;
        }

        var appearance = tool.AppearanceData;
        if (appearance == null)
        {
            Log.Error("Appearance data is null for tool: {Tool}", tool);
            return;
        }

        try
        {
            // The flag is cleared in finally, so a failing restore cannot leave tool write-back
            // switched off.
            _isApplyingCustomTool = true;
            // The straight-line setting is cleared before the appearance is restored, so a
            // previous tool's value is not carried over.
            LastSelectedFormattingShape.LineBaseShapeConfiguration().IsStraight = false;
            if (!changeTool)
            {
                ChooseTool(tool.ShapeType);
            }

            appearance.RestoreAppearance(LastSelectedFormattingShape);
        }
        finally
        {
            _isApplyingCustomTool = false;
        }
    }

    /// <summary>
    /// When the side bar is collapsed, it is expanded first and the event is posted to the UI
    /// dispatcher, so handlers run after the expansion has been processed. When the side bar is
    /// already expanded, the event is raised at once.
    /// </summary>
    public void RequestOpenEditTextOverlayFlyout()
    {
        if (!IsSideBarExpanded)
        {
            IsSideBarExpanded = true;
            Dispatcher.UIThread.Post(() => OpenEditTextOverlayFlyoutRequested?.Invoke());
        }
        else
        {
            OpenEditTextOverlayFlyoutRequested?.Invoke();
        }
    }

    public event Action? OpenEditTextOverlayFlyoutRequested;

    #region Inner Tabs

    /// <summary>
    /// These groups and menus are assigned in InitSpecificPropertyGroups; the commands and
    /// subscriptions created there read them.
    /// </summary>
    public ArrowPropertiesViewModel ArrowProperties { get; private set; }
    public DashTypePropertiesViewModel DashTypeProperties { get; private set; }
    public LinePropertiesViewModel LineProperties { get; private set; }
    public ImagePropertiesViewModel ImageProperties { get; private set; }
    public StickerPropertiesViewModel StickerProperties { get; private set; }
    public SpotlightPropertiesViewModel SpotlightProperties { get; private set; }
    public LayoutPropertiesViewModel LayoutProperties { get; private set; }
    public TimingPropertiesViewModel TimingProperties { get; private set; }
    public AllPropertiesViewModel AllProperties { get; private set; }
    public OverlayLibraryViewModel OverlayLibrary { get; private set; }
    public TextOverlayShapeMenuViewModel ShapeSelectionMenu { get; private set; }
    public TextOverlayNonShapeMenuViewModel AllPropertiesMenu { get; private set; }
    public OverlayLibraryItemViewModel TelestrateTool { get; private set; }

    /// <summary>
    /// Filled by AddTabToAll and AddGroupToAll. _allPropertyGroups is the list that Flush and
    /// FlushIfEditable walk over.
    /// </summary>
    private readonly List<TextOverlayMenuViewModel> _allMenus = [];
    private readonly List<BasePropertyGroupViewModel> _allPropertyGroups = [];

    #endregion

    #region Order Menu Commands

    public ICommand IncreaseOrderIdCommand { get; private set; }
    public ICommand DecreaseOrderIdCommand { get; private set; }
    public ICommand BringToFrontCommand { get; private set; }
    public ICommand SendToBackCommand { get; private set; }

    /// <summary>
    /// The tool whose appearance is applied and kept up to date; it is set only by
    /// ToggleMenuToShapeType.
    /// </summary>
    [Reactive]
    public partial TextOverlayShapeMenuViewModel? CustomizedToolMenu { get; private set; }
    
    #endregion

    #region Text Menu Commands

    public ICommand SetTextColorCommand { get; private set; }
    public ICommand SetHorizontalAlignmentCommand { get; private set; }
    public ICommand SetVerticalAlignmentCommand { get; private set; }
    public ICommand ToggleTextEditFontStyleCommand { get; private set; }

    #endregion

    #region Shape Menu Commands

    public ICommand SetArrowDirectionCommand { get; private set; }
    public ICommand SetLineElementTypeCommand { get; private set; }
    public ICommand SetDashTypeCommand { get; private set; }
    public ICommand PauseCommand { get; private set; }
    public ICommand ResetBulkTextOverlayPropertiesCommand { get; private set; }
    public ReactiveCommand<Unit, Unit> SaveBulkTextOverlayPropertiesCommand { get; private set; }
    public ICommand ToggleMenuCommand { get; private set; }
    public ICommand UndockMenuCommand { get; private set; }
    public ICommand SimpleTextOverlayTextBoxGotFocusCommand { get; protected set; }
    public ICommand SimpleTextOverlayTextBoxLostFocusCommand { get; protected set; }
    public ICommand SetModeCommand { get; protected set; }
    public ICommand OpenShapePropertiesCommand { get; protected set; }
    public ICommand SetLineIsStraightCommand { get; protected set; }
    public ICommand OpenToolPropertiesCommand { get; protected set; }

    #endregion

    #region Media Player Operations

    /// <summary>
    /// Set when an auto-pause marker fires, and cleared once the position drifts more than 50 ms
    /// from that point.
    /// </summary>
    [Reactive]
    public partial bool IsAutoPaused { get; set; }

    /// <summary>
    /// Follows the player's HasContent.
    /// </summary>
    [Reactive]
    public partial bool IsVisible { get; set; }

    public bool CanResetBulkTextOverlayProperties => SelectedShapes.AllAndNotEmpty(s => s is BulkTextOverlayShape);

    /// <summary>
    /// Save needs exactly one selected shape, and that shape must be a bulk overlay shape.
    /// </summary>
    public bool CanSaveBulkTextOverlayProperties => SelectedShapes.Count() == 1 && SelectedShapes.All(s => s is BulkTextOverlayShape);

    [Reactive]
    public partial bool CanShowBulkTextOverlayStyle { get; private set; }

    #endregion

    #region Image Operations

    #region Image Menu Commands

    public ICommand SelectImagePathCommand { get; private set; }

    #endregion

    #endregion

    /// <summary>
    /// TextProperties is assigned only an EditableTextPropertiesViewModel in this class, so this
    /// as-cast returns it. Any other type would give null.
    /// </summary>
    public Pelberia.Client.Controls.TextOverlay.ViewModels.PropertyViewModels.EditableTextPropertiesViewModel TextPropertiesAsEditable => TextProperties as EditableTextPropertiesViewModel;

    protected ITextOverlayShapeFactory ShapeFactory => (ITextOverlayShapeFactory)_shapeFactory;

    /// <summary>
    /// Hook for derived classes, called with each IsPlaying value.
    /// </summary>
    protected virtual void OnPlayerIsPlayingChanged(bool isPlaying)
    {
    }

    /// <summary>
    /// Collects the auto-pause marker positions that the shapes yield, drops shapes with none
    /// through Choose, removes duplicates and sorts by relative position. The player is updated
    /// only when the result differs from the last set sent.
    /// </summary>
    private void UpdateVisibleShapesMarkers()
    {
        var markerPositions = Shapes.Select(s => s.TryGetAutoPauseMarkerPosition())
                                    .Choose()
                                    .Distinct()
                                    .OrderBy(x => x.RelativePosition)
                                    .ToArray();

        if (markerPositions.IsEquivalentTo(_lastAutoPauseMarkerPositions))
        {
            return;
        }

        _lastAutoPauseMarkerPositions = markerPositions;
        MediaPlayer.SetAutoPauseMarkers(markerPositions);
    }

    private void ResetAutoPause()
    {
        IsAutoPaused = false;
        _autoPausedPosition = 0;
    }

    private void OnShapeIsVisibleChanged(PropertyValue<IShape, bool> change) => this.RaisePropertyChanged(nameof(ShapesInDrawOrder));

    /// <summary>
    /// Finds the first auto-pause shape whose marker type id matches and records its in-position.
    /// With no match, a warning is logged and playback resumes.
    /// </summary>
    private void OnAutoPauseMarkerHit(string typeId)
    {
        var shape = Shapes.Where(s => s.IsSetForAutoPause())
                          .FirstOrDefault(s => s.GetMarkerTypeId() == typeId);

        if (shape != null)
        {
            _autoPausedPosition = shape.InPosition();
            IsAutoPaused = true;
        }
        else
        {
            Log.Warning("Can not find AutoPause marker shape: {TypeId}", typeId);
            MediaPlayer.Play();
        }
    }

    /// <summary>
    /// Compares each shape's current visibility with what its timing gives for this position, and
    /// changes only the shapes that differ. Shapes still being drawn are skipped so they are not
    /// hidden mid-creation. A shape that becomes hidden is also deselected.
    /// </summary>
    internal void UpdateVisibleShapes(double currentMillisecond)
    {
        var position = TimeSpan.FromMilliseconds(currentMillisecond);

        Shapes.AsArray()
              .Select(s => new
                           {
                               Shape = s,
                               IsVisible = s.IsVisible,
                               IsBeingCreated = s.IsBeingCreated,
                               ShouldBeVisible = GetVisibilityAt(s.TextOverlayConfiguration(), position)
                           })
              .Where(x => x.IsVisible != x.ShouldBeVisible && !x.IsBeingCreated)
              .ForEach(x =>
                       {
                           x.Shape.IsVisible = x.ShouldBeVisible;
                           if (!x.Shape.IsVisible && x.Shape.IsSelected)
                           {
                               x.Shape.IsSelected = false;
                           }
                       });
    }

    /// <summary>
    /// A shape with no configuration, or in full-clip mode, is always visible. A timed shape asks
    /// its configuration. A pause-mode shape is shown only near its dismiss point, with a tolerance
    /// of half a frame step, for example 20 ms for a 40 ms step. Any other mode is hidden.
    /// </summary>
    private bool GetVisibilityAt(ITextOverlayShapeConfiguration? config, TimeSpan position) =>
        config?.TimingMode switch
        {
            null => true,
            TimingMode.DisplayForFullClip => true,
            TimingMode.DisplayForXSeconds => config.ShouldBeVisibleAt(position),
            TimingMode.Pause => config.IsNearDismissingPosition(position, MediaPlayer.FrameStepDuration.TotalMilliseconds / 2.0),
            _ => false
        };

    public override SKPoint Scale => _scale;

    /// <summary>
    /// Starts at DefaultScale. SetScale raises the change notice only when the value really
    /// changes.
    /// </summary>
    private SKPoint _scale = DefaultScale;

    private void SetScale(SKPoint value)
    {
        if (_scale != value)
        {
            _scale = value;
            this.RaisePropertyChanged(nameof(Scale));
        }
    }

    /// <summary>
    /// Canvas coordinates use the fixed overlay size, whatever the size of the control.
    /// </summary>
    public override SKSize CanvasMaxPoint => TextOverlayDefaults.CanvasSize;

    /// <summary>
    /// With no selection, null or empty, the property groups work on LastSelectedFormattingShape
    /// instead.
    /// </summary>
    public override IEnumerable<IShape> SelectedShapesCombiner(IEnumerable<IShape> selectedShapes)
    {
        if (selectedShapes != null && selectedShapes.Any())
        {
            return selectedShapes;
        }

        return new[] {LastSelectedFormattingShape};
    }

    /// <summary>
    /// Zero or negative sizes keep the old scale, so no zero factor is set. For example, a control
    /// half the canvas width and half its height gives a scale of (0.5, 0.5).
    /// </summary>
    public override void ScaleToSize(SKSizeI size)
    {
        base.ScaleToSize(size);
        if (size.Height > 0 && size.Width > 0)
        {
            SetScale(new SKPoint(size.Width / CanvasMaxPoint.Width,
                                 size.Height / CanvasMaxPoint.Height));
        }
    }

    /// <summary>
    /// Tool type set aside when a selection of incompatible shapes switched NewShapeType off. It is
    /// restored once the selection no longer holds such shapes.
    /// </summary>
    private ShapeType _lastUserSelectedNewShapeType;
    /// <summary>
    /// True while ToggleMenuToShapeType clears the selection, so OnSelectedShapesChanged does not
    /// undo the user's new tool choice.
    /// </summary>
    private bool _isUserChangingNewShapeType;

    public override bool ShouldExpandSideBarOnShapeCreated => false;

    /// <summary>
    /// When shapes are selected, their formatting is copied into LastSelectedFormattingShape. Then,
    /// unless the user is switching tools, two cases apply. A selection with a non-default shape
    /// whose configuration is not of the current tool's default type turns the tool off and
    /// remembers it. A selection holding only default shapes, or none, brings the remembered tool
    /// back.
    /// </summary>
    protected override void OnSelectedShapesChanged(IEnumerable<IShape> selectedShapes)
    {
        var selectedShapesList = selectedShapes.ToList();
        base.OnSelectedShapesChanged(selectedShapesList);
        OnSelectedShapesChangedForShapePropertyFlyout();

        if (selectedShapesList.Any())
        {
            SaveLastSelectedFormatting();
        }

        if (_isUserChangingNewShapeType)
        {
            return;
        }

        if (selectedShapesList.Any(s => !s.IsDefault))
        {
            if (NewShapeType != ShapeType.None)
            {
                var defaultConfiguration = ShapeFactory.GetDefaultConfiguration(NewShapeType);
                var newShapeType = defaultConfiguration.GetType();
                if (selectedShapesList.Any(s => !newShapeType.IsInstanceOfType(s.Configuration)))
                {
                    _lastUserSelectedNewShapeType = NewShapeType;
                    NewShapeType = ShapeType.None;
                }
            }

            return;
        }

        if (_lastUserSelectedNewShapeType != ShapeType.None)
        {
            NewShapeType = _lastUserSelectedNewShapeType;
            _lastUserSelectedNewShapeType = ShapeType.None;
        }
    }

    /// <summary>
    /// Besides the base handling, keeps LastSelectedFormattingShape and the property flyout in step
    /// with the change.
    /// </summary>
    protected override void OnShapeConfigurationChanged()
    {
        base.OnShapeConfigurationChanged();
        SaveLastSelectedFormatting();
        InvalidateShapePropertyFlyout();
    }

    /// <summary>
    /// Each editable group copies its current values from the selected shapes into
    /// LastSelectedFormattingShape.
    /// </summary>
    protected virtual void SaveLastSelectedFormatting()
    {
        _allPropertyGroups.ForEach(g => g.FlushIfEditable(LastSelectedFormattingShape, SelectedShapes));
    }

    /// <summary>
    /// Menus that ask for it pause the player. Only shape menus without a flyout switch tools here;
    /// flyout menus such as stickers switch through their custom command.
    /// </summary>
    private void DoToggleMenu(ToggleTextOverlayMenuParameter parameter)
    {
        var menu = parameter.Menu;
        if (menu.ShouldPausePlayer)
        {
            MediaPlayer.Pause();
        }

        if (menu is TextOverlayShapeMenuViewModel
            {
                HasFlyout: false
            } toolMenu)
        {
            ToggleMenuToShapeType(toolMenu, !parameter.SuppressOnSelectedAction);
        }
    }

    /// <summary>
    /// Sets the new shape type and clears any selection with the guard flag raised, so
    /// OnSelectedShapesChanged leaves the choice alone. If NewShapeType still holds the requested
    /// type, the tool's selection action may run, and the menu becomes CustomizedToolMenu with its
    /// appearance applied. The type is also stored as the user's last choice.
    /// </summary>
    protected void ToggleMenuToShapeType(TextOverlayShapeMenuViewModel shapeMenu, bool runOnSelectedAction = true)
    {
        NewShapeType = shapeMenu.ShapeType;
        if (shapeMenu.ShapeType != ShapeType.None)
        {
            _isUserChangingNewShapeType = true;
            ResetSelection();
            _isUserChangingNewShapeType = false;
        }
        
        if (shapeMenu.ShapeType == NewShapeType)
        {
            if (runOnSelectedAction)
            {
                shapeMenu.OnSelectedAction?.Invoke();
            }

            CustomizedToolMenu = shapeMenu;
            ApplyCustomTool(CustomizedToolMenu, true);
        }

        _lastUserSelectedNewShapeType = NewShapeType;
    }

    /// <summary>
    /// Picks the selection menu for None, the telestrate tool for live freehand, and otherwise the
    /// first library tool of that type. Returns false without changing anything when the library
    /// has no such tool.
    /// </summary>
    public bool ChooseTool(ShapeType typeToChoose)
    {
        var menuToSelect = typeToChoose == ShapeType.None
                         ? ShapeSelectionMenu
                         : typeToChoose == ShapeType.FreeHandDrawLive
                             ? TelestrateTool
                             : TextOverlayMenuTools.FirstOrDefault(x => x.ShapeType == typeToChoose);

        if (menuToSelect == null)
        {
            return false;
        }

        ToggleMenuToShapeType(menuToSelect);
        return true;
    }

    /// <summary>
    /// A cancelled dialog returns to the selection tool. Otherwise an image shape is created from
    /// the chosen file and named by its file name without the extension.
    /// </summary>
    private async Task SelectPathAndCreateImageShapeAsync()
    {
        var path = await PlatformDialogService.BrowseFile(null);
        if (path == null)
        {
            ChooseTool(ShapeType.None);
            return;
        }

        await CreateImageShapeAsync(path, Path.GetFileNameWithoutExtension(path));
    }

    /// <summary>
    /// Adds and selects a new image shape, then sets its path through ImageProperties, which
    /// follows the selection. Everything runs synchronously and a completed task is returned.
    /// </summary>
    protected Task CreateImageShapeAsync(string path, string? originalFileName, SKPoint? centerLocation = null)
    {
        var imageShape = (ImageShape)CreateNewShape(ShapeType.Image);
        Shapes.Add(imageShape);

        OnShapeCreated(imageShape);
        SelectShape(imageShape);

        ImageProperties.ImagePath.Value = path;
        ImageProperties.ImageOriginalFileName.Value = originalFileName ?? Path.GetFileNameWithoutExtension(ImageProperties.ImagePath.Value);

        // The size starts at a quarter of the canvas height, with the width taken from the
        // bitmap's aspect ratio, read after the path is set. If that is wider than the canvas, the
        // width is capped and the height recomputed. For example, with a canvas 800 wide and 1000
        // high and a 400×100 image: height 250, ratio 4, width 1000, capped to 800, height 200.
        var maxHeight = CanvasMaxPoint.Height / 4;
        var imageBitmapSize = imageShape.GetBitmapSize();
        var imageRatio = imageBitmapSize.Width / imageBitmapSize.Height;
        var initialWidth = maxHeight * imageRatio;
        if (initialWidth > CanvasMaxPoint.Width)
        {
            initialWidth = CanvasMaxPoint.Width;
            maxHeight = initialWidth / imageRatio;
        }

        var initialSize = SnapToGridUtilities.AlignBoundsToGridIfEnabled(IsSnapToGridEnabled, SKRect.Create(initialWidth, maxHeight), MinorGridSize);
        imageShape.ChangeSizeTo(initialSize.Width, initialSize.Height, false);

        // The shape is centred on the canvas by default. A given centre is clamped so the shape
        // stays inside, and Math.Max(0, …) keeps the upper bound valid when the shape is larger
        // than the canvas.
        var initialX = (CanvasMaxPoint.Width - imageShape.Bounds.Width) / 2;
        var initialY = (CanvasMaxPoint.Height - imageShape.Bounds.Height) / 2;

        if (centerLocation.HasValue)
        {
            var center = centerLocation.Value;
            initialX = Math.Clamp(center.X - imageShape.Bounds.Width / 2f, 0, Math.Max(0, CanvasMaxPoint.Width - imageShape.Bounds.Width));
            initialY = Math.Clamp(center.Y - imageShape.Bounds.Height / 2f, 0, Math.Max(0, CanvasMaxPoint.Height - imageShape.Bounds.Height));
        }
        var initialLocation = SnapToGridUtilities.AlignLocationToGridIfEnabled(IsSnapToGridEnabled, new SKPoint(initialX, initialY), MinorGridSize);
        imageShape.MoveLocationBy(initialLocation, false);

        // Registers removing the shape and adding it back with History.
        History.Snapshot(() => Shapes.Remove(imageShape),
                         () => Shapes.Add(imageShape));
        return Task.CompletedTask;
    }

    /// <summary>
    /// Pauses playback, closes the sticker flyout and switches to the sticker tool. It then writes
    /// the chosen sticker type and its repository colour into the default formatting shape that new
    /// shapes copy.
    /// </summary>
    private void SelectAndCreateStickerShapeAsync(StickerTypes i, TextOverlayShapeMenuViewModel menuViewModel)
    {
        MediaPlayer.Pause();
        menuViewModel.IsFlyoutOpen = false;
        ToggleMenuToShapeType(menuViewModel);

        ((IStickerConfiguration)CurrentDefaultFormattingShape.Configuration).StickerType = i;
        ((IShapeConfigurationWithBorder)CurrentDefaultFormattingShape.Configuration).BorderColor = StickersRepository.StickerPaths[i].Color;
        this.RaisePropertyChanged(nameof(StickerType));
    }

    /// <summary>
    /// Null unless the sticker tool is the active tool.
    /// </summary>
    public StickerTypes? StickerType => NewShapeType != ShapeType.Sticker ? null : ((IStickerConfiguration)CurrentDefaultFormattingShape.Configuration).StickerType;
    /// <summary>
    /// Pointer-tailed and tailed-rectangle shapes are not created by dragging from mouse down.
    /// </summary>
    protected override bool SupportsDragToCreateOnMouseDown(ShapeType shapeType) => shapeType is not (ShapeType.PointerTailed or ShapeType.TailedRectangle);

    /// <summary>
    /// Selecting shapes copies their formatting into LastSelectedFormattingShape. So before a new
    /// shape is made, the selection is cleared and the tool's appearance restored; otherwise the
    /// new shape would copy the selected shape's look.
    /// </summary>
    protected override void BeforeCreateNewShape(ShapeType shapeType)
    {
        base.BeforeCreateNewShape(shapeType);
        if (SelectedShapes.Any())
        {
            ResetSelection();
            ApplyCustomTool(CustomizedToolMenu, false);
        }
    }

    [Reactive]
    public partial bool IsAddDefaultOverlayToolFlyoutOpen { get; set; }

    public ReactiveCommand<OverlayLibraryItemViewModel, Unit> AddDefaultOverlayToolToLibraryCommand { get; private set; }
    public ReactiveCommand<TextOverlayMenuViewModel, Unit> RenameToolMenuCommand { get; private set; }
    public ReactiveCommand<TextOverlayMenuViewModel, Unit> DeleteToolMenuCommand { get; private set; }
    public ReactiveCommand<Unit, Unit> RestoreInitialOverlayLibraryItemsCommand { get; private set; }

    /// <summary>
    /// Derived classes save the tool library here; it does nothing in this class.
    /// </summary>
    protected virtual Task SaveToolBarSetup()
    {
        return Task.CompletedTask;
    }

    #region Flyout commands

    [Reactive]
    public partial bool IsEditTextOverlayButtonFlyoutOpen { get; set; }

    public ICommand CloseEditTextOverlayButtonFlyoutCommand { get; protected set; }
    public ICommand RevertAndCloseEditTextOverlayButtonFlyoutCommand { get; protected set; }

    /// <summary>
    /// Text captured when the flyout opened, used by the revert command.
    /// </summary>
    private string _originalSimpleTextOverlay;

    protected virtual void DoCloseEditTextOverlayButtonFlyout()
    {
        IsEditTextOverlayButtonFlyoutOpen = false;
    }

    /// <summary>
    /// Puts back the captured text if the user may edit it, then closes the flyout.
    /// </summary>
    protected virtual void DoRevertAndCloseEditTextOverlayButtonFlyout()
    {
        if (CanUserEditSimpleTextOverlay)
        {
            SimpleTextOverlayProvider.SimpleTextOverlay = _originalSimpleTextOverlay;
        }

        IsEditTextOverlayButtonFlyoutOpen = false;
    }

    #endregion

    #region Configuration

    private void InitConfigurationDefaults()
    {
        ForceRefreshAllProperties();
    }

    #endregion

    /// <summary>
    /// Duplication is answered by renumbering OrderId from list order.
    /// </summary>
    protected override void OnDuplicate(List<(IShape Original, IShape Duplicated)> newShapes, bool addToShapes = true)
    {
        RegenerateOrderIds();
    }

    /// <summary>
    /// OrderId is set to the list position, 0 to n−1, which removes gaps and repeats left by moves
    /// or additions. The canvas is then marked unsaved and the visuals and properties are
    /// refreshed.
    /// </summary>
    internal void RegenerateOrderIds()
    {
        var orderId = 0;
        foreach (var shape in Shapes)
        {
            var overlayConfiguration = OverlayConfiguration(shape);
            overlayConfiguration.OrderId = orderId++;
        }

        IsDirty = true;
        RefreshVisualAndPropertiesViewModels();
    }

    public override void OnShapeCreated(IShape newShape)
    {
        base.OnShapeCreated(newShape);
        ForceRefreshAllProperties();
    }

    /// <summary>
    /// Shapes without an overlay configuration are left alone. DurationTime is read before InTime
    /// moves to the player position and written back afterwards, so the shape keeps its duration.
    /// </summary>
    private void AdjustTimingPropertiesForNewShape(IShape shape)
    {
        var overlayConfiguration = shape.TextOverlayConfiguration();
        if (overlayConfiguration == null)
        {
            return;
        }

        var oldDuration = overlayConfiguration.DurationTime;
        overlayConfiguration.InTime = TimeSpan.FromMilliseconds(MediaPlayer.Position);
        overlayConfiguration.DurationTime = oldDuration;
    }

    protected IShape CurrentDefaultFormattingShape => LastSelectedFormattingShape;

    private TGroup AddGroupToAll<TGroup>(TGroup group)
        where TGroup : BasePropertyGroupViewModel
    {
        _allPropertyGroups.Add(group);
        return group;
    }

    private TTab AddTabToAll<TTab>(TTab tab)
        where TTab : TextOverlayMenuViewModel
    {
        _allMenus.Add(tab);
        return tab;
    }

    protected IEnumerable<TextOverlayMenuViewModel> AllMenus => _allMenus;
    protected IEnumerable<BasePropertyGroupViewModel> AllPropertyGroups => _allPropertyGroups;

    /// <summary>
    /// A configuration of another type throws InvalidCastException, and null stays null.
    /// </summary>
    private static ITextOverlayShapeConfiguration? OverlayConfiguration(IShape shape) => (ITextOverlayShapeConfiguration?)shape.Configuration;

    private void RefreshVisualAndPropertiesViewModels()
    {
        OnShapeConfigurationChanged();
        ForceRefreshAllProperties();
    }

    #region Native overlay

    public override ICanvasNativeOverlayProvider? NativeOverlayProvider => _nativeOverlayProvider;

    /// <summary>
    /// The change notice lets bindings pick up the provider; InvalidateShapePropertyFlyout then
    /// asks it to sync visibility.
    /// </summary>
    public void AttachNativeOverlay(ICanvasNativeOverlayProvider provider)
    {
        _nativeOverlayProvider = provider;
        this.RaisePropertyChanged(nameof(NativeOverlayProvider));
    }

    private ICanvasNativeOverlayProvider? _nativeOverlayProvider;

    #endregion

    #region Shape property flyout (canvas-bound floating panel)

    /// <summary>
    /// Shown only while editing and visible, with exactly one shape selected and at least one
    /// editable group.
    /// </summary>
    public bool IsShapePropertyFlyoutVisible
    {
        get
        {
            if (!IsEditing || !IsVisible || !TryGetSingleSelectedShape(out _))
            {
                return false;
            }

            return HasShapePropertyFlyoutContent();
        }
    }

    /// <summary>
    /// Bounds of the single selected shape in canvas space (same units as <see cref="CanvasMaxPoint"/>),
    /// or empty when the flyout should not be shown.
    /// </summary>
    public SKRect ShapePropertyFlyoutShapeBounds
    {
        get
        {
            if (!TryGetSingleSelectedShape(out var shape) || !IsShapePropertyFlyoutVisible)
            {
                return SKRect.Empty;
            }

            return shape.GetBoundingBox();
        }
    }

    /// <summary>
    /// Uniform on-screen scale factor of the canvas.
    /// </summary>
    public float ShapePropertyFlyoutCanvasUniformScale
    {
        // The smaller of the two axis scales, for example 0.4 for (0.5, 0.4). It is 1 when no
        // custom scale is in use.
        get
        {
            if (!HasCustomScale)
            {
                return 1f;
            }

            return Math.Min(Scale.X, Scale.Y);
        }
    }

    /// <summary>
    /// Incremented on every invalidation, so bound layout code sees a change even when the bounds
    /// and scale stay the same.
    /// </summary>
    public int ShapePropertyFlyoutLayoutSeed { get; private set; }

    /// <summary>
    /// Rebuilds shape tracking when editing, visibility, scale or selection change. A change in
    /// group editability only invalidates, because it does not change which shape is followed.
    /// </summary>
    private void InitializeShapePropertyFlyoutTracking()
    {
        this.WhenAnyValue(x => x.IsEditing, x => x.IsVisible, x => x.Scale)
            .Subscribe(_ =>
            {
                UpdateShapePropertyFlyoutTracking();
            })
            .DisposeWith(_disposables);

        this.WhenAnyValue(x => x.SelectedShapes)
            .Subscribe(_ =>
            {
                UpdateShapePropertyFlyoutTracking();
            })
            .DisposeWith(_disposables);

        this.WhenAnyValue(x => x.BorderColorProperties.IsEditable,
                          x => x.FillProperties.IsEditable,
                          x => x.TextColorProperties.IsEditable,
                          x => x.TextProperties.IsEditable,
                          x => x.TimingProperties.IsEditable,
                          x => x.AllPropertiesMenu.IsAnyGroupEditable)
            .Subscribe(_ =>
            {
                InvalidateShapePropertyFlyout();
            })
            .DisposeWith(_disposables);
    }

    private void OnSelectedShapesChangedForShapePropertyFlyout()
    {
        UpdateShapePropertyFlyoutTracking();
    }

    /// <summary>
    /// Drops the previous shape's Bounds subscription first. With exactly one shape selected, a new
    /// subscription invalidates the flyout whenever that shape moves or resizes.
    /// </summary>
    private void UpdateShapePropertyFlyoutTracking()
    {
        _shapePropertyFlyoutShapeSubscription.Disposable = null;

        if (!TryGetSingleSelectedShape(out var shape))
        {
            InvalidateShapePropertyFlyout();
            return;
        }

        var shapeSubs = new CompositeDisposable();
        shapeSubs.Add(shape.WhenAnyValue(s => s.Bounds)
                           .Subscribe(_ => InvalidateShapePropertyFlyout()));
        _shapePropertyFlyoutShapeSubscription.Disposable = shapeSubs;
        InvalidateShapePropertyFlyout();
    }

    /// <summary>
    /// Raises every flyout-related notice, syncs the native overlay if one is attached, and redraws
    /// the canvas control if present.
    /// </summary>
    private void InvalidateShapePropertyFlyout()
    {
        ShapePropertyFlyoutLayoutSeed++;
        this.RaisePropertyChanged(nameof(ShapePropertyFlyoutLayoutSeed));
        this.RaisePropertyChanged(nameof(IsShapePropertyFlyoutVisible));
        this.RaisePropertyChanged(nameof(ShapePropertyFlyoutShapeBounds));
        this.RaisePropertyChanged(nameof(ShapePropertyFlyoutCanvasUniformScale));
        _nativeOverlayProvider?.SyncVisibility();
        CanvasVisualControl?.InvalidateVisual();
    }

    /// <summary>
    /// Uses the same toggle rule as the keyboard shortcuts: null becomes true and other values
    /// flip. Kinds not listed do nothing.
    /// </summary>
    private void ToggleTextEditFontStyle(TextEditFontStyleKind kind)
    {
        switch (kind)
        {
            case TextEditFontStyleKind.Bold:
                TextProperties.IsBold.Value = !TextProperties.IsBold.Value ?? true;
                break;
            case TextEditFontStyleKind.Italic:
                TextProperties.IsItalic.Value = !TextProperties.IsItalic.Value ?? true;
                break;
            case TextEditFontStyleKind.Underline:
                TextProperties.IsUnderline.Value = !TextProperties.IsUnderline.Value ?? true;
                break;
            case TextEditFontStyleKind.Stroked:
                TextProperties.IsStroked.Value = !TextProperties.IsStroked.Value ?? true;
                break;
            case TextEditFontStyleKind.WrapText:
                TextPropertiesAsEditable.WrapText.Value = !TextPropertiesAsEditable.WrapText.Value ?? true;
                break;
            case TextEditFontStyleKind.AutoShrinkText:
                TextProperties.AutoShrinkText.Value = !TextProperties.AutoShrinkText.Value ?? true;
                break;
        }
    }

    /// <summary>
    /// Uses Count when the selection is a collection. Otherwise it reads at most two items, so a
    /// long lazy sequence is not walked in full. shape is null whenever false is returned.
    /// </summary>
    private bool TryGetSingleSelectedShape(out IShape shape)
    {
        shape = null;

        IEnumerable<IShape> selection = SelectedShapes;
        if (selection is ICollection<IShape> coll)
        {
            if (coll.Count != 1)
            {
                return false;
            }

            shape = coll.First();
            return true;
        }

        using var en = selection.GetEnumerator();
        if (!en.MoveNext())
        {
            return false;
        }

        shape = en.Current;
        if (en.MoveNext())
        {
            shape = null;
            return false;
        }

        return true;
    }

    /// <summary>
    /// True if any formatting, timing or text group, or any group in the properties menu, is
    /// editable.
    /// </summary>
    private bool HasShapePropertyFlyoutContent()
    {
        return BorderColorProperties.IsEditable
               || FillProperties.IsEditable
               || TextColorProperties.IsEditable
               || TimingProperties.IsEditable
               || TextProperties.IsEditable
               || AllPropertiesMenu.IsAnyGroupEditable;
    }

    #endregion
}
