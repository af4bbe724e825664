/*
 * Hosts a court heat map of shots and keeps its layers, zone converters and saved display settings
 * in step with a set of Avalonia styled properties. Most property changes arrive through class
 * handlers registered in the static constructor, and each handler pushes the new value into the
 * shared HeatMapZoneConverter or cell metadata, asks every UI layer to redraw through
 * RebindItemsSource, and then persists the choice through UpdateSettings. Shots become zones in
 * BuildHeatMapZonesFromShots by snapping each shot to a grid cell. Per-zone colour thresholds are
 * prepared in InitializeCellGroupConverters as keyed cell metadata, and
 * UpdateCellsHMZoneConverters copies the entries for the selected key into the plain keys the
 * cells read. The attempt-size choice is kept as two linked properties, a plain key/array pair and
 * a richer option object, each of which resyncs the other when it changes.
 */
using System.Collections;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Metrics;
using System.Linq.Expressions;
using System.Reactive.Linq;
using System.Text.RegularExpressions;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Markup.Xaml;
using Avalonia.Markup.Xaml.Templates;
using Avalonia.Media;
using Avalonia.Threading;
using Avalonia.VisualTree;
using ReactiveUI;
using Splat;
using TelvaRia.Controls.HeatMap.Contracts;
using TelvaRia.Controls.HeatMap.Converters;
using TelvaRia.Controls.HeatMap.Courts;
using TelvaRia.Core.Telemetry;
using TelvaRia.Model;
using TelvaRia.Model.Extensions;
using TelvaRia.Model.HeatMap;
using TelvaRia.Model.HeatMap.Contracts;
using TelvaRia.Model.Services;
using Pelberia.Client.Telemetry;
using Pelberia.Controls.HeatMap;
using Pelberia.Controls.HeatMap.Contracts;
using Pelberia.Controls.HeatMap.Specialized.MultiGame.Model;
using Pelberia.HeatMap.Model;
using static System.Math;
using Shapes = Avalonia.Controls.Shapes;

namespace TelvaRia.Controls.HeatMap;
/// <summary>
/// Layer visibility, zone converters and persisted user settings are all driven from the properties
/// declared below.
/// </summary>
public class MultiGameHeatMapControlBase : HeatMapHostControl, IMGHeatMapHost
{
    /// <summary>
    /// Name of the brush set the zone converter colours with; its getter may replace "White" when
    /// the map is in Default mode.
    /// </summary>
    public static readonly StyledProperty<string> SelectedBrushSetKeyProperty =
        AvaloniaProperty.Register<MultiGameHeatMapControlBase, string>
        (nameof(SelectedBrushSetKey));

    /// <summary>
    /// Which layer is shown: objects, object details, or one of three zone granularities.
    /// </summary>
    public static readonly StyledProperty<HeatMapShowType> HeatMapShowTypeProperty =
        AvaloniaProperty.Register<MultiGameHeatMapControlBase, HeatMapShowType>
        (nameof(HeatMapShowType));

    /// <summary>
    /// Backing field for the direct HeatMapInfo property, written only through SetAndRaise so
    /// change notifications fire.
    /// </summary>
    private HeatMapInfo _heatmapInfo;
    public static readonly DirectProperty<MultiGameHeatMapControlBase, HeatMapInfo> HeatMapInfoProperty =
        AvaloniaProperty.RegisterDirect<MultiGameHeatMapControlBase, HeatMapInfo>(
            nameof(HeatMapInfo),
            o => o.HeatMapInfo,
            (o, v) => o.HeatMapInfo = v);


    /// <summary>
    /// Converter shared by all cells for colouring and sizing; when unset, its getter adopts the
    /// "hmZoneConverter" resource.
    /// </summary>
    public static readonly StyledProperty<HeatMapZoneConverter> HeatMapZoneConverterProperty =
        AvaloniaProperty.Register<MultiGameHeatMapControlBase, HeatMapZoneConverter>
        (nameof(HeatMapZoneConverter));

    public static readonly StyledProperty<IDataTemplate> ElementTemplateProperty =
        AvaloniaProperty.Register<MultiGameHeatMapControlBase, IDataTemplate>
        (nameof(ElementTemplate));

    public static readonly StyledProperty<IDataTemplate> ObjectDetailsElementTemplateProperty =
        AvaloniaProperty.Register<MultiGameHeatMapControlBase, IDataTemplate>
        (nameof(ObjectDetailsElementTemplate));

    public static readonly StyledProperty<IEnumerable> ObjectsItemsSourceProperty =
        AvaloniaProperty.Register<MultiGameHeatMapControlBase, IEnumerable>
        (nameof(ObjectsItemsSource));

    public static readonly StyledProperty<CourtBackgroundLayerType> CourtBackgroundLayerTypeProperty =
        AvaloniaProperty.Register<MultiGameHeatMapControlBase, CourtBackgroundLayerType>
        (nameof(CourtBackgroundLayerType));

    /// <summary>
    /// Keys of the available zone-range sets, filled by InitializeCellGroupConverters with
    /// "Default" first.
    /// </summary>
    public static readonly StyledProperty<string[]> HMZoneConverterKeysProperty =
        AvaloniaProperty.Register<MultiGameHeatMapControlBase, string[]>
        (nameof(HMZoneConverterKeys));

    /// <summary>
    /// Currently chosen range-set key; a change re-points every cell's converter metadata at that
    /// key.
    /// </summary>
    public static readonly StyledProperty<string> HMZoneConverterKeyProperty =
        AvaloniaProperty.Register<MultiGameHeatMapControlBase, string>
        (nameof(HMZoneConverterKey));

    /// <summary>
    /// Maps a display label to five attempt thresholds that become the converter's size-range keys.
    /// </summary>
    public static readonly StyledProperty<Dictionary<string, int[]>> AttemptsOptionsProperty =
        AvaloniaProperty.Register<MultiGameHeatMapControlBase, Dictionary<string, int[]>>
            (nameof(AttemptsOptions));

    /// <summary>
    /// One option object per AttemptsOptions entry, carrying expansion state and a min/max index
    /// range for the UI.
    /// </summary>
    public static readonly StyledProperty<IEnumerable<AttempsOptionsInfoEx>> AttemptsOptionsExProperty =
        AvaloniaProperty.Register<MultiGameHeatMapControlBase, IEnumerable<AttempsOptionsInfoEx>>
        (nameof(AttemptsOptionsEx));

