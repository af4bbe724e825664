/*
 * Draws a small preview of the heat-map court that marks which part of the host is in view and
 * which areas are selected. Setting Host wires two subscriptions. Changes of the host's zoom
 * rectangle go through HandleZoomPreview. Clicks on the layer that matches the host's show type go
 * through the click handler into HandleSelectionRectsChanged. Both paths scale host coordinates
 * into this control's own Bounds with BuildZoomRect and place the result by margins, so correct
 * drawing depends on the control having been laid out.
 */
using Pelberia;
using System;
using System.Collections.Generic;
using TelvaRia.Controls.HeatMap.Contracts;
using Pelberia.Controls.HeatMap;
using Pelberia.Controls.HeatMap.Contracts;
using Pelberia.Controls.HeatMap.Specialized.MultiGame;
using Pelberia.Controls.HeatMap.Specialized.MultiGame.Model;
using System.Linq;
using Avalonia;
using Avalonia.Collections;
using Avalonia.Controls;
using Avalonia.Controls.Shapes;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using Avalonia.Styling;
using TelvaRia.Controls.HeatMap.Courts;
using TelvaRia.Model.Extensions;
using Pelberia.HeatMap.Model;
using System.Reactive.Disposables;
using System.Reactive;
using System.Reactive.Linq;
using ReactiveUI;

namespace TelvaRia.Controls.HeatMap
{
    public class ZoomPreviewControl : UserControl
    {
        /// <summary>
        /// Holds one template-built element per selection rectangle; it is cleared and refilled on
        /// each handled click.
        /// </summary>
        Grid selectionGrid;
        IDataTemplate selectionRectTemplate;
        /// <summary>
        /// Marks the visible part of the host; its margins are reset on each change of the host's
        /// zoom rectangle.
        /// </summary>
        Rectangle zoomRect;
        Grid courtGrid;

        /// <summary>
        /// Class handlers rebuild the court when the layer type changes and rewire subscriptions
        /// when Host is set. Setting Host again disposes the subscriptions of the previous host
        /// before the new set is wired.
        /// </summary>
        static ZoomPreviewControl()
        {
            CourtBackgroundLayerTypeProperty.Changed.AddClassHandler<ZoomPreviewControl>((c, v) => c.OnCourtChanged());
            HostProperty.Changed.AddClassHandler<ZoomPreviewControl>((c, v) => c.OnHostChanged());
        }

        public ZoomPreviewControl()
        {
            InitializeComponent();

            selectionGrid = this.Get<Grid>("selectionGrid");
            zoomRect = this.Get<Rectangle>("zoomRect");
            courtGrid = this.Get<Grid>("zpcourtGrid");

            // The brush must be read before OnCourtChanged runs below, because that method uses it
            // to recolor the court lines.
            selectionRectTemplate = Resources["selectionRectTemplate"] as IDataTemplate;
            _courtForegroundBrush = Resources["CourtForegroundBrush"] as IBrush;

            // Builds the court once at construction, since the class handler only runs when the
            // property's value changes.
            OnCourtChanged();
        }

        private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

        void HandleSelectionRectsChanged(PivotHeatMapSelectionData data)
        {
            // Each call redraws from scratch, so the whole selection display is replaced rather
            // than updated.
            this.selectionGrid.Children.Clear();

            var rects = data.SelectionObjectsRects.Select(o => o.Value);

            foreach (var rect in rects)
            {
                var r = BuildSelectionRect(rect, data.TotalRect);

                selectionGrid.Children.Add(r);
            }

            // A cell gets its own rectangle only if no selection object already lists it, so
            // covered cells are not drawn twice. On a view change every cell is drawn, since the
            // click handler passes an empty rectangle dictionary then.
            foreach (var cell in data.SelectedCells)
            {
                if (data.IsViewChange || !data.SelectionObjectsSelectedCells.Any(o => o.Value.Contains(cell)))
                {
                    var cellRect = BuildSelectionRect(cell.Rect, data.TotalRect);

                    selectionGrid.Children.Add(cellRect);
                }
            }
        }

