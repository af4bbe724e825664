/*
 * Splits the shots held by the HeatMapZone items of the host's "ObjectsLayer" into two groups.
 * Shots whose zone cell lies in a fixed block of grid cells go into a separate list built from the
 * "zeroContainerTemplate" resource, and all other shots stay on this layer. UpdateItems does the
 * split, and it runs again when visibility changes, when the host's ObjectsItemsSource changes and
 * when the zone filters report new shots. A grid selection is copied onto that list in
 * ProcessSelectionEnd, and pointer moves feed a throttled tooltip. Until PrepareInitializeUI fills
 * the cell block, every zone counts as outside it.
 */
using Pelberia;
using Avalonia;
using Avalonia.Collections;
using Avalonia.Controls;
using Avalonia.Controls.Generators;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Primitives.PopupPositioning;
using Avalonia.Interactivity;
using Avalonia.LogicalTree;
using Avalonia.Markup.Xaml;
using Avalonia.Markup.Xaml.Templates;
using Avalonia.VisualTree;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Layout;
using Pelberia.Controls.HeatMap.Contracts;
using Pelberia.Controls.HeatMap.Specialized.MultiGame.Model;
using TelvaRia.Controls.HeatMap.Contracts;
using Avalonia.Media;
using Point = Avalonia.Point;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using ReactiveUI;

namespace TelvaRia.Controls.HeatMap
{
    public class ShotsLayerControl : HeatMapLayerControl
    {
        /// <summary>
        /// Starts as the zero list's source. UpdateItems later replaces that source with arrays, so
        /// this list stays empty.
        /// </summary>
        private AvaloniaList<Control> _zeroContainerItems = new();
        /// <summary>
        /// The centre cell plus its neighbours. Zones on these cells have their shots shown in the
        /// zero list instead of on the grid.
        /// </summary>
        private IEnumerable<HeatMapPossitionGridCell> _zeroContainerCells = Enumerable.Empty<HeatMapPossitionGridCell>();
        /// <summary>
        /// Zones whose cell is in _zeroContainerCells. UpdateItems refreshes this while visible and
        /// clears it when hidden, and ProcessSelectionEnd reads it.
        /// </summary>
        private IEnumerable<HeatMapZone> _zeroZones = Enumerable.Empty<HeatMapZone>();

        private ItemsControl _zeroContainer;
        private Control _zeroContainerMain;
        private IDisposable _filtersSubscription;

        /// <summary>
        /// The limit applies to the shots of both lists together. For example, 200 grid shots plus
        /// 30 list shots make 230, so both lists are emptied.
        /// </summary>
        private const int MaxShotsSupported = 220;
        private Panel? _errorMsgPanel;
        private TextBlock? _txtErrorMsg;
        private IHeatMapLayer _objectsLayer;
        private IHeatMapLayer _courtLayer;

        private Control? _tooltipContent;
        private Control _toolTipPopup;
        /// <summary>
        /// The content currently shown, or null. Both tooltip paths compare against it, so repeated
        /// values are ignored.
        /// </summary>
        private object _lastTooltip;
        private Subject<object> _tooltipsubject;

        [AssignBinding]
        public Binding ItemIsUnderlinedBinding { get; set; }
        [AssignBinding]
        public Binding ItemTimeSelectionStateBinding { get; set; }
        
        #region HeatMapShots
        /// <summary>
        /// The combined shots of both lists. UpdateItems republishes it only when either list's
        /// source actually changes.
        /// </summary>
        private IEnumerable<HeatMapShot> _heatMapShots;
        public static DirectProperty<ShotsLayerControl, IEnumerable<HeatMapShot>> HeatMapShotsProperty =
            AvaloniaProperty.RegisterDirect<ShotsLayerControl, IEnumerable<HeatMapShot>>(nameof(HeatMapShots), c => c.HeatMapShots);

        public IEnumerable<HeatMapShot> HeatMapShots
        {
            get => _heatMapShots;
            set => SetAndRaise(HeatMapShotsProperty, ref _heatMapShots, value);
        }
        #endregion

        public ShotsLayerControl()
        {
            InitializeComponent();
            CreateZeroContainer();

        }

        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }

        public override void PrepareInitializeUI()
        {
            base.PrepareInitializeUI();
            if (!Helpers.Any(_zeroContainerCells))
            {
                // First throws if the grid has no cell at row 23, column 13. The block is computed
                // only while Helpers.Any finds the set empty, so later calls keep it.
                var centerCell = PossitionGrid.AllCells.First(c => c.Row == 23 && c.Col == 13);
                _zeroContainerCells = PossitionGrid.GetCellsNeighbours(centerCell, HeatMapPossitionGridCellDirection.All).Union(new[] { centerCell }).ToArray();
            }
            // Adds the zero list and the tooltip panel to Children only when they are missing, so
            // repeated calls never add them twice.
            InitializeZeroContainerMain();
        }

        public override void InitializeUI()
        {
            base.InitializeUI();
            // OnIsVisibleChanged returns early until this lookup sets _objectsLayer, so visibility
            // changes before InitializeUI do nothing.
            _objectsLayer = Host.GetLayerByName("ObjectsLayer");
            _courtLayer = Host.GetLayerByName("BasketballCourtLayer");
            (Host as IMGHeatMapHost).WhenAnyValue(v => v.ObjectsItemsSource).Subscribe(_ =>
            {
                // When ObjectsItemsSource changes, the selection is cleared and the visibility
                // handling is replayed. The handler tests IsVisible rather than its arguments, so
                // a hidden layer still takes the clearing branch.
                this.ClearSelection(null);
                this.OnIsVisibleChanged(false, true);
            });
        }

        private void CreateZeroContainer()
        {
            if (_zeroContainerMain == null)
            {
                // The template is built only once, when no zero list exists yet. The ItemsControl
                // inside it must be named "zeroContainer", or First throws.
                _zeroContainerMain = (Resources["zeroContainerTemplate"] as DataTemplate).Build(null) as Control;
                _zeroContainer = _zeroContainerMain.GetSelfAndLogicalDescendants().OfType<ItemsControl>().First(v => v.Name == "zeroContainer");
                _zeroContainer.ItemsSource = _zeroContainerItems;
                // Each container the zero list prepares gets the same selection and item bindings
                // as the grid items.
                _zeroContainer.ContainerPrepared += IciGenerator_Materialized;
            }

            _tooltipContent = (Resources["TooltipTemplate"] as DataTemplate).Build(null) as Control;
            _toolTipPopup = new Panel { Children = { _tooltipContent }, Width = Width, IsVisible = false };
            InitializeZeroContainerMain();
        }

        private void UpdateToolTip(object content)
        {
            if (_tooltipsubject == null)
            {
                _tooltipsubject = new();
                // A value passes here only after 300 ms with no newer value, and null is dropped.
                // So a tooltip opens only once the pointer rests on an item.
                _tooltipsubject.Throttle(TimeSpan.FromMilliseconds(300), RxApp.MainThreadScheduler).Where(a => a != null).Subscribe(a => UpdateToolTipReal(a));
                // Closes right away, without the 300 ms wait, when the pointer leaves an item
                // (null) or moves from one shown item to another. Each value is compared against
                // the tooltip that is currently shown.
                _tooltipsubject.Where(a => a == null || (_lastTooltip != null && _lastTooltip != a)).Subscribe(a => UpdateToolTipReal(a));
            }
            // Every pointer move pushes a value, even the same item again. UpdateToolTipReal
            // ignores repeats.
            _tooltipsubject.OnNext(content);
        }

        private void UpdateToolTipReal(object content)
        {
            if (_lastTooltip != content)
            {
                _tooltipContent.DataContext = content;
                if (_toolTipPopup is Popup p)
                {
                    p.IsOpen = content != null;
                    if (p.IsOpen)
                    {
                        p.PlacementTarget = this;
                        p.Placement = PlacementMode.Top;
                        p.PlacementAnchor = PopupAnchor.TopLeft;
                        p.PlacementGravity = PopupGravity.TopLeft;
                        p.PlacementConstraintAdjustment = PopupPositionerConstraintAdjustment.FlipY | PopupPositionerConstraintAdjustment.FlipX | PopupPositionerConstraintAdjustment.SlideX | PopupPositionerConstraintAdjustment.SlideY | PopupPositionerConstraintAdjustment.ResizeX;
                    }
                }
                else
                    _toolTipPopup.IsVisible = content != null;
                // Recording the shown content lets the immediate path tell a new item from the one
                // already displayed.
                _lastTooltip = content;
            }
        }

        private void InitializeZeroContainerMain()
        {
            if (!Children.Contains(_zeroContainerMain))
                Children.Add(_zeroContainerMain);
            if (!Children.Contains(_toolTipPopup))
                Children.Add(_toolTipPopup);
        }