    public static readonly StyledProperty<KeyValuePair<string, int[]>> SelectedAttemptsOptionProperty =
        AvaloniaProperty.Register<MultiGameHeatMapControlBase, KeyValuePair<string, int[]>>
        (nameof(SelectedAttemptsOption));

    public static readonly StyledProperty<IEnumerable<HeatMapShapeType>> ShapeTypesProperty =
        AvaloniaProperty.Register<MultiGameHeatMapControlBase, IEnumerable<HeatMapShapeType>>
        (nameof(ShapeTypes));

    /// <summary>
    /// Defaults to Rectangle and binds two-way, so a bound view model receives the user's shape
    /// choice.
    /// </summary>
    public static readonly StyledProperty<HeatMapShapeType> SelectedShapeTypeProperty =
        AvaloniaProperty.Register<MultiGameHeatMapControlBase, HeatMapShapeType>
        (nameof(SelectedShapeType), HeatMapShapeType.Rectangle, defaultBindingMode: BindingMode.TwoWay);

    public static readonly StyledProperty<AttempsOptionsInfoEx> SelectedAttemptsOptionExProperty =
        AvaloniaProperty.Register<MultiGameHeatMapControlBase, AttempsOptionsInfoEx>
        (nameof(SelectedAttemptsOptionEx));

    /// <summary>
    /// Min/max attempts range taken from the selected option object, refreshed by the subscription
    /// set up when that option changes.
    /// </summary>
    public static readonly StyledProperty<Range<int>> SelectedAttemptsRangeProperty =
        AvaloniaProperty.Register<MultiGameHeatMapControlBase, Range<int>>
        (nameof(SelectedAttemptsRange));

    /// <summary>
    /// Remembers the option that was selected when the selection was cleared, so the next non-null
    /// selection can inherit its expanded state and index range.
    /// </summary>
    private AttempsOptionsInfoEx _prevSelectedAttemptsOptionEx;
    /// <summary>
    /// Watches MinValue/MaxValue of the current option; disposed and replaced on every selection
    /// change so only one option feeds SelectedAttemptsRange.
    /// </summary>
    private IDisposable _attemptsOptionSubscription;

    /// <summary>
    /// Whether zone modes also show the objects layer; checked against HeatMapZoneItemsState.Value
    /// in OnHeatMapZoneItemsStateChanged.
    /// </summary>
    public static readonly StyledProperty<HeatMapZoneItemsState> HeatMapZoneItemsStateProperty =
        AvaloniaProperty.Register<MultiGameHeatMapControlBase, HeatMapZoneItemsState>
        (nameof(HeatMapZoneItemsState));

    public static readonly StyledProperty<ZoneTemplateType> ZoneTemplateTypeProperty =
        AvaloniaProperty.Register<MultiGameHeatMapControlBase, ZoneTemplateType>
        (nameof(ZoneTemplateType));

    public static readonly StyledProperty<bool> DisplayNumbersProperty =
        AvaloniaProperty.Register<MultiGameHeatMapControlBase, bool>
            (nameof(DisplayNumbers), false);

    public static readonly StyledProperty<bool> DisplayPercentagesProperty =
        AvaloniaProperty.Register<MultiGameHeatMapControlBase, bool>
            (nameof(DisplayPercentages), false);

    /// <summary>
    /// Class handlers are registered once for the type and dispatch to the instance that changed,
    /// so every instance reacts without subscribing itself.
    /// </summary>
    static MultiGameHeatMapControlBase()
    {
        SelectedShapeTypeProperty.Changed.AddClassHandler<MultiGameHeatMapControlBase>((s, e) =>
            OnSelectedShapeTypePropertyChanged(s, false));

        SelectedBrushSetKeyProperty.Changed.AddClassHandler<MultiGameHeatMapControlBase>((s, e) =>
            s.OnSelectedBrushSetKeyChanged());

        HeatMapShowTypeProperty.Changed.AddClassHandler<MultiGameHeatMapControlBase>((s, e) =>
            s.OnHeatMapShowTypeChanged());

        HeatMapZoneConverterProperty.Changed.AddClassHandler<MultiGameHeatMapControlBase>((s, e) =>
            s.OnHeatMapZoneConverterChanged());

        ObjectsItemsSourceProperty.Changed.AddClassHandler<MultiGameHeatMapControlBase>((s, e) =>
            s.OnObjectsItemsSourceChanged());

        CourtBackgroundLayerTypeProperty.Changed.AddClassHandler<MultiGameHeatMapControlBase>((s, e) =>
            s.OnCourtBackgroundLayerTypeChanged());

        HMZoneConverterKeyProperty.Changed.AddClassHandler<MultiGameHeatMapControlBase>((s, e) =>
            s.OnHMZoneConverterKeyChanged());

        // Both attempts-option properties pass the event args on, because the Ex handler needs the
        // previous value.
        SelectedAttemptsOptionProperty.Changed.AddClassHandler<MultiGameHeatMapControlBase>((s, e) => s.OnSelectedAttemptsOptionPropertyChanged(e));
        SelectedAttemptsOptionExProperty.Changed.AddClassHandler<MultiGameHeatMapControlBase>((s, e) => s.OnSelectedAttemptsOptionExPropertyChanged(e));

        HeatMapZoneItemsStateProperty.Changed.AddClassHandler<MultiGameHeatMapControlBase>((s, e) =>
            s.OnHeatMapZoneItemsStateChanged());

        DisplayNumbersProperty.Changed.AddClassHandler<MultiGameHeatMapControlBase>((s, e) =>
            s.OnDisplayNumbersChanged());

        DisplayPercentagesProperty.Changed.AddClassHandler<MultiGameHeatMapControlBase>((s, e) =>
            s.OnDisplayPercentagesChanged());

        ZoneTemplateTypeProperty.Changed.AddClassHandler<MultiGameHeatMapControlBase>((s, e) =>
            s.OnZoneTemplateTypeChanged());
    }

    /// <summary>
    /// Zoom starts at 1 and is limited to between 1 and 20 times.
    /// </summary>
    public ZoomPanState ZoomPanState { get; } = new()
    {
        MinimumScale = 1,
        MaximumScale = 20,
        Scale = 1
    };

