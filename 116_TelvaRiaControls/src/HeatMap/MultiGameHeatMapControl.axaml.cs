/*
 * Hosts a multi-game heat map whose three-way ShowType, chosen by list index, sets the base
 * control's HeatMapShowType and is saved through UpdateSettings. The constructor binds the item
 * layers and places the details panel under the scaled content. It also keeps the zoom slider and
 * ZoomBorder in step through a shared flag and copies pan and zoom into ZoomPanState. Saved
 * settings are restored later from the dispatcher queue, which seeds the remembered shooting-zones
 * variant before the final ShowType is applied.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Converters;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.LogicalTree;
using Avalonia.Markup.Xaml;
using Avalonia.Threading;
using TelvaRia.Core.Telemetry;
using TelvaRia.Model.Extensions;
using TelvaRia.Model.HeatMap;
using TelvaRia.Model.HeatMap.Contracts;
using TelvaRia.Model.Services;
using Pelberia.Client.Telemetry;
using Pelberia.Controls.Converters;
using Pelberia.Controls.HeatMap.Contracts;

namespace TelvaRia.Controls.HeatMap
{
    public class MultiGameHeatMapControl : MultiGameHeatMapControlBase
    {
        public static readonly StyledProperty<MultiGameShowType> ShowTypeProperty = AvaloniaProperty.Register<MultiGameHeatMapControl, MultiGameShowType>(nameof(ShowType));
        /// <summary>
        /// Last shooting-zones variant seen on HeatMapShowType, kept by the subscription below, so
        /// that returning to ShootingZones brings back that variant rather than the
        /// attempts-percentage default.
        /// </summary>
        private HeatMapShowType? _prevZones;

        public CellTypeLayer CellsLayer3pt { get; }
        public CellTypeLayer CellsLayer2pt { get; }

        static MultiGameHeatMapControl()
        {
            ShowTypeProperty.Changed.AddClassHandler<MultiGameHeatMapControl>((s, v) => s.OnShowTypeChanged());
        }

        /// <summary>
        /// A ShowType outside the three cases leaves HeatMapShowType unchanged, but the new
        /// ShowType is still saved.
        /// </summary>
        private void OnShowTypeChanged()
        {
            switch (ShowType)
            {
                case MultiGameShowType.Heat:
                    HeatMapShowType = HeatMapShowType.Heat;
                    break;
                case MultiGameShowType.ShootingZones:
                    HeatMapShowType = _prevZones ?? HeatMapShowType.ShootingZonesAttemptsPercentage;
                    break;
                case MultiGameShowType.Voronoi:
                    HeatMapShowType = HeatMapShowType.Voronoi;
                    break;
            }

            UpdateSettings(settings => settings.ShowType = ShowType);
        }

        /// <summary>
        /// The variant is saved only in ShootingZones mode, so Heat or Voronoi never overwrite the
        /// saved zones variant that RestoreHeatMapSettings checks with IsShootingZones.
        /// </summary>
        protected override void OnHeatMapShowTypeChanged()
        {
            base.OnHeatMapShowTypeChanged();

            if (ShowType == MultiGameShowType.ShootingZones)
            {
                UpdateSettings(settings => settings.HeatMapShowType = HeatMapShowType);
            }
        }

        public MultiGameHeatMapControl()
        {
            InitializeComponent();

            // Bound to this control itself rather than found up the visual tree: an ancestor lost as
            // the page leaves would clear the template and rebuild the markers while they detach.
            var objectsLayer = this.Get<HeatMapLayerControl>("ObjectsLayer");
            objectsLayer.Bind(ItemsControl.ItemTemplateProperty, this.GetObservable(ElementTemplateProperty));
            var objectDetailsLayer = this.Get<HeatMapLayerControl>("ObjectDetailsLayer");
            objectDetailsLayer.Bind(ItemsControl.ItemsSourceProperty, this.GetObservable(ObjectsItemsSourceProperty));
            objectDetailsLayer.Bind(ItemsControl.ItemTemplateProperty, this.GetObservable(ObjectDetailsElementTemplateProperty));

            CellsLayer2pt = (CellTypeLayer)GetLayerByName(nameof(CellsLayer2pt));
            CellsLayer3pt = (CellTypeLayer)GetLayerByName(nameof(CellsLayer3pt));

            var detailsTimeSpanPanel = this.Get<Panel>("detailsTimeSpanPanel");
            var rootViewBox = this.Get<Viewbox>("rootViewBox");
            var vbc = rootViewBox.Child;

            // Bounds are skipped until both the Viewbox and its child have been laid out. For
            // example, an 800-wide Viewbox whose child's bottom-right maps to (700, 500) gives
            // margins (100, 500, 100, 0), which puts the panel under the content with equal side
            // insets.
            var value = rootViewBox
                .GetObservable(BoundsProperty)
                .Where(v => v != default && vbc.Bounds != default)
                .Select(b =>
                {
                    var relative = vbc.Bounds.BottomRight.Transform(vbc.TransformToVisual(rootViewBox).Value);
                    var m = b.Width - relative.X;
                    return new Thickness(m, relative.Y, m, 0);
                });

            detailsTimeSpanPanel.Bind(Layoutable.MarginProperty, value);

            var showTypes = this.Get<ListBox>("showTypes");

            // The list index is cast straight to the enum, so the order of the list items must
            // follow the enum's integer values.
            var binding = new TwoWayFuncValueConverter<MultiGameShowType, int>(s => (int) s, v => (MultiGameShowType) v);

            showTypes.Bind(SelectingItemsControl.SelectedIndexProperty, new Binding
            {
                Source = this,
                Path = nameof(ShowType),
                Mode = BindingMode.TwoWay,
                Converter = binding
            });

            this.GetObservable(HeatMapShowTypeProperty)
                .Where(v => v.IsShootingZones())
                .Subscribe(v => { _prevZones = v; });

            var zoom = this.Get<ZoomBorder>("zoom");

            // Every change of show type resets pan and zoom, and input is enabled only for Heat.
            this.GetObservable(HeatMapShowTypeProperty).Subscribe(_ =>
            {
                zoom.Reset();
                zoom.EnableInput = HeatMapShowType == HeatMapShowType.Heat;
            });

            var zoomSlider = this.Get<Slider>("zoomSlider");

            // Shared by both zoom subscriptions. It starts true so that events raised during setup
            // are ignored until it is cleared below, and it is raised around each write so that
            // the slider and zoom do not echo each other.
            var skip = true;

            // Slider drags are sampled every 50 ms. Sample emits from its timer, so values go
            // through ObserveOnUI before they reach the ZoomBorder.
            zoomSlider.GetObservable(RangeBase.ValueProperty)
                .Where(_ => !skip)
                .Sample(TimeSpan.FromMilliseconds(50))
                .ObserveOnUI()
                .Subscribe(v =>
                {
                    skip = true;
                    zoom.AutoSetZoom(v, true);
                    skip = false;
                });

            zoom.GetObservable(ZoomBorder.ZoomProperty)
                .Where(_ => !skip)
                .Subscribe(v =>
                {
                    skip = true;
                    zoomSlider.Value = v;
                    skip = false;
                });


            skip = false;
            // Keeps the visible area in content coordinates. For example, zoom 2 and offset (-100,
            // -50) give Offset (50, 25), and 400×300 bounds give a ZoomRect that is 200×150.
            zoom.GetObservable(ZoomBorder.OffsetProperty).Subscribe(v =>
            {
                ZoomPanState.Offset = (Point)(zoom.Offset * -1 / zoom.Zoom);
                ZoomPanState.ZoomRect = new Rect(ZoomPanState.Offset, zoom.Bounds.Size / zoom.Zoom);
            });

            // When Meter is null, no zoom or offset event is tracked.
            zoom.GetPropertyChangedObservable(ZoomBorder.ZoomProperty)
                .Subscribe(_ => OpenTelemetryClient.Instance.Meter?.TrackZoomChanged(ZoomChangedEvent.ZoomLevelChanged));

            zoom.GetPropertyChangedObservable(ZoomBorder.OffsetProperty)
                .Subscribe(_ => OpenTelemetryClient.Instance.Meter?.TrackZoomChanged(ZoomChangedEvent.OffsetChanged));

            zoomSlider.Bind(IsVisibleProperty, this.GetObservable(HeatMapShowTypeProperty).Select(v => v == HeatMapShowType.Heat));

            Initialize();

            // Queued at background priority instead of being run inside the constructor.
            Dispatcher.UIThread.InvokeAsync(RestoreHeatMapSettings, DispatcherPriority.Background);
        }

        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }

        public MultiGameShowType ShowType
        {
            get => GetValue(ShowTypeProperty);
            set => SetValue(ShowTypeProperty, value);
        }

        /// <summary>
        /// ShowType is first set to ShootingZones and then the saved variant is assigned, which is
        /// recorded in _prevZones and saved. The final ShowType assignment can then switch to Heat
        /// or Voronoi and still keep that variant for later.
        /// </summary>
        void RestoreHeatMapSettings()
        {
            var provider = this.GetFromContainer<IHeatMapSettingsProvider>();

            var settings = provider.GetSettings();

            SelectedShapeType = settings.ShapeType;

            if (settings.HeatMapShowType.IsShootingZones())
            {
                ShowType = MultiGameShowType.ShootingZones;
                
                HeatMapShowType = settings.HeatMapShowType;

                HeatMapZoneItemsState = settings.ZoneItemsState;
            }

            // With no saved key, the second attempts option is the default. A saved key that is
            // no longer among the options also falls back to it.
            SelectedAttemptsOption =
                settings.AttemptsOptionKey != null && AttemptsOptions.ContainsKey(settings.AttemptsOptionKey)
                    ? AttemptsOptions.First(kvp => kvp.Key == settings.AttemptsOptionKey)
                    : AttemptsOptions.Skip(1).First();

            // A null key keeps the brush set that is currently selected.
            if (settings.BrushSetKey != null)
            {
                SelectedBrushSetKey = settings.BrushSetKey;
            }

            // When the saved ShowType is already ShootingZones, the value does not change, so
            // OnShowTypeChanged does not run again.
            ShowType = settings.ShowType;
            ZoneTemplateType = settings.ZoneTemplateType;
            DisplayNumbers = settings.DisplayNumbers;
            DisplayPercentages = settings.DisplayPercentages;
        }
    }
}