        protected override void OnPointerMoved(PointerEventArgs e)
        {
            base.OnPointerMoved(e);
            // Pointer moves over anything that is not one of this control's items push null, which
            // closes the tooltip at once.
            UpdateToolTip(GetItemFromEventSource(e.Source as Interactive)?.Content);
        }

        protected override void OnPointerExited(PointerEventArgs e)
        {
            base.OnPointerExited(e);
            UpdateToolTip(null);
        }

        protected ContentControl GetItemFromEventSource(Interactive eventSource)
        {
            // Walks up from the event source to the first ListBoxItem owned directly by this layer
            // or by the zero list, skipping items of any other list. Returns null when there is
            // none.
            return eventSource.GetSelfAndVisualAncestors().OfType<ListBoxItem>().FirstOrDefault(x => x.Parent == this || x.Parent == _zeroContainer);
        }

        protected override bool CellFindFilterPredicate(HeatMapPossitionGridCell cell, object dataItem, IHeatMapLayerItem layerItem)
        {
            // Cells in the zero block never match the base search, because their shots are not
            // drawn on the grid.
            if (_zeroContainerCells.Contains(cell))
                return false;
            return base.CellFindFilterPredicate(cell, dataItem, layerItem);
        }

        protected override void ProcessSelectionEnd(MouseInfoHeatMapLayer info)
        {
            base.ProcessSelectionEnd(info);
            // Runs only while the layer is visible and the zero list has a valid arrangement.
            if (IsVisible && _zeroContainer.IsArrangeValid)
            {
                // Flattens the selected cells of every selection object into one array for
                // matching.
                var selectedCells = info.SelectionObjectsSelectedCells.Values.SelectMany(v => v).ToArray();
                var _zeroContainerList = (_zeroContainer as ListBox);
                // The offset is restored after the loop, so changing SelectedItems leaves the list
                // scrolled where it was.
                var currentScrolOffset = _zeroContainerList.Scroll.Offset;
                foreach (var zone in _zeroZones)
                {
                    // A shot in a zero zone is selected exactly when its zone's cell was selected.
                    // The Contains checks keep SelectedItems free of duplicates and skip removing
                    // shots that were never selected.
                    var cellSelected = selectedCells.Any(c => c == zone.Cell);
                    foreach (var shot in zone.Shots)
                    {
                        if (cellSelected)
                        {
                            if (!_zeroContainerList.SelectedItems.Contains(shot))
                                _zeroContainerList.SelectedItems.Add(shot);
                        }
                        else
                        {
                            if (_zeroContainerList.SelectedItems.Contains(shot))
                                _zeroContainerList.SelectedItems.Remove(shot);
                        }
                    }
                }
                _zeroContainerList.Scroll.Offset = currentScrolOffset;
            }
        }


        protected override Control CreateContainerForItemOverride(object item, int index, object recycleKey)
        {
            // Every grid item is a HeatMapShotLayerItem, so PrepareHeatMapLayerItemContainer can
            // attach the shot-specific bindings.
            return new HeatMapShotLayerItem();
        }

        protected override void PrepareHeatMapLayerItemContainer(HeatMapLayerItem hmli)
        {
            base.PrepareHeatMapLayerItemContainer(hmli);
            if (hmli is HeatMapShotLayerItem)
            {
                var shotItem = hmli as HeatMapShotLayerItem;
                // Each container gets its own copy from CloneBinding instead of sharing one
                // Binding instance. A binding is attached only when it has been set.
                if (ItemIsUnderlinedBinding != null)
                    shotItem.Bind(HeatMapShotLayerItem.IsUnderlinedProperty, CloneBinding(ItemIsUnderlinedBinding));
                if (ItemTimeSelectionStateBinding != null)
                    shotItem.Bind(HeatMapShotLayerItem.TimeSelectionStateProperty, CloneBinding(ItemTimeSelectionStateBinding));
            }
        }