    /// <summary>
    /// The order of assignments matters: the options exist before anything selects one, and the
    /// selected option is set only after the XAML is loaded.
    /// </summary>
    public MultiGameHeatMapControlBase()
    {
        // Each array holds four bucket limits plus a "plus" value; for example "1, 2, 5, 10, 11+"
        // later gives size keys 1, 2, 5, 10, 11 and a sixth key of 11 + 10 = 21.
        AttemptsOptions = new Dictionary<string, int[]>
        {
            { "1, 2, 3, 4, 5+", new[] { 1, 2, 3, 4, 5 } },
            { "1, 2, 5, 10, 11+", new[] { 1, 2, 5, 10, 11 } },
            { "2, 5, 10, 20, 21+", new[] { 2, 5, 10, 20, 21 } },
            { "5, 10, 20, 50, 51+", new[] { 5, 10, 20, 50, 51 } },
            { "10, 25, 50, 100, 101+", new[] { 10, 25, 50, 100, 101 } }
        };

        // Option objects wrap the same KeyValuePair instances as the dictionary entries, which the
        // Equals checks in the attempts handlers rely on.
        AttemptsOptionsEx = AttemptsOptions.Select(a => new AttempsOptionsInfoEx { Value = a }).ToArray();

        ShapeTypes = new[]
        {
            HeatMapShapeType.Circle,
            HeatMapShapeType.Rectangle
        };

        // Index 1 of the shape list picks Rectangle.
        SelectedShapeType = ShapeTypes.ElementAt(1);

        // Loading the XAML makes the "hmZoneConverter" resource and the layers available to the
        // handlers that run below.
        InitializeComponent();

        // Selecting the first option runs the Ex handler, which sets SelectedAttemptsOption, whose
        // handler writes size ranges into HeatMapZoneConverter; that converter comes from the
        // resources loaded above.
        SelectedAttemptsOptionEx = AttemptsOptionsEx.First();

        // Fallback range-set key used by UpdateCellsHMZoneConverters when a cell has no converter
        // for the selected key.
        HMZoneConverterDefaultKey = "Team";

        // Starts from the converter's own brush key; UpdateSettings in the resulting handler
        // returns early because the control has no bounds yet.
        SelectedBrushSetKey = HeatMapZoneConverter.SelectedBrushSetKey;

        // Telemetry is optional here: with no meter, the settings-provider lookup and the
        // initialisation event are skipped.
        Meter meter = OpenTelemetryClient.Instance.Meter;
        if (meter == null)
            return;

        // The current saved settings are reported with the initialisation event.
        IHeatMapSettingsProvider settingsProvider = GetFromContainer<IHeatMapSettingsProvider>();
        meter.TrackMgscUiInitialized(settingsProvider.GetSettings());
    }

    private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

    /// <summary>
    /// Brushes to choose in HMOptions UI must be retrieved through this.
    /// </summary>
    public Dictionary<string, Tuple<HeatMapZoneConverterBrushInfo[], HeatMapZoneConverterBrushInfo[]>> BrusheSetTypes
    {
        // In Default mode only the first three brush sets in dictionary enumeration order are
        // offered; other modes expose them all.
        get
        {
            if (HeatMapShowType == HeatMapShowType.Default)
            {
                // Take(3) follows the converter dictionary's enumeration order.
                return HeatMapZoneConverter.BrusheSetTypes.Take(3).ToDictionary(x => x.Key, x => x.Value);
            }

            return HeatMapZoneConverter.BrusheSetTypes;
        }
    }

    public string SelectedBrushSetKey
    {
        get
        {
            // The getter can write: an out-of-range "White" key in Default mode is replaced and
            // stored, which raises the change handler.
            string selectedBrushSetKey = GetValue(SelectedBrushSetKeyProperty);

            // "White" is special-cased here because Default mode trims the offered brush sets to
            // three.
            if (HeatMapShowType == HeatMapShowType.Default && selectedBrushSetKey == "White")
            {
                // BrusheSetTypes already has the Default-mode three-set view, so First() picks the
                // first permitted set.
                selectedBrushSetKey = BrusheSetTypes.First().Key;
                SetValue(SelectedBrushSetKeyProperty, selectedBrushSetKey);
            }

            return selectedBrushSetKey;
        }
        set => SetValue(SelectedBrushSetKeyProperty, value);
    }

    private void OnSelectedBrushSetKeyChanged()
    {
        // The converter is written only when it differs, so a value that already came from the
        // converter is not written back.
        if (HeatMapZoneConverter.SelectedBrushSetKey != SelectedBrushSetKey)
        {
            HeatMapZoneConverter.SelectedBrushSetKey = SelectedBrushSetKey;
        }

        // Layers must redraw because their colours come from the converter's brush set.
        RebindItemsSource();

        UpdateSettings(settings => settings.BrushSetKey = SelectedBrushSetKey);
    }

    public HeatMapShowType HeatMapShowType
    {
        get => GetValue(HeatMapShowTypeProperty);
        set => SetValue(HeatMapShowTypeProperty, value);
    }

    public HeatMapInfo HeatMapInfo
    {
        get => _heatmapInfo;
        set => SetAndRaise(HeatMapInfoProperty, ref _heatmapInfo, value);
    }

    private void UpdateLogoGridBackground()
    {
        // Логотипы
        var courtBackgroundLayer = GetLayerByName("BasketballCourtLayer") as CourtBackgroundLayer;
        // The logo grid lives inside the court layer's visual tree, so it exists only after that
        // layer's template has been applied.
        Panel panel = courtBackgroundLayer
            .GetVisualDescendants()
            .OfType<Panel>()
            .FirstOrDefault(p => p.Name == "LogoGrid");
        // If the template is not applied yet, the method reschedules itself after the next layout
        // pass instead of failing.
        if (panel == null)
        {
            courtBackgroundLayer.InvokeAfterLayoutUpdated(UpdateLogoGridBackground);
            return;
        }

        // Only the first child is recoloured, and only when it is a Path: the details brush in the
        // details list mode, white otherwise.
        if (panel.Children.FirstOrDefault() is Shapes.Path path)
        {
            path.Fill = HeatMapShowType == HeatMapShowType.ObjectsDetailsList
                ? Resources["ObjectDetailsBackgroundBrush"] as IBrush
                : new SolidColorBrush(Colors.White);
        }
    }


