/*
 * Drives a tagging canvas on top of TaggingCanvasViewModel, adding per-tool prototype shapes,
 * hotkey routing, zoom commands, and insertion of shot charts and images from a file dialog, the
 * clipboard or a file drop. The constructor must call InitializeToolPrototypes before
 * InitializeTaggingOptions, because loading saved options walks _shapeSelectors and writes into
 * the prototype configurations. Formatting flows into the prototypes in two ways: from saved user
 * options at startup, and from selected shapes whenever the selection or a shape's configuration
 * changes. Each prototype update, and each properties-tab change, feeds one throttled pipeline
 * that writes every prototype's formatting back to the user configuration. New shapes then copy
 * their style from the matching prototype in InitializeConfiguration.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reactive;
using System.Reactive.Subjects;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;
using System.Windows.Input;
using ReactiveUI;
using ReactiveUI.SourceGenerators;
using Serilog;
using SkiaSharp;
using Splat;
using Pelberia.Client;
using Pelberia.Client.Controls.ShotChart.Enums;
using Pelberia.Client.Controls.Skia.ViewModels;
using Pelberia.Client.Controls.Tagging.ViewModels;
using Pelberia.Client.Controls.Tagging.ViewModels.ViewModels;
using Pelberia.Client.Skia.Interfaces;
using Pelberia.Client.Skia.Layout;
using Pelberia.Client.Skia.Primitives;
using Pelberia.Client.Skia.Services;
using Pelberia.Client.Skia.Shapes;
using Pelberia.Client.Skia.Shapes.Abstraction;
using Pelberia.Client.Skia.Shapes.Abstraction.ShotChart;
using Pelberia.Client.Skia.Shapes.Interfaces;
using Pelberia.Editor.Model.Configuration;
using Pelberia.Editor.Model.Interfaces;
using Pelberia.Editor.ViewModel.Events;
using Pelberia.Editor.ViewModel.Extensions;
using Pelberia.Editor.ViewModel.Resources;
using Pelberia.Editor.ViewModel.ViewModel.Panels;
using Pelberia.Editor.ViewModel.ViewModel.Panels.ShotChart;
using Pelberia.Editor.ViewModel.ViewModel.Panels.ShotChart.Adapters;
using Pelberia.Editor.ViewModel.ViewModel.Tools;
using Pelberia.Editor.Services.Interfaces;
using Avalonia.Input;
using Pelberia.Editor.Model.Services.Interfaces;
using System.Reactive.Disposables;
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.Model.Events;
using Pelberia.Client.Controls.Tagging.Hierarchy;

namespace Pelberia.Editor.ViewModel.Dialogs
{
    public partial class SharedHotkeyTaggingCanvasViewModel : TaggingCanvasViewModel, IAppActionTarget, IDockableViewModel, IImageFileDropTarget
    {
        /// <summary>
        /// Template id passed to every tool-options lookup and store in this class, so reading at
        /// startup and writing on save use the same key.
        /// </summary>
        private const string GlobalNewTemplateId = "";
        /// <summary>
        /// When true, Reset rebuilds the prototypes from the factory, which drops any formatting
        /// loaded from options or learned from selections.
        /// </summary>
        private readonly bool _useDefaultToolButtonsConfigOnReset;
        private readonly IEventManager _eventManager;
        private readonly IScopeAccessProvider _scopeAccessProvider;
        private readonly IUserConfigurationService _configuration;
        /// <summary>
        /// Signalled whenever a prototype's formatting has been updated; merged with tab changes
        /// into the throttled save pipeline and disposed with the view model.
        /// </summary>
        private readonly Subject<Unit> _saveFormattingNeeded;
        private readonly IShotChartAdapterFactory _shotChartAdapterFactory;
        /// <summary>
        /// Optional; when null, IsParentPanelActive treats the parent panel as active.
        /// </summary>
        private readonly Func<bool> _isTaggingPanelActive;
        /// <summary>
        /// Each entry is a getter that reads the prototype property on every call, so the lambdas
        /// still return the current shapes after ResetToolPrototypes replaces them.
        /// </summary>
        private Dictionary<ShapeType, Func<IShape>> _shapeSelectors;
        /// <summary>
        /// Last visibility sent to the platform, so mouse moves only touch the tooltip when
        /// visibility actually flips.
        /// </summary>
        private bool _isAddMultipleButtonsToolTipVisible;
        public IInfoDialogProvider InfoDialogProvider { get; }
        public ICommand UndockPanelCommand { get; set; }
        public ICommand UndockPropertiesCommand { get; }
        public ICommand DockPropertiesCommand { get; }
        public ICommand InsertShotChartCommand { get; }
        public ReactiveCommand<Unit, Unit> InsertImageCommand { get; }
        public ICommand ZoomInCommand { get; }
        public ICommand ZoomOutCommand { get; }
        public ICommand ZoomToFitCommand { get; }
        public ICommand ZoomTo100Command { get; }
        public IAppActionToolTipProvider ToolTipProvider { get; }

        public SharedHotkeyTaggingCanvasViewModel(
            ITaggingShapeFactory shapeFactory,
            IPlatformDialogService dialogService,
            ITagHierarchyRepository tagHierarchyRepository,
            ITaggingClickOperationsProvider clickOperationsProvider,
            ISchedulerProvider schedulerProvider,
            ITaggingShapesClipboard taggingShapesClipboard,
            ITagPicker tagPicker,
            IClipboardProvider clipboardProvider,
            IFileSystemHelper fileSystemHelper,
            IEventManager eventManager,
            IScopeAccessProvider scopeAccessProvider,
            IUserConfigurationService configuration,
            IShotChartAdapterFactory shotChartAdapterFactory,
            IInfoDialogProvider infoDialogProvider,
            IAppActionToolTipProvider toolTipProvider,
            Func<bool> isTaggingPanelActive = null,
            bool useDefaultToolButtonsConfigOnReset = false)
            : base(shapeFactory, dialogService, tagHierarchyRepository, clickOperationsProvider, schedulerProvider, taggingShapesClipboard, tagPicker, clipboardProvider, fileSystemHelper)
        {
            _eventManager = eventManager;
            _scopeAccessProvider = scopeAccessProvider;
            _configuration = configuration;
            _shotChartAdapterFactory = shotChartAdapterFactory;
            _isTaggingPanelActive = isTaggingPanelActive;
            _useDefaultToolButtonsConfigOnReset = useDefaultToolButtonsConfigOnReset;
            InfoDialogProvider = infoDialogProvider;
            ToolTipProvider = toolTipProvider;
            _saveFormattingNeeded = new Subject<Unit>();
            // Registered for disposal because the save pipeline subscribes to this subject.
            _disposables.Add(_saveFormattingNeeded);

            UndockPropertiesCommand = ReactiveCommand.Create(() => IsPropertiesPinned = false).DisposeWith(_disposables);
            DockPropertiesCommand = ReactiveCommand.Create(() => IsPropertiesPinned = true).DisposeWith(_disposables);
            InsertShotChartCommand = ReactiveCommand.Create<ShotChartCourt>(DoInsertShotChart).DisposeWith(_disposables);
            InsertImageCommand = ReactiveCommand.CreateFromTask(DoInsertImage).DisposeWith(_disposables);
            ZoomInCommand = ReactiveCommand.Create(this.ZoomIn).DisposeWith(_disposables);
            ZoomOutCommand = ReactiveCommand.Create(this.ZoomOut).DisposeWith(_disposables);
            // Shapes is copied when the command runs, so the fit uses the shapes present at that
            // moment.
            ZoomToFitCommand = ReactiveCommand.Create(() => this.ZoomToFit(Shapes.ToArray())).DisposeWith(_disposables);
            ZoomTo100Command = ReactiveCommand.Create(this.ZoomTo100).DisposeWith(_disposables);

            // Reads the flags once now; the subscription re-reads them on the UI thread whenever
            // application permissions change.
            InitializePermissions();
            _eventManager.GetEvent<ApplicationPermissionsChangedEvent>()
                .Subscribe(ApplicationPermissionsChangedHandler, ThreadOption.UIThread);

            // Must precede InitializeTaggingOptions, whose loops enumerate _shapeSelectors and
            // would throw on a null dictionary.
            InitializeToolPrototypes();
            InitializeTaggingOptions();
        }

        [Reactive]
        public partial bool IsPropertiesPinned { get; set; }

        [Reactive]
        public partial bool IsDocked { get; set; }

        /// <summary>
        /// This dummy shape will serve as a prototype shape for the Manual Clip tool. Its configuration is used in the property editor.
        /// </summary>
        public IShape ManualClipPrototypeShape { get; private set; }
        /// <summary>
        /// This dummy shape will serve as a prototype shape for the Auto Clip tool. Its configuration is used in the property editor.
        /// </summary>
        public IShape AutoClipPrototypeShape { get; private set; }
        /// <summary>
        /// This dummy shape will serve as a prototype shape for the Label tool. Its configuration is used in the property editor.
        /// </summary>
        public IShape LabelPrototypeShape { get; private set; }
        /// <summary>
        /// This dummy shape will serve as a prototype shape for the Shell tool. Its configuration is used in the property editor.
        /// </summary>
        public IShape ShellPrototypeShape { get; private set; }
        public ShotChartCourt NewCourtType { get; private set; }
        /// <summary>
        /// Each read goes through the current prototype, so after a reset these return the new
        /// prototype's configuration.
        /// </summary>
        public ITextBoxConfiguration ManualClipPrototypeConfiguration => ManualClipPrototypeShape.TextBoxConfiguration();
        public ITextBoxConfiguration AutoClipPrototypeConfiguration => AutoClipPrototypeShape.TextBoxConfiguration();
        public ITextBoxConfiguration LabelPrototypeConfiguration => LabelPrototypeShape.TextBoxConfiguration();
        public ITextBoxConfiguration ShellPrototypeConfiguration => ShellPrototypeShape.TextBoxConfiguration();

        /// <summary>
        /// The currently selected button shape (or shell button shape) when exactly one such shape is selected.
        /// </summary>
        public IShape SelectedSingleButtonOrShellShape
        {
            get
            {
                // The list is built once, so the count check and the type filter see the same
                // snapshot; one selected shape that is neither a button nor a shell yields null.
                var selected = SelectedShapes.ToList();
                return selected?.Count == 1 ? selected.FirstOrDefault(s => s is ButtonShape || s is ShellShape) : null;
            }
        }

        /// <summary>
        /// The ShapeType of the currently selected button/shell shape when exactly one is selected; otherwise default.
        /// </summary>
        public ShapeType SelectedSingleButtonOrShellShapeType
        {
            get
            {
                // Falls back to default ShapeType when nothing, several shapes, or a non-button
                // shape is selected.
                var shape = SelectedSingleButtonOrShellShape;
                return shape switch
                {
                    ButtonShape btn => btn.ShapeType,
                    ShellShape shell => shell.ShapeType,
                    _ => default
                };
            }
        }

        /// <summary>
        /// Decides what the property editor edits. A real selection wins. With nothing selected and
        /// a drawing tool whose type has a prototype, the prototype itself is returned, so edits
        /// change that tool's defaults. Example: no selection with the Label tool active returns
        /// LabelPrototypeShape. Any other case returns an empty array.
        /// </summary>
        public override IEnumerable<IShape> SelectedShapesCombiner(IEnumerable<IShape> selectedShapes)
        {
            if (selectedShapes != null && selectedShapes.Any())
            {
                return selectedShapes;
            }

            if (IsDrawingToolSelected)
            {
                if (_shapeSelectors?.ContainsKey(NewShapeType) == true)
                {
                    return new IShape[] { _shapeSelectors[NewShapeType].Invoke() };
                }
            }

            return Array.Empty<IShape>();
        }

        public DraggableControlViewModel DraggableZoomViewModel
        {
            get => _draggableZoomViewModel;
            set => this.RaiseAndSetIfChanged(ref _draggableZoomViewModel, value);
        }
        DraggableControlViewModel _draggableZoomViewModel;

        protected override bool IsParentPanelActive =>
            // Any external routing should be canceled when the properties related parent window/panel is not visible on the screen
            // so the route should be cut at the start and will not proceed to canceling the whole canvas operation
            _isTaggingPanelActive?.Invoke() ?? true;

        public override bool CanPaste => !IsReadOnly;

        public override void DoCopyCurrentShape()
        {
            // The base copy runs first; the system text clipboard is then overwritten with a
            // count, e.g. "selected 2 shape(s)", and a failure there is only logged.
            base.DoCopyCurrentShape();
            // Put a short descriptive marker on the system text clipboard for pasting into other apps.
            _clipboardProvider?.SetClipboard($"selected {SelectedShapes.Count()} shape(s)")
                .Forget(ex => Log.Warning(ex, "Unable to overwrite clipboard after copying shapes"));
        }

        /// <summary>
        /// After base setup, a new shape of a prototyped type takes each style group's values from
        /// that prototype, so newly drawn shapes inherit the learned formatting.
        /// </summary>
        protected override void InitializeConfiguration(IResizableShape shape, ShapeType shapeType)
        {
            base.InitializeConfiguration(shape, shapeType);

            if (_shapeSelectors.TryGetValue(shapeType, out var selector))
            {
                IShape[] fromShapes = new IShape[] { selector.Invoke() };
                StylePropertyGroups.ForEach(g => g.Flush(shape, fromShapes));
            }

            // Apply the configured court type for ShotChart
            if (shape.Configuration is IShotChartShapeConfiguration shotChartConfigInit)
            {
                // The court chosen in DoInsertShotChart is stored by its enum name.
                shotChartConfigInit.ShotChartCourtType = NewCourtType.ToString();
            }
        }

        #region IAppActionTarget members

        bool IAppActionTarget.ExecuteHighPriority(ActionKeys action, HotKey key)
        {
            // The action argument is ignored here; only tag hotkeys are tried, and only when
            // CanExecuteTagHotkey allows.
            return CanExecuteTagHotkey && Execute(key);
        }

        int IAppActionTarget.GetPriorityIndex()
        {
            // Reports the largest possible index for this target.
            return int.MaxValue;
        }
        #endregion

        /// <summary>
        /// Collapses every property group, restores the saved tabs, and loads each tool's saved
        /// formatting into its prototype. It then sets up the pipeline that saves these settings.
        /// </summary>
        private void InitializeTaggingOptions()
        {
            TaggingOptions taggingOptions = _configuration.Options.Current.TaggingOptions;

            IsGeneralGroupExpanded = false;
            IsCanvasGroupExpanded = false;
            IsGridGroupExpanded = false;
            IsLinksGroupExpanded = false;
            IsVideoGroupExpanded = false;
            IsImageGroupExpanded = false;
            IsPositionGroupExpanded = false;
            IsCurvePointGroupExpanded = false;
            IsColorGroupExpanded = false;
            IsTextStyleGroupExpanded = false;
            IsLinksOptionsGroupExpanded = false;
            IsOutlineGroupExpanded = false;

            SelectedPropertiesTab = taggingOptions.SelectedPropertiesTab;
            SelectedTaggingPropertiesColorTab = taggingOptions.SelectedTaggingPropertiesColorTab;

            if (taggingOptions.TaggingTemplateShapeToolOptionsList != null)
            {
                foreach (var tool in _shapeSelectors)
                {
                    // A null result means nothing was saved for this tool, and the prototype keeps
                    // the factory defaults.
                    var options = taggingOptions.GetTaggingTemplateShapeToolOptions(tool.Key, GlobalNewTemplateId);

                    if (options != null)
                    {
                        LoadFromTaggingTemplateShapeToolOptionsToConfig(options, tool.Value.Invoke().Configuration as ITextBoxConfiguration);
                    }
                }
            }

            SwitchToDefaultTabs();

            // Save tagging panel options when tab changes or formatting of a shape happens
            Observable.Merge(
                this.WhenAnyValue(vm => vm.SelectedPropertiesTab, vm => vm.SelectedTaggingPropertiesColorTab)
                    .Select(_ => Unit.Default),
                _saveFormattingNeeded
            )
            .Throttle(TimeSpan.FromMilliseconds(2000))
            .ObserveOn(RxApp.MainThreadScheduler)
            .SubscribeAsync(_ => SaveTaggingOptions())
            .DisposeWith(_disposables);
        }

        /// <summary>
        /// Runs on the UI thread after the throttle, and reads view model state from there. Every
        /// prototype's current formatting is written, so settings always mirror the
        /// live prototypes.
        /// </summary>
        private async Task SaveTaggingOptions()
        {
            _configuration.Options.Current.Update(x =>
                {
                    x.IsGeneralGroupExpanded = false;
                    x.IsCanvasGroupExpanded = false;
                    x.IsGridGroupExpanded = false;
                    x.IsTagsGroupExpanded = false;
                    x.IsPropertiesGroupExpanded = false;
                    x.IsLinksGroupExpanded = false;
                    x.IsVideoGroupExpanded = false;
                    x.IsImageGroupExpanded = false;
                    x.IsPositionGroupExpanded = false;
                    x.IsCurvePointGroupExpanded = false;
                    x.IsColorGroupExpanded = false;
                    x.IsTextStyleGroupExpanded = false;
                    x.IsLinksOptionsGroupExpanded = false;
                    x.IsOutlineGroupExpanded = false;

                    x.SelectedPropertiesTab = SelectedPropertiesTab;
                    x.SelectedTaggingPropertiesColorTab = SelectedTaggingPropertiesColorTab;

                    // Creates the list on first save so SetTaggingTemplateShapeToolOptions has
                    // somewhere to store entries.
                    if (x.TaggingTemplateShapeToolOptionsList == null)
                    {
                        x.TaggingTemplateShapeToolOptionsList = new List<TaggingTemplateShapeToolOptions>();
                    }

                    foreach (var tool in _shapeSelectors)
                    {
                        // Snapshots the prototype's formatting at save time, not at the time of
                        // the triggering change.
                        var options = CreateTaggingTemplateShapeToolOptionsFromConfig(tool.Value.Invoke().Configuration as ITextBoxConfiguration);

                        x.SetTaggingTemplateShapeToolOptions(options, tool.Key, GlobalNewTemplateId);
                    }
                });

            // Nothing follows the await, so resuming off the UI thread does not matter here.
            await _configuration.SaveTaggingOptions().ConfigureAwait(false);
        }

        /// <summary>
        /// Refreshes the permission flags first, because the base initialization task that runs
        /// next may depend on them.
        /// </summary>
        private void ApplicationPermissionsChangedHandler(EventArgs obj)
        {
            InitializePermissions();
            ExecuteInitializationTask();
        }

        private void InitializePermissions()
        {
            HasTagLinkingPermission = _scopeAccessProvider.TagLinking;
            HasTaggingPermission = _scopeAccessProvider.Tagging;
        }

        private void InitializeToolPrototypes()
        {
            _shapeSelectors = new Dictionary<ShapeType, Func<IShape>>
            {
                { ShapeType.ManualClip, () => ManualClipPrototypeShape },
                { ShapeType.AutoClip, () => AutoClipPrototypeShape },
                { ShapeType.Label, () => LabelPrototypeShape },
                { ShapeType.Shell, () => ShellPrototypeShape },
            };

            ResetToolPrototypes();
        }

        /// <summary>
        /// Prototypes get Guid.Empty ids because they are not placed on the canvas; they only carry
        /// configuration for the property editor and for new shapes.
        /// </summary>
        private void ResetToolPrototypes()
        {
            ManualClipPrototypeShape = ShapeFactory.Create(ShapeType.ManualClip, Guid.Empty);
            AutoClipPrototypeShape = ShapeFactory.Create(ShapeType.AutoClip, Guid.Empty);
            LabelPrototypeShape = ShapeFactory.Create(ShapeType.Label, Guid.Empty);
            ShellPrototypeShape = ShapeFactory.Create(ShapeType.Shell, Guid.Empty);
        }

        /// <summary>
        /// Copies the text-box formatting into a storable options object, converting Skia colors
        /// with ToColor.
        /// </summary>
        private TaggingTemplateShapeToolOptions CreateTaggingTemplateShapeToolOptionsFromConfig(ITextBoxConfiguration config)
        {
            return new TaggingTemplateShapeToolOptions()
            {
                FontName = config.FamilyName,
                FontSize = config.FontSize,
                IsFontBold = config.IsBold,
                IsFontItalic = config.IsItalic,
                IsFontUnderlined = config.IsUnderline,
                HorizontalAlignment = config.HorizontalAlignment,
                VerticalAlignment = config.VerticalAlignment,
                FillColor = config.Fill.ToColor(),
                TextColor = config.Color.ToColor(),
                BorderColor = config.BorderColor.ToColor(),
                BorderThickness = config.BorderThickness
            };
        }

        /// <summary>
        /// Applies saved formatting selectively. An empty font name or a zero font size keeps the
        /// prototype's current value. Bold, italic, underline and alignments are always
        /// overwritten. Colors apply only when present. A missing border thickness becomes the
        /// type's default, zero.
        /// </summary>
        private void LoadFromTaggingTemplateShapeToolOptionsToConfig(TaggingTemplateShapeToolOptions shapeToolOptions, ITextBoxConfiguration config)
        {
            if (string.IsNullOrEmpty(shapeToolOptions.FontName) == false)
            {
                config.FamilyName = shapeToolOptions.FontName;
            }

            if (shapeToolOptions.FontSize != 0)
            {
                config.FontSize = shapeToolOptions.FontSize;
            }

            config.IsBold = shapeToolOptions.IsFontBold;
            config.IsItalic = shapeToolOptions.IsFontItalic;
            config.IsUnderline = shapeToolOptions.IsFontUnderlined;
            config.HorizontalAlignment = shapeToolOptions.HorizontalAlignment;
            config.VerticalAlignment = shapeToolOptions.VerticalAlignment;

            if (shapeToolOptions.FillColor.HasValue)
            {
                config.Fill = shapeToolOptions.FillColor.Value.ToSKColor();
            }

            if (shapeToolOptions.TextColor.HasValue)
            {
                config.Color = shapeToolOptions.TextColor.Value.ToSKColor();
            }

            if (shapeToolOptions.BorderColor.HasValue)
            {
                config.BorderColor = shapeToolOptions.BorderColor.Value.ToSKColor();
            }

            config.BorderThickness = shapeToolOptions.BorderThickness.GetValueOrDefault();
        }

        public override void Reset()
        {
            // The base reset runs first; prototypes are rebuilt only when the constructor flag
            // asks for it.
            base.Reset();
            if (_useDefaultToolButtonsConfigOnReset)
            {
                ResetToolPrototypes();
            }
        }

        /// <summary>
        /// Tries handlers in a fixed order and stops at the first that reports success:
        /// clip-cutting undo or redo (only when not editing), tag hotkeys, canvas key handling,
        /// then zoom-to-fit and zoom 100%. If undo is not allowed, the same action still falls
        /// through to the later handlers.
        /// </summary>
        public bool Execute(ActionKeys action, HotKey key)
        {
            if (action == ActionKeys.UndoClipCutting && CanUndoClipCutting())
            {
                return UndoClipCutting();
            }

            if (action == ActionKeys.RedoClipCutting && CanRedoClipCutting())
            {
                return RedoClipCutting();
            }

            if (CanExecuteTagHotkey && Execute(key))
            {
                return true;
            }

            if (this.KeyDown(action, key))
            {
                return true;
            }

            if (action == ActionKeys.ZoomToFit)
            {
                return ZoomToFitCommand.ExecuteIfCan();
            }

            if (action == ActionKeys.Zoom100)
            {
                return ZoomTo100Command.ExecuteIfCan();
            }

            return false;
        }

        protected override void OnSelectedShapesChanged(IEnumerable<IShape> selectedShapes)
        {
            // The sequence is listed once so the base call and the emptiness check see the same
            // shapes.
            var selected = selectedShapes.ToList();
            base.OnSelectedShapesChanged(selected);
            if (selected.Any())
            {
                // Only a non-empty selection updates the prototypes, so clearing the selection
                // leaves learned formatting intact.
                SaveLastSelectedFormatting();
            }
            // The two derived properties have no backing fields, so they are announced explicitly
            // on every selection change.
            this.RaisePropertyChanged(nameof(SelectedSingleButtonOrShellShape));
            this.RaisePropertyChanged(nameof(SelectedSingleButtonOrShellShapeType));
        }

        protected override void OnShapeConfigurationChanged()
        {
            base.OnShapeConfigurationChanged();
            // Editing a selected shape's configuration also updates the matching prototype and
            // schedules a save.
            SaveLastSelectedFormatting();
        }

        // Add New Button ToolTip
        /// <inheritdoc/>
        public override void HandleOnMouseMove(MouseEventData eventData)
        {
            ShapePartHit hitPart = default;
            base.HandleOnMouseMove(eventData);

            var locationWithOffset = AdjustLocationWithScaleAndOffset(eventData.Location);

            // The location is converted to canvas coordinates first. The tooltip shows only while
            // editing, with no active operation, when the pointer is over a shell shape's add
            // button.
            var isAddBtnVisible = this.IsEditing
                && HasActiveOperation() != true
                && GetHitShape(locationWithOffset, out hitPart) is ShellShape { } shell
                && shell.HitTestAddButton(locationWithOffset);

            SetAddMultipleButtonsToolTipVisible(isAddBtnVisible);
        }

        /// <inheritdoc/>
        public override void HandleOnMouseLeave(MouseEventData eventData)
        {
            base.HandleOnMouseLeave(eventData);

            SetAddMultipleButtonsToolTipVisible(false);
        }

        private void SetAddMultipleButtonsToolTipVisible(bool isVisible)
        {
            // Skipping unchanged values avoids calling the platform tooltip service on every mouse
            // move.
            if (_isAddMultipleButtonsToolTipVisible == isVisible)
            {
                return;
            }

            _isAddMultipleButtonsToolTipVisible = isVisible;

            // Passing null text clears the tooltip when it is hidden.
            CanvasVisualControl.PlatformService.SetToolTip(
                CanvasVisualControl,
                isVisible ? Strings.AddMultipleButtons : null,
                400);
        }

        /// <summary>
        /// Groups the selected typed shapes by type and, for each type with a prototype, copies
        /// editable style values from that group into the prototype. Example: selecting two labels
        /// and one shell updates two prototypes and emits two signals, which the throttle merges
        /// into one save.
        /// </summary>
        private void SaveLastSelectedFormatting()
        {
            foreach (var grp in SelectedShapes.OfType<ITypedShape>().GroupBy(x => x.ShapeType))
            {
                if (_shapeSelectors.TryGetValue(grp.Key, out var selector))
                {
                    IShape formattingShape = selector.Invoke();
                    StylePropertyGroups.ForEach(g => g.FlushIfEditable(formattingShape, grp));

                    _saveFormattingNeeded.OnNext(Unit.Default);
                }
            }
        }

        private bool CanUndoClipCutting()
        {
            return !IsEditing;
        }

        private bool UndoClipCutting()
        {
            // True marks an undo request; the result is whatever a subscriber put in Handled, so
            // with no subscriber the action is reported as unhandled.
            var args = new HistoryEventArgs(true);
            _eventManager.GetEvent<ClipCuttingHistoryEvent>().Publish(args);
            return args.Handled;
        }

        private bool CanRedoClipCutting()
        {
            return !IsEditing;
        }

        private bool RedoClipCutting()
        {
            // False marks a redo request on the same event as undo.
            var args = new HistoryEventArgs(false);
            _eventManager.GetEvent<ClipCuttingHistoryEvent>().Publish(args);
            return args.Handled;
        }

        /// <summary>
        /// Places a new shot chart in MinorGridSize units: margin 3, top margin 2, size 17x16, gap
        /// 1. If any shape's location is above and left of point (21, 19) units, x is the rightmost
        /// right edge among shapes above that row plus the gap; otherwise x is the margin. Example
        /// with a grid of 10: an empty canvas gives center (115, 100); a shape at (30, 20) with
        /// width 170 gives x 210 and center (295, 100).
        /// </summary>
        private void DoInsertShotChart(ShotChartCourt court)
        {
            NewShapeType = ShapeType.ShotChart;
            NewCourtType = court;

            ResetSelection();

            int margin = 3 * MinorGridSize;
            int topMargin = 2 * MinorGridSize;
            int sz = 17 * MinorGridSize;
            int szshort = 16 * MinorGridSize;
            int gap = 1 * MinorGridSize;

            var searchTopLeft = new SKPoint(margin + sz + gap, topMargin + szshort + gap);
            float x = Shapes.Any(s => s.Location.X < searchTopLeft.X && s.Location.Y < searchTopLeft.Y) ?
                Shapes.Where(s => s.Location.Y < searchTopLeft.Y).Max(s => s.Location.X + s.Size.Width) + gap : margin;
            int y = topMargin;

            var shape = CreateNewShape(ShapeType.ShotChart);
            shape.Size = new SKSize(sz, szshort);
            var location = new SKPoint(x + sz / 2f, y + szshort / 2f);
            CreateNewShapeAtLocation(ShapeType.ShotChart, location);

            // Zooms out only as far as needed to show the new shape, which is now the selection.
            this.ZoomOutToFit(SelectedShapes.ToArray());
        }

        private async Task DoInsertImage()
        {
            NewShapeType = ShapeType.Image;
            ResetSelection();

            var path = await PlatformDialogService.BrowseFile(null);

            // A cancelled dialog clears the tool so the canvas is not left in image-drawing mode.
            if (path == null)
            {
                NewShapeType = default;
                return;
            }

            await CreateImageShapeAsync(path);
        }

        protected override async Task DoPasteCurrentShapeAsync()
        {
            try
            {
                // An image on the clipboard takes priority over pasting copied shapes; an empty
                // image falls through to the base paste.
                if (_clipboardProvider is not null && _fileSystemHelper is not null && await _clipboardProvider.HasClipboardImage())
                {
                    var imageData = await _clipboardProvider.GetClipboardImage();

                    if (imageData is { Length: > 0 })
                    {
                        // The image is written as a randomly named .png under the temp folder so
                        // the image shape can refer to it by path.
                        var tempDir = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "ImageCache");
                        _fileSystemHelper.DirectoryEnsureExists(tempDir);

                        var tempFile = System.IO.Path.Combine(tempDir, System.IO.Path.GetRandomFileName() + ".png");
                        await _fileSystemHelper.WriteAllBytesAsync(tempFile, imageData);

                        await CreateImageShapeAsync(tempFile);
                        return;
                    }
                }

                await base.DoPasteCurrentShapeAsync();
            }
            catch (Exception ex)
            {
                Log.Warning(ex, "Unable to paste content from clipboard");
            }
        }

        public bool CanAcceptImageFileDrop(IReadOnlyList<string> fileNames)
        {
            // Accepts exactly one image file; dropping two files returns false even if both are
            // images.
            return IsEditing && !IsReadOnly && HasTaggingPermission &&
                   fileNames is { Count: 1 } && _fileSystemHelper.IsImageFile(fileNames[0]);
        }

        public Task AcceptImageFileDrop(string fileName, SKPoint location)
        {
            // Checks again here, because a drop can be delivered without a prior
            // CanAcceptImageFileDrop call.
            if (!CanAcceptImageFileDrop([fileName]))
            {
                return Task.CompletedTask;
            }

            return CreateImageShapeAsync(fileName, AdjustLocationWithScaleAndOffset(location));
        }

        /// <summary>
        /// Runs inside one history transaction, so creating the shape and setting its image undo as
        /// a single step. It uses the same placement rule as DoInsertShotChart unless a drop
        /// location is given. The work is synchronous, and the returned task is already complete.
        /// </summary>
        private Task CreateImageShapeAsync(string path, SKPoint? dropLocation = default)
        {
            using (HistoryActionsRecorder.BeginTransaction())
            {
                var previousType = NewShapeType;
                NewShapeType = ShapeType.Image;

                ResetSelection();

                int margin = 3 * MinorGridSize;
                int topMargin = 2 * MinorGridSize;
                int sz = 17 * MinorGridSize;
                int szshort = 16 * MinorGridSize;
                int gap = 1 * MinorGridSize;

                var searchTopLeft = new SKPoint(margin + sz + gap, topMargin + szshort + gap);
                float x = Shapes.Any(s => s.Location.X < searchTopLeft.X && s.Location.Y < searchTopLeft.Y) 
                    ? Shapes.Where(s => s.Location.Y < searchTopLeft.Y).Max(s => s.Location.X + s.Size.Width) + gap 
                    : margin;
                int y = topMargin;

                var shape = CreateNewShape(ShapeType.Image);
                shape.Size = new SKSize(sz, szshort);
                var location = dropLocation ?? new SKPoint(x + sz / 2f, y + szshort / 2f);
                CreateNewShapeAtLocation(ShapeType.Image, location);

                ShapeInvalidateVisual();

                // Compression is decided from the file path before the path is assigned to the
                // selected shape's image configuration.
                ImageConfiguration.CompressImage = ShouldCompress(path);
                ImageConfiguration.ImagePath.Value = path;
                ImageConfiguration.VerticalAlignment.Value = VerticalAlignment.Top;
                ImageConfiguration.Alignment.Value = Alignment.Start;

                this.ZoomOutToFit(SelectedShapes.ToArray());
                // A drop restores the tool that was active before; dialog and paste inserts leave
                // no tool selected.
                NewShapeType = dropLocation is not null ? previousType : default;
                return Task.CompletedTask;
            }
        }

        /// <summary>
        /// Hides the base property and makes its setter private, so only this class can change it.
        /// </summary>
        public new bool IsCreateLinksEnabled
        {
            get => base.IsCreateLinksEnabled;
            private set => base.IsCreateLinksEnabled = value;
        }

        protected override IShapeAppearanceData CreateShapeAppearanceData()
        {
            return new TaggingCanvasShapeAppearanceData();
        }

        /// <summary>
        /// A docked canvas gets a fully opaque background.
        /// </summary>
        protected override byte BackgroundAlpha => IsDocked ? (byte)255 : base.BackgroundAlpha;

        /// <summary>
        /// Offered only while editing and when the adapter factory reports a supported sport.
        /// </summary>
        public bool IsShotChartAvailable => IsEditing && _shotChartAdapterFactory.GetSport() != ShotChartSport.Unsupported;
        /// <summary>
        /// Disabled as soon as the canvas holds any shot chart, so the command adds at most one.
        /// </summary>
        public bool IsShotChartEnabled => IsEditing && !Shapes.Any(s => s is ShotChartShape);
    }
}
