using Avalonia;
using Humanizer;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Threading;
using Pelberia.Baseball.Core.Export;
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Core.Services.Export;
using Pelberia.Baseball.Core.ViewModels.MultiGame;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Controls.Wrappers;
using Splat;

namespace Pelberia.Baseball.App.MultiGame;

/// <summary>
/// The chart of one multi-game or multi-practice search: the pitch zone chart, the spray chart and
/// the infield spray chart side by side (which of them shows follows ChartType), each with its
/// size buttons, the chart type menu (with Edit Display, Duplicate, Delete), the CSV and PDF export choices, the filter criteria and the pitch stats. The
/// DataContext is the chart's visualization view model.
/// </summary>
public abstract class ZoneSprayViewBase : UserControl
{
    public static readonly StyledProperty<ZoneSprayChartType> ChartTypeProperty =
        AvaloniaProperty.Register<ZoneSprayViewBase, ZoneSprayChartType>(nameof(ChartType), ZoneSprayChartType.EqualPitchSpray);

    private const double SizeStep = 0.1;

    protected ComboBox csvComboBox = null!;
    protected ComboBox pdfComboBox = null!;
    protected ZoneView zoneView = null!;
    protected SprayView sprayView = null!;
    protected SprayView infieldSprayView = null!;
    protected Panel zoneViewPanel = null!;
    protected Panel zonePanel = null!;
    protected Panel sprayPanel = null!;
    protected LayoutTransformControl sprayScale = null!;
    protected LayoutTransformControl infieldSprayScale = null!;
    protected Button btnIncreaseSize = null!;
    protected Button btnDecreaseSize = null!;
    protected Button btnIncSprayScale = null!;
    protected Button btnDecSprayScale = null!;
    protected Button btnIncInfieldScale = null!;
    protected Button btnDecInfieldScale = null!;
    protected TextBlock filterCriteriaText = null!;
    protected StatsTotalsView pitchStats = null!;

    private IMultiEntityStateProvider? _stateProvider;

    public ZoneSprayChartType ChartType
    {
        get => GetValue(ChartTypeProperty);
        set => SetValue(ChartTypeProperty, value);
    }

    /// <summary>The state of the multi-game or multi-practice screen this chart belongs to.</summary>
    protected IMultiEntityStateProvider? StateProvider => _stateProvider;

    /// <summary>
    /// Builds the chart's controls; loadXaml is kept for the callers' form (the layout has no
    /// markup of its own).
    /// </summary>
    protected void InitializeComponent(bool loadXaml)
    {
        csvComboBox = new ComboBox { ItemsSource = ZoneSprayVisualizationViewModelBase.CsvOptions, PlaceholderText = "CSV", MinWidth = 120 };
        pdfComboBox = new ComboBox { ItemsSource = PdfTypeNames, PlaceholderText = "PDF", MinWidth = 120 };
        filterCriteriaText = new TextBlock { Name = "filterCriteriaText", TextWrapping = Avalonia.Media.TextWrapping.Wrap, VerticalAlignment = VerticalAlignment.Center };
        filterCriteriaText.Bind(TextBlock.TextProperty, new Binding("FilterCriteria"));

        zoneView = new ZoneView { Width = 300 };
        zoneView.Bind(DataContextProperty, new Binding("ZoneViewModel"));
        // Sized to the zone chart and centred in the row as the spray view's chart is: the PDF draws this panel as the pitch chart from its top.
        zoneViewPanel = new Panel { Name = "zoneViewPanel", VerticalAlignment = VerticalAlignment.Center, Children = { zoneView } };
        (btnIncreaseSize, btnDecreaseSize) = (new Button { Content = "+" }, new Button { Content = "-" });
        zonePanel = new DockPanel { Children = { SizeButtons(btnIncreaseSize, btnDecreaseSize), zoneViewPanel } };

        sprayView = new SprayView { Name = "sprayView", Width = 300 };
        sprayView.Bind(DataContextProperty, new Binding("SprayViewModel"));
        sprayScale = new LayoutTransformControl { Child = sprayView };
        (btnIncSprayScale, btnDecSprayScale) = (new Button { Content = "+" }, new Button { Content = "-" });
        infieldSprayView = new SprayView { Name = "infieldSprayView", Width = 300 };
        infieldSprayView.Bind(DataContextProperty, new Binding("InfieldSprayViewModel"));
        infieldSprayScale = new LayoutTransformControl { Child = infieldSprayView };
        (btnIncInfieldScale, btnDecInfieldScale) = (new Button { Content = "+" }, new Button { Content = "-" });
        sprayPanel = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Spacing = 8,
            Children =
            {
                new DockPanel { Children = { SizeButtons(btnIncSprayScale, btnDecSprayScale), sprayScale } },
                new DockPanel { Children = { SizeButtons(btnIncInfieldScale, btnDecInfieldScale), infieldSprayScale } },
            },
        };

        pitchStats = new StatsTotalsView();
        pitchStats.Bind(DataContextProperty, new Binding("StatsViewModel"));