    /// <summary>
    /// Shows exactly one content layer for the current mode, updates background and logo colours,
    /// and hides the legend in the details list; all of this is skipped while the host has no
    /// items.
    /// </summary>
    protected virtual void OnHeatMapShowTypeChanged()
    {
        void enableLayer(string name, bool enable)
        {
            var layer = GetLayerByName(name);
            layer.IsVisible = enable;
            layer.IsSelectionEnabled = enable;
        }

        // With no items the layers are not touched; only the percentages prompt below still runs.
        if (Items.Count() > 0)
        {
            // The five mutually exclusive content layers; each mode enables one and disables the
            // other four, including their selection.
            var layerNames = new[] { "ObjectsLayer", "ObjectDetailsLayer", "ShootingMainZonesLayer", "ShootingZonesLayer", "ShootingSubZonesLayer" };
            void updateVisAndSelection(string visibleName)
            {
                // 1) выключаем все слои, кроме активного layerName
                foreach (var n in layerNames.Where(n => n != visibleName))
                    enableLayer(n, false);

                // 2) включаем только целевой слой
                enableLayer(visibleName, true);

                // The details layer gets the ObjectDetailsBackgroundBrush resource; every other
                // mode uses plain white.
                var brush = visibleName == "ObjectDetailsLayer"
                    ? Resources["ObjectDetailsBackgroundBrush"] as IBrush
                    : Brushes.White;
                var background = this.FindControl<Shapes.Shape>("background");
                if (background != null)
                {
                    background.Fill = brush;
                }

                // Дополнительные обновления
                UpdateLogoGridBackground();
            }


            // Modes not listed in the switch leave all layers as they were.
            switch (this.HeatMapShowType)
            {
                case HeatMapShowType.Default:
                    updateVisAndSelection("ObjectsLayer");
                    break;

                case HeatMapShowType.ObjectsDetailsList:
                    updateVisAndSelection("ObjectDetailsLayer");
                    break;

                // Zone modes reapply HeatMapZoneItemsState after the switch has disabled
                // ObjectsLayer, so objects can reappear over zones when that state asks for it.
                case HeatMapShowType.MainZone:
                    updateVisAndSelection("ShootingMainZonesLayer");
                    OnHeatMapZoneItemsStateChanged();
                    break;

                case HeatMapShowType.Zone:
                    updateVisAndSelection("ShootingZonesLayer");
                    OnHeatMapZoneItemsStateChanged();
                    break;

                case HeatMapShowType.SubZone:
                    updateVisAndSelection("ShootingSubZonesLayer");
                    OnHeatMapZoneItemsStateChanged();
                    break;
            }

            // The legend explains zone and object colours, so it is hidden only in the details
            // list.
            var legendLayer = GetLayerByName("LegendLayer");
            legendLayer.IsVisible = this.HeatMapShowType != HeatMapShowType.ObjectsDetailsList;
        }

        // Runs even when there are no items, so the display preference follows the mode from the
        // start.
        PromptDisplaySettingsOnHeatMapShowTypeChanged();
    }

    /// <summary>
    /// When switching into a shooting-zone mode with numbers off, percentages are turned on; with
    /// numbers on nothing changes.
    /// </summary>
    private void PromptDisplaySettingsOnHeatMapShowTypeChanged()
    {
        // Показываем количество или проценты? -- Решено перекосить в сторону процентов.
        if (HeatMapShowType.IsShootingZones() && DisplayNumbers == false)
        {
            this.DisplayPercentages = true;
        }
    }

    /// <summary>
    /// Lazily adopts the "hmZoneConverter" resource and stores it in the property, so later reads
    /// skip the resource lookup.
    /// </summary>
    public HeatMapZoneConverter HeatMapZoneConverter
    {
        get
        {
            HeatMapZoneConverter converter = GetValue(HeatMapZoneConverterProperty);
            if (converter == null)
            {
                // Stays null if the resource is missing or of another type; callers that
                // dereference the converter then fail.
                converter = Resources["hmZoneConverter"] as HeatMapZoneConverter;
                if (converter != null)
                {
                    // Storing it raises OnHeatMapZoneConverterChanged, which writes the same
                    // instance back to the resource.
                    HeatMapZoneConverter = converter;
                }
            }

            return converter;
        }
        set => SetValue(HeatMapZoneConverterProperty, value);
    }

    /// <summary>
    /// Keeps the resource in step with the property so XAML bindings to "hmZoneConverter" use the
    /// converter that was set in code.
    /// </summary>
    private void OnHeatMapZoneConverterChanged()
    {
        this.Resources["hmZoneConverter"] = this.HeatMapZoneConverter;
    }

    public IDataTemplate ElementTemplate
    {
        get => GetValue(ElementTemplateProperty);
        set => SetValue(ElementTemplateProperty, value);
    }

    public IDataTemplate ObjectDetailsElementTemplate
    {
        get => GetValue(ObjectDetailsElementTemplateProperty);
        set => SetValue(ObjectDetailsElementTemplateProperty, value);
    }

    public IEnumerable ObjectsItemsSource
    {
        get => GetValue(ObjectsItemsSourceProperty);
        set => SetValue(ObjectsItemsSourceProperty, value);
    }

    /// <summary>
    /// A source assigned before the layers exist is not stored on the layer here.
    /// </summary>
    private void OnObjectsItemsSourceChanged()
    {
        if (ObjectsLayer != null)
        {
            ObjectsLayer.Items = ObjectsItemsSource;
        }
    }

    /// <summary>
    /// After the base host has built its layers, the element templates are loaded from resources
    /// and the current mode is applied to those layers.
    /// </summary>
    protected override void Initialize()
    {
        base.Initialize();

        // Both casts throw if the resource is not a DataTemplate.
        this.ElementTemplate = (DataTemplate)this.Resources["ElementTemplate_Marker"];
        this.ObjectDetailsElementTemplate = (DataTemplate)this.Resources["ObjectDetailsElementTemplate"];

        // Until now the layers could not be found, so the mode must be applied again.
        OnHeatMapShowTypeChanged();
    }


    public IHeatMapLayer ObjectsLayer => this.GetLayerByName("ObjectsLayer");

    /// <summary>
    /// Maps the three zone modes to their layer names; any other mode passes an empty name to
    /// GetLayerByName.
    /// </summary>
    public IHeatMapLayer ZonesLayer
    {
        get
        {
            string layerName = "";

            switch (HeatMapShowType)
            {
                case HeatMapShowType.MainZone:
                    layerName = "ShootingMainZonesLayer";
                    break;
                case HeatMapShowType.Zone:
                    layerName = "ShootingZonesLayer";
                    break;
                case HeatMapShowType.SubZone:
                    layerName = "ShootingSubZonesLayer";
                    break;
            }

            return this.GetLayerByName(layerName);
        }
    }

