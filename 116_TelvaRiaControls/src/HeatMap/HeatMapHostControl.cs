/*
 * Collects heat map layers from its logical descendants and gives each layer this control as its
 * host. When attached to the visual tree, it runs a two-stage UI setup across the layers. It keeps
 * two coordinate spaces: a logical rectangle in heat map units and an element rectangle in pixels.
 * Points convert through rounded ratios and lengths through PixelsPerUnit. The default position
 * grid is built lazily from these values, so they must be set before PossitionGrid is first read.
 * Pointer events go to the UI layers that opt in, in reverse of discovery order, with a bounds
 * test unless this host holds the capture.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.LogicalTree;
using Avalonia.Media;
using Avalonia.VisualTree;
using TelvaRia.Controls.HeatMap.Contracts;
using Pelberia.Controls.HeatMap.Contracts;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace TelvaRia.Controls.HeatMap
{
    public class HeatMapHostControl : UserControl, IHeatMapHost
    {
        private Rect _elementRect;
        private HeatMapUnit _heatmapUnit;

        private double _pixelPerUnit;
        private HeatMapPossitionGrid _possitionGrid;
        private Panel? _rootCanvas;
        private Panel? _itemsHost;

        /// <summary>
        /// Layers in the order they were first found. UpdateLayers only appends to this list and
        /// never removes a layer.
        /// </summary>
        private List<IHeatMapLayer> _layers = new();
        private Thickness _CellsPadding;
        private Size _size;

        /// <summary>
        /// Defaults to true. PrepareContainerForItemOverride reads it to decide whether a container
        /// whose size plus margins differs from Size gets a ScaleTransform.
        /// </summary>
        public static readonly AttachedProperty<bool> ScaleToParentProperty = AvaloniaProperty.RegisterAttached<HeatMapHostControl, AvaloniaObject, bool>(
            "ScaleToParent", true);

        static HeatMapHostControl()
        {
            HorizontalAlignmentProperty.OverrideDefaultValue<HeatMapHostControl>(HorizontalAlignment.Left);
            VerticalAlignmentProperty.OverrideDefaultValue<HeatMapHostControl>(VerticalAlignment.Top);
            HorizontalContentAlignmentProperty.OverrideDefaultValue<HeatMapHostControl>(HorizontalAlignment.Left);
            VerticalContentAlignmentProperty.OverrideDefaultValue<HeatMapHostControl>(VerticalAlignment.Top);
        }

        public HeatMapHostControl()
        {
            InitializeComponent();
            HeatMapUnit = HeatMapUnit.Meter;
            HeatMapUnitPrecision = 3;
            UnitsPerCell = 1;
            // Layer discovery waits until the control joins the visual tree. The handler runs
            // again on every re-attach, and UpdateLayers skips layers already listed, so repeats
            // add no duplicates.
            AttachedToVisualTree += HeatMapHostControl_Loaded;
        }

        private void InitializeComponent()
        {
        }

        protected string RootPanelName { get; set; } = "root";

        protected virtual void Initialize()
        {
            UpdateLayers();
        }

        private void UpdateLayers()
        {
            // Searches the whole logical subtree, not only direct children, so nested layers are
            // picked up too.
            var logicalDescendants = this.GetLogicalDescendants().OfType<IHeatMapLayer>();

            foreach (var logicalDescendant in logicalDescendants)
            {
                if (!_layers.Contains(logicalDescendant))
                {
                    _layers.Add(logicalDescendant);
                }
            }
        }

        protected Panel? RootPanel
        {
            // Caches the named panel once found. A failed lookup leaves null, which ??= does not
            // keep, so the next read searches again.
            get { return _rootCanvas ??= this.FindControl<Panel>(RootPanelName); }
        }

        private void HeatMapHostControl_Loaded(object? sender, EventArgs e)
        {
            UpdateLayers();
            // RootPanel is passed as the sender. When it is null, _itemsHost keeps its old value
            // and no background binding is made, but layers still receive Host and both setup
            // stages.
            Canvas_Loaded(RootPanel, e);
        }

        private void Canvas_Loaded(object? sender, EventArgs e)
        {
            if (sender is Panel panel)
            {
                _itemsHost = panel;
            }

            foreach (var layer in AllLayers)
            {
                layer.Host = this;
            }

            (sender as Panel)?.Bind(Panel.BackgroundProperty, new Binding("Background") { Source = this });
            // Every layer finishes PrepareInitializeUI before any layer starts InitializeUI, so
            // the second stage can rely on the first stage being complete for all layers.
            PrepareInitializeUI();
            InitializeUI();
        }

        protected IEnumerable<Control> Children => RootPanel?.Children ?? Enumerable.Empty<Control>();

        public IEnumerable<IHeatMapLayer> AllLayers => _layers;

        private IEnumerable<IHeatMapLayerUI> AllUILayers => AllLayers.OfType<IHeatMapLayerUI>();

        public IEnumerable Items => Children;

        public Rect ElementRect
        {
            get
            {
                // A rect left at its default, whether never set or set to default, is rebuilt at
                // the origin from Size and cached. A later Size change does not resize an already
                // cached rect.
                if (_elementRect == default(Rect))
                {
                    _elementRect = new Rect(new Point(0, 0), Size);
                }

                return _elementRect;
            }
            set { _elementRect = value; }
        }

        public HeatMapUnit HeatMapUnit
        {
            get { return _heatmapUnit; }
            set
            {
                _heatmapUnit = value;
            }
        }

        public virtual HeatMapShapeType ShapeType { get; }
        public int HeatMapUnitPrecision { get; set; }
        public LogicalRect LogicalRect { get; set; }

        public double PixelsPerUnit
        {
            get { return _pixelPerUnit; }
            set
            {
                _pixelPerUnit = value;
            }
        }

        public HeatMapPossitionGrid PossitionGrid
        {
            get
            {
                // Built on first read from the current UnitsPerCell, PixelsPerUnit and
                // ElementRect. Later changes to those values do not rebuild the grid unless it is
                // replaced through the setter.
                _possitionGrid ??= CreateDefaultPossitionGrid();

                return _possitionGrid;
            }
            set { _possitionGrid = value; }
        }

        public double UnitsPerCell { get; set; }

        public Thickness CellsPadding
        {
            get { return _CellsPadding; }
            set { _CellsPadding = value; }
        }

        public Size Size
        {
            get { return _size; }
            set
            {
                _size = value;
            }
        }

        public IHeatMapLayer? GetLayerByName(string name)
        {
            return AllLayers.FirstOrDefault(l => l.Name == name);
        }

        #region public methods

        public void PrepareInitializeUI()
        {
            foreach (var layer in AllLayers)
            {
                layer.PrepareInitializeUI();
            }
        }

        public void InitializeUI()
        {
            foreach (var layer in AllLayers)
            {
                layer.InitializeUI();
            }
        }

        /// <summary>
        /// Maps a logical point to whole pixels. For example, with LogicalRect X 0 and Width 10,
        /// ElementRect X 0 and Width 200, a logical X of 2.5 gives ratio 0.25 and then 50 px. The Y
        /// ratio goes through LogicalRect.GetHeightDiffFromY, so the vertical direction is set by
        /// LogicalRect.
        /// </summary>
        public Point LogicalToElementPoint(Point logicalPoint)
        {
            var elementPoint = default(Point);

            double widthRatio =
                RoundCoordinateRatio(
                    (logicalPoint.X - LogicalRect.X) / LogicalRect.Width);
            double heightRatio =
                RoundCoordinateRatio(
                    LogicalRect.GetHeightDiffFromY(logicalPoint.Y) / LogicalRect.Height);

            elementPoint = elementPoint.WithX(Math.Round(ElementRect.X + ElementRect.Width * widthRatio, 0));
            elementPoint = elementPoint.WithY(Math.Round(ElementRect.Y + ElementRect.Height * heightRatio, 0));

            return elementPoint;
        }

        /// <summary>
        /// The inverse of LogicalToElementPoint. Ratios are rounded to 5 decimals and results to
        /// HeatMapUnitPrecision decimals. Y is rebuilt through LogicalRect.AddHeightToY. A
        /// zero-sized ElementRect gives infinite or NaN ratios.
        /// </summary>
        public Point ElementToLogicalPoint(Point elementPoint)
        {
            var logicaPoint = default(Point);

            double widthRatio = RoundCoordinateRatio((elementPoint.X - ElementRect.X) / ElementRect.Width);
            double heightRatio = RoundCoordinateRatio((elementPoint.Y - ElementRect.Y) / ElementRect.Height);

            logicaPoint = logicaPoint.WithX(Math.Round(LogicalRect.X + (LogicalRect.Width * widthRatio),
                HeatMapUnitPrecision));
            logicaPoint =
                logicaPoint.WithY(Math.Round(LogicalRect.AddHeightToY(LogicalRect.Height * heightRatio),
                    HeatMapUnitPrecision));

            return logicaPoint;
        }

        public double LogicalToElementValue(double value)
        {
            // For example, with PixelsPerUnit 20, a value of 1.5 units becomes 30 px, rounded to a
            // whole pixel.
            return Math.Round(value * PixelsPerUnit, 0);
        }

        public double ElementToLogicalValue(double pixels)
        {
            // For example, 45 px at 20 PixelsPerUnit gives 2.25, rounded to HeatMapUnitPrecision
            // decimals.
            return Math.Round(pixels / PixelsPerUnit, HeatMapUnitPrecision);
        }

        #endregion public methods

        protected void PrepareContainerForItemOverride(AvaloniaObject element, object item)
        {
            if (element is IHeatMapLayer)
            {
                (element as IHeatMapLayer).Host = this;
            }

            var control = (element as Control);

            // Only a container with both Width and Height unset is stretched to fill Size minus
            // its margins. A container with just one dimension set keeps it as is.
            if (double.IsNaN(control.Width) && double.IsNaN(control.Height))
            {
                control.Width = (Size.Width - (control.Margin.Left + control.Margin.Right));
                control.Height = (Size.Height - (control.Margin.Top + control.Margin.Bottom));
            }

            if (control.Width > 0 && control.Height > 0)
            {
                if (control.Width + control.Margin.Left + control.Margin.Right != Size.Width ||
                    control.Height + control.Margin.Top + control.Margin.Bottom != Size.Height)
                {
                    // For example, with Size 400x300, zero margins and a 200x150 control, ScaleX
                    // and ScaleY are both 2. Scales are rounded to 3 decimals, and any existing
                    // RenderTransform is replaced.
                    if (GetScaleToParent(control) == true)
                    {
                        ScaleTransform layerScaleTransform = new ScaleTransform();
                        layerScaleTransform.ScaleX = Math.Round((Size.Width -
                                                                 (control.Margin.Left + control.Margin.Right)) /
                                                                control.Width, 3);
                        layerScaleTransform.ScaleY = Math.Round((Size.Height -
                                                                 (control.Margin.Top + control.Margin.Bottom)) /
                                                                control.Height, 3);
                        control.RenderTransform = layerScaleTransform;
                    }
                }
            }
        }

        private HeatMapPossitionGrid CreateDefaultPossitionGrid()
        {
            // For example, with UnitsPerCell 1 and PixelsPerUnit 20, cells are 20 px, and a
            // 400x300 ElementRect gives 15 rows and 20 columns. The integer division needs a cell
            // length of at least one pixel.
            var cellLength = (int)Math.Round(LogicalToElementValue(UnitsPerCell), 0);

            var rowCount = (int)ElementRect.Height / cellLength;
            var colCount = (int)ElementRect.Width / cellLength;

            var grid = new HeatMapPossitionGrid(this, ElementRect, rowCount, colCount, CellsPadding);

            return grid;
        }

        private double RoundCoordinateRatio(double input)
        {
            return Math.Round(input, 5);
        }

        public static bool GetScaleToParent(AvaloniaObject obj)
        {
            return obj.GetValue<bool>(ScaleToParentProperty);
        }

        public static void SetScaleToParent(AvaloniaObject obj, bool value)
        {
            obj.SetValue(ScaleToParentProperty, value);
        }

        protected override void OnPointerEntered(PointerEventArgs e)
        {
            base.OnPointerEntered(e);
        }

        protected override void OnPointerMoved(PointerEventArgs e)
        {
            base.OnPointerMoved(e);

            // Set when any layer asks for capture. Capture is taken only if no layer marked the
            // event handled and the pointer is free or captured by the event source.
            var capture = false;
            HandlePointerEventForEach(e, (IHeatMapLayerUI l) =>
            {
                l.HandlePointerMoved(this, e, out bool layerCapture);
                capture |= layerCapture;
            }, checkforPositionInBounds: true);

            if (!e.Handled && capture)
            {
                if (e.Pointer.Captured == e.Source || e.Pointer.Captured == null)
                {
                    e.Pointer.Capture(this);
                }
            }
        }

        protected override void OnPointerExited(PointerEventArgs e)
        {
            base.OnPointerExited(e);
            HandlePointerEventForEach(e, (IHeatMapLayerUI l) => l.HandlePointerLeave(this, e));
        }

        protected override void OnPointerReleased(PointerReleasedEventArgs e)
        {
            base.OnPointerReleased(e);
            HandlePointerEventForEach(e, (IHeatMapLayerUI l) => l.HandlePointerReleased(this, e),
                checkforPositionInBounds: true);

            // Releases a capture taken in OnPointerMoved, so later moves are again bounds-tested
            // per layer.
            if (e.Pointer.Captured == this)
            {
                e.Pointer.Capture(null);
            }
        }

        protected override void OnPointerCaptureLost(PointerCaptureLostEventArgs e)
        {
            base.OnPointerCaptureLost(e);
        }

        protected override void OnPointerPressed(PointerPressedEventArgs e)
        {
            base.OnPointerPressed(e);
            HandlePointerEventForEach(e, (IHeatMapLayerUI l) => l.HandlePointerPressed(this, e),
                checkforPositionInBounds: true);
        }

        private void HandlePointerEventForEach(PointerEventArgs e, Action<IHeatMapLayerUI> action,
            bool checkforPositionInBounds = false)
        {
            // Handled is checked once before the loop, so a layer that marks the event handled
            // does not stop later layers from receiving it.
            if (!e.Handled)
            {
                var hasCapture = e.Pointer.Captured == this;

                // Only UI layers with HandleMouseEvents set take part, visited from the last
                // discovered to the first.
                foreach (var layer in AllUILayers.Where(l => l.HandleMouseEvents).Reverse())
                {
                    if (checkforPositionInBounds && !hasCapture)
                    {
                        var control = (Control)layer;

                        // The bounds test uses the pointer position in the layer's own
                        // coordinates. It is skipped while this host holds the capture, so a drag
                        // keeps reaching layers after the pointer leaves them.
                        if (!new Rect(control.Bounds.Size).Contains(e.GetPosition(control)))
                        {
                            continue;
                        }
                    }

                    action(layer);
                }
            }
        }
    }
}