        protected override void OnIsVisibleChanged(bool oldValue, bool newValue)
        {
            base.OnIsVisibleChanged(oldValue, newValue);
            if(_objectsLayer == null)
                return;
            UpdateItems();
            if (IsVisible)
            {
                // The filter source is the FiltersZone of the first HeatMapZone. When no zone
                // exists, no filter subscription is made.
                var zone = _objectsLayer.Items.OfType<HeatMapZone>().FirstOrDefault()?.FiltersZone;
                if (zone != null)
                {
                    // The old subscription is disposed first, so only one filter handler stays
                    // active and rebuilds items.
                    _filtersSubscription?.Dispose();
                    _filtersSubscription = Observable.FromEventPattern(zone, nameof(HeatMapZone.FilterAppliedShotsExecuted)).Subscribe(_ =>
                    {
                        UpdateItems();
                    });
                }
                InvalidateSelectionFromSelectionRects(true, true);
                // Shots of zones that are already selected are marked selected, so the selection
                // carries over when the layer appears.
                var selectedZones = _objectsLayer.Items.OfType<HeatMapZone>().Where(z => z.IsSelected);
                foreach (var zone1 in selectedZones)
                {
                    foreach (var shot in zone1.Shots)
                        shot.UIState.IsSelected = true;
                }
            }
            else
            {
                // When hidden, the filter subscription is dropped, so filter events no longer
                // rebuild the empty layer.
                InvalidateSelectionFromSelectionRects(false, false);
                _filtersSubscription?.Dispose();
                _filtersSubscription = null;
            }
        }

        private void UpdateItems()
        {
            if (IsVisible)
            {
                var zones = _objectsLayer.Items.OfType<HeatMapZone>();
                // zzsi holds the shots of zones outside the zero block, which become this layer's
                // items. zsi below holds the shots of zones inside it, which go to the list.
                var zzsi = zones.Where(z => !_zeroContainerCells.Contains(z.Cell)).SelectMany(z => z.Shots).ToArray();

                _zeroZones = zones.Where(z => _zeroContainerCells.Contains(z.Cell)).ToArray();
                var zsi = _zeroZones.SelectMany(z => z.Shots).ToArray();
                var totalShots = zzsi.Length + zsi.Length;
                if (totalShots > MaxShotsSupported)
                {
                    var message = $"There are too many shots to be displayed.\nShot Chart supports up to {MaxShotsSupported} shots,\n currently there are {totalShots}.\nPlease adjust filters to reduce total number of shots.";
                    zzsi = Array.Empty<HeatMapShot>();
                    zsi = Array.Empty<HeatMapShot>(); 

                    // The error panel is built once from its template and reused. The TextBlock
                    // named "txtToomanyShots" must exist in it, or First throws.
                    if (_errorMsgPanel == null)
                    {
                        _errorMsgPanel = (Resources["ErrorTooManyShots"] as DataTemplate).Build(null) as Panel;
                        _txtErrorMsg = _errorMsgPanel.GetLogicalDescendants().OfType<TextBlock>().First(t => t.Name == "txtToomanyShots");
                        this.Children.Add(_errorMsgPanel);
                    }
                    _txtErrorMsg.Text = message;
                    _errorMsgPanel.IsVisible = true;
                }
                else if (_errorMsgPanel != null)
                    _errorMsgPanel.IsVisible = false;

                bool synchChanges = false;

                // A source is replaced only when its order-sensitive contents differ, so an
                // unchanged list is not rebuilt.
                if (!(ItemsSource is IEnumerable<HeatMapShot> itemsAsHSE && itemsAsHSE.SequenceEqual(zzsi)))
                {
                    synchChanges = true;
                    this.ItemsSource = zzsi;
                }

                if (!(_zeroContainer.ItemsSource is IEnumerable<HeatMapShot> itemsAsHSEZ && itemsAsHSEZ.SequenceEqual(zsi)))
                {
                    synchChanges = true;
                    _zeroContainer.ItemsSource = zsi;
                }

                // Union removes duplicate shots from the combined sequence.
                if (synchChanges)
                    HeatMapShots = zzsi.Union(zsi).ToArray();
            }
            else
            {
                this._zeroZones = Array.Empty<HeatMapZone>();
                ItemsSource = Array.Empty<HeatMapShot>();
                // The zero list shares the same empty array as this layer.
                _zeroContainer.ItemsSource = ItemsSource;
                HeatMapShots = Array.Empty<HeatMapShot>();
            }
        }

        private void IciGenerator_Materialized(object? sender, ContainerPreparedEventArgs e)
        {
            var i = e.Container;
            {
                // ItemIsSelectedBinding drives each list item's selection state, and the shot
                // bindings are added after it.
                i.Bind(ListBoxItem.IsSelectedProperty, this.ItemIsSelectedBinding);
                PrepareHeatMapLayerItemContainer(i as HeatMapShotLayerItem);
            }
        }
    }
}