    public CourtBackgroundLayerType CourtBackgroundLayerType
    {
        get => GetValue(CourtBackgroundLayerTypeProperty);
        set => SetValue(CourtBackgroundLayerTypeProperty, value);
    }

    /// <summary>
    /// Forwards the background type to the court layer when it is found and then refreshes the logo
    /// colour, whose template may have changed.
    /// </summary>
    private void OnCourtBackgroundLayerTypeChanged()
    {
        var courtBackgroundLayer = GetLayerByName("BasketballCourtLayer") as CourtBackgroundLayer;
        if (courtBackgroundLayer != null)
        {
            courtBackgroundLayer.Type = CourtBackgroundLayerType;
        }
        UpdateLogoGridBackground();
    }

    /// <summary>
    /// Groups shots by the nearest enabled cell of the same shot type and returns one zone per cell
    /// that received shots, in order of first use; null shots give an empty array.
    /// </summary>
    public T[] BuildHeatMapZonesFromShots<T>(IEnumerable<HeatMapShot> shots)
        where T : HeatMapZone, new()
    {
        var result = new List<T>();

        var layer = this.ObjectsLayer;
        // Every new zone copies its filters from this fresh zone and is registered as one of its
        // children.
        var masterZone = new HeatMapZone();

        // A null sequence is treated as no shots.
        foreach (var shot in shots ?? Array.Empty<HeatMapShot>())
        {
            // Stored positions are divided by ten to get logical coordinates; iPosX 2500 becomes
            // 250.0.
            var logPoint = new Point(shot.iPosX / 10.0, shot.iPosY / 10.0);
            // iFGAttempt 3 marks a three-point attempt; every other value, 0 included, is treated
            // as two-point.
            var type = shot.iFGAttempt == 3 ? "3pt" : "2pt";

            // The predicate only accepts enabled cells whose CellType matches the shot's type, so
            // a three-pointer never lands in a two-point cell.
            var cell = layer.FindClosestCellForLogicalPoint(logPoint, shot, (c, level, s) => c.IsEnabled && c.CellType == type);

            // Linear search by cell identity; each cell yields at most one zone.
            var zone = result.FirstOrDefault(z => z.Cell == cell);
            if (zone == null)
            {
                zone = new T();
                zone.CopyFiltersFrom(masterZone);

                zone.Cell = cell;

                // A converter already placed on the cell, for example by
                // InitializeCellGroupConverters, is kept; only bare cells get the shared one.
                if (!cell.CellMetadata.ContainsKey("hmZoneConverter"))
                {
                    cell.CellMetadata["hmZoneConverter"] = HeatMapZoneConverter;
                }
                zone.Type = type;
                zone.Group = cell.CellGroup;
                // The cell's middle point is in element coordinates and is turned back into
                // logical coordinates for the zone.
                zone.Point = layer.Host.ElementToLogicalPoint(cell.MiddlePoint);

                result.Add(zone);
                // The zone is set up only once, on the first shot for its cell; later shots for
                // that cell are just added to its AllShots.
                masterZone.ChildFilteredZones.Add(zone);
            }

            zone.AllShots.Add(shot);
        }

        // This block runs only for more than ten zones whose shot totals take more than nine
        // distinct values.
        if (result.Count > 10)
        {
            // очень грязный hack для того, чтобы определить, нужно ли сделать обрезание по более+-тонкой матрице
            if (result.Select(c => c.AllShotsCount).Distinct().Count() > 9) // 9 - эмпирическая мин-ца
            {
                // Attempt counts exclude shots with iFGAttempt 0; if no zone is above the integer
                // average, Average on the empty sequence throws and the empty catch ends the
                // block.
                try
                {
                    Func<HeatMapZone, int> funcCnt = z => z.AllShots.Where(s => s.iFGAttempt != 0).Count();
                    var avgtmp = (int)(result.Average(funcCnt));
                    result.Where(c => funcCnt(c) < avgtmp).Average(funcCnt);
                    var aboveAvgtmp = (int)(result.Where(c => funcCnt(c) > avgtmp).Average(funcCnt));
                    var opt = AttemptsOptions.FirstOrDefault(o => o.Value.Last() > aboveAvgtmp);

                    if (opt.Value == null && aboveAvgtmp > 100)
                    {
                        opt = AttemptsOptions.Last();
                    }
                }

                catch (Exception)
                {
                }
            }
        }

        return result.ToArray();
    }


    /// <summary>
    /// Copies the shared converter with the offensive flag inverted and sets its five colour
    /// thresholds from the range's v0 to v4.
    /// </summary>
    private IValueConverter CreateConverterFromHeatMapRange(HeatMapZoneRanges range, bool offensive, out string descr)
    {
        // The converter is a copy, so changing its thresholds leaves the shared converter alone.
        var result = HeatMapZoneConverter.CreateCopyLink(!offensive);
        result.FGColors[0].Key = range.v0;
        result.FGColors[1].Key = range.v1;
        result.FGColors[2].Key = range.v2;
        result.FGColors[3].Key = range.v3;
        result.FGColors[4].Key = range.v4;

        // The field-goal percentage is stored with one decimal; 45.678 is stored as "45.7".
        result.Metadata["FGP"] = range.FGP.ToString("0.0");
        // The description lists the five thresholds joined by commas, such as "30,35,40,45,50".
        descr = string.Join(",", result.FGColors.Select(f => f.Key).Take(5));
        return result;
    }

    public string[] HMZoneConverterKeys
    {
        get => GetValue(HMZoneConverterKeysProperty);
        set => SetValue(HMZoneConverterKeysProperty, value);
    }

    /// <summary>
    /// The setter refreshes cells directly when the value does not change, because then no change
    /// handler fires; a real change refreshes them through OnHMZoneConverterKeyChanged instead.
    /// </summary>
    public string HMZoneConverterKey
    {
        get => GetValue(HMZoneConverterKeyProperty);
        set
        {
            var prevval = HMZoneConverterKey;
            SetValue(HMZoneConverterKeyProperty, value);
            // The previous value is read before SetValue, so this comparison is against the old
            // key.
            if (prevval == value)
                UpdateCellsHMZoneConverters();
        }
    }

    /// <summary>
    /// Fallback range-set key; set to "Team" in the constructor.
    /// </summary>
    public string HMZoneConverterDefaultKey { get; set; }

    private void OnHMZoneConverterKeyChanged()
    {
        UpdateCellsHMZoneConverters();
        RebindItemsSource();
    }

