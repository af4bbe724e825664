/*
 * Lays out data items on a Canvas inside an Avalonia ItemsControl and lets the user select grid
 * cells with the pointer. Each item's logical position is mapped to element coordinates through
 * the host. The containing cell of the host's or the layer's position grid is found, and a
 * closest-cell search with a filter chooses where the item goes. A host forwards pointer events
 * through IHeatMapLayerUI; these drive hover flags, a drag rectangle that selects cells, click and
 * shift-range selection, and the LayerMouseClick and LayerMouseMove events. Children added before
 * the items panel exists are buffered, and every IHeatMapLayerItem on the panel is mirrored into
 * LayerItems. PrepareInitializeUI sizes the layer and attaches the panel before InitializeUI
 * positions the realized containers.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Reactive.Linq;
using Avalonia;
using Avalonia.Collections;
using Avalonia.Controls;
using Avalonia.Controls.Generators;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Shapes;
using Avalonia.Controls.Templates;
using Avalonia.Input;
using Avalonia.LogicalTree;
using Avalonia.Media;
using ReactiveUI;
using AvaloniaShapes = Avalonia.Controls.Shapes;
using Path = Avalonia.Controls.Shapes.Path;
using AvaloniaPoint = Avalonia.Point;
using AvaloniaRect = Avalonia.Rect;
using Avalonia.Layout;
using Avalonia.Interactivity;
using Pelberia.Common;
using Pelberia.Controls;
using ContentControl = Avalonia.Controls.ContentControl;
using Pelberia.Controls.HeatMap.Contracts;
using TelvaRia.Controls.HeatMap.Metadata;
using TelvaRia.Controls.HeatMap.Contracts;
using Avalonia.Data;

namespace TelvaRia.Controls.HeatMap
{

    /// <summary>
    /// Heat map layer control for displaying items using logical positioning on a surface.
    /// </summary>
    public class HeatMapLayerControl : ItemsControl, IHeatMapLayer, Contracts.IHeatMapLayerUI
    {
        /// <summary>
        /// Flags a HeatMapLayerItem once its Item*Binding bindings are applied, so a container that
        /// is prepared again is not bound a second time.
        /// </summary>
        private static AttachedProperty<bool> BindingsInitializedProperty =
            AvaloniaProperty.RegisterAttached<HeatMapLayerControl, HeatMapLayerItem, bool>("BindingsInitializedProperty");

        /// <summary>
        /// Set on each handled left-button release. ItemsCollectionChanged rebuilds it from the
        /// stored pointer event whenever the items change.
        /// </summary>
        public static readonly StyledProperty<MouseInfoHeatMapLayer> MouseClickInfoProperty =
            AvaloniaProperty.Register<HeatMapLayerControl, MouseInfoHeatMapLayer>(nameof(MouseClickInfo));

        /// <summary>
        /// Replaced on every handled pointer move with a fresh info for the current point and cell.
        /// </summary>
        public static readonly StyledProperty<MouseInfoHeatMapLayer> MouseMoveInfoProperty =
            AvaloniaProperty.Register<HeatMapLayerControl, MouseInfoHeatMapLayer>(nameof(MouseMoveInfo));


        /// <summary>
        /// Changing it repositions every layer item. True snaps each item to its cell's top-left
        /// corner; false centres a cell-sized control on the item's original element position.
        /// </summary>
        public static readonly StyledProperty<bool> NormalizeObjectPositionsProperty =
            AvaloniaProperty.Register<HeatMapLayerControl, bool>(nameof(NormalizeObjectPositions));

        /// <summary>
        /// Built with a null data context for each new drag rectangle. If it is unset or does not
        /// build a Control, CreateSelectionObject uses a dashed grey rectangle instead.
        /// </summary>
        public static readonly StyledProperty<IDataTemplate> SelectionObjectDataTemplateProperty =
            AvaloniaProperty.Register<HeatMapLayerControl, IDataTemplate>(nameof(SelectionObjectDataTemplate));

        /// <summary>
        /// When no value is set, the Host getter searches the logical ancestors and stores the
        /// first IHeatMapHost it finds.
        /// </summary>
        public static readonly StyledProperty<IHeatMapHost> HostProperty =
            AvaloniaProperty.Register<HeatMapLayerControl, IHeatMapHost>(nameof(Host));

        /// <summary>
        /// When false, a press starts no drag rectangle, and moves and releases leave cell and item
        /// selection alone.
        /// </summary>
        public static readonly DirectProperty<HeatMapLayerControl, bool> IsSelectionEnabledProperty =
            AvaloniaProperty.RegisterDirect<HeatMapLayerControl, bool>(
                nameof(IsSelectionEnabled),
                c => c.IsSelectionEnabled,
                (c, v) => c.IsSelectionEnabled = v);


        /// <summary>
        /// When non-empty, each ContentControl container has its Content bound to this path,
        /// resolved against the container's DataContext.
        /// </summary>
        public string HeatMapLayerItemContentPropertyPath { get; set; }

        /// <summary>
        /// Class handlers route property changes on any instance to the matching instance method.
        /// </summary>
        static HeatMapLayerControl()
        {
            NormalizeObjectPositionsProperty.Changed.AddClassHandler<HeatMapLayerControl>((s, e) => s.OnNormalizeObjectPositionsChanged());
            HostProperty.Changed.AddClassHandler<HeatMapLayerControl>((s, e) => s.OnHostChanged());
            IsVisibleProperty.Changed.AddClassHandler<HeatMapLayerControl>(
                (s, e) => s.OnIsVisibleChanged((bool)e.OldValue, (bool)e.NewValue));

            // The Canvas makes the Canvas.SetLeft and SetTop calls in positioning take effect. Its
            // transparent background lets the empty area take pointer hits.
            ItemsPanelProperty.OverrideDefaultValue<HeatMapLayerControl>(
                new FuncTemplate<Panel>(() => new Canvas { Background = Brushes.Transparent }));

            ClipToBoundsProperty.OverrideDefaultValue<HeatMapLayerControl>(false);

            // Pushes a new ItemTemplate onto the containers that are already realized.
            ItemTemplateProperty.Changed.AddClassHandler<HeatMapLayerControl>((c, e) => c.OnItemTemplateChanged());
        }

        private void OnItemTemplateChanged()
        {
            foreach (HeatMapLayerItem r in this.GetRealizedContainers().OfType<HeatMapLayerItem>())
            {
                r.ContentTemplate = ItemTemplate;
            }
        }

        public HeatMapLayerControl()
        {
            // ItemsCollectionChanged refreshes MouseClickInfo whenever the item list changes.
            ItemsView.CollectionChanged += ItemsCollectionChanged;
            // Zero means no per-cell limit in CellFindFilterPredicate.
            this.MaximumObjectsPerCell = 0;
            HorizontalAlignment = HorizontalAlignment.Stretch;
            VerticalAlignment = VerticalAlignment.Stretch;
            this.Background = new SolidColorBrush(Colors.Transparent);
            // Retries InitializeItemsPanel on each layout pass until ItemsPanelRoot exists.
            // TakeWhile tests its condition per event, so the first LayoutUpdated after the panel
            // is set ends the subscription.
            Observable.FromEventPattern(this, nameof(LayoutUpdated))
                .TakeWhile(v => _itemsPanel == null)
                .Subscribe(_ =>
                {
                    InitializeItemsPanel(null);
                });
        }


        /// <summary>
        /// Null until the template supplies ItemsPanelRoot; until then Children returns the
        /// _childrenTemp buffer.
        /// </summary>
        Panel _itemsPanel;


        /// <summary>
        /// Runs its work only once, since a set panel returns at once. It moves buffered children
        /// onto the panel, sizes the panel, seeds _layerItems and keeps _layerItems in step with
        /// later panel changes. The sender argument is not read.
        /// </summary>
        private void InitializeItemsPanel(object sender)
        {
            if (_itemsPanel != null)
            {
                return;
            }

            // Before the template is applied ItemsPanelRoot is null. The panel stays unset so a
            // later call can try again.
            if ((_itemsPanel = ItemsPanelRoot) == null)
            {
                return;
            }

            // Copies the layer size set by SetSize. This happens only on the first successful
            // call, so later SetSize calls do not resize the panel.
            _itemsPanel.Width = Width;
            _itemsPanel.Height = Height;
            foreach (var c in _childrenTemp)
            {
                _itemsPanel.Children.Add(c);
            }

            _childrenTemp.Clear();
            // From here Children returns the panel's children, so this picks up generated
            // containers and moved children. The callbacks below add and remove IHeatMapLayerItem
            // entries as the panel's children change.
            _layerItems.AddRange(Children.OfType<IHeatMapLayerItem>());
            Children.SubscribeForNotifyCollectionChanges(
                (ind, added) =>
                {
                    foreach (var c in added.OfType<IHeatMapLayerItem>())
                    {
                        _layerItems.Add(c);
                    }
                },
                (ind, removed) =>
                {
                    foreach (var c in removed.OfType<IHeatMapLayerItem>())
                    {
                        _layerItems.Remove(c);
                    }
                });
        }

        /// <summary>
        /// Holds overlay and selection controls added through Children before the panel exists;
        /// InitializeItemsPanel moves them onto the panel.
        /// </summary>
        private List<Control> _childrenTemp = new List<Control>();

        /// <summary>
        /// Every internal add or remove of the grid overlay or selection rectangles goes through
        /// this, so callers need not know whether the panel exists yet.
        /// </summary>
        protected IList<Control> Children =>
            _itemsPanel == null ?
                _childrenTemp
                :
                _itemsPanel.Children;


        /// <summary>
        /// Detaches the container from its cell before release. The virtual overload then receives
        /// the container's DataContext as the item.
        /// </summary>
        protected override void ClearContainerForItemOverride(Control c)
        {
            {
                if (c is IHeatMapLayerItem)
                {
                    (c as IHeatMapLayerItem).Cell = null;
                }
            }
            base.ClearContainerForItemOverride(c);
            ClearContainerForItemOverrideInternal(c, c.DataContext);
        }


        /// <summary>
        /// Builds a new Binding from the source's path, mode, converter, converter parameter,
        /// fallback value and element name; no other setting is copied.
        /// </summary>
        protected Avalonia.Data.Binding CloneBinding(Avalonia.Data.Binding pb)
        {
            var nb = new Avalonia.Data.Binding(pb.Path, BindingMode.Default);
            nb.Mode = pb.Mode;
            nb.Converter = pb.Converter;
            nb.ConverterParameter = pb.ConverterParameter;
            nb.FallbackValue = pb.FallbackValue;
            nb.ElementName = pb.ElementName;

            return nb;

        }

        /// <summary>
        /// Ensures the panel exists, then applies each configured item binding to the container
        /// once. The bindings resolve against the container's DataContext, which
        /// PrepareContainerForItemOverride sets to the data item.
        /// </summary>
        protected virtual void PrepareHeatMapLayerItemContainer(HeatMapLayerItem hmli)
        {
            if (_itemsPanel == null)
                InitializeItemsPanel(this);
            if (hmli.GetValue(BindingsInitializedProperty))
            {
                return;
            }
            hmli.SetValue(BindingsInitializedProperty, true, BindingPriority.LocalValue);
            // Each binding is optional. The position binding feeds OriginalLogicalPosition, which
            // PossitionLayerObject reads, so it has to be applied before positioning.
            if (ItemPossitionBinding != null)
            {
                hmli.Bind(HeatMapLayerItem.OriginalLogicalPositionProperty, ItemPossitionBinding);
            }
            if (ItemCellTypeBinding != null)
            {
                hmli.Bind(HeatMapLayerItem.ItemCellTypeProperty, ItemCellTypeBinding);
            }
            if (ItemCellGroupBinding != null)
            {
                hmli.Bind(HeatMapLayerItem.ItemCellGroupProperty, ItemCellGroupBinding);
            }
            if (ItemIsSelectedBinding != null)
            {
                // Selection state is bound through ListBoxItem's IsSelected property.
                hmli.Bind(ListBoxItem.IsSelectedProperty, ItemIsSelectedBinding);
            }
            if (ItemIsVisibleBinding != null)
            {
                hmli.Bind(Avalonia.Visual.IsVisibleProperty, ItemIsVisibleBinding);
            }
        }



        /// <summary>
        /// Recomputes the last click info from its original pointer event, so the cells it reports
        /// match the grid after the item change.
        /// </summary>
        protected virtual void ItemsCollectionChanged(object sender,
            NotifyCollectionChangedEventArgs e)
        {


            if (MouseClickInfo != null)
            {
                MouseClickInfo = CreateMouseInfo(MouseClickInfo.OriginalMouseEvent);
            }


        }


        public event EventHandler<MouseEventHeatMapLayer> LayerMouseClick;

        public event EventHandler<MouseEventHeatMapLayer> LayerMouseMove;



        /// <summary>
        /// Zero or less means no limit. Otherwise a cell accepts an item only while it holds fewer
        /// of this layer's items than this value, or if it already holds that item.
        /// </summary>
        public int MaximumObjectsPerCell { get; set; }


        bool _drawPossitionGrid;

        public bool DrawPossitionGrid
        {
            get
            {
                return _drawPossitionGrid;
            }
            set
            {
                // Redraws only on a real change; setting it false clears the overlay's lines and
                // labels.
                if (_drawPossitionGrid != value)
                {
                    _drawPossitionGrid = value;
                    DrawPossitionGridUI();
                }
            }
        }

        bool _handleMouseEvents;

        /// <summary>
        /// Gates all four IHeatMapLayerUI pointer handlers; it starts false, so hover and selection
        /// stay off until it is enabled.
        /// </summary>
        public bool HandleMouseEvents
        {
            get { return _handleMouseEvents; }
            set
            {
                if (_handleMouseEvents != value)
                {
                    _handleMouseEvents = value;
                    InitializeHandleMouseEvents();
                }
            }
        }

        private void InitializeHandleMouseEvents()
        {
        }

        /// <summary>
        /// Acts only on a left-button release that no other handler has marked handled.
        /// </summary>
        void Contracts.IHeatMapLayerUI.HandlePointerReleased(object s, PointerReleasedEventArgs e)
        {
            if (!e.Handled && HandleMouseEvents && e.InitialPressMouseButton == MouseButton.Left)
            {
                Layer_MouseLeftButtonUp(s, e);
            }
        }

        void Contracts.IHeatMapLayerUI.HandlePointerLeave(object s, PointerEventArgs e)
        {
            if (!e.Handled && HandleMouseEvents)
            {
                Layer_MouseLeave(s, e);
            }

        }

        /// <summary>
        /// capture is true only after a move in which the drag rectangle has positive width and
        /// height and the left button is still pressed; otherwise it stays false.
        /// </summary>
        void Contracts.IHeatMapLayerUI.HandlePointerMoved(object s, PointerEventArgs e, out bool capture)
        {
            capture = false;
            if (!e.Handled && HandleMouseEvents)
            {
                Layer_MouseMove(s, e);
                if (_selectionRect.Width > 0 && _selectionRect.Height > 0 && e.GetCurrentPoint(this).Properties.IsLeftButtonPressed)
                {
                    capture = true;
                }
            }

        }

        /// <summary>
        /// Starts the drag or click logic only for unhandled presses that have the left button
        /// down.
        /// </summary>
        void Contracts.IHeatMapLayerUI.HandlePointerPressed(object sender, PointerPressedEventArgs e)
        {
            if (!e.Handled && HandleMouseEvents && e.GetCurrentPoint(this).Properties.IsLeftButtonPressed)
            {
                Layer_MouseLeftButtonDown(sender, e);
            }
        }

        /// <summary>
        /// Info from the latest press; it anchors the drag rectangle. The press before it is kept
        /// in the next field as the anchor for shift-click range selection.
        /// </summary>
        private MouseInfoHeatMapLayer _mouseInfoLeftButtonDown;

        private MouseInfoHeatMapLayer _previousMouseInfoLeftButtonDown;

        /// <summary>
        /// When no value is set, the getter searches the logical ancestors and stores the match
        /// through the setter, which raises the HostProperty change. The result is null if no
        /// ancestor implements IHeatMapHost.
        /// </summary>
        public IHeatMapHost Host
        {
            get
            {
                var result = GetValue(HostProperty);
                if (result == null)
                {
                    result = Enumerable.OfType<IHeatMapHost>(this.GetLogicalAncestors()).FirstOrDefault();
                    if (result != null)
                    {
                        Host = result;
                    }
                }
                return result;
            }
            set
            {
                SetValue(HostProperty, value);
            }
        }

        protected virtual void OnHostChanged()
        {

        }

        /// <summary>
        /// Set after a shift-click range so the next shift-click does not extend from the same
        /// anchor again; cleared by any ordinary click on a cell.
        /// </summary>
        bool _skipPreviousMouseInfoLeftButtonDown = false;

        bool _isSelectionEnabled;

        public bool IsSelectionEnabled
        {
            get { return _isSelectionEnabled; }
            set { SetAndRaise(IsSelectionEnabledProperty, ref _isSelectionEnabled, value); }
        }

        protected virtual void OnIsVisibleChanged(bool oldValue, bool newValue)
        {

        }



        /// <summary>
        /// Mirror of the panel children that implement IHeatMapLayerItem, kept current by the
        /// callbacks registered in InitializeItemsPanel.
        /// </summary>
        private ReactiveUI.ReactiveList<IHeatMapLayerItem> _layerItems = new ReactiveUI.ReactiveList<IHeatMapLayerItem>();


        public IEnumerable<IHeatMapLayerItem> LayerItems
        {
            get
            {
                return _layerItems;
            }
        }

        /// <summary>
        /// True from a selection-enabled press until the next release; moves resize the drag
        /// rectangle only while it is set.
        /// </summary>
        private bool _mouseSelection;

        public MouseInfoHeatMapLayer MouseClickInfo
        {
            get { return GetValue(MouseClickInfoProperty); }
            set { SetValue(MouseClickInfoProperty, value); }
        }


        public MouseInfoHeatMapLayer MouseMoveInfo
        {
            get { return GetValue(MouseMoveInfoProperty); }
            set
            {

                SetValue(MouseMoveInfoProperty, value);
            }
        }



        public bool NormalizeObjectPositions
        {
            get { return GetValue(NormalizeObjectPositionsProperty); }
            set { SetValue(NormalizeObjectPositionsProperty, value); }
        }

        private Grid possitionGridUI;

        private HeatMapPossitionGrid _possitionGrid;


        /// <summary>
        /// A grid assigned to this layer takes precedence; otherwise the host's grid is used.
        /// </summary>
        public HeatMapPossitionGrid PossitionGrid
        {
            get
            {
                return _possitionGrid ?? Host.PossitionGrid;
            }
            set
            {
                _possitionGrid = value;
            }
        }

        public Avalonia.Controls.Templates.IDataTemplate SelectionObjectDataTemplate
        {
            get { return GetValue(SelectionObjectDataTemplateProperty); }
            set { SetValue(SelectionObjectDataTemplateProperty, value); }
        }

        /// <summary>
        /// Maps the logical point to element coordinates through the host, then returns the grid
        /// cell containing that point.
        /// </summary>
        public HeatMapPossitionGridCell GetCellForLogicalPoint(AvaloniaPoint logicalPoint)
        {
            AvaloniaPoint elementPoint = this.Host.LogicalToElementPoint(logicalPoint);
            return PossitionGrid.GetCellForPoint(elementPoint);
        }

        /// <summary>
        /// Maps the point the same way, then leaves the search and the filtering by caller state
        /// and predicate to the grid.
        /// </summary>
        public HeatMapPossitionGridCell FindClosestCellForLogicalPoint<T>(AvaloniaPoint logicalPoint,
            T state,
            Func<HeatMapPossitionGridCell, int, T, bool> filterPredicate)
        {
            AvaloniaPoint elementPoint = this.Host.LogicalToElementPoint(logicalPoint);
            return PossitionGrid.FindClosestCellForPoint(elementPoint, state, filterPredicate);
        }

        /// <summary>
        /// SetSize must run first so InitializeItemsPanel copies the new Width and Height onto the
        /// panel on its first call.
        /// </summary>
        public virtual void PrepareInitializeUI()
        {
            SetSize();
            InitializeItemsPanel(this);

        }


        protected virtual void SetSize()
        {
            this.Width = Host.ElementRect.Width;
            this.Height = Host.ElementRect.Height;
        }

        /// <summary>
        /// Runs the cell metadata attached to an element, then walks down Panel children. A Shape
        /// gets a bitmap of itself, which every metadata entry receives; other elements get a null
        /// bitmap. Each entry's exceptions are caught so the rest still run, and the bitmap is
        /// disposed in the finally block.
        /// </summary>
        protected void ProcessMetadataOfElement(
            Control fe,
            int level = 0,
            int maxLevel = -1)
        {
            var metadata = CellsMetadataExtensions.GetCellsMetadataInternal(fe, false);
            if (metadata != null)
            {
                RawBitmapData rb = null;
                try
                {
                    if (fe is Shape)
                    {
                        rb = CellsMetadataBase.CreateBitmapForShape(this, fe as Avalonia.Controls.Shapes.Shape);
                        foreach (var m in metadata)
                        {
                            try
                            {
                                m.ProcessElement(this, rb, fe);
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                    else
                    {
                        foreach (var m in metadata)
                        {
                            try
                            {
                                m.ProcessElement(this, rb, fe);
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                }
                finally
                {
                    CellsMetadataBase.DisposeBitmap(rb);
                }
            }

            // With maxLevel 1, the root panel (level 0) processes its children at level 1. A panel
            // at level 1 fails 2 <= 1, so its own children are skipped.
            if (fe is Panel)
            {
                // maxLevel -1 means no depth limit. Recursive calls pass maxLevel on, so every
                // level honours a limit.
                if (maxLevel == -1 || level + 1 <= maxLevel)
                {
                    foreach (var child in (fe as Panel).Children.OfType<Control>())
                    {
                        ProcessMetadataOfElement(child, level + 1, maxLevel);
                    }
                }
            }
        }

        /// <summary>
        /// Draws the grid overlay if enabled, then re-places every realized container from its
        /// bound logical position. It is meant to follow PrepareInitializeUI.
        /// </summary>
        public virtual void InitializeUI()
        {
           
            if (DrawPossitionGrid)
            {
                DrawPossitionGridUI();
            }
            if (this.ItemsSource != null)
            {
                foreach (var item in
                    this.GetRealizedContainers()
                    .OfType<IHeatMapLayerItem>())
                {
                    PossitionLayerObject(item, item.DataItem);
                }
            }

        }
        /// <summary>
        /// An explicit zIndex wins. Otherwise the mouse-over test comes after the selection test,
        /// so an item that is both hovered and selected gets 250, a selected item 200, and any
        /// other item 100.
        /// </summary>
        public void SetZIndex(IHeatMapLayerItem item, int? zIndex = null)
        {
            int z = ZIndexDefault;
            if (zIndex == null)
            {
                if (item.IsSelected)
                {
                    z = ZIndexSelected;
                }
                if (item.IsMouseOver)
                {
                    z = ZIndexMouseOver;
                }
            }
            else
            {
                z = zIndex.Value;
            }
            (item as Control).ZIndex = z;
        }


        public const int ZIndexDefault = 100;

        public const int ZIndexMouseOver = 250;

        public const int ZIndexSelected = 200;



        protected virtual IDataTemplate GetDataTemplateForDataItem(object dataItem)
        {
            return ItemTemplate;
        }


        /// <summary>
        /// With col 3, ColWidth 20 and InnerRect.X 10, x is 70; the line runs from the inner rect's
        /// top to its bottom. The row argument is not used.
        /// </summary>
        private AvaloniaShapes.Shape CreateVerticalLine(int row, int col)
        {
            var x = col * PossitionGrid.ColWidth + PossitionGrid.InnerRect.X;
            return CreateLine(x, x, PossitionGrid.InnerRect.Y, PossitionGrid.InnerRect.Bottom);
        }

        /// <summary>
        /// With row 2, RowHeight 15 and InnerRect.Y 5, y is 35, and the line spans the inner rect's
        /// width.
        /// </summary>
        private AvaloniaShapes.Shape CreateHorisontalLine(int row, int col)
        {
            var y = row * PossitionGrid.RowHeight + PossitionGrid.InnerRect.Y;
            return CreateLine(PossitionGrid.InnerRect.X, PossitionGrid.InnerRect.Right, y, y);
        }

        /// <summary>
        /// Builds a single-segment open Path. The stroke defaults to dark grey, a 2-on 2-off dash
        /// pattern is used when dashed, and the default opacity is 0.7.
        /// </summary>
        private AvaloniaShapes.Shape CreateLine(double x1,
                                          double x2,
                                          double y1,
                                          double y2,
                                          bool dashed = true,
                                          Avalonia.Media.Brush strokeBrush = null,
                                          Avalonia.Media.Brush fillBrush = null,
                                          double opacity = 0.7)
        {
            if (strokeBrush == null)
            {
                strokeBrush = new SolidColorBrush(Colors.DarkGray);
            }
            var rh = new Path
            {
                Stroke = strokeBrush,
                StrokeThickness = 1,
                Fill = fillBrush,
                Opacity = opacity,
                StrokeDashArray = new AvaloniaList<double>()
            };
            if (dashed)
            {
                rh.StrokeDashArray.Add(2);
                rh.StrokeDashArray.Add(2);
            }
            var pg = new PathGeometry();
            var pf = new PathFigure
            {
                StartPoint = new AvaloniaPoint(x1, y1),
                IsClosed = false,
                IsFilled = false,
            };
            pf.Segments.Add(new LineSegment { Point = new AvaloniaPoint(x2, y2) });
            pg.Figures.Add(pf);
            rh.Data = pg;
            return rh;
        }

        /// <summary>
        /// With MaximumObjectsPerCell 2, an enabled cell already holding two of this layer's items
        /// rejects a third item but still accepts one of those two. If the item has a non-empty
        /// cell type, the cell's type must also match it.
        /// </summary>
        protected virtual bool CellFindFilterPredicate(HeatMapPossitionGridCell cell, object dataItem, IHeatMapLayerItem layerItem)
        {
            bool result = (cell.IsEnabled &&
                (cell.Items.Contains(layerItem) ||
                (MaximumObjectsPerCell <= 0 || cell.Items.Where(t => t.Layer == this).Count() < MaximumObjectsPerCell)));

            if (result && !string.IsNullOrEmpty(layerItem.ItemCellType))
            {
                result = layerItem.ItemCellType == cell.CellType;
            }

            return result;
		}

        /// <summary>
        /// testCell comes from the grid lookup with its extra flag set and may be null; cell falls
        /// back to the plain lookup. The result also carries the current selection rectangles and
        /// the cells each one has selected.
        /// </summary>
        private MouseInfoHeatMapLayer CreateMouseInfo(PointerEventArgs e)
        {
            AvaloniaPoint mousePoint = e.GetPosition(this);
            var testCell = PossitionGrid.GetCellForPoint(mousePoint, true);
            var cell = testCell ?? PossitionGrid.GetCellForPoint(mousePoint);
			return new MouseInfoHeatMapLayer(
                e,
                mousePoint,
                Host.ElementToLogicalPoint(mousePoint),
                cell,
                testCell,
                _selectionObjects,
                _selectionObjectsSelectedCells);
        }



        /// <summary>
        /// Re-places every item using the cells and element positions already stored; no cell
        /// search is rerun.
        /// </summary>
        private void OnNormalizeObjectPositionsChanged()
        {
            foreach (var item in this.LayerItems)
            {
                PossitionLayerObjectInternal(item);
            }
        }

        /// <summary>
        /// Builds or clears the debug overlay. It does nothing without a host; when disabled, it
        /// empties the overlay but leaves it on the panel.
        /// </summary>
        private void DrawPossitionGridUI()
        {
            if (Host == null)
            {
                return;
            }
            if (!DrawPossitionGrid)
            {
                if (possitionGridUI != null)
                {
                    possitionGridUI.Children.Clear();
                }
                return;
            }
            if (possitionGridUI == null)
            {
                possitionGridUI = new Grid();
                possitionGridUI.Margin = Margin;
                possitionGridUI.HorizontalAlignment = HorizontalAlignment.Stretch;
                possitionGridUI.VerticalAlignment = VerticalAlignment.Stretch;
                Children.Add(possitionGridUI);

            }
            // Each row and column pair adds one horizontal and one vertical line, so a grid of 3
            // rows and 4 columns adds 4 × 5 × 2 = 40 lines.
            for (int row = 0; row < PossitionGrid.Rows + 1; row++)
            {
                for (int col = 0; col < PossitionGrid.Cols + 1; col++)
                {

                    var horizontalLine = CreateHorisontalLine(row, col);
                    var verticalLine = CreateVerticalLine(row, col);
                    possitionGridUI.Children.Add(horizontalLine);
                    possitionGridUI.Children.Add(verticalLine);
                }
            }
            // Gap in pixels between a label's text and the edge or point it marks.
            double h = 2;

            var outerRect = this.Host.PossitionGrid.OuterRect;
            // The logical origin in element coordinates. If it lies exactly on an outer edge it
            // moves one pixel inward, so it passes the strict inside tests below. For example,
            // with outerRect.X 0 and center.X 0, center.X becomes 1, and the test 0 < 1 lets the
            // vertical axis be drawn.
            Avalonia.Point center = Host.LogicalToElementPoint(new Avalonia.Point(0, 0));

            if (center.X == outerRect.X)
            {
                center = center.WithX(center.X + 1);
            }
            else if (center.X == outerRect.Right)
            {
                center = center.WithX(center.X - 1);
            }

            if (center.Y == outerRect.Y)
            {
                center = center.WithY(center.Y + 1);
            }
            else if (center.Y == outerRect.Bottom)
            {
                center = center.WithY(center.Y - 1);
            }

            // The axes are solid black at full opacity, and each is drawn only when the origin
            // lies strictly inside the outer rect along its direction.
            var br = new SolidColorBrush(Colors.Black);
            if (outerRect.X < center.X && outerRect.Right > center.X)
            {
                AvaloniaShapes.Shape vxAxe;
                possitionGridUI.Children.Add(
                    vxAxe = CreateLine(center.X, center.X,
                        outerRect.Y, outerRect.Bottom, false, br, br, 1));
                vxAxe.Fill = br;
            }

            if (outerRect.Y < center.Y && outerRect.Bottom > center.Y)
            {
                AvaloniaShapes.Shape hxAxe;
                possitionGridUI.Children.Add(
                    hxAxe = CreateLine(
                        outerRect.X, outerRect.Right, center.Y, center.Y, false, br, br, 1));
                hxAxe.Fill = br;
            }

            // Each label is a white Grid holding a 4-pixel black dot and the text "(x,y) unit".
            // Its margin offsets it to the element position of the logical top-left corner, ha and
            // va choose the corner it clings to, and m places the text.
            Func<double, double, Thickness, Avalonia.Layout.HorizontalAlignment,
                Avalonia.Layout.VerticalAlignment, Control> createLabel =
                (x, y, m, ha, va) =>
                {
                    Point p = Host.LogicalToElementPoint(new Point(Host.LogicalRect.Left, Host.LogicalRect.Top));
                    Thickness m2 = new Thickness(p.X, p.Y, 0, 0);

                    Grid cnt = new Grid();
                    cnt.Background = new SolidColorBrush(Colors.White);
                    cnt.Margin = m2;
                    cnt.HorizontalAlignment = ha;
                    cnt.VerticalAlignment = va;

                    cnt.Children.Add(new Ellipse { Width = 4, Height = 4, Fill = new SolidColorBrush(Colors.Black), HorizontalAlignment = ha, VerticalAlignment = va });
                    cnt.Children.Add(new TextBlock
                    {
                        Text = $"({x},{y}) {Host.HeatMapUnit}",
                        Margin = m
                    });


                    return cnt;
                };

            // The origin label appears only when the outer rect contains the shifted origin.
            if (outerRect.Contains(center))
            {
                possitionGridUI.Children.Add(createLabel(0, 0, new Thickness(center.X + h, center.Y + h, 0, 0), Avalonia.Layout.HorizontalAlignment.Left, Avalonia.Layout.VerticalAlignment.Top));
            }

            // Labels the four corners of the logical rect; each margin pushes its text inward by h
            // from the edges it is aligned to.
            possitionGridUI.Children.Add(createLabel(Host.LogicalRect.Left, Host.LogicalRect.Top, new Thickness(h, h, 0, 0), Avalonia.Layout.HorizontalAlignment.Left, Avalonia.Layout.VerticalAlignment.Top));
            possitionGridUI.Children.Add(createLabel(Host.LogicalRect.Right, Host.LogicalRect.Top, new Thickness(0, h, h, 0), Avalonia.Layout.HorizontalAlignment.Right, Avalonia.Layout.VerticalAlignment.Top));
            possitionGridUI.Children.Add(createLabel(Host.LogicalRect.Left, Host.LogicalRect.Bottom, new Thickness(h, 0, 0, h), Avalonia.Layout.HorizontalAlignment.Left, Avalonia.Layout.VerticalAlignment.Bottom));
            possitionGridUI.Children.Add(createLabel(Host.LogicalRect.Right, Host.LogicalRect.Bottom, new Thickness(0, 0, h, h), Avalonia.Layout.HorizontalAlignment.Right, Avalonia.Layout.VerticalAlignment.Bottom));

        }

        /// <summary>
        /// Stores the item's original element position and containing cell, then lets the grid's
        /// closest-cell search pick a cell that passes CellFindFilterPredicate. That can be a
        /// neighbour when the containing cell is full or of another type. If no cell contains the
        /// point, the method returns before assigning a cell or placing the control.
        /// </summary>
        protected virtual void PossitionLayerObject(IHeatMapLayerItem item, object dataItem)
        {
            HeatMapPossitionGridCell cell = null;
            var point = Host.LogicalToElementPoint(item.OriginalLogicalPosition);
            item.OriginalElementPosition = point;
            cell = PossitionGrid.GetCellForPoint(point);
            if (cell == null)
            {
                cell = PossitionGrid.AllCells.First();
                return;
            }
            item.OriginalPossitionCell = cell;

            item.Cell =
                PossitionGrid.FindClosestCell(
                cell, item,
                (c, l, s) => CellFindFilterPredicate(c, s.DataItem, s));
            PossitionLayerObjectInternal(item);
        }

        /// <summary>
        /// Places the control from the stored original element position and the assigned cell,
        /// without searching cells again.
        /// </summary>
        private void PossitionLayerObjectInternal(IHeatMapLayerItem item)
        {

            var point = item.OriginalElementPosition;

            if (NormalizeObjectPositions)
            {
                // Snapping moves the item to its cell's top-left and writes back the matching
                // logical position, so LogicalPosition no longer equals OriginalLogicalPosition.
                if (item.Cell != null)
                {
                    point = point.WithX(item.Cell.Rect.X).WithY(item.Cell.Rect.Y);
                    item.LogicalPosition = this.Host.ElementToLogicalPoint(point);
                }
                else
                {
                    // With no assigned cell the item goes to the cell at index Cols - 1 of
                    // AllCells, and LogicalPosition is left unchanged.
                    point = point.WithX(PossitionGrid.AllCells[PossitionGrid.Cols - 1].Rect.X)
                        .WithY(PossitionGrid.AllCells[PossitionGrid.Cols - 1].Rect.Y);
                }
            }
            else
            {
                if (item.Cell != null)
                {
                    // Centres the cell-sized control on the point: an original position of
                    // (100,60) in a 20×10 cell gives a top-left of (90,55).
                    point = point.WithX(point.X - item.Cell.Rect.Width / 2)
                        .WithY(point.Y - item.Cell.Rect.Height / 2);
                }
                item.LogicalPosition = item.OriginalLogicalPosition;
            }

            var ctl = item as Control;
            Canvas.SetTop(ctl, point.Y);
            Canvas.SetLeft(ctl, point.X);
            if (item is HeatMapLayerItem)
            {
                (item as HeatMapLayerItem).ElementPosition = point;
            }

            // The control takes its cell's size, so controls snapped to a cell fill it exactly.
            if (item.Cell != null)
            {
                ctl.Height = item.Cell.Rect.Height;
                ctl.Width = item.Cell.Rect.Width;
            }
        }


        /// <summary>
        /// The rectangle is pure decoration: its bounds come from _selectionRect through
        /// UpdateSelectionObjectPosition.
        /// </summary>
        protected virtual Control CreateSelectionObject()
        {
            Control result = null;
            if (SelectionObjectDataTemplate != null)
            {
                result = SelectionObjectDataTemplate.Build(null) as Control;
            }
            if (result == null)
            {

                result = new AvaloniaShapes.Rectangle()
                {
                    Opacity = 0.3,
                    Fill = new SolidColorBrush(Colors.LightGray),
                    Stroke = new SolidColorBrush(Colors.Gray),
                    StrokeThickness = 1,
                    StrokeDashArray = new AvaloniaList<double>()
                };
                (result as AvaloniaShapes.Rectangle).StrokeDashArray.Add(3);
                (result as AvaloniaShapes.Rectangle).StrokeDashArray.Add(3);
            }
            return result;

        }
        /// <summary>
        /// The drag rectangle being drawn now; earlier ones remain on the panel while Ctrl or Shift
        /// keeps the selection from being cleared.
        /// </summary>
        private Control _selectionObject;
        private Avalonia.Rect _selectionRect;
        /// <summary>
        /// Cells the current rectangle covered on the previous move, used to deselect cells it no
        /// longer covers.
        /// </summary>
        private List<HeatMapPossitionGridCell> _previouscellsUnderRect;
        /// <summary>
        /// Every rectangle on the panel mapped to its bounds, and, in the next field, to the cells
        /// it selected. RemoveSelectionRect removes entries from both maps together.
        /// </summary>
        private Dictionary<Control, Rect> _selectionObjects = new Dictionary<Control, Rect>();
        private Dictionary<Control, IEnumerable<HeatMapPossitionGridCell>> _selectionObjectsSelectedCells = new Dictionary<Control, IEnumerable<HeatMapPossitionGridCell>>();

        /// <summary>
        /// The pointer info is built before the selection check, but without selection enabled
        /// nothing else happens. Without modifier keys, a press after an earlier rectangle
        /// deselects the selected items outside the pressed cell and removes every rectangle, but
        /// only when the press hits a cell that has an item list.
        /// </summary>
        protected void Layer_MouseLeftButtonDown(object sender, PointerEventArgs e)
        {

            MouseInfoHeatMapLayer info = CreateMouseInfo(e);
            if (!IsSelectionEnabled) return;
            _previouscellsUnderRect = null;
            if (_selectionObject != null)
            {
                _selectionObject = null;
                if (IsCtrlOrShiftNotPressed(info))
                {
                    var selectedObjects = LayerItems.Where(o => o.IsSelected).ToList();
                    if (info.Cell != null && info.Cell.Items != null)
                    {
                        selectedObjects = selectedObjects.Except(info.Cell.Items).ToList();
                        ClearSelection(selectedObjects);
                    }

                }
            }
            _selectionObject = CreateSelectionObject();
            Children.Add(_selectionObject);
            _mouseSelection = true;
            // Rectangle starts collapsed at the pressed cell's top-left corner and grows as the
            // pointer moves. A press outside every cell has the nearest edge cell here, as
            // CreateMouseInfo's grid lookup maps such a point to it.
            _selectionRect = new Avalonia.Rect(info.Cell.Rect.X, info.Cell.Rect.Y, 0, 0);
            _selectionObjects.Add(_selectionObject, _selectionRect);
            UpdateSelectionObjectPosition(_selectionRect);

            // The earlier press moves into _previousMouseInfoLeftButtonDown so ProcessSelectionEnd
            // can run a shift-click range from it.
            _previousMouseInfoLeftButtonDown = _mouseInfoLeftButtonDown;
            _mouseInfoLeftButtonDown = info;
        }



        /// <summary>
        /// Order matters: the selection is settled before LayerMouseClick fires, and MouseClickInfo
        /// is updated last.
        /// </summary>
        protected void Layer_MouseLeftButtonUp(object sender, PointerEventArgs e)
        {
            _mouseSelection = false;
            MouseInfoHeatMapLayer info = CreateMouseInfo(e);
            if (info != null)
            {
                ProcessSelectionEnd(info);

                if (this.LayerMouseClick != null)
                {
                    this.LayerMouseClick(this, new MouseEventHeatMapLayer(info));
                }
                MouseClickInfo = info;
            }
        }

        private MouseInfoHeatMapLayer _previousMouseMove;

        /// <summary>
        /// Hover handling runs on every move: the old cell loses IsMouseOver when the pointer
        /// enters another cell, the event fires, and the new cell gains IsMouseOver. The drag
        /// rectangle follows only when selection is enabled.
        /// </summary>
        protected void Layer_MouseMove(object sender, PointerEventArgs e)
        {
            MouseInfoHeatMapLayer info = CreateMouseInfo(e);
            if (info == null)
                return;
            if (_previousMouseMove != null && _previousMouseMove.Cell != null && _previousMouseMove.Cell != info?.Cell)
            {
                _previousMouseMove.Cell.IsMouseOver = false;
            }
            if (LayerMouseMove != null)
            {
                LayerMouseMove(this, new MouseEventHeatMapLayer(info));
            }
            MouseMoveInfo = info;



            if (info.Cell != null)
            {
                info.Cell.IsMouseOver = true;
            }

            if (!IsSelectionEnabled) return;


            // The rectangle is resized only during a drag, with both the pressed cell and the
            // current cell known.
            if (_mouseSelection && _mouseInfoLeftButtonDown != null && _mouseInfoLeftButtonDown.Cell != null && info.Cell != null)
            {
                var pForClick = _mouseInfoLeftButtonDown.MousePoint;
                var pForMove = info.MousePoint;

                HeatMapPossitionGridCell cellFirst = _mouseInfoLeftButtonDown.Cell;
                HeatMapPossitionGridCell cellSecond = info.Cell;
                var rcFirst = cellFirst.Rect;
                var rcSecond = cellSecond.Rect;
                // A drag that stays in its starting cell keeps the rectangle empty, so
                // ProcessSelectionEnd treats the release as a click.
                if (cellFirst == cellSecond)
                {
                    _selectionRect = _selectionRect.WithWidth(0).WithHeight(0);
                }
                else
                {
                    // Direction comes from the raw pointer points, and the rectangle spans both
                    // cells fully. Take a pressed cell at (40,20) and a current cell at (80,50),
                    // both 20×10, with the pointer moved right and down. The result is X 40, width
                    // 100 − 40 = 60, Y 20 and height 60 − 20 = 40.
                    if (pForMove.X >= pForClick.X)
                    {
                        _selectionRect = _selectionRect.WithX(rcFirst.X).WithWidth(rcSecond.Right - rcFirst.X);
                    }
                    else
                    {
                        _selectionRect = _selectionRect.WithX(rcSecond.X).WithWidth(rcFirst.Right - rcSecond.X);
                    }
                    if (pForMove.Y >= pForClick.Y)
                    {
                        _selectionRect = _selectionRect.WithY(rcFirst.Y).WithHeight(rcSecond.Bottom - rcFirst.Y);
                    }
                    else
                    {
                        _selectionRect = _selectionRect.WithY(rcSecond.Y).WithHeight(rcFirst.Bottom - rcSecond.Y);
                    }
                }



                UpdateSelectionObjectPosition(_selectionRect);

                // A snapshot of the selected cells taken before this move changes anything.
                var allSelected = PossitionGrid.AllCells.Where(c => c.IsSelected).ToList();

                var minRow = Math.Min(cellFirst.Row, cellSecond.Row);
                var maxRow = Math.Max(cellFirst.Row, cellSecond.Row);
                var minCol = Math.Min(cellFirst.Col, cellSecond.Col);
                var maxCol = Math.Max(cellFirst.Col, cellSecond.Col);

                // Every cell in the inclusive row and column range between the pressed cell and
                // the current cell.
                var cellsUnderRect = PossitionGrid.AllCells.Where(c => c.Row >= minRow && c.Row <= maxRow && c.Col >= minCol && c.Col <= maxCol).ToList();


                // Without modifier keys only this rectangle's cells stay selected. With a
                // modifier, only the cells this rectangle dropped since the last move are
                // deselected, and not those held by another rectangle, so shrinking one rectangle
                // leaves the others intact.
                if (IsCtrlOrShiftNotPressed(info))
                {
                    foreach (var c in allSelected.Except(cellsUnderRect))
                    {
                        c.IsSelected = false;
                    }
                }
                else if (_previouscellsUnderRect != null)
                {
                    var cellsToOtherSelectors = _selectionObjectsSelectedCells.Where(
                        v => v.Key != _selectionObject).Select(v => v.Value).SelectMany(v => v).ToArray();

                    foreach (var c in _previouscellsUnderRect.Except(cellsUnderRect).Except(cellsToOtherSelectors))
                    {
                        c.IsSelected = false;
                    }
                }

                foreach (var c in cellsUnderRect)
                {
                    c.IsSelected = true;
                }

                _selectionObjectsSelectedCells[_selectionObject] = cellsUnderRect;
                _previouscellsUnderRect = cellsUnderRect;
            }
            // The reference for clearing hover on the next move and on MouseLeave.
            _previousMouseMove = info;
        }

        /// <summary>
        /// Clears hover on the last known cell so no cell keeps IsMouseOver after the pointer
        /// leaves.
        /// </summary>
        protected void Layer_MouseLeave(object sender, PointerEventArgs e)
        {
            if (_previousMouseMove != null && _previousMouseMove.Cell != null)
            {
                _previousMouseMove.Cell.IsMouseOver = false;
            }
        }


        private static bool IsCtrlOrShiftNotPressed(MouseInfoHeatMapLayer info)
        {
            bool ctrlOrShiftNotPressed = !info.IsCtrlPressed && !info.IsShiftPressed;
            return ctrlOrShiftNotPressed;
        }

        /// <summary>
        /// A release after a drag that left a non-empty rectangle returns at once, since the moves
        /// already applied that selection. Otherwise the release counts as a click that toggles the
        /// clicked cell. Shift extends the toggle over a range, and without Ctrl or Shift selected
        /// items elsewhere are cleared.
        /// </summary>
        protected virtual void ProcessSelectionEnd(MouseInfoHeatMapLayer info)
        {
            if (!IsSelectionEnabled)
                return;
            if (_selectionObject != null && _selectionObject.Width > 0 && _selectionObject.Height > 0)
            {
                return;
            }
            var ctrlPressed = info.IsCtrlPressed;
            var shiftPressed = info.IsShiftPressed;
            var ctrlOrShiftPressed = ctrlPressed | shiftPressed;
            var selectedObjects = LayerItems.Where(o => o.IsSelected).ToList();
            if (info.Cell != null)
            {
                var state = !info.Cell.IsSelected;
                info.Cell.IsSelected = state;


                // A range needs Shift, an earlier press on a different cell, and no range just
                // made from that anchor. Clicking (2,3) and then shift-clicking (4,1) sets rows
                // 2–4 and columns 1–3, nine cells, to the clicked cell's new state.
                if (shiftPressed && !_skipPreviousMouseInfoLeftButtonDown && _previousMouseInfoLeftButtonDown != null && _previousMouseInfoLeftButtonDown.Cell != null &&
                        _previousMouseInfoLeftButtonDown.Cell != info.Cell)
                    {
                    int minRow = new[] { info.Cell, _previousMouseInfoLeftButtonDown.Cell }.Min(c => c.Row);
                    int maxRow = new[] { info.Cell, _previousMouseInfoLeftButtonDown.Cell }.Max(c => c.Row);
                    int minCol = new[] { info.Cell, _previousMouseInfoLeftButtonDown.Cell }.Min(c => c.Col);
                    int maxCol = new[] { info.Cell, _previousMouseInfoLeftButtonDown.Cell }.Max(c => c.Col);

                    foreach (var cell in PossitionGrid.AllCells.Where(c =>
                        c.Row >= minRow && c.Row <= maxRow && c.Col >= minCol && c.Col <= maxCol)
                        .ToArray())
                    {
                        cell.IsSelected = state;
                    }
                    _skipPreviousMouseInfoLeftButtonDown = true;
                    return;
                }
                else
                {
                    _skipPreviousMouseInfoLeftButtonDown = false;
                    // Items in the clicked cell keep their selection; the rest are cleared unless
                    // Ctrl or Shift is held.
                    selectedObjects = selectedObjects.Except(info.Cell.Items).ToList();
                    if (!ctrlOrShiftPressed)
                    {
                        ClearSelection(selectedObjects);
                    }
                }

            }
            else
            {
                // A click outside every cell without Ctrl or Shift clears all selected items and
                // rectangles.
                if (!ctrlOrShiftPressed)
                {
                    ClearSelection(selectedObjects);
                }

            }
        }

        /// <summary>
        /// Deselects the given items and removes every drag rectangle. The key list is copied first
        /// because RemoveSelectionRect changes the dictionary during the loop.
        /// </summary>
        protected void ClearSelection(List<IHeatMapLayerItem> selectedObjects)
        {
            if (selectedObjects != null)
            {
                selectedObjects.ForEach(o => o.IsSelected = false);
            }

            foreach (var element in _selectionObjects.Select(s => s.Key).ToArray())
            {
                RemoveSelectionRect(element);
            }
        }

        /// <summary>
        /// Sets every item in each cell recorded by any rectangle, and that cell, to selectedValue.
        /// A cell with no items is left unchanged. The force argument is not read.
        /// </summary>
        protected void InvalidateSelectionFromSelectionRects(bool force = false, bool selectedValue = true)
        {

            foreach (var c in _selectionObjectsSelectedCells.SelectMany(v => v.Value))
            {
                foreach (var i in c.Items)
                {
                    i.IsSelected = c.IsSelected = selectedValue;
                }
            }

        }



        /// <summary>
        /// Drops the rectangle from both maps and from the panel, so no stale bounds or cells
        /// remain for it.
        /// </summary>
        private void RemoveSelectionRect(Control element)
        {
            _selectionObjects.Remove(element);
            _selectionObjectsSelectedCells.Remove(element);
            Children.Remove(element);
        }

        /// <summary>
        /// The Width and Height set here are what ProcessSelectionEnd tests to tell a drag from a
        /// click.
        /// </summary>
        private void UpdateSelectionObjectPosition(Avalonia.Rect rect)
        {
            Canvas.SetTop(_selectionObject, rect.Y);
            Canvas.SetLeft(_selectionObject, rect.X);
            _selectionObject.Width = rect.Width;
            _selectionObject.Height = rect.Height;
            if (_selectionObjects.ContainsKey(_selectionObject))
            {
                _selectionObjects[_selectionObject] = rect;
            }
        }


        /// <summary>
        /// Applied only once per container by PrepareHeatMapLayerItemContainer; a container already
        /// flagged keeps the bindings it was given first.
        /// </summary>
        public Avalonia.Data.IBinding ItemPossitionBinding { get; set; }
        public Avalonia.Data.IBinding ItemCellTypeBinding { get; set; }
        public Avalonia.Data.IBinding ItemCellGroupBinding { get; set; }
        public Avalonia.Data.IBinding ItemIsSelectedBinding { get; set; }
        public Avalonia.Data.IBinding ItemIsVisibleBinding { get; set; }



        /// <summary>
        /// Creates the heat map layer item for data item.
        /// </summary>
        /// <param name="dataItem">The data item.</param>
        public IHeatMapLayerItem CreateHeatMapLayerItemForDataItem(object dataItem)
        {
            // Builds a standalone container that is not added to the panel and gets no Layer or
            // Cell. Its bindings supply OriginalLogicalPosition, and a point outside every cell
            // falls back to the first cell of the host's grid, not the layer's own.
            HeatMapLayerItem result = new HeatMapLayerItem()
            {
                DataContext = dataItem,
                DataItem = dataItem,
            };
            PrepareHeatMapLayerItemContainer(result);
            result.OriginalElementPosition = this.Host.LogicalToElementPoint(result.OriginalLogicalPosition);
            result.OriginalPossitionCell = PossitionGrid.GetCellForPoint(result.OriginalElementPosition);
            if (result.OriginalPossitionCell == null)
            {
                result.OriginalPossitionCell = Host.PossitionGrid.AllCells.First();
            }
            return result;
        }

        #region ItemContainerGenerator


        /// <inheritdoc/>
        protected override bool NeedsContainerOverride(object item, int index, out object recycleKey)
        {
            // An item that is already a control serves as its own container.
            return NeedsContainer<Control>(item, out recycleKey);
        }

        /// <summary>
        /// Every data item that is not itself a Control gets a fresh HeatMapLayerItem.
        /// </summary>
        protected override Control CreateContainerForItemOverride(object item, int index, object recycleKey)
        {
            return new HeatMapLayerItem();
        }

        protected override void PrepareContainerForItemOverride(Control container, object item, int index)
        {
            base.PrepareContainerForItemOverride(container, item, index);
            // DataContext must be the data item before the internal prepare, because the item
            // bindings and the content binding resolve against it.
            container.DataContext = item;
            PrepareContainerInternal(container, item);
        }

        protected virtual void ItemsChanged(AvaloniaPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Forwards ItemsSource replacements to the virtual ItemsChanged hook.
        /// </summary>
        protected override void OnPropertyChanged(AvaloniaPropertyChangedEventArgs change)
        {
            base.OnPropertyChanged(change);
            if (change.Property == ItemsSourceProperty)
            {
                ItemsChanged(change);
            }
        }


        /// <summary>
        /// Bridges the generator's prepare step to the virtual AvaloniaObject overload below.
        /// </summary>
        internal void PrepareContainerInternal(AvaloniaObject element, object item)
        {
            PrepareContainerForItemOverride(element, item);
        }

        /// <summary>
        /// Creates or prepares the specified element to display the specified item.
        /// </summary>
        /// <param name="element">The element used to display the specified item.</param>
        /// <param name="item">The item to display.</param>
        protected virtual void PrepareContainerForItemOverride(AvaloniaObject element, object item)
        {
            var isi = element as IHeatMapLayerItem;
            if (isi != null)
            {
                // Layer is set first because CellFindFilterPredicate counts a cell's items by
                // t.Layer == this during positioning.
                isi.Layer = this;
                if (element is HeatMapLayerItem)
                {
                    var fcp = element as HeatMapLayerItem;
                    PrepareHeatMapLayerItemContainer(fcp);
                }
                else
                {
                    // A control acting as its own container gets no bindings; its DataItem is set
                    // directly instead.
                    isi.DataItem = item;
                }
                PossitionLayerObject(isi, item);
            }
            // The content binding is applied on every prepare whenever a path is configured.
            if (!string.IsNullOrEmpty(HeatMapLayerItemContentPropertyPath))
            {
                var isc = element as ContentControl;
                if (isc != null)
                {
                    isc.Bind(ContentControl.ContentProperty, new Avalonia.Data.Binding(HeatMapLayerItemContentPropertyPath, BindingMode.Default));
                }
            }
        }

        /// <summary>
        /// Forwards a released container to the overridable clear hook with the item it displayed.
        /// </summary>
        internal virtual void ClearContainerForItemOverrideInternal(AvaloniaObject element, object item)
        {
            this.ClearContainerForItemOverride(element, item);
        }

        protected virtual void ClearContainerForItemOverride(Avalonia.AvaloniaObject element, object item)
        {
        }

        #endregion  
        #region ISupportUIInformation

        void Contracts.IHeatMapLayerUI.OnUISettingsChanged()
        {
            OnUISettingsChangedOverride();
        }

        /// <summary>
        /// Reassigning the same non-empty ItemsSource forces every container to be rebuilt and
        /// re-placed under the new settings. The reset is skipped when the first Control in the
        /// source shows the items are controls themselves.
        /// </summary>
        protected virtual void OnUISettingsChangedOverride()
        {
            if (ItemsSource?.Cast<object>().Any() == true && ItemsSource.OfType<Control>().FirstOrDefault() == null)
            {
                var its = ItemsSource;
                ItemsSource = null;
                ItemsSource = its;
            }
        }




        #endregion

        /// <summary>
        /// The IHeatMapLayer view of the items reads and writes ItemsSource directly.
        /// </summary>
        System.Collections.IEnumerable IHeatMapLayer.Items
        {
            get
            {
                return ItemsSource;
            }

            set
            {
                ItemsSource = value;
            }
        }
    }
}