        // The PDF report finds the filter criteria, the legend and the stats by these panels' names.
        var filterSelection = new Panel { Name = "filterSelection", Children = { filterCriteriaText } };
        // The legend lists the trajectories up to BuntFlare; the members appended after it are other names the model's callers use.
        var legend = new Panel { Name = "legend", Children = { new HitResultsControl { DataContext = Pelberia.Baseball.UIModel.ModelEnumHelper.GetEnumValuesForUI<Pelberia.Baseball.Model.Games.HitTrajectory>().Where(t => t <= Pelberia.Baseball.Model.Games.HitTrajectory.BuntFlare).ToArray() } } };
        legend.Bind(IsVisibleProperty, new Binding("IsLegendVisible"));
        var header = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 8, Children = { new ChartTypeComboBox(), csvComboBox, pdfComboBox, filterSelection, new LegendButtonControl(), legend } };
        var charts = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 16, Children = { zonePanel, sprayPanel } };
        DockPanel.SetDock(header, Dock.Top);
        var pitchStatsPanel = new Panel { Name = "pitchStats", Children = { pitchStats } };
        DockPanel.SetDock(pitchStatsPanel, Dock.Bottom);
        Content = new DockPanel { Children = { header, pitchStatsPanel, charts } };
        var names = new NameScope();
        foreach (var named in new Control[] { zoneViewPanel, sprayView, infieldSprayView })
            names.Register(named.Name!, named);
        NameScope.SetNameScope(this, names);
    }

    private static StackPanel SizeButtons(Button increase, Button decrease)
    {
        var buttons = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 4, Children = { increase, decrease } };
        DockPanel.SetDock(buttons, Dock.Top);
        return buttons;
    }

    /// <summary>
    /// Wires the chart's controls: the size buttons, the panels shown for the chart type, and the
    /// CSV and PDF export of the chart's view model.
    /// </summary>
    protected void Init(ComboBox csv, ComboBox pdf, ZoneView zone, SprayView spray, SprayView infieldSpray,
        Panel zoneViewHolder, Panel zoneHolder, Panel sprayHolder, LayoutTransformControl sprayScaler, LayoutTransformControl infieldSprayScaler,
        Button increaseSize, Button decreaseSize, Button incSprayScale, Button decSprayScale, Button incInfieldScale, Button decInfieldScale,
        TextBlock filterCriteria, StatsTotalsView stats, IMultiEntityStateProvider? stateProvider)
    {
        _stateProvider = stateProvider;

        increaseSize.Click += (_, _) => zone.Width *= 1 + SizeStep;
        decreaseSize.Click += (_, _) => zone.Width *= 1 - SizeStep;
        incSprayScale.Click += (_, _) => Scale(sprayScaler, 1 + SizeStep);
        decSprayScale.Click += (_, _) => Scale(sprayScaler, 1 - SizeStep);
        incInfieldScale.Click += (_, _) => Scale(infieldSprayScaler, 1 + SizeStep);
        decInfieldScale.Click += (_, _) => Scale(infieldSprayScaler, 1 - SizeStep);

        csv.Bind(SelectingItemsControl.SelectedItemProperty, new Binding("SelectedSendToCsvMode", BindingMode.TwoWay));
        csv.Bind(IsEnabledProperty, new Binding("Model.EnableExportDataFromMultiGame"));
        pdf.Bind(SelectingItemsControl.SelectedItemProperty, new Binding("SelectedSendToPDFMode", BindingMode.TwoWay));

        this.GetObservable(ChartTypeProperty).Subscribe(type =>
        {
            zoneHolder.IsVisible = type is not (ZoneSprayChartType.SprayOnly or ZoneSprayChartType.EqualSprayInfieldSpray or ZoneSprayChartType.CombinedBatSprayChart);
            sprayHolder.IsVisible = type is not (ZoneSprayChartType.PitchOnly or ZoneSprayChartType.CombinedPitchLocationHistogram);
            infieldSprayScaler.IsVisible = type == ZoneSprayChartType.EqualSprayInfieldSpray;
        });
    }

    private static void Scale(LayoutTransformControl scaler, double factor)
    {
        var current = scaler.LayoutTransform is Avalonia.Media.ScaleTransform s ? s.ScaleX : 1d;
        scaler.LayoutTransform = new Avalonia.Media.ScaleTransform(current * factor, current * factor);
    }

    protected override void OnDataContextChanged(EventArgs e)
    {
        base.OnDataContextChanged(e);

        if (DataContext is MultiVisualizationViewModel vm)
        {
            vm.SendToCsv = mode => Dispatcher.UIThread.Post(() => ExportCsv(vm, mode));
            vm.SendToPdf = mode => Dispatcher.UIThread.Post(() => ExportPdf(vm, mode));
        }
    }

    /// <summary>Exports the chart's pitches (or its player stats) to a CSV file the user picks.</summary>
    private async void ExportCsv(MultiVisualizationViewModel vm, string mode)
    {
        var type = mode == ZoneSprayVisualizationViewModelBase.CsvExportStats ? MultiGameCsvExportType.Stats : MultiGameCsvExportType.Events;
        var window = new WindowWrapper(TopLevel.GetTopLevel(this) as Window);
        var exporter = Locator.Current.GetService<IGameCsvExporterFactory>()!.CreateMultiGameCsvExporter(window, vm, type);
        var path = await exporter.SelectFilePath();
        if (!string.IsNullOrEmpty(path))
        {
            await exporter.ExportToCsvFile(path);
            vm.TrackExportCsvCompleted(mode);
        }
        vm.SelectedSendToCsvMode = null;
    }

    // The PDF menu's items, one for each export kind in its order ("Single chart" ... "All charts images only"): the view
    // model's PdfOptions are the export's confirmation captions, two of them the same text.
    private static readonly string[] PdfTypeNames = Enum.GetValues<MultigamePdfReportType>().Select(t => t.Humanize()).ToArray();

    /// <summary>Saves the chart, or all charts of the report, as a PDF file the user picks.</summary>
    private async void ExportPdf(MultiVisualizationViewModel vm, string mode)
    {
        var type = (MultigamePdfReportType)Array.IndexOf(PdfTypeNames, mode);
        using var report = new MultigamePdfReport(this, vm);
        var path = await report.SelectFilePath(type);
        if (!string.IsNullOrEmpty(path))
        {
            report.SavePdfReportToFile(type, path);
            vm.TrackExportPdfCompleted(mode);
        }
        vm.SelectedSendToPDFMode = null;
    }
}