    /// <summary>
    /// For each cell and for both the sub-zone and the full-zone key, the cell picks the converter
    /// stored under the selected range key, then the default range key, then keeps the converter
    /// already under the plain key.
    /// </summary>
    private void UpdateCellsHMZoneConverters()
    {
        var currentHMZoneConverterKey = this.HMZoneConverterKey;
        var tolookFor = new[] { "hmZoneConverter", "hmFullZoneConverter" };
        // Every cell in the grid is visited, including cells that received no ranges.
        foreach (var cell in this.PossitionGrid.AllCells)
        {
            foreach (var tmp in tolookFor)
            {
                // Keys are built as base name, underscore and range key, such as
                // "hmZoneConverter_Team".
                var conv = cell.GetCellMetadataValueOrDefault<IValueConverter>($"{tmp}_{currentHMZoneConverterKey}");

                // With the selected key "Default" and no "Default" ranges, the default key "Team"
                // is tried next.
                if (conv == null && HMZoneConverterDefaultKey != null)
                {
                    conv = cell.GetCellMetadataValueOrDefault<IValueConverter>($"{tmp}_{HMZoneConverterDefaultKey}");
                }

                // The last lookup reads the plain key itself, so writing it back below leaves the
                // cell unchanged.
                if (conv == null)
                {
                    conv = cell.GetCellMetadataValueOrDefault<IValueConverter>(tmp);
                }

                // A cell without any matching entry keeps its metadata as it is.
                if (conv != null)
                {
                    cell.CellMetadata[tmp] = conv;
                }
            }
        }
    }

    /// <summary>
    /// Builds one colour converter per range and zone, stores it as keyed cell metadata, gives
    /// cells without ranges a shared converter, and finally selects the first key.
    /// </summary>
    public void InitializeCellGroupConverters(IEnumerable<HeatMapZoneRanges> ranges, bool offensive)
    {
        var cellset = new HashSet<HeatMapPossitionGridCell>();

        // Distinct range types become the selectable keys with "Default" placed first; types
        // "Team" and "League" give "Default", "Team", "League".
        var lst = new List<string>(ranges.Select(r => r.ZoneRangeType).Distinct().ToArray());
        lst.Insert(0, "Default");
        HMZoneConverterKeys = lst.ToArray();
        // Ranges are grouped by zone name, and a dot in that name marks a sub-zone.
        foreach (var zoneName in ranges.GroupBy(r => r.ZoneName))
        {
            // Dots become underscores to match cell group names; "Left.Corner" matches cells whose
            // CellSubGroup ends with "Left_Corner".
            var subgroupName = zoneName.Key.Replace('.', '_');
            var isSubGroup = zoneName.Key.Contains('.');

            // Matching is by suffix, so one zone name can match cells in several groups.
            foreach (var cell in this.PossitionGrid.AllCells.Where(c => isSubGroup ? c.CellSubGroup.EndsWith(subgroupName) : c.CellGroup.EndsWith(subgroupName)))
            {
                // Sub-zone cells get "hmZoneConverter_" keys while whole-zone cells get
                // "hmFullZoneConverter_" keys, each with a "_Descr" twin holding the threshold
                // text.
                if (isSubGroup)
                {
                    foreach (var r in zoneName)
                    {
                        var conv = CreateConverterFromHeatMapRange(r, offensive, out string descr);
                        var key = $"hmZoneConverter_{r.ZoneRangeType}";
                        cell.CellMetadata[key] = conv;
                        cell.CellMetadata[key + "_Descr"] = descr;
                    }
                    cellset.Add(cell);
                    continue;
                }

                foreach (var r in zoneName)
                {
                    var conv = CreateConverterFromHeatMapRange(r, offensive, out string descr);
                    var key = $"hmFullZoneConverter_{r.ZoneRangeType}";
                    cell.CellMetadata[key] = conv;
                    cell.CellMetadata[key + "_Descr"] = descr;
                }
                cellset.Add(cell);
            }
        }
        // Cells not matched by any zone name get the fallback converter below.
        var withoutColors = this.PossitionGrid.AllCells.Except(cellset).ToArray();

        // drawing "No enough data"
        var notEnoughDataConverter = HeatMapZoneConverter.CreateCopyLink(!offensive);
        // All three entries are overwritten on these cells, so both base keys lead to the same
        // fallback converter.
        foreach (var cell in withoutColors)
        {
            cell.CellMetadata["hmZoneConverterPercent"] = "Default";
            cell.CellMetadata["hmZoneConverter"] = notEnoughDataConverter;
            cell.CellMetadata["hmFullZoneConverter"] = notEnoughDataConverter;
        }

        // Selecting the first key, always "Default", refreshes the cells through the key setter or
        // its change handler.
        HMZoneConverterKey = HMZoneConverterKeys.First();
    }

    /// <summary>
    /// Delegates to the standard-deviation method; subGroupName is passed in but not read.
    /// </summary>
    private string InitializeConverterSubGroupFGPColors(string subGroupName, double fgp, HeatMapZoneConverter conv, Dictionary<string, double> allsubGroupFGP)
    {
        return InitializeUsingStandartDeviationOfAllZones(fgp, conv, allsubGroupFGP);
    }

    /// <summary>
    /// Places five thresholds one deviation apart around the zone's percentage, shifted down by
    /// half a deviation; for example, percentages 40, 50 and 60 give a deviation of about 8.165,
    /// rounded to 8.2.
    /// </summary>
    private static string InitializeUsingStandartDeviationOfAllZones(double fgp, HeatMapZoneConverter conv, Dictionary<string, double> allsubGroupFGP)
    {
        var other = allsubGroupFGP.Select(k => k.Value).ToArray();
        var avg = other.Average();
        // Population standard deviation: squared differences divided by the count, not by count
        // minus one; an empty dictionary makes Average throw.
        var deviation = Sqrt(other.Select(val => (val - avg) * (val - avg)).Sum() / other.Length);
        deviation = Round(deviation, 1);

        // With fgp 50 and a deviation of 8.2 this gives 50 - 4.1 = 45.9.
        var avgTmp = fgp - Round(deviation / 2, 1);

        // Continuing the example, the thresholds are 29.5, 37.7, 45.9, 54.1 and 62.3; the int
        // casts below truncate them to 29, 37, 45, 54 and 62.
        var mins = new[] { avgTmp - (2 * deviation), avgTmp - (1 * deviation), avgTmp, avgTmp + deviation, avgTmp + (2 * deviation) };
        conv.FGColors[0].Key = (int)mins[0];
        conv.FGColors[1].Key = (int)mins[1];
        conv.FGColors[2].Key = (int)mins[2];
        conv.FGColors[3].Key = (int)mins[3];
        conv.FGColors[4].Key = (int)mins[4];
        return $"sd={deviation};" + string.Join(",", mins);
    }