        Control BuildSelectionRect(Avalonia.Rect rect, Avalonia.Rect totalRect)
        {
            var selRect = selectionRectTemplate.Build(null) as Control;

            var zoomRect = BuildZoomRect(rect, totalRect);

            var w = this.Bounds.Width;
            var h = this.Bounds.Height;

            // The Thickness turns the scaled rect into distances from each edge of the preview: in
            // a 200x100 preview a rect at (20,10) sized 40x30 gives margins 20, 10, 140 and 60.
            selRect.Margin = new Avalonia.Thickness(zoomRect.X, zoomRect.Y, w - zoomRect.Right, h - zoomRect.Bottom);

            return selRect;
        }

        /// <summary>
        /// Scales a rect from host coordinates into this control's Bounds by dividing by the size
        /// ratios. With a 1000x500 total rect and a 200x100 preview the ratio is 5 on both axes, so
        /// a host rect at (500,250) sized 100x50 maps to (100,50) sized 20x10.
        /// </summary>
        Avalonia.Rect BuildZoomRect(Avalonia.Rect rect, Avalonia.Rect totalRect)
        {
            var actualX = rect.X;

            var actualY = rect.Y;

            var actualW = rect.Width;
            var actualH = rect.Height;

            var w = Bounds.Width;
            var h = Bounds.Height;

            var ratioX = totalRect.Width / w;
            var ratioY = totalRect.Height / h;

            var zoomRect = new Avalonia.Rect(actualX / ratioX, actualY / ratioY, actualW / ratioX, actualH / ratioY);

            // Clamping the origin moves only X or Y; the width or height is kept, so the rect
            // keeps its full size.
            if (zoomRect.X<0)
            {
                zoomRect = zoomRect.WithX(0);
            }


            if (zoomRect.Y < 0)
            {
                zoomRect = zoomRect.WithY(0);
            }

            // A rect running past the right or bottom edge is cut to end at that edge: X 180 with
            // width 40 in a 200-wide preview becomes width 20.
            if (zoomRect.Right>w)
            {
                zoomRect = zoomRect.WithWidth(w - zoomRect.X);
            }

            if (zoomRect.Bottom>h)
            {
                zoomRect = zoomRect.WithHeight(h - zoomRect.Y);
            }

            return zoomRect;
        }
        void HandleZoomPreview(ZoomPreviewData data)
        {
            var w = this.Bounds.Width;
            var h = this.Bounds.Height;

            var zoomRect = BuildZoomRect(data.VisibleRect, data.TotalRect);

            // The marker is kept at least 5 units wide and high; near the right or bottom edge
            // this can make its far edge pass the preview and give a negative margin, e.g. X 198
            // in a 200-wide preview gives a right margin of -3.
            if (zoomRect.Width < 5)
            {
                zoomRect = zoomRect.WithWidth(5);
            }

            if (zoomRect.Height < 5)
            {
                zoomRect = zoomRect.WithHeight(5);
            }

            this.zoomRect.Margin = new Avalonia.Thickness(zoomRect.X, zoomRect.Y, w - zoomRect.Right, h - zoomRect.Bottom);
            // The marker is hidden when it covers the whole preview within one unit; in a 200x100
            // preview a 199.5x100 rect hides it.
            this.zoomRect.IsVisible = !(zoomRect.Width >= w - 1 && zoomRect.Height >= h - 1);
        }

        private CourtBackgroundLayerType _courtBackgroundLayerType;

        public CourtBackgroundLayerType CourtBackgroundLayerType
        {
            get { return _courtBackgroundLayerType; }
            set
            {
                SetAndRaise(CourtBackgroundLayerTypeProperty, ref _courtBackgroundLayerType, value);
            }
        }

        public static readonly DirectProperty<ZoomPreviewControl, CourtBackgroundLayerType> CourtBackgroundLayerTypeProperty =
              AvaloniaProperty.RegisterDirect<ZoomPreviewControl, CourtBackgroundLayerType>(nameof(CourtBackgroundLayerType),
                  o => o.CourtBackgroundLayerType, (o, v) => o.CourtBackgroundLayerType = v);

        private IMGHeatMapHost _host;
        /// <summary>
        /// Binds one-way by default and is null when unset; a null host leaves the control with no
        /// subscriptions.
        /// </summary>
        public static readonly DirectProperty<ZoomPreviewControl, IMGHeatMapHost> HostProperty =
             AvaloniaProperty.RegisterDirect<ZoomPreviewControl, IMGHeatMapHost>(
                 nameof(Host),
                 c => c.Host,
                 (c, v) => c.Host = v,
                 unsetValue: null,
                  BindingMode.OneWay);

