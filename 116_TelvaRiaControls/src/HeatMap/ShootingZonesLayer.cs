/*
 * Groups the HeatMapZone items of the host's objects layer by a cell metadata value
 * (CellMetadataKey) into ShootingZone aggregates, places each aggregate over its grid cell, and
 * colors the named Shape children of a panel found inside the court layer's visual tree. The layer
 * is its own IValueConverter: BindToItemsSource runs Convert with "ItemsSource" to build the
 * items, and a binding uses "ZonesVisibility" to map the host's zone state to a bool. InitializeUI
 * must run after Host is set, because it resolves both layers and subscribes to the host's
 * ObjectsItemsSource. Visibility changes, mirrored through a private property, bind or unbind the
 * items, find the grid panels again and then recolor or clear the shapes. The label-point cache
 * and the disposable holding the fill bindings are shared by all these paths.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Shapes;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using Avalonia.Markup.Xaml.Templates;
using Avalonia.Media;
using Avalonia.Threading;
using Avalonia.VisualTree;
using ReactiveUI;
using TelvaRia.Controls.HeatMap.Converters;
using TelvaRia.Controls.HeatMap.Courts;
using TelvaRia.Model.HeatMap.Contracts;
using Pelberia.Controls.HeatMap.Contracts;
using Pelberia.Controls.HeatMap.Specialized.MultiGame.Model;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Text;

namespace TelvaRia.Controls.HeatMap
{
    /// <summary>
    /// Implements IValueConverter so the constructor and BindToItemsSource can pass the layer
    /// itself as the converter, picking the conversion by the parameter string.
    /// </summary>
    public class ShootingZonesLayer : HeatMapLayerControl, IValueConverter
    {
        /// <summary>
        /// Both layers are looked up by name in InitializeUI and stay null until then, which makes
        /// BuildItems and BindToItemsSource return early.
        /// </summary>
        IHeatMapLayer _objectsLayer;
        IHeatMapLayer _courtLayer;

        /// <summary>
        /// Holds the CompositeDisposable of the shape Fill bindings made by the latest
        /// SetZonesGridColors call; each call disposes it before building new bindings.
        /// </summary>
        IDisposable _zonesDisposable;

        /// <summary>
        /// Name of the Panel searched for in the court layer's visual tree; the same name with
        /// "Prototypes" appended finds the background panel.
        /// </summary>
        public string ZonesGridName { get; set; }
        /// <summary>
        /// Key of the cell metadata used for grouping; it also selects the converter key, the item
        /// template key and the sub-group border thickness.
        /// </summary>
        public string CellMetadataKey { get; set; }

        Control _courtLayerRootVisual;
        Panel _zonesGrid;

        static ShootingZonesLayer()
        {
            // Template type changes reselect ItemTemplate. VisibilityInternal changes, which
            // follow IsVisible through the binding in the constructor, run the whole show/hide
            // path.
            ZoneTemplateTypeProperty.Changed.AddClassHandler<ShootingZonesLayer>((s, e) => s.OnZoneTemplateTypeChanged());
            VisibilityInternalProperty.Changed.AddClassHandler<ShootingZonesLayer>((s, e) => s.OnVisibilityChanged());
        }

        public ShootingZonesLayer()
        {
            // Created before anything else because InitializeUI and GetShootingZonePoint read and
            // clear it.
            _cashedZonePoints = new Dictionary<string, Avalonia.Point>();
            InitializeComponent();

            ShowShotGroupBackground = true;
            ShowGroupNames = false;

            IsVisible = false;

            // IsVisible is copied into VisibilityInternal so that its class handler fires
            // OnVisibilityChanged on every visibility change.
            this.Bind(VisibilityInternalProperty, new Binding()
            {
                Source = this,
                Path = nameof(IsVisible),
                Mode = BindingMode.Default
            });

            ZonesGridName = "zonesGrid";
            CellMetadataKey = "CellGroup";

            // The layer converts the host's HeatMapZoneItemsState to true only when it equals All.
            this.Bind(ZonesVisibilityProperty, new Binding()
            {
                Source = this,
                Path = "Host.HeatMapZoneItemsState",
                Mode = BindingMode.Default,
                Converter = this,
                ConverterParameter = "ZonesVisibility"
            });

            this.Bind(ZoneTemplateTypeProperty, new Binding()
            {
                Source = this,
                Path = "Host.ZoneTemplateType",
                Mode = BindingMode.Default
            });

            this.GetObservable(HeatMapLayerControl.IsSelectionEnabledProperty)
                .Subscribe(v => HandleMouseEvents = v);

            // Either input changing reapplies the background panel's visibility, but only once a
            // host exists and UpdateZonesGrid has found the panel.
            this.GetObservable(Visual.IsVisibleProperty)
                .CombineLatest(this.GetObservable(ZonesVisibilityProperty), (v, zv) => Unit.Default)
                .Where(_ => Host != null && _zonesGridBackground != null)
                .Subscribe(_ =>
                {
                    UpdateZonesGridBackgroundVisibility();
                });
        }

        /// <summary>
        /// Keyed by group name, with null stored as "", and holds logical label points; cleared in
        /// InitializeUI and CleanUp.
        /// </summary>
        Dictionary<string, Point> _cashedZonePoints;

        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }

        /// <summary>
        /// Assumes both named layers exist: the court layer's Margin is read and the layer is cast
        /// to Control with no null check.
        /// </summary>
        public override void InitializeUI()
        {
            base.InitializeUI();

            _objectsLayer = Host.GetLayerByName("ObjectsLayer");
            _courtLayer = Host.GetLayerByName("BasketballCourtLayer");
            // Kept for InitializeZoneUIData, which offsets metadata visible rectangles by the
            // court layer's margin.
            _zonesGridMargin = _courtLayer.Margin;

            _courtLayerRootVisual = (Control)_courtLayer;

            // Cached points depend on the host grid and size, so they are dropped on every
            // initialization.
            _cashedZonePoints.Clear();

            OnZoneTemplateTypeChanged();

            (Host as IMGHeatMapHost).WhenAnyValue(v => v.ObjectsItemsSource)
                .Subscribe(v =>
                {
                    ClearSelection(null);
                    BindToItemsSource(IsVisible);
                });

        }

        /// <summary>
        /// Not a binding: when bind is true it converts a snapshot of the objects layer's Items
        /// through BuildItems and assigns the result; later changes reach the layer only when this
        /// runs again.
        /// </summary>
        void BindToItemsSource(bool bind)
        {
            if (_objectsLayer == null)
            {
                return;
            }

            if (bind)
            {
                ItemsSource = Convert(_objectsLayer.Items, typeof(IEnumerable), "ItemsSource", CultureInfo.CurrentCulture) as IEnumerable;
            }
            else
            {
                this.SetValue(ItemsSourceProperty, null);
            }
        }

        /// <summary>
        /// Private mirror of IsVisible that exists so a class handler can react to visibility.
        /// </summary>
        bool VisibilityInternal
        {
            get { return GetValue(VisibilityInternalProperty); }
            set
            {
                SetValue(VisibilityInternalProperty, value);
            }
        }

        private static readonly StyledProperty<bool> VisibilityInternalProperty =
            AvaloniaProperty.Register<ShootingZonesLayer, bool>
             (nameof(VisibilityInternal));

        private void ShootingZonesLayer_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {

        }

        /// <summary>
        /// Clears the point cache and unhooks the collection handler when the old source raises
        /// change notifications.
        /// </summary>
        private void CleanUp(IEnumerable oldItemsSource)
        {
            _cashedZonePoints.Clear();

            if (oldItemsSource is INotifyCollectionChanged)
            {
                (oldItemsSource as INotifyCollectionChanged).CollectionChanged -= ShootingZonesLayer_CollectionChanged;
            }
        }

        /// <summary>
        /// Order matters: the items are rebound first so Items reflects the new state, then the
        /// panels are found again because the court visuals may have changed, and only then are the
        /// shapes recolored or cleared.
        /// </summary>
        private void OnVisibilityChanged()
        {
            BindToItemsSource(IsVisible);
            UpdateZonesGrid();

            if (IsVisible)
            {
                // Recolors from the current Items without adding groups for empty shapes.
                SetZonesGridColors(Items);
                InvalidateSelectionFromSelectionRects(false, true);
            }
            else
            {
                HideItems();
            }
        }

        /// <summary>
        /// Removes the fill from every Shape in the grid but leaves Opacity as it was.
        /// </summary>
        private void HideItems()
        {
            if (_zonesGrid == null)
            {
                return;
            }

            foreach (var shape in _zonesGrid.Children.OfType<Shape>())
            {
                shape.Fill = null;
            }
        }

        public override void PrepareInitializeUI()
        {
            base.PrepareInitializeUI();
        }

        /// <summary>
        /// A zone without a cell falls back to its Group only when the key is "CellGroup"; for any
        /// other key the cell is read even when it is null.
        /// </summary>
        private string GetZoneMetadataValue(HeatMapZone zone)
        {
            if (zone.Cell == null && CellMetadataKey == "CellGroup")
            {
                return zone.Group;
            }
            return GetCellMetadataValue(zone.Cell);
        }

        private static string GetCellMetadataValue(HeatMapPossitionGridCell cell, string cellMetadataKey)
        {
            return cell.GetCellMetadataValueOrDefault<string>(cellMetadataKey);
        }

        private string GetCellMetadataValue(HeatMapPossitionGridCell cell)
        {
            return GetCellMetadataValue(cell, CellMetadataKey);
        }

        #region ZonesVisibility

        /// <summary>
        /// Defaults to true and is bound to the host state; together with IsVisible it drives the
        /// background panel's visibility.
        /// </summary>
        public bool ZonesVisibility
        {
            get { return GetValue(ZonesVisibilityProperty); }
            set { SetValue(ZonesVisibilityProperty, value); }
        }

        public static readonly StyledProperty<bool> ZonesVisibilityProperty =
            AvaloniaProperty.Register<ShootingZonesLayer, bool>(nameof(ZonesVisibility), true);

        #endregion ZonesVisibility

        /// <summary>
        /// Returns one ShootingZone per distinct metadata value, e.g. zones in groups "L", "L", "R"
        /// give two aggregates. The handler is detached first so it is never attached twice. If the
        /// new list is empty, the previous filter item stays and is subscribed again. Returns null
        /// while either layer is missing.
        /// </summary>
        protected virtual IEnumerable<HeatMapZone> BuildItems(IEnumerable items)
        {
            if (_filterItem != null)
            {
                _filterItem.FilterAppliedShotsExecuted -= _filterItem_FilterAppliedShotsExecuted;
            }

            if (_objectsLayer == null || _courtLayerRootVisual == null)
            {
                return null;
            }

            UpdateZonesGrid();

            // A null source becomes an empty array, which yields an empty zone list.
            var hmZones = items != null ? items.OfType<HeatMapZone>().ToArray() : new HeatMapZone[0];

            foreach (var hmz in hmZones)
            {
                // Selection is reset because every call rebuilds the aggregates.
                hmz.IsSelected = false;
            }

            var first = hmZones.FirstOrDefault();
            if (first != null)
            {
                _filterItem = first.FiltersZone;
            }
            if (_filterItem != null)
            {
                _filterItem.FilterAppliedShotsExecuted += _filterItem_FilterAppliedShotsExecuted;
            }

            // A null group key still works, since GetShootingZonePoint treats null as "".
            var zones = hmZones.GroupBy(z => GetZoneMetadataValue(z))
                .Select((o) => BuildShootingZone(o.Key, o))
                .ToList();

            // The same list object is then passed to SetZonesGridColors, so zones it appends also
            // show in ShootingZones and in the returned items.
            ShootingZones = zones;

            SetZonesGridColors(zones, true);

            return zones;
        }

        HeatMapZone _filterItem;

        /// <summary>
        /// When the shared filter item reports applied filters, every HeatMapZone in Items,
        /// including the ShootingZone aggregates, filters its shots again.
        /// </summary>
        private void _filterItem_FilterAppliedShotsExecuted(object sender, EventArgs e)
        {
            if (Items != null && _filterItem != null)
            {
                foreach (var hmz in Items.OfType<HeatMapZone>())
                {
                    hmz.FilterAppliedShots(true);
                }
            }
        }

        /// <summary>
        /// Searches the whole visual subtree of the court layer and takes the first match for each
        /// name; either panel stays null if it is not yet in the tree.
        /// </summary>
        private void UpdateZonesGrid()
        {
            if (_courtLayerRootVisual == null)
                return;

            _zonesGrid = _courtLayerRootVisual.GetVisualDescendants().OfType<Panel>()
                .Where(p => p.Name == ZonesGridName).FirstOrDefault();

            _zonesGridBackground = _courtLayerRootVisual.GetVisualDescendants().OfType<Panel>().Where(p => p.Name == ZonesGridName + "Prototypes").FirstOrDefault();

            UpdateZonesGridBackgroundVisibility();
        }

        private void UpdateZonesGridBackgroundVisibility()
        {
            if (_zonesGridBackground == null)
                return;

            // The background is shown only while the layer is visible and the host state is All.
            _zonesGridBackground.IsVisible = IsVisible && ZonesVisibility;
        }

        Panel _zonesGridBackground;

        Thickness _zonesGridMargin;

        /// <summary>
        /// First tries the grid cell under the point, converted to element coordinates. If the
        /// predicate rejects it, the first matching cell in the list is used, and First throws
        /// InvalidOperationException when none matches. With c =&gt; true, as BuildShootingZone
        /// passes, the grid's cell is returned directly, even null, and the list is never read.
        /// </summary>
        private HeatMapPossitionGridCell GetCellForConditionAndPoint(IEnumerable<HeatMapPossitionGridCell> cells, Func<HeatMapPossitionGridCell, bool> predicate, Point lpoint)
        {
            var epoint = Host.LogicalToElementPoint(lpoint);

            var cell = PossitionGrid.GetCellForPoint(epoint, false);
            if (predicate(cell))
                return cell;

            return cells.First(c => predicate(c));
        }

        /// <summary>
        /// The new composite replaces the old one even on the early return, so hiding the layer or
        /// losing the grid always drops the previous fill bindings.
        /// </summary>
        private void SetZonesGridColors(IEnumerable shootItems, bool addItemsGroupsIfNone = false)
        {
            var cd = new System.Reactive.Disposables.CompositeDisposable();

            _zonesDisposable?.Dispose();
            _zonesDisposable = cd;

            if (_zonesGrid == null || !IsVisible)
            {
                return;
            }

            // The branch depends on whether any HeatMapZone has at least one shot.
            var anyShootingItem = shootItems.OfType<HeatMapZone>().Where(hmz => hmz.AllShots.Any());

            var any = anyShootingItem.Any();

            var mgHost = (MultiGameHeatMapControlBase)Host;

            if (ShowShotGroupBackground)
            {
                var converter = mgHost.HeatMapZoneConverter;
                // The default brush comes from the host's zone converter and is used for every
                // shape while no zone has shots.
                IBrush defaultBrush = converter.Convert(101, typeof(IBrush), "background", null) as IBrush;

                // Each shape's Name is matched against the zones' metadata values, so the shapes
                // must be named after the groups.
                foreach (var shape in _zonesGrid.Children.OfType<Shape>())
                {
                    if (!any)
                    {
                        ShootingZone zone = null;

                        // Appends an empty zone for the shape's group. The list must support
                        // IList.Add, which the List built in BuildItems does.
                        if (addItemsGroupsIfNone)
                        {
                            zone = BuildShootingZone(shape.Name, Enumerable.Empty<HeatMapZone>());
                            zone.Point = GetShootingZonePoint(shape.Name);

                            // Resolves the cell whose metadata equals the shape name, preferring
                            // the one under the zone's point.
                            zone.Cell = GetCellForConditionAndPoint(PossitionGrid.AllCells, c => GetCellMetadataValue(c) == shape.Name, zone.Point);

                            if (ShowGroupNames)
                            {
                                zone.Group = null;
                            }
                            (shootItems as IList).Add(zone);
                        }
                        else
                        {
                            zone = shootItems.OfType<ShootingZone>().FirstOrDefault(z => GetZoneMetadataValue(z) == shape.Name);
                        }

                        if (zone != null)
                        {
                            shape.Fill = defaultBrush;
                            shape.Opacity = 1;
                            zone.Point = GetShootingZonePoint(shape.Name);
                            InitializeZoneUIData(zone);
                        }
                        else
                        {
                            shape.Fill = defaultBrush;
                            // Shapes whose group has no zone are drawn dimmed at opacity 0.2.
                            shape.Opacity = 0.2;
                        }
                    }
                    else
                    {
                        var hmz = shootItems.OfType<HeatMapZone>().FirstOrDefault(z => GetZoneMetadataValue(z) == shape.Name);
                        IBrush b = null;
                        if (hmz == null)
                        {
                            // A shape whose group has no zone still gets an empty zone, so it has
                            // an FGP source for the Fill binding below.
                            var zone = BuildShootingZone(shape.Name, Enumerable.Empty<HeatMapZone>());
                            zone.Cell = GetCellForConditionAndPoint(PossitionGrid.AllCells, c => GetCellMetadataValue(c) == shape.Name, zone.Point);

                            zone.Type = zone.Cell.CellType;

                            (shootItems as IList).Add(zone);
                            hmz = zone;
                        }

                        IValueConverter conv = null;
                        if (hmz != null && hmz.Cell != null)
                        {
                            // A converter stored in the cell's metadata takes priority over the
                            // host's converter.
                            conv = hmz.Cell.GetCellMetadataValueOrDefault<IValueConverter>(GetConverterKey());
                        }
                        if (conv == null)
                        {
                            conv = converter;
                        }

                        // The fill follows three sources: it is transparent unless the host state
                        // is All and the layer is visible, and otherwise comes from the zone's FGP
                        // through the chosen converter.
                        var newBinding = mgHost.GetObservable(MultiGameHeatMapControlBase.HeatMapZoneItemsStateProperty)
                            .CombineLatest(hmz.WhenAnyValue(z => z.FGP), this.GetObservable(Visual.IsVisibleProperty),
                            (HeatMapZoneItemsState zoneState, double fgp, bool isVisible)=>
                            {
                                if (zoneState != HeatMapZoneItemsState.All || !isVisible)
                                    return Avalonia.Media.Brushes.Transparent;


                                return conv.Convert(fgp, null, "background", null);
                            }  );

                        var z = shape.Bind(Shape.FillProperty, newBinding);
                        // Collected so the next call, or a hide, disposes this binding.
                        cd.Add(z);

                        shape.Opacity = 1;
                    }
                }
            }
        }

        /// <summary>
        /// "CellGroup" and "CellMainGroup" use the full-zone converter key; any other key, such as
        /// "CellSubGroup", uses "hmZoneConverter".
        /// </summary>
        private string GetConverterKey()
        {
            if (CellMetadataKey == "CellGroup" || CellMetadataKey == "CellMainGroup")
            {
                return "hmFullZoneConverter";
            }
            return "hmZoneConverter";
        }

        /// <summary>
        /// The defaults widen the label 20 units past each cell edge and draw a 2-unit second
        /// border only for "CellSubGroup". The UI data is set on the zone before the grid check, so
        /// a zone always has it even without a grid or metadata.
        /// </summary>
        private void InitializeZoneUIData(ShootingZone hmz)
        {
            Thickness border2Thickness = new Thickness(0);
            if (this.CellMetadataKey == "CellSubGroup")
                border2Thickness = new Thickness(2);


            ShootingZoneUIData uiData = new ShootingZoneUIData
            {
                Orientation = Avalonia.Layout.Orientation.Vertical,
                Orientation2 = Avalonia.Layout.Orientation.Vertical,
                LayoutTransformAngle = 0,
                Margin = new Thickness(-20),
                DefaultFontSize = CourtBackgroundLayerZoneMetadata.Defaults_FontSize,
                Border2Thickness = border2Thickness
            };

            hmz.ShootingZoneUIData = uiData;

            if (_zonesGrid == null)
            {
                return;
            }

            // Zone metadata is looked up by Group, or by the cell's metadata value when Group is
            // null.
            CourtBackgroundLayerZoneMetadata md = CourtBackgroundLayerZoneMetadata
                .GetZonesMetadataForKey(_zonesGrid, hmz.Group ?? GetCellMetadataValue(hmz.Cell));

            if (md == null)
            {
                return;
            }

            uiData.Orientation = md.Orientation;
            uiData.Orientation2 = md.Orientation2;
            uiData.LayoutTransformAngle = md.LayoutTransformAngle;
            uiData.DefaultFontSize = md.DefaultFontSize;
            uiData.HideSemiTransparentBackground = md.HideSemiTransparentBackground;

            if (md.EnhanceReadability)
            {
                uiData.Border2Thickness = new Thickness(2);
            }

            // Sets the margin so that PossitionLayerObject lands exactly on the visible rectangle.
            // Example: a cell from X 100 to 300 and a visible rectangle from X 120 to 260 give
            // left 20 and right 40, so the label is placed at 120 with width 140. Requires the
            // zone's Cell to be set.
            if (md.VisibleRectMargin != default)
            {
                var rect = new Rect(md.VisibleRectMargin.Left + _zonesGridMargin.Left, md.VisibleRectMargin.Top + _zonesGridMargin.Top, this.Width - md.VisibleRectMargin.Right - md.VisibleRectMargin.Left, this.Height - md.VisibleRectMargin.Bottom - md.VisibleRectMargin.Top);

                var diffL = rect.X - hmz.Cell.Rect.X;
                var diffT = rect.Y - hmz.Cell.Rect.Y;
                var diffR = hmz.Cell.Rect.Right - rect.Right;
                var diffB = hmz.Cell.Rect.Bottom - rect.Bottom;

                var totalMargin = new Thickness(0, 0, 0, 0);

                uiData.Margin = new Thickness(diffL - totalMargin.Left, diffT - totalMargin.Top,
                    diffR + totalMargin.Right, diffB + totalMargin.Bottom);
            }
        }

        /// <summary>
        /// Builds one aggregate: its point comes from the cache, its cell from the grid under that
        /// point, and its Type from the first child or "". It copies the current filters, gathers
        /// every child's shots and applies the filters.
        /// </summary>
        private  ShootingZone BuildShootingZone(string group, IEnumerable<HeatMapZone> zones)
        {
            var point = GetShootingZonePoint(group);

            var first = zones.FirstOrDefault();

            var cell = GetCellForConditionAndPoint(zones.Select(z => z.Cell), c => true, point);

            var zone = new ShootingZone()
            {
                Group = group,
                Type = first != null ? first.Type : "",
                Point = point,
                Cell = cell,
                CellMetadataKey = CellMetadataKey,
                ChildZones = zones
            };

            zone.CopyFiltersFrom(_filterItem);
            foreach (var item in zones.SelectMany(s => s.AllShots))
            {
                zone.AllShots.Add(item);
            }

            zone.FilterAppliedShots(false);
            InitializeZoneUIData(zone);

            // Links each child that has a cell back to the aggregate, both on the child and in the
            // cell metadata under the key with "_ZoneStats" appended, e.g. "CellGroup_ZoneStats".
            foreach (var item in zones.Where(z => z.Cell != null))
            {
                item.Cell.CellMetadata[CellMetadataKey + "_ZoneStats"] = zone;
                item.ShootingZone = zone;
            }

            return zone;
        }

        /// <summary>
        /// Caches by group name only, so a CellMetadataKey change keeps old points until the next
        /// InitializeUI.
        /// </summary>
        private Point GetShootingZonePoint(string group)
        {
            if (group == null)
            {
                group = "";
            }

            Point point;
            if (_cashedZonePoints.TryGetValue(group, out point))
            {
                return point;
            }

            point = GetShootingZonePoint(group, CellMetadataKey, Host);

            _cashedZonePoints.Add(group, point);

            return point;
        }

        /// <summary>
        /// Averages the middle points of all cells whose metadata equals the group, keeps them 20
        /// units inside the host size, and converts the result to logical coordinates. Example:
        /// width 400 and average X 395 give X 380; average X 10 gives X 20. If no cell carries the
        /// group, Min throws InvalidOperationException.
        /// </summary>
        public static Point GetShootingZonePoint(string group, string cellMetadataKey, IHeatMapHost host)
        {
            if (group == null)
            {
                group = "";
            }

            // get cell if possible
            var cells = host.PossitionGrid.AllCells.Where(c => GetCellMetadataValue(c, cellMetadataKey) == group).ToArray();

            var minX = cells.Min(c => c.MiddlePoint.X);
            var maxX = cells.Max(c => c.MiddlePoint.X);

            var minY = cells.Min(c => c.MiddlePoint.Y);
            var maxY = cells.Max(c => c.MiddlePoint.Y);

            double margin = 20;
            var x = cells.Average(c => c.MiddlePoint.X);
            var y = cells.Average(c => c.MiddlePoint.Y);

            if (x > host.Size.Width - margin)
            {
                x = host.Size.Width - margin;
            }
            if (x < margin)
                x = margin;

            if (y > host.Size.Height - margin)
            {
                y = host.Size.Height - margin;
            }
            if (y < margin)
                y = margin;

            return host.ElementToLogicalPoint(new Point(x, y));
        }

        /// <summary>
        /// "ItemsSource" builds the aggregates, "ZonesVisibility" casts the value to
        /// HeatMapZoneItemsState and compares it with All, and any other parameter passes the value
        /// through.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string strParam = parameter as string;

            if (strParam == "ItemsSource")
            {
                return BuildItems(value as IEnumerable);
            }
            else if (strParam == "ZonesVisibility")
            {
                return ((HeatMapZoneItemsState)value) == HeatMapZoneItemsState.All;
            }

            return value;
        }

        /// <summary>
        /// Every binding that uses this converter is one-way, so converting back is not supported.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The list last built by BuildItems, including zones appended later for empty shapes.
        /// </summary>
        public IEnumerable<ShootingZone> ShootingZones { get; private set; }

        /// <summary>
        /// Registers the container with every grid cell whose metadata equals the zone's Group,
        /// then applies the current ItemTemplate. The item is expected to be a HeatMapZone and the
        /// container a ListBoxItem.
        /// </summary>
        protected override void PrepareContainerForItemOverride(AvaloniaObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);

            var zone = item as HeatMapZone;
            foreach (var cell in PossitionGrid.AllCells.Where(c => GetCellMetadataValue(c) == zone.Group))
            {
                cell.Items.Add(element as IHeatMapLayerItem);
            }

            var container = element as ListBoxItem;

            container.ContentTemplate = this.ItemTemplate;
        }

        /// <summary>
        /// Undoes the cell registration using the same Group match as
        /// PrepareContainerForItemOverride.
        /// </summary>
        protected override void ClearContainerForItemOverride(AvaloniaObject element, object item)
        {
            base.ClearContainerForItemOverride(element, item);

            var zone = item as HeatMapZone;
            foreach (var cell in PossitionGrid.AllCells.Where(c => GetCellMetadataValue(c) == zone.Group))
            {
                cell.Items.Remove(element as IHeatMapLayerItem);
            }
        }

        /// <summary>
        /// Replaces the base position with the cell rectangle shrunk by the zone's UI margin.
        /// Example: cell (100, 50, 80, 60) with the default margin of -20 gives (80, 30, 120, 100),
        /// so the item sits at 80, 30 and is 120 by 100.
        /// </summary>
        protected override void PossitionLayerObject(IHeatMapLayerItem item, object dataItem)
        {
            base.PossitionLayerObject(item, dataItem);

            var point = item.OriginalElementPosition;
            var zone = dataItem as ShootingZone;

            var margin = zone.ShootingZoneUIData.Margin;

            var cellRect = zone.Cell.Rect;

            cellRect = new Rect(cellRect.X + margin.Left, cellRect.Y + margin.Top,
                cellRect.Width - margin.Right - margin.Left, cellRect.Height - margin.Bottom - margin.Top);

            point = cellRect.TopLeft;
            Canvas.SetTop(item as Control, point.Y);
            Canvas.SetLeft(item as Control, point.X);

            var container = item as Control;

            if (item is HeatMapLayerItem)
            {
                (item as HeatMapLayerItem).ElementPosition = point;
            }

            container.Height = cellRect.Height;
            container.Width = cellRect.Width;
        }


        #region ZoneTemplateType

        public ZoneTemplateType ZoneTemplateType
        {
            get => GetValue(ZoneTemplateTypeProperty);
            set => SetValue(ZoneTemplateTypeProperty, value);
        }

        /// <summary>
        /// "CellMainGroup" shares the "CellGroupItemTemplate" resource. For any type other than
        /// None it tries the key with "_" and the type appended, e.g.
        /// "CellGroupItemTemplate_Large", and falls back to the default when that key is missing.
        /// Descriptions show only for None and Large.
        /// </summary>
        private void OnZoneTemplateTypeChanged()
        {
            var templateKey = (CellMetadataKey == "CellMainGroup" ? "CellGroup" : CellMetadataKey) + "ItemTemplate";
            var defaultTemplate = Resources[templateKey] as DataTemplate;

            var finalTemplate = defaultTemplate;
            if (ZoneTemplateType != ZoneTemplateType.None)
            {
                templateKey = templateKey + "_" + ZoneTemplateType.ToString();
                if (Resources.ContainsKey(templateKey))
                {
                    finalTemplate = Resources[templateKey] as DataTemplate;
                }
            }
            ItemTemplate = finalTemplate ?? defaultTemplate;
            ZoneDescriptionVisibility = ZoneTemplateType == ZoneTemplateType.None || ZoneTemplateType == ZoneTemplateType.Large;
        }

        public static readonly StyledProperty<ZoneTemplateType> ZoneTemplateTypeProperty =
            AvaloniaProperty.Register<ShootingZonesLayer, ZoneTemplateType>(nameof(ZoneTemplateType));


        public bool ZoneDescriptionVisibility
        {
            get { return GetValue(ZoneDescriptionVisibilityProperty); }
            set { SetValue(ZoneDescriptionVisibilityProperty, value); }
        }

        public static readonly StyledProperty<bool> ZoneDescriptionVisibilityProperty =
            AvaloniaProperty.Register<ShootingZonesLayer, bool>(nameof(ZoneDescriptionVisibility), true);


        #endregion ZoneTemplateType

        /// <summary>
        /// When false, SetZonesGridColors leaves the shapes untouched. When ShowGroupNames is true,
        /// zones added for empty shapes get a null Group.
        /// </summary>
        public bool ShowShotGroupBackground { get; set; }
        public bool ShowGroupNames { get; set; }


        /// <summary>
        /// UI setting changes rerun the full show/hide path so templates, items and colors follow
        /// the new settings.
        /// </summary>
        protected override void OnUISettingsChangedOverride()
        {
            OnVisibilityChanged();
        }
    }
}