    /// <summary>
    /// Spaces the lower thresholds by a quarter of fgp and the upper ones by a quarter of the
    /// remainder to 100, each step held between 5 and 15.
    /// </summary>
    private static string InitializeUsingMethod1(double fgp, HeatMapZoneConverter conv)
    {
        // For fgp 40 the lower step is 10 and the upper step 15, giving thresholds 20, 30, 40, 55
        // and 70.
        var tenant = Round(fgp / 4, 1);
        var street = Round((100 - fgp) / 4, 1);
        // Clamping keeps the steps usable at the extremes: with fgp 10 the lower step 2.5 becomes
        // 5 and the upper step 22.5 becomes 15, giving 0, 5, 10, 25 and 40.
        if (street > 15)
            street = 15;
        if (street < 5)
            street = 5;
        if (tenant > 15)
            tenant = 15;
        if (tenant < 5)
            tenant = 5;
        // The casts below truncate toward zero, so fractional thresholds lose their decimals.
        var mins = new[] { (fgp - (2 * tenant)), (fgp - (1 * tenant)), fgp, fgp + street, fgp + (2 * street) };
        conv.FGColors[0].Key = (int)mins[0];
        conv.FGColors[1].Key = (int)mins[1];
        conv.FGColors[2].Key = (int)mins[2];
        conv.FGColors[3].Key = (int)mins[3];
        conv.FGColors[4].Key = (int)mins[4];

        return string.Join(",", mins);
    }

    public Dictionary<string, int[]> AttemptsOptions
    {
        get => GetValue(AttemptsOptionsProperty);
        set => SetValue(AttemptsOptionsProperty, value);
    }

    public IEnumerable<AttempsOptionsInfoEx> AttemptsOptionsEx
    {
        get => GetValue(AttemptsOptionsExProperty);
        set => SetValue(AttemptsOptionsExProperty, value);
    }

    public KeyValuePair<string, int[]> SelectedAttemptsOption
    {
        get => GetValue(SelectedAttemptsOptionProperty);
        set => SetValue(SelectedAttemptsOptionProperty, value);
    }

    public IEnumerable<HeatMapShapeType> ShapeTypes
    {
        get => GetValue(ShapeTypesProperty);
        set => SetValue(ShapeTypesProperty, value);
    }

    public HeatMapShapeType SelectedShapeType
    {
        get => GetValue(SelectedShapeTypeProperty);
        set => SetValue(SelectedShapeTypeProperty, value);
    }

    /// <summary>
    /// The host reads its shape from the user-selectable property.
    /// </summary>
    public override HeatMapShapeType ShapeType => this.SelectedShapeType;

    /// <summary>
    /// The before flag lets a caller skip the pre-change call; the class handler always passes
    /// false.
    /// </summary>
    public static void OnSelectedShapeTypePropertyChanged(AvaloniaObject sender, bool before)
    {
        if (before)
            return;
        ((MultiGameHeatMapControlBase)sender).OnSelectedShapeTypePropertyChanged();
    }

    /// <summary>
    /// Redraw is queued on the UI thread at Normal priority rather than run inline, and the
    /// settings are saved right away.
    /// </summary>
    public void OnSelectedShapeTypePropertyChanged()
    {
        Dispatcher.UIThread.InvokeAsync(() => this.RebindItemsSource(), DispatcherPriority.Normal);

        UpdateSettings(settings => settings.ShapeType = SelectedShapeType);
    }

    /// <summary>
    /// Writes the five thresholds into size ranges 1 to 5, adds a sixth, syncs the option object,
    /// redraws, and saves the key.
    /// </summary>
    private void OnSelectedAttemptsOptionPropertyChanged(AvaloniaPropertyChangedEventArgs e)
    {
        // A default KeyValuePair has a null array, so clearing the selection changes nothing.
        if (SelectedAttemptsOption.Value == null)
            return;
        var conv = this.HeatMapZoneConverter;
        var arr = this.SelectedAttemptsOption.Value;
        // Size range 0 is never set here; only indices 1 to 6 follow the option.
        conv.SizeRanges[1].Key = arr[0];
        conv.SizeRanges[2].Key = arr[1];
        conv.SizeRanges[3].Key = arr[2];
        conv.SizeRanges[4].Key = arr[3];
        conv.SizeRanges[5].Key = arr[4];
        // The sixth key is the plus value added to the previous limit: 101 + 100 = 201 for the
        // largest option.
        conv.SizeRanges[6].Key = arr[4] + arr[3];
        conv.SizeRangesChanged();

        // KeyValuePair equality compares the key and the array by reference, so the pair must be
        // the same instance held in AttemptsOptions, or First below throws.
        if (SelectedAttemptsOptionEx == null || !SelectedAttemptsOptionEx.Value.Equals(this.SelectedAttemptsOption))
        {
            SelectedAttemptsOptionEx = AttemptsOptionsEx.First(o => o.Value.Equals(SelectedAttemptsOption));
        }

        RebindItemsSource();

        UpdateSettings(settings => settings.AttemptsOptionKey = SelectedAttemptsOption.Key);
    }

    public AttempsOptionsInfoEx SelectedAttemptsOptionEx
    {
        get => GetValue(SelectedAttemptsOptionExProperty);
        set => SetValue(SelectedAttemptsOptionExProperty, value);
    }

    public Range<int> SelectedAttemptsRange
    {
        get => GetValue(SelectedAttemptsRangeProperty);
        set => SetValue(SelectedAttemptsRangeProperty, value);
    }