        public IMGHeatMapHost Host
        {
            get { return _host; }
            set
            {
                SetAndRaise(HostProperty, ref _host, value);
            }
        }

        void OnCourtChanged()
        {
            // Only the child named courtGrid stays visible, at full opacity; every other child of
            // the generated background is hidden. Shapes with a positive stroke get double
            // thickness and the foreground brush.
            var background = CourtBackgroundLayer.CreateBackgroundForType(CourtBackgroundLayerType);
            courtGrid.Children.Clear();
            foreach (Control el in background.Children.OfType<Control>())
            {
                if (el.Name == "courtGrid")
                {
                    el.Opacity = 1;
                    foreach (var v in (el as Panel).Children.OfType<Shape>())
                    {
                        if (v.StrokeThickness>0)
                        {
                            v.StrokeThickness = v.StrokeThickness * 2;
                            v.Stroke = _courtForegroundBrush;
                        }
                    }

                }
                else
                {
                    el.IsVisible = false;
                }
            }
                // The whole background is added, hidden children included, after the previous one
                // was cleared.
                courtGrid.Children.Add(background);
        }
        IBrush _courtForegroundBrush;
        /// <summary>
        /// Owns everything wired for the current Host and is replaced as a whole when Host changes.
        /// </summary>
        CompositeDisposable _hostSubscriptions;

        void OnHostChanged()
        {
            // Disposing first stops events from the previous host before the new one is wired; a
            // fresh set is made even for a null host.
            _hostSubscriptions?.Dispose();
            _hostSubscriptions = new CompositeDisposable();

            if (Host == null)
            {
                return;
            }

            // mouseEvents holds the click subscription for the current show type, and prev the
            // layer of the last handled click; both are captured by the closures below and last as
            // long as this host's wiring.
            CompositeDisposable mouseEvents = null;
            IHeatMapLayerUI prev = null;

            // The lambda reads mouseEvents when it runs, so disposing the host set also ends
            // whichever click subscription is current at that moment.
            _hostSubscriptions.Add(Disposable.Create(() => mouseEvents?.Dispose()));

            _hostSubscriptions.Add((Host as Control).GetObservable(MultiGameHeatMapControlBase.HeatMapShowTypeProperty).Subscribe((HeatMapShowType t) =>
            {
                // The layer is looked up by the show-type name plus "Layer". A show type with no
                // matching layer (Heat, Voronoi) leaves tl null, and no clicks are followed then.
                var tl = (IHeatMapLayerUI)Host.GetLayerByName(t.ToString() + "Layer");

                // Each show-type change drops the previous layer's click subscription before a new
                // one may be made.
                mouseEvents?.Dispose();
                mouseEvents = new CompositeDisposable();
                if (tl == null)
                    return;

                // Passes only bounds pairs whose first item is the default rect and whose second
                // is not, i.e. the control receiving a size. CombineLatest then holds clicks back
                // until that has happened once, since BuildZoomRect needs real Bounds. Another
                // such bounds event replays the latest click.
                var layerBonds = this.GetObservable(Visual.BoundsProperty)
                    .CombineWithPrevious()
                    .Where(e =>
                    {
                        return e.Item1 == default && e.Item2 != default;
                    });

                var clicks = Observable.FromEventPattern<MouseEventHeatMapLayer>(tl, "LayerMouseClick")
                    .ThrottleOnUISmall();

               var obs =  layerBonds
                    .CombineLatest(clicks, (b, m) => m);


                var d = obs.Subscribe((m) =>
                {
                    var info = m.EventArgs.MouseInfo;

                    if (info == null)
                    {
                        return;
                    }

                    // By default the cells are the host grid's selected cells whose items pass
                    // Helpers.Any.
                    IEnumerable<HeatMapPossitionGridCell> cells = Host.PossitionGrid.AllCells.Where(c => c.IsSelected
                            && Helpers.Any(c.Items)).ToArray();

                    // A shooting-zones layer replaces them with the cells of its selected child
                    // zones; otherwise, if the grid gave none, the host's selected heat-map zones
                    // supply the cells.
                    if (tl is ShootingZonesLayer)
                    {
                        cells = (tl as ShootingZonesLayer)
                            .ShootingZones
                            .SelectMany(z => z.ChildZones)
                            .Where(z => z.IsSelected)
                            .ToList()
                            .Select(c => c.Cell);
                    }
                    else if (cells.Count() == 0 && Host.HeatMapInfo != null && Host.HeatMapInfo.AllHeatMapZones!=null)
                    {
                        var s = Host.HeatMapInfo.AllHeatMapZones.Where(c => c.IsSelected);

                        if (s!=null)
                        {
                            cells = s.Select(c => c.Cell);
                        }
                    }

                    bool isViewChange = false;

                    IDictionary<Control, Avalonia.Rect> rects = new Dictionary<Control, Avalonia.Rect>();


                    // The click's own selection rectangles are used only on the first click or
                    // when the layer equals the last handled one. After a switch of layer they are
                    // left out and the view-change flag is set, so every selected cell is drawn.
                    if (prev == null || prev == tl)
                    {
                        rects = info.SelectionObjectsRects;
                    }
                    else
                    {
                        isViewChange = true;
                    }

                    // The total rect is the host size placed at the origin, the extent that
                    // BuildZoomRect scales against.
                    var data = new PivotHeatMapSelectionData(Host,
                    rects,
                    info.SelectionObjectsSelectedCells,
                    cells,
                    new Avalonia.Rect(0, 0, Host.Size.Width, Host.Size.Height), isViewChange);

                    HandleSelectionRectsChanged(data);

                    // Set after drawing, so the next click is compared against this layer.
                    prev = tl;
                });

                mouseEvents.Add(d);
            }));

            // Each change of the zoom rectangle reads the zoom state and element rect afresh and
            // repositions the visible-area marker.
            _hostSubscriptions.Add(Host.ZoomPanState.WhenAnyValue(h=>h.ZoomRect).Subscribe(v =>
            {
                var state = Host.ZoomPanState;

                var data = new ZoomPreviewData()
                {
                    VisibleRect = state.ZoomRect,
                    MaxValue = state.MaximumScale,
                    MinValue = state.MinimumScale,
                    Value = state.Scale,
                    TotalRect = Host.ElementRect
                };

                HandleZoomPreview(data);
            }));
        }

    }

