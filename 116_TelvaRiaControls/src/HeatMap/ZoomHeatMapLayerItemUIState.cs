/*
 * Computes the display state of one zoomed heat-map layer item (fill, stroke, width, foreground,
 * text and item visibility, and the active value converter) from a HeatMapZone context and the
 * owning host's settings. The constructor waits until Parent, HMConverter and Context are all set,
 * then runs Initialize once. Initialize builds two shared streams: one pairs the context with the
 * host's show type, and one carries the context's FGP, FGA and zone FGP. Each output property is
 * bound to a projection of those streams through the current Converter, and both streams are
 * connected only after every binding is attached.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Text;
using Avalonia;
using Avalonia.Collections;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Media;
using ReactiveUI;
using TelvaRia.Model.Extensions;
using Pelberia.Controls.HeatMap.Contracts;
using Pelberia.Controls.HeatMap.Specialized.MultiGame.Model;

namespace TelvaRia.Controls.HeatMap
{
    public class ZoomHeatMapLayerItemUIState : AvaloniaObject
    {
        /// <summary>
        /// Converter parameter for the stroke brush, passed through ConvertWithContext.
        /// </summary>
        const string _borderKey = "border";
        public ZoomHeatMapLayerItemUIState()
        {
            // Take(1) means Initialize runs only at the first moment all three are non-null, and
            // later changes never rebuild the bindings. Context changes still reach them through
            // ContextProperty.
            Observable.CombineLatest<object>(
                this.GetObservable(ParentProperty),
                this.GetObservable(HMConverterProperty),
                this.GetObservable(ContextProperty))
                .Where(v => v.All(a => a != null)).Take(1)
            .Subscribe(_ =>
            {
                this.Initialize();
            });
            
        }

        void Initialize()
        {
            // The host is resolved once through Parent.Cell.Grid.Host. The AvaloniaObject casts
            // below require it to derive from AvaloniaObject.
            var host= (Parent.Cell.Grid.Host as IMGHeatMapHost);
            var selBrushKey = ((AvaloniaObject)host).GetObservable(MultiGameHeatMapControlBase.SelectedBrushSetKeyProperty);
            var opt = ((AvaloniaObject)host).GetObservable(MultiGameHeatMapControlBase.SelectedAttemptsOptionProperty);
            // Publish makes this one shared stream that emits only after Connect, so the converter
            // binding and baseUi see the same context/show-type pairs.
            var convUpdates = this.GetObservable(ContextProperty).CombineLatest(host.WhenAnyValue(h => h.HeatMapShowType),
            (context, showtype) => (context, showtype)).Publish();
            // The brush set key, attempts option, FGP, FGA, zone and zone FGP feeds act only as
            // triggers, and the result is read afresh from the current Context c. StartWith seeds
            // the member feeds with 0 or the default zone.
            var baseUi = selBrushKey.CombineLatest(opt, this.WhenAnyValue(v => v.Context), this.WhenAnyValue(v => v.Context.FGP).StartWith(0d), this.WhenAnyValue(v => v.Context.FGA).StartWith(0), this.WhenAnyValue(v => v.Context.ShootingZone).StartWith(default(HeatMapZone)), this.WhenAnyValue(v => v.Context.ShootingZone.FGP).StartWith(0d), convUpdates, (a, _, c, fga, fgp, sz, zFgp, ctx) =>
            {
                return (FGP: c.FGP, c.FGA, c.ShootingZone?.FGP);

            }).Publish();

            var visibilityUpdates = this.Parent.WhenAnyValue(v => v.FGAVisible);

            // Asks HMConverter for the converter to use, passing Context as the value and a
            // show-type key as the parameter. For example, FullZone gives
            // Cell_hmFullZoneConverter.
            this.Bind(ConverterProperty, convUpdates.Select(key => new BindingValue<IValueConverter>(Convert<IValueConverter>(HMConverter, Context, ConverterKey(key.showtype)))));

            this.Bind(FillBrushProperty, baseUi.Select(o =>
            {
                var zoneFg = Context.ShootingZone?.FGP ?? 0;
                var converter = Converter;
                // In shooting-zone modes with a zone present, the fill converter comes from the
                // zone cell's metadata instead. With no zone, Converter is kept and zoneFg falls
                // back to 0.
                if(host.HeatMapShowType.IsShootingZones() && Context.ShootingZone!=null)
                {
                    var converterKey = (host.HeatMapShowType == HeatMapShowType.CellView_ZoneHeatmap_ShootingZone
                       || host.HeatMapShowType == HeatMapShowType.CellView_ZoneHeatmap_FullZone) ? "hmFullZoneConverter" : "hmZoneConverter";

                    converter = Context.ShootingZone.Cell.GetCellMetadataValueOrDefault<IValueConverter>(converterKey);
                }
                // Zone modes colour by the zone's FGP, and other modes by the item's own FGP.
                return new BindingValue<IBrush>(host.HeatMapShowType.IsShootingZones() ? Convert<IBrush>(converter, zoneFg,"background") :
                Convert<IBrush>(converter,o.FGP, "background"));
            }));

            // Width scales with attempts (FGA) through the size parameter, not with FGP.
            this.Bind(WidthProperty, baseUi.Select(o =>
            new BindingValue<double>(Convert<double>(Converter, o.FGA,"size")
            )));

            this.Bind(StrokeProperty, baseUi.Select(o =>
            {
                var zoneFg = Context.ShootingZone?.FGP ?? 0;
                // useContext false makes ConvertWithContext pass the number rather than the
                // Context object, whatever the show type.
                return new BindingValue<IBrush>( host.HeatMapShowType.IsShootingZones()? ConvertWithContext<IBrush>(zoneFg,_borderKey, false) :ConvertWithContext<IBrush>(o.FGP, _borderKey, false));
            }));
            this.Bind(StrokeThicknessProperty, baseUi.Select(o =>
            {
                var zoneFg = Context.ShootingZone?.FGP ?? 0;
                return new BindingValue<double>(host.HeatMapShowType.IsShootingZones()? Convert<double>(Converter, zoneFg,"borderStrokeThickness"):Convert<double>(Converter, o.FGP, "borderStrokeThickness"));
            }));
            this.Bind(ForegroundProperty, baseUi.Select(o =>
            {
                // Each zone view has its own foreground key, and every other show type uses the
                // plain foreground key.
                var converterKey = host.HeatMapShowType switch
                {
                    HeatMapShowType.CellView_ZoneHeatmap_ShootingZone => "Cell_MainZoneForeground",
                    HeatMapShowType.CellView_ZoneHeatmap_FullZone => "Cell_FullZoneForeground",
                    HeatMapShowType.CellView_ZoneHeatmap_ZoneCell => "Cell_ZoneForeground",
                    _ => "foreground"

                };
                // With useContext left null, zone modes pass Context itself to the converter. So
                // these zone keys receive a HeatMapZone, while the default key receives FGP.
                return new BindingValue<IBrush>( ConvertWithContext<IBrush>(o.FGP, converterKey));
            }));
            // DisplayNumbers only re-triggers the evaluation, and its value is not read. Text
            // shows when the converter reports visibility1 for FGA, or whenever the parent's
            // FGAVisible is true.
            this.Bind(IsTextVisibleProperty, ((AvaloniaObject)host!).GetObservable(MultiGameHeatMapControlBase.DisplayNumbersProperty).CombineLatest(baseUi, visibilityUpdates,
                (_, fg, vis) =>
                {
                    return (fg,vis);
                })
                .Select(v =>
                new BindingValue<bool>(Convert<bool>(Converter, v.fg.FGA, "visibility1")||v.vis)
                ));
            // Whole-item visibility depends only on FGA through the visibility parameter.
            this.Bind(IsVisibleProperty, baseUi.Select(o =>
            new BindingValue<bool>(Convert<bool>(Converter, o.FGA, "visibility") ) ));
           // Connecting after all Bind calls ensures every binding is subscribed before values
           // flow. convUpdates connects last, and the Converter binding subscribed to it before
           // baseUi did, so it is notified first. The selectors that read Converter then see the
           // updated converter.
           baseUi.Connect();
            convUpdates.Connect();

        }

        /// <summary>
        /// Calls the converter with the target type and the current culture, then casts the result
        /// straight to T. The converter must therefore return a T.
        /// </summary>
        static T? Convert<T>(IValueConverter converter, object value,object cnvParam) => (T?) converter.Convert(value, typeof(T), cnvParam, System.Globalization.CultureInfo.CurrentCulture);

        /// <summary>
        /// Converts with the item's current Converter. useContext true passes Context, false passes
        /// value, and null passes Context only in shooting-zone modes. For example, in a zone mode
        /// with useContext null and value 0.45, the converter receives the HeatMapZone, not 0.45.
        /// The show type is read from Parent.Layer.Host at each call.
        /// </summary>
        T? ConvertWithContext<T>(object value,object cnvParam,bool? useContext=null)
        {

            var showtype = (Parent.Layer.Host as IMGHeatMapHost)!.HeatMapShowType;
            var ctxVal = useContext == true || (useContext == null && showtype.IsShootingZones()) ? Context  : value;
            return (T?)Converter.Convert(ctxVal, typeof(T), cnvParam, System.Globalization.CultureInfo.CurrentCulture);
        }
        /// <summary>
        /// Produces the metadata key handed to HMConverter. ShootingZone and FullZone views share
        /// the full-zone converter, and every other show type uses the zone converter.
        /// </summary>
        private string ConverterKey(HeatMapShowType type) => type switch
        {
            HeatMapShowType.CellView_ZoneHeatmap_ShootingZone or HeatMapShowType.CellView_ZoneHeatmap_FullZone => "Cell_hmFullZoneConverter",
            _ => "Cell_hmZoneConverter"
        };


        /// <summary>
        /// Each output is a direct property. The bindings in Initialize write through these
        /// setters, which raise change notifications via SetAndRaise.
        /// </summary>
        public static DirectProperty<ZoomHeatMapLayerItemUIState, IBrush> FillBrushProperty = AvaloniaProperty.RegisterDirect<ZoomHeatMapLayerItemUIState, IBrush>(nameof(FillBrush), v => v.FillBrush, (s, v) => s.FillBrush = v);
        private IBrush _fillBrush;

        public IBrush FillBrush { get => _fillBrush; set => SetAndRaise(FillBrushProperty, ref _fillBrush, value); }
        /// <summary>
        /// Width stays 20 until the first size conversion arrives.
        /// </summary>
        private double _width = 20d;
        public static DirectProperty<ZoomHeatMapLayerItemUIState, double> WidthProperty = AvaloniaProperty.RegisterDirect<ZoomHeatMapLayerItemUIState, double>(nameof(Width), v => v.Width, (s, v) => s.Width = v);

        public double Width { get => _width; set => SetAndRaise(WidthProperty, ref _width, value); }

        public static DirectProperty<ZoomHeatMapLayerItemUIState, IValueConverter> HMConverterProperty = AvaloniaProperty.RegisterDirect<ZoomHeatMapLayerItemUIState, IValueConverter>(nameof(HMConverter), v => v.HMConverter, (s, v) => s.HMConverter = v);
        private IValueConverter _HMConverter;

        public IValueConverter HMConverter { get => _HMConverter; set => SetAndRaise(HMConverterProperty, ref _HMConverter, value); }

        public static DirectProperty<ZoomHeatMapLayerItemUIState, IValueConverter> ConverterProperty = AvaloniaProperty.RegisterDirect<ZoomHeatMapLayerItemUIState, IValueConverter>(nameof(Converter), v => v.Converter, (s, v) => s.Converter = v);
        private IValueConverter _Converter;

        public IValueConverter Converter { get => _Converter; set => SetAndRaise(ConverterProperty, ref _Converter, value); }

        public static DirectProperty<ZoomHeatMapLayerItemUIState, IBrush> StrokeProperty = AvaloniaProperty.RegisterDirect<ZoomHeatMapLayerItemUIState, IBrush>(nameof(Stroke), v => v.Stroke, (s, v) => s.Stroke = v);
        /// <summary>
        /// Stroke starts black until the border conversion replaces it.
        /// </summary>
        private IBrush _Stroke=Brushes.Black;

        public IBrush Stroke { get => _Stroke; set => SetAndRaise(StrokeProperty, ref _Stroke, value); }

        public static DirectProperty<ZoomHeatMapLayerItemUIState, double> StrokeThicknessProperty = AvaloniaProperty.RegisterDirect<ZoomHeatMapLayerItemUIState,double>(nameof(StrokeThickness), v => v.StrokeThickness, (s, v) => s.StrokeThickness = v, 0);
        private double _StrokeThickness;

        public double StrokeThickness { get => _StrokeThickness; set => SetAndRaise(StrokeThicknessProperty, ref _StrokeThickness, value); }

        public static DirectProperty<ZoomHeatMapLayerItemUIState, IBrush> ForegroundProperty = AvaloniaProperty.RegisterDirect<ZoomHeatMapLayerItemUIState, IBrush>(nameof(Foreground), v => v.Foreground, (s, v) => s.Foreground = v);
        private IBrush _Foreground;

        public IBrush Foreground { get => _Foreground; set => SetAndRaise(ForegroundProperty, ref _Foreground, value); }

        public static DirectProperty<ZoomHeatMapLayerItemUIState, bool> IsTextVisibleProperty = AvaloniaProperty.RegisterDirect<ZoomHeatMapLayerItemUIState, bool>(nameof(IsTextVisible), v => v.IsTextVisible, (s, v) => s.IsTextVisible = v);
        bool _IsTextVisible;

        public bool IsTextVisible { get => _IsTextVisible; set => SetAndRaise(IsTextVisibleProperty, ref _IsTextVisible, value); }


        /// <summary>
        /// Parent, HMConverter and Context are the three inputs the constructor waits on before
        /// initializing.
        /// </summary>
        public static DirectProperty<ZoomHeatMapLayerItemUIState, ZoomHeatMapLayerItem> ParentProperty = AvaloniaProperty.RegisterDirect<ZoomHeatMapLayerItemUIState, ZoomHeatMapLayerItem>(nameof(Parent), v => v.Parent, (s, v) => s.Parent = v);
        private ZoomHeatMapLayerItem _Parent;

        public ZoomHeatMapLayerItem Parent { get => _Parent; set => SetAndRaise(ParentProperty, ref _Parent, value); }


        /// <summary>
        /// Context changes after initialization feed both convUpdates and baseUi, so every output
        /// is recomputed.
        /// </summary>
        public static DirectProperty<ZoomHeatMapLayerItemUIState, HeatMapZone> ContextProperty = AvaloniaProperty.RegisterDirect<ZoomHeatMapLayerItemUIState, HeatMapZone>(nameof(Context), v => v.Context, (s, v) => s.Context = v);
        private HeatMapZone _Context;

        public HeatMapZone Context { get => _Context; set => SetAndRaise(ContextProperty, ref _Context, value); }


        public static DirectProperty<ZoomHeatMapLayerItemUIState, bool> IsVisibleProperty = AvaloniaProperty.RegisterDirect<ZoomHeatMapLayerItemUIState, bool>(nameof(IsVisible), v => v.IsVisible, (s, v) => s.IsVisible = v);
        /// <summary>
        /// Items start visible until the visibility conversion says otherwise.
        /// </summary>
        private bool _IsVisible=true;

        public bool IsVisible { get => _IsVisible; set => SetAndRaise(IsVisibleProperty, ref _IsVisible, value); }


        /// <summary>
        /// Initialize never binds Opacity, so it keeps 1 unless set from outside.
        /// </summary>
        public static DirectProperty<ZoomHeatMapLayerItemUIState, double> OpacityProperty = AvaloniaProperty.RegisterDirect<ZoomHeatMapLayerItemUIState,double>(nameof(Opacity), v => v.Opacity, (s, v) => s.Opacity = v);
        private double _Opacity=1;

        public double Opacity { get => _Opacity; set => SetAndRaise(OpacityProperty, ref _Opacity, value); }
    }
}