    /// <summary>
    /// Carries expansion and min/max indexes from the old option to the new one, resets all others,
    /// syncs the plain pair, and re-subscribes to the new option's range.
    /// </summary>
    protected virtual void OnSelectedAttemptsOptionExPropertyChanged(AvaloniaPropertyChangedEventArgs e)
    {
        var oldOpt = e.OldValue as AttempsOptionsInfoEx;
        // When the selection is cleared, the old option is parked in _prevSelectedAttemptsOptionEx
        // so a later selection can still inherit from it.
        if (SelectedAttemptsOptionEx == null)
        {
            if (oldOpt != null)
                this._prevSelectedAttemptsOptionEx = oldOpt;
            return;
        }

        // After a null gap, the parked option stands in for the missing old value, and then the
        // parked value is cleared.
        if (oldOpt == null)
            oldOpt = _prevSelectedAttemptsOptionEx;
        _prevSelectedAttemptsOptionEx = null;
        var opt = SelectedAttemptsOptionEx;
        try
        {
            // The new option is expanded when the previous one was.
            if (oldOpt?.IsExpanded == true)
                opt.IsExpanded = true;

            // Index bounds are inherited only when the old option had a range and the new one has
            // none, so an explicit range on the new option is kept.
            if (oldOpt != null)
                if (oldOpt.MaxValue != null || oldOpt.MinValue != null)
                    if (opt.MinValue == null && opt.MaxValue == null)
                    {
                        opt.MinValueIndex = oldOpt.MinValueIndex;
                        opt.MaxValueIndex = oldOpt.MaxValueIndex;
                    }

            // Every other option goes back to its full index range and is collapsed; any exception
            // in this block is swallowed.
            foreach (var itm in this.AttemptsOptionsEx)
                if (itm != opt)
                {
                    itm.MinValueIndex = itm.MinIndex;
                    itm.MaxValueIndex = itm.MaxIndex;
                    itm.IsExpanded = false;
                }
        }
        catch (Exception) { }

        // Syncing the pair runs OnSelectedAttemptsOptionPropertyChanged, which then finds the Ex
        // value already matching and does not set it again.
        if (!this.SelectedAttemptsOption.Equals(this.SelectedAttemptsOptionEx.Value))
        {
            this.SelectedAttemptsOption = this.SelectedAttemptsOptionEx.Value;
        }

        // The old subscription is disposed first so a previously selected option no longer updates
        // SelectedAttemptsRange.
        this._attemptsOptionSubscription?.Dispose();
        this._attemptsOptionSubscription =
            this.SelectedAttemptsOptionEx.WhenAnyValue(o => o.MinValue, o => o.MaxValue)
                .Subscribe(_ =>
                {
                    SelectedAttemptsRange = new Range<int>(SelectedAttemptsOptionEx.MinValue, SelectedAttemptsOptionEx.MaxValue);
                });
    }

    /// <summary>
    /// Asks every layer that has a UI to rebuild from the current settings; used after any change
    /// that affects colour, size or shape.
    /// </summary>
    private void RebindItemsSource()
    {
        foreach (var l in this.AllLayers.OfType<IHeatMapLayerUI>())
            l.OnUISettingsChanged();
    }

    public HeatMapZoneItemsState HeatMapZoneItemsState
    {
        get => GetValue(HeatMapZoneItemsStateProperty);
        set => SetValue(HeatMapZoneItemsStateProperty, value);
    }

    /// <summary>
    /// Objects are shown only when the state is Value, and the state is saved only while the
    /// objects layer exists.
    /// </summary>
    private void OnHeatMapZoneItemsStateChanged()
    {
        if (ObjectsLayer != null)
        {
            // In zone modes this can re-show objects that OnHeatMapShowTypeChanged just hid.
            this.ObjectsLayer.IsVisible = this.HeatMapZoneItemsState == HeatMapZoneItemsState.Value;

            UpdateSettings(settings => settings.ZoneItemsState = HeatMapZoneItemsState);
        }
    }

    public ZoneTemplateType ZoneTemplateType
    {
        get => GetValue(ZoneTemplateTypeProperty);
        set => SetValue(ZoneTemplateTypeProperty, value);
    }

    public bool DisplayNumbers
    {
        get => GetValue(DisplayNumbersProperty);
        set => SetValue(DisplayNumbersProperty, value);
    }

    /// <summary>
    /// The flag is stored in the converter's shared metadata so cell templates can read it, and
    /// then the layers redraw.
    /// </summary>
    private void OnDisplayNumbersChanged()
    {
        // Keyed by the property name "DisplayNumbers".
        HeatMapZoneConverter.CommonMetadata[nameof(DisplayNumbers)] = DisplayNumbers;
        RebindItemsSource();

        PromptDisplayPercentagesOnDisplayNumbersChanged();
        UpdateSettings(settings => settings.DisplayNumbers = DisplayNumbers);
    }

    /// <summary>
    /// Numbers and percentages are mutually exclusive: turning numbers on clears percentages, whose
    /// handler then finds no conflict, so the chain stops.
    /// </summary>
    private void PromptDisplayPercentagesOnDisplayNumbersChanged()
    {
        if (DisplayNumbers && DisplayPercentages)
        {
            DisplayPercentages = false;
        }
    }

    public bool DisplayPercentages
    {
        get => GetValue(DisplayPercentagesProperty);
        set => SetValue(DisplayPercentagesProperty, value);
    }

    /// <summary>
    /// Mirror of the numbers handler: percentages on clears numbers, and the numbers handler then
    /// redraws.
    /// </summary>
    private void OnDisplayPercentagesChanged()
    {
        // This handler does not redraw itself; a redraw happens only when it clears
        // DisplayNumbers.
        if (DisplayPercentages && DisplayNumbers)
        {
            DisplayNumbers = false;
        }

        UpdateSettings(settings => settings.DisplayPercentages = DisplayPercentages);
    }

    /// <summary>
    /// Only persisted; no redraw is triggered here.
    /// </summary>
    private void OnZoneTemplateTypeChanged() => UpdateSettings(settings => settings.ZoneTemplateType = ZoneTemplateType);

    /// <summary>
    /// Read-modify-write of the saved settings followed by a telemetry event; skipped until the
    /// control has been laid out.
    /// </summary>
    protected void UpdateSettings(Action<HeatMapSettings> updateCallback)
    {
        // Bounds stay at their default until the first layout, so changes made during construction
        // are not saved.
        if (Bounds == default)
        {
            // Otherwise Avalonia will throw unhandled exception.
            // Initial load.
            return;
        }

        // The provider comes from the Splat service locator each time.
        IHeatMapSettingsProvider sp = GetFromContainer<IHeatMapSettingsProvider>();

        HeatMapSettings setting = sp.GetSettings();
        updateCallback(setting);
        sp.SaveSettings(setting);

        // Unlike the constructor, this call does not check for a null meter.
        OpenTelemetryClient.Instance.Meter.TrackMgscUiSettingsChanged(setting);
    }

    /// <summary>
    /// Resolves services from Splat's current locator rather than from the visual tree.
    /// </summary>
    protected T GetFromContainer<T>() => Splat.Locator.Current.GetService<T>();
}