    /// <summary>
    /// Carries the zoom state handed to HandleZoomPreview; the scale values travel with it, while
    /// placement uses only VisibleRect and TotalRect.
    /// </summary>
    public class ZoomPreviewData
    {
        public Avalonia.Rect TotalRect
        {
            get; set;
        }

        public double MinValue
        {
            get; set;
        }
        public double MaxValue
        {
            get; set;
        }
        public double Value
        {
            get; set;
        }
        public Avalonia.Rect VisibleRect
        {
            get; set;
        }
    }

    /// <summary>
    /// Bundles one click's selection for HandleSelectionRectsChanged: rectangles and cell lists per
    /// selection object, the selected cells, and the host extent they are measured in.
    /// </summary>
    public class PivotHeatMapSelectionData
    {
        public PivotHeatMapSelectionData(Pelberia.Controls.HeatMap.Contracts.IHeatMapHost host, IDictionary<Control, Avalonia.Rect> selectionObjectsRects,
            IDictionary<Control, IEnumerable<HeatMapPossitionGridCell>> selectionObjectsSelectedCells, IEnumerable<HeatMapPossitionGridCell> selectedCells, Rect totalRect, bool isViewChange)
        {
            this.Host = host;
            this.SelectionObjectsRects = selectionObjectsRects;
            this.SelectionObjectsSelectedCells = selectionObjectsSelectedCells;
            this.TotalRect = totalRect;
            this.SelectedCells = selectedCells;
            this.IsViewChange = isViewChange;
        }

        /// <summary>
        /// True when the click came from a different layer than the previous one; the rectangle
        /// dictionary is then empty and every selected cell is drawn.
        /// </summary>
        public bool IsViewChange
        {
            get;
            set;
        }

        public Pelberia.Controls.HeatMap.Contracts.IHeatMapHost Host
        {
            get; private set;
        }

        public IDictionary<Control, Avalonia.Rect> SelectionObjectsRects
        {
            get; private set;
        }

        public IDictionary<Control, IEnumerable<HeatMapPossitionGridCell>> SelectionObjectsSelectedCells
        {
            get; private set;
        }

        public IEnumerable<HeatMapPossitionGridCell> SelectedCells
        {
            get; private set;
        }

        public Avalonia.Rect TotalRect
        {
            get; private set;
        }
    }
}
