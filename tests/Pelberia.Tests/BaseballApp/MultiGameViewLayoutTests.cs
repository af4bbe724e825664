using System.Reflection;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Headless.XUnit;
using Avalonia.LogicalTree;
using Avalonia.Threading;
using Avalonia.VisualTree;
using Pelberia.Baseball.App;
using Pelberia.Baseball.App.DataFilters;
using Pelberia.Baseball.App.MultiGame;
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Core.Services.Scouting;
using Pelberia.Baseball.Core.Services.StateProvider.Localization;
using Pelberia.Baseball.Core.UIModel;
using Pelberia.Baseball.Core.ViewModels;
using Pelberia.Baseball.Core.ViewModels.DataFilters;
using Pelberia.Baseball.Core.ViewModels.MultiGame;
using Pelberia.Baseball.Data.DataExport;
using Pelberia.Baseball.Data.Offline;
using Pelberia.Baseball.Data.Provider;
using Pelberia.Baseball.Data.Service;
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Baseball.Security;
using Pelberia.Common.Services;
using Pelberia.Controls.Wrappers;
using ReactiveUI;
using Splat;
using Empty = Pelberia.Tests.BaseballApp.ApplicationControllerTests.NoOffline;
using Db = Pelberia.Baseball.DataContracts;
using DbSource = Pelberia.Baseball.DataContracts.Source;
using DbPractice = Pelberia.Baseball.DataContracts.Baseball.Practice;
using HitTrajectory = Pelberia.Baseball.Model.Games.HitTrajectory;

namespace Pelberia.Tests.BaseballApp;

public class MultiGameViewLayoutTests
{
    static T None<T>() where T : class => DispatchProxy.Create<T, Empty>();
    static readonly IMessageBus Bus = MessageBus.Current;
    static readonly ChartsSettingsService Charts = new(_ => Avalonia.Media.Brushes.Red, _ => Avalonia.Media.Brushes.Blue);

    // The screen's report tab strip keeps its scroll position in the navigation state, and its save dialog and filter
    // summary have their view models, that the screen takes from the locator.
    static MultiGameViewLayoutTests()
    {
        Locator.CurrentMutable.RegisterConstant<INavigationStateProvider>(new MessageBusNavigationStateProvider(Bus));
        Locator.CurrentMutable.Register(() => new MultiGameSaveReportDialogViewModel(new MessageBusMultiGameStateProvider(Bus), None<Pelberia.Baseball.App.IApplicationStateProvider>()),
            typeof(MultiGameSaveReportDialogViewModel));
        Locator.CurrentMutable.Register(() => new MultiPracticeSaveReportDialogViewModel(new MessageBusMultiPracticeStateProvider(Bus), None<Pelberia.Baseball.App.IApplicationStateProvider>()),
            typeof(MultiPracticeSaveReportDialogViewModel));
        Locator.CurrentMutable.Register(() => new MultiPracticeReportTabViewModel(None<Pelberia.Baseball.App.IApplicationStateProvider>(), new MessageBusMultiPracticeStateProvider(Bus),
            new MessageBusMultiPracticeDataFilterStateProvider(Bus), None<IDataService>(), None<INotificationService>(), None<IConfigurationProvider>()), typeof(MultiPracticeReportTabViewModel));
        Locator.CurrentMutable.Register(() => new MultiPracticeFilterSummaryViewModel(new MessageBusMultiPracticeStateProvider(Bus), None<Pelberia.Baseball.App.IApplicationStateProvider>()),
            typeof(MultiPracticeFilterSummaryViewModel));
    }

    static Control Shown(Control view)
    {
        new Window { Content = view, Width = 1000, Height = 700 }.Show();
        Dispatcher.UIThread.RunJobs();
        return view;
    }

    // The router finds the multi-game screen's view for its view model (by the IViewFor the app registers), and it lays out.
    [AvaloniaFact]
    public void The_multi_game_view_model_gets_its_view_and_it_lays_out()
    {
        var appState = new ApplicationController(new Lazy<IBaseballDataProvider>(() => null!), None<IBaseballAuthenticationService>(), None<IOfflineConfiguration>());
        var vm = new MultiGameViewModel(None<IDataService>(), new MessageBusMultiGameDataFilterStateProvider(Bus), new MessageBusNavigationStateProvider(Bus),
            new MessageBusMultiGameStateProvider(Bus), new MessageBusMainMenuStateProvider(Bus), None<IZoneSprayChartNamingService>(), Charts,
            new MessageBusSavedReportStateProvider(Bus), None<INotificationService>(), None<IDbConstantsService>(), appState, None<IConfigurationProvider>(), None<IScoutingContextBuilder>());
        Locator.CurrentMutable.Register(() => new MultiGameView(), typeof(IViewFor<IMultiGameViewModel>));

        var view = ViewLocator.Current.ResolveView<IRoutableViewModel>(vm);
        view!.ViewModel = vm;
        var shown = Assert.IsType<MultiGameView>(Shown((Control)view));

        Assert.Same(vm, shown.DataContext);
        Assert.Equal(1000, shown.Bounds.Width);
        // The data filter panel sits in the side expander, closed: its open button shows.
        Assert.True(shown.GetVisualDescendants().OfType<ToggleButton>().Single(b => b.Name == "PART_toggle").IsVisible);
    }

    // The screen's chart template takes its view model from the locator ({mx:Instance}) and lays out the zone and spray chart.
    [AvaloniaFact]
    public void The_multi_game_chart_template_gets_its_view_model_and_lays_out_its_charts()
    {
        var chartState = new MessageBusMultiGameStateProvider(Bus);
        Locator.CurrentMutable.RegisterConstant<IMultiGameStateProvider>(chartState);
        Locator.CurrentMutable.Register(() => new MultiGameVisualizationViewModel(new MessageBusMultiGameDataFilterStateProvider(Bus), chartState,
            new MessageBusNavigationStateProvider(Bus), None<INotificationService>(), new MessageBusLocalizationStateProvider(Bus), Charts, None<ILocalizationService>(),
            None<IConfigurationProvider>(), None<IDataService>(), None<ICsvExportHelper>(), new DispatcherWrapper(Dispatcher.UIThread)), typeof(MultiGameVisualizationViewModel));

        var view = Shown(new MultiGameVisualizationView());

        Assert.True(view.GetVisualDescendants().OfType<MGZoneSprayView>().Single().Bounds.Width > 0);
    }

    static ZoneSprayChartReport ReportOfTwoCharts(DataFilterMode mode)
    {
        var report = new ZoneSprayChartReport("Report", true, mode);
        report.Charts.Add(new ZoneSprayChart());
        report.Charts.Add(new ZoneSprayChart());
        return report;
    }

    // The chart list beside the data filter panel.
    // (The screens lay it under their report tabs, over their save dialog.)
    static ItemsControl ChartList(Control view) => ((Panel)((UserControl)view).Content!).Children.OfType<Panel>().SelectMany(p => p.Children).OfType<ItemsControl>().Single();

    // The screen lists the charts of the selected report, and a chart added to it joins the list.
    [AvaloniaFact]
    public void The_multi_game_screen_lists_the_charts_of_the_selected_report()
    {
        var appState = new ApplicationController(new Lazy<IBaseballDataProvider>(() => null!), None<IBaseballAuthenticationService>(), None<IOfflineConfiguration>());
        var vm = new MultiGameViewModel(None<IDataService>(), new MessageBusMultiGameDataFilterStateProvider(Bus), new MessageBusNavigationStateProvider(Bus),
            new MessageBusMultiGameStateProvider(Bus), new MessageBusMainMenuStateProvider(Bus), None<IZoneSprayChartNamingService>(), Charts,
            new MessageBusSavedReportStateProvider(Bus), None<INotificationService>(), None<IDbConstantsService>(), appState, None<IConfigurationProvider>(), None<IScoutingContextBuilder>());
        var report = ReportOfTwoCharts(DataFilterMode.MultiGame);
        vm.SelectedReport = report;

        var list = ChartList(Shown(new MultiGameView { ViewModel = vm }));
        Assert.Equal(2, list.ItemCount);

        report.Charts.Insert(0, new ZoneSprayChart());
        Assert.Equal(3, list.ItemCount);
    }

    [AvaloniaFact]
    public void The_multi_practice_screen_lists_the_charts_of_the_selected_report()
    {
        var appState = new ApplicationController(new Lazy<IBaseballDataProvider>(() => null!), None<IBaseballAuthenticationService>(), None<IOfflineConfiguration>());
        var vm = new MultiPracticeViewModel(None<IDataService>(), new MessageBusMultiPracticeDataFilterStateProvider(Bus), new MessageBusNavigationStateProvider(Bus),
            new MessageBusMultiPracticeStateProvider(Bus), new MessageBusMainMenuStateProvider(Bus), None<IZoneSprayChartNamingService>(), Charts,
            new MessageBusSavedReportStateProvider(Bus), None<INotificationService>(), None<IDbConstantsService>(), appState, None<IConfigurationProvider>(), None<IScoutingContextBuilder>());
        vm.SelectedReport = ReportOfTwoCharts(DataFilterMode.MultiPractice);

        Assert.Equal(2, ChartList(Shown(new MultiPracticeView { ViewModel = vm })).ItemCount);
    }

    // The multi-practice screen shows its reports as tabs above the charts.
    [AvaloniaFact]
    public void The_multi_practice_screen_shows_its_report_tabs()
    {
        var appState = new ApplicationController(new Lazy<IBaseballDataProvider>(() => null!), None<IBaseballAuthenticationService>(), None<IOfflineConfiguration>());
        var vm = new MultiPracticeViewModel(None<IDataService>(), new MessageBusMultiPracticeDataFilterStateProvider(Bus), new MessageBusNavigationStateProvider(Bus),
            new MessageBusMultiPracticeStateProvider(Bus), new MessageBusMainMenuStateProvider(Bus), None<IZoneSprayChartNamingService>(), Charts,
            new MessageBusSavedReportStateProvider(Bus), None<INotificationService>(), None<IDbConstantsService>(), appState, None<IConfigurationProvider>(), None<IScoutingContextBuilder>());
        vm.Reports.Add(ReportOfTwoCharts(DataFilterMode.MultiPractice));

        var view = Shown(new MultiPracticeView { ViewModel = vm });
        var tabs = view.GetVisualDescendants().OfType<MultiPracticeReportTabsControl>().Single().GetVisualDescendants().OfType<ListBox>().Single();
        Assert.Equal(vm.Reports, tabs.ItemsSource);
    }

    // A report tab's Duplicate tab adds a copy named after it ("Copy of Report"), not a fixed "Copy Report Name".
    [AvaloniaFact]
    public void A_duplicated_report_tab_is_named_after_its_report()
    {
        var appState = new ApplicationController(new Lazy<IBaseballDataProvider>(() => null!), None<IBaseballAuthenticationService>(), None<IOfflineConfiguration>());
        var vm = new MultiPracticeViewModel(None<IDataService>(), new MessageBusMultiPracticeDataFilterStateProvider(Bus), new MessageBusNavigationStateProvider(Bus),
            new MessageBusMultiPracticeStateProvider(Bus), new MessageBusMainMenuStateProvider(Bus), None<IZoneSprayChartNamingService>(), Charts,
            new MessageBusSavedReportStateProvider(Bus), None<INotificationService>(), None<IDbConstantsService>(), appState, None<IConfigurationProvider>(), None<IScoutingContextBuilder>());
        vm.Reports.Add(new ZoneSprayChartReport("Report", true, DataFilterMode.MultiPractice));

        new MessageBusMultiPracticeStateProvider(Bus).DuplicateReportTab.Send(vm.Reports[0]);

        Assert.Equal(new[] { "Report", "Copy of Report" }, vm.Reports.Select(r => r.Name));
    }

    // The screen's data filter panel takes the filter panel of the screen's mode, which edits the screen's data filter
    // while the panel is on the screen.
    [AvaloniaFact]
    public void The_multi_game_filter_panel_edits_the_screens_data_filter()
    {
        var appState = new ApplicationController(new Lazy<IBaseballDataProvider>(() => null!), None<IBaseballAuthenticationService>(), None<IOfflineConfiguration>());
        var filterState = new MessageBusMultiGameDataFilterStateProvider(Bus);
        var factory = new MultiGameViewModelFactory();
        factory.Init(_ => null!);
        Locator.CurrentMutable.Register(() => new MultiGameDataFilterViewModel(filterState, None<ILocalizationService>(), new MessageBusLocalizationStateProvider(Bus),
            new MessageBusDataPanelStateProvider(Bus), new MessageBusNavigationStateProvider(Bus), new MessageBusMultiGameStateProvider(Bus), None<IConfigurationProvider>(),
            factory, appState, Dispatcher.UIThread), typeof(MultiGameDataFilterViewModel));
        var vm = new MultiGameViewModel(None<IDataService>(), filterState, new MessageBusNavigationStateProvider(Bus),
            new MessageBusMultiGameStateProvider(Bus), new MessageBusMainMenuStateProvider(Bus), None<IZoneSprayChartNamingService>(), Charts,
            new MessageBusSavedReportStateProvider(Bus), None<INotificationService>(), None<IDbConstantsService>(), appState, None<IConfigurationProvider>(), None<IScoutingContextBuilder>());
        var filter = new DataFilter(Pelberia.Tests.Baseball.DataFilterTests.DbConstants());
        vm.DataFilter = filter;

        var screen = Shown(new MultiGameView { ViewModel = vm });
        var panel = screen.GetLogicalDescendants().OfType<DataFilterView>().Single();

        var panelViewModel = Assert.IsType<MultiGameDataFilterViewModel>(panel.ViewModel);
        Assert.Same(filter, panelViewModel.Model);

        // Taken off (the screen's view made again), the panel lets go of the filter, so its view model no longer
        // answers the filter bus beside the new panel's.
        ((Window)screen.Parent!).Content = null;
        Assert.Null(panelViewModel.Model);
    }

    // The data service of the program's screens: every call completes at once, and the multi-game events are asked for
    // the main players of the filters they are given.
    public class AskedEvents : DispatchProxy
    {
        public static readonly List<EntityId> Players = new();

        protected override object? Invoke(MethodInfo? method, object?[]? args)
        {
            if (method!.Name == "get_Games")
                return DispatchProxy.Create<IGamesDataService, AskedEvents>();
            if (method.Name == "get_PracticeSessions")
                return DispatchProxy.Create<IPracticeSessionsDataService, AskedEvents>();
            if (method.Name is nameof(IGamesDataService.GetMultiGameEvents) or nameof(IPracticeSessionsDataService.GetMultiSessionEvents))
            {
                var filters = (DataFilter[])args![0]!;
                Players.AddRange(filters.Select(f => f.MainPlayerFilter.PlayerId));
                var games = method.Name == nameof(IPracticeSessionsDataService.GetMultiSessionEvents) ? [BullpenOfOnePitch()] : Enumerable.Empty<IMultiGameGame>();
                return Task.FromResult<IReadOnlyDictionary<DataFilter, IEnumerable<IMultiGameGame>>>(filters.ToDictionary(f => f, _ => games));
            }
            if (method.ReturnType == typeof(Task))
                return Task.CompletedTask;
            return method.ReturnType.IsValueType && method.ReturnType != typeof(void) ? Activator.CreateInstance(method.ReturnType) : null;
        }
    }

    // A pitcher chosen with his seasons and applied: the seasons editor closes as the new chart is made, and the screen
    // asks the servers for that pitcher's multi-game events (the closing editor no longer takes back the open player edit).
    [AvaloniaFact]
    public void Applying_a_new_pitcher_asks_for_his_multi_game_events()
    {
        var appState = new ApplicationController(new Lazy<IBaseballDataProvider>(() => null!), None<IBaseballAuthenticationService>(), None<IOfflineConfiguration>());
        var filterState = new MessageBusMultiGameDataFilterStateProvider(new MessageBus());
        var vm = new MultiGameViewModel(DispatchProxy.Create<IDataService, AskedEvents>(), filterState, new MessageBusNavigationStateProvider(Bus),
            new MessageBusMultiGameStateProvider(Bus), new MessageBusMainMenuStateProvider(Bus), None<IZoneSprayChartNamingService>(), Charts,
            new MessageBusSavedReportStateProvider(Bus), None<INotificationService>(), None<IDbConstantsService>(), appState, None<IConfigurationProvider>(),
            DispatchProxy.Create<IScoutingContextBuilder, AskedEvents>());
        var seasons = new PlayerSeasonsFilterViewModel(None<IDataService>(), filterState, None<INotificationService>(), None<IConfigurationProvider>());
        // The filter panel tells its open editor where it goes next (DataFilterViewModel.ShowMenu).
        var navigatingTo = typeof(PlayerSeasonsFilterViewModel).GetMethod("OnNavigatingTo", BindingFlags.Instance | BindingFlags.NonPublic)!;
        filterState.SelectedMenu.Listen(seasons, menu => navigatingTo.Invoke(seasons, [menu]));
        var filter = DataFilter.CreateNew(Pelberia.Tests.Baseball.DataFilterTests.DbConstants(), DataSourceType.Server, DataFilterMode.MultiGame);
        vm.DataFilter = seasons.Model = filter;
        filter.MainPlayerFilter.BeginEdit();
        filter.MainPlayerFilter.PlayerType = PlayerFilterType.Pitcher;
        (filter.MainPlayerFilter.PlayerId, filter.MainPlayerFilter.Name) = (new EntityId("bp-nfc-9", 9), "Cole Walsh");
        filter.MainPlayerFilter.Facet.IsSelected = true;
        AskedEvents.Players.Clear();

        filterState.CompleteFilter.Send(DataFilterMenuItem.Pitchers, filter);
        Dispatcher.UIThread.RunJobs();

        Assert.Equal(new[] { new EntityId("bp-nfc-9", 9) }, AskedEvents.Players);
        Assert.Single(vm.SelectedReport!.Charts);
    }

    // A bullpen session (a practice has no competition) holding one pitch of the pitcher, as the session builder makes it.
    static IMultiGameGame BullpenOfOnePitch()
    {
        var builder = typeof(EntityId).Assembly.GetType("Pelberia.Baseball.Data.MultiSessionBuilder")!;
        var session = new DbPractice.PracticeSession
        {
            Id = "ps-1", Type = global::LanvaLix.Baseball.Practice.PracticeSessionType.Bullpen, Date = new DateTime(2025, 3, 10), Labels = [],
            League = new Db.MonikerRef { Id = "l1", Name = "College" }, Season = new Db.BasicMonikerRef { Id = "y1", Name = "2025" },
        };
        session.HomeTeam = session.AwayTeam = new Db.Sport.TeamRef
        {
            Id = "t1", Name = "Northfield", Division = new Db.MonikerRef { Id = "d1", Name = "North" }, Conference = new Db.MonikerRef { Id = "c1", Name = "Summit" },
        };
        var pitcher = new DbSource.LineupEntry { Id = "bp-nfc-9", NameLast = "Walsh", Position = global::LanvaLix.Baseball.Consolidated.Source.Position.Pitcher, GamePlayerRef = new Db.DocumentRef { Id = "psp-9" } };
        var pitch = new DbPractice.PracticeEventEntity
        {
            Id = "e1", EventId = "ab1", EventType = global::LanvaLix.Baseball.Consolidated.Source.EventType.Pitch, Inning = 1, InningTop = true, EventNumInGame = 1, Session = session,
            Pitch = new DbSource.Pitch(), Runners = new DbSource.Runners(), Count = new DbSource.Count(), EventLineup = [],
            Defense = new DbSource.Defense { Lineup = new DbSource.DefensiveLineup { Pitcher = pitcher } },
        };
        var game = builder.GetMethod("BuildPracticeSession", BindingFlags.Static | BindingFlags.NonPublic)!.Invoke(null, [session, null])!;
        var events = Activator.CreateInstance(builder, BindingFlags.Instance | BindingFlags.NonPublic, null, [DataSourceType.Service, game, new[] { pitch }], null);
        builder.GetMethod("BuildSessionDetails", BindingFlags.Instance | BindingFlags.NonPublic)!.Invoke(events, null);
        return (IMultiGameGame)game;
    }

    // The same on the multi-practice screen: his seasons applied, it asks for his practice sessions' events and charts his pitches.
    [AvaloniaFact]
    public void Applying_a_new_pitcher_asks_for_his_practice_events()
    {
        var appState = new ApplicationController(new Lazy<IBaseballDataProvider>(() => null!), None<IBaseballAuthenticationService>(), None<IOfflineConfiguration>());
        var filterState = new MessageBusMultiPracticeDataFilterStateProvider(new MessageBus());
        var chartState = new MessageBusMultiPracticeStateProvider(new MessageBus());
        var vm = new MultiPracticeViewModel(DispatchProxy.Create<IDataService, AskedEvents>(), filterState, new MessageBusNavigationStateProvider(Bus),
            chartState, new MessageBusMainMenuStateProvider(Bus), None<IZoneSprayChartNamingService>(), Charts,
            new MessageBusSavedReportStateProvider(Bus), None<INotificationService>(), None<IDbConstantsService>(), appState, None<IConfigurationProvider>(),
            DispatchProxy.Create<IScoutingContextBuilder, AskedEvents>());
        var filter = DataFilter.CreateNew(Pelberia.Tests.Baseball.DataFilterTests.DbConstants(), DataSourceType.Service, DataFilterMode.MultiPractice);
        vm.DataFilter = filter;
        filter.MainPlayerFilter.BeginEdit();
        filter.MainPlayerFilter.PlayerType = PlayerFilterType.Pitcher;
        (filter.MainPlayerFilter.PlayerId, filter.MainPlayerFilter.Name) = (new EntityId("bp-nfc-9", 9), "Cole Walsh");
        filter.MainPlayerFilter.Facet.IsSelected = true;
        AskedEvents.Players.Clear();

        // The batting positions' options, as the program's start maps them (once, for the sport), for this test only.
        var positions = (System.Collections.IDictionary)typeof(BattingPositionFilter).GetField("Mapping", BindingFlags.Static | BindingFlags.NonPublic)!.GetValue(null)!;
        var mapped = positions.Count == 0;
        if (mapped)
            BattingPositionFilter.InitBattingPositionFilter(true);
        try
        {
            filterState.CompleteFilter.Send(DataFilterMenuItem.Pitchers, filter);
            Dispatcher.UIThread.RunJobs();
        }
        finally
        {
            if (mapped)
                positions.Clear();
        }

        Assert.Equal(new[] { new EntityId("bp-nfc-9", 9) }, AskedEvents.Players);
        Assert.Single(vm.SelectedReport!.Charts);
        Assert.Single(vm.SelectedChart!.Pitches);
        // The charts loaded without an error (the filters' options are made over a practice, which has no competition).
        Assert.Equal(Tuple.Create(false, false), chartState.DataFilterLoadingState.GetCurrentOrDefault());
    }

    // A chart's PDF menu names its four export kinds, each once and in the export's order (it showed the export's
    // confirmation captions, two of them alike, so the last item exported a single chart).
    [AvaloniaFact]
    public void The_chart_pdf_menu_names_its_four_export_kinds()
    {
        var pdf = new MGZoneSprayView().GetLogicalDescendants().OfType<ComboBox>().Single(c => c.PlaceholderText == "PDF");

        Assert.Equal(new[] { "Single chart", "Single chart images only", "All charts", "All charts images only" }, pdf.ItemsSource!.Cast<string>());
    }

    // The PDF draws the zone panel and the spray chart side by side from one top: the strike zone stands at its
    // panel's top as the spray chart at its own, and on the screen the two charts keep one height (the panel
    // stretched down the chart row, so the PDF's strike zone stood lower than the spray chart).
    [AvaloniaFact]
    public void The_chart_zone_panel_holds_the_strike_zone_at_its_top_as_the_pdf_draws_it()
    {
        var view = Shown(new MGZoneSprayView());
        var panel = view.GetVisualDescendants().OfType<Panel>().Single(p => p.Name == "zoneViewPanel");
        var zone = panel.GetVisualDescendants().OfType<Pelberia.Baseball.Controls.HeatMap.PitchHeatMapStrikeZoneControl>().Single();
        var spray = view.GetVisualDescendants().OfType<Pelberia.Baseball.Controls.HeatMap.SprayChartControl>().First(c => c.Name == "sprayChart");

        double Top(Avalonia.Visual v, Avalonia.Visual to) => Avalonia.VisualExtensions.TranslatePoint(v, new Avalonia.Point(), to)!.Value.Y;

        Assert.Equal(0, Top(zone, panel));
        Assert.Equal(Top(spray, view), Top(zone, view));
    }

    // A chart's legend button shows its legend (the spray chart's hit results) beside the filter criteria, and hides it.
    [AvaloniaFact]
    public void The_chart_legend_button_shows_and_hides_the_legend()
    {
        var vm = new MultiGameVisualizationViewModel(new MessageBusMultiGameDataFilterStateProvider(Bus), new MessageBusMultiGameStateProvider(Bus),
            new MessageBusNavigationStateProvider(Bus), None<INotificationService>(), new MessageBusLocalizationStateProvider(Bus), Charts, None<ILocalizationService>(),
            None<IConfigurationProvider>(), None<IDataService>(), None<ICsvExportHelper>(), new DispatcherWrapper(Dispatcher.UIThread));
        // The chart's filter criteria read the program's units.
        Locator.CurrentMutable.RegisterConstant<ILocalizationService>(new UsaLocalizationService());
        vm.Model = new ZoneSprayChart(new ZoneSprayChartReport("Walsh", true, DataFilterMode.MultiGame), DataFilter.CreateNew(Pelberia.Tests.Baseball.DataFilterTests.DbConstants(),
            DataSourceType.Server, DataFilterMode.MultiGame), ZoneSprayChartReloadMode.LoadFromServerForMultiGame, Pelberia.Baseball.Model.DataPanel.DataPanelReports.HR, true, true);
        var view = Shown(new MGZoneSprayView { DataContext = vm });
        var legend = view.GetVisualDescendants().OfType<Panel>().Single(p => p.Name == "legend");
        Button VisibleOf(LegendButtonControl c) => c.GetVisualDescendants().OfType<Button>().Single(b => b.IsVisible);
        var button = view.GetVisualDescendants().OfType<LegendButtonControl>().Single();
        Assert.False(legend.IsVisible);

        VisibleOf(button).Command!.Execute(null);
        Dispatcher.UIThread.RunJobs();
        Assert.True(legend.IsVisible);
        // It lists the model's trajectories up to BuntFlare (Unknown last), not the other names appended after them.
        Assert.Equal([HitTrajectory.Bunt, HitTrajectory.BuntFlyBall, HitTrajectory.BuntGroundBall, HitTrajectory.BuntLineDrive, HitTrajectory.BuntPopup, HitTrajectory.FlyBall,
            HitTrajectory.GroundBall, HitTrajectory.LineDrive, HitTrajectory.Popup, HitTrajectory.Flare, HitTrajectory.BuntFlare, HitTrajectory.Unknown],
            legend.GetLogicalDescendants().OfType<HitResultsControl>().Single().GetLogicalDescendants().OfType<ItemsControl>().Single().Items.Cast<HitTrajectory>());

        VisibleOf(button).Command!.Execute(null);
        Assert.False(legend.IsVisible);
    }

    // A chart's Edit Display opens the filter summary over the screen with the chart's name and filter criteria, and
    // Update gives the chart the link typed there and closes it.
    [AvaloniaFact]
    public void A_charts_edit_display_opens_its_filter_summary_and_update_keeps_the_link()
    {
        var chartState = new MessageBusMultiGameStateProvider(new MessageBus());
        var filterState = new MessageBusMultiGameDataFilterStateProvider(new MessageBus());
        Locator.CurrentMutable.Register(() => new MultiGameFilterSummaryViewModel(chartState, None<Pelberia.Baseball.App.IApplicationStateProvider>()),
            typeof(MultiGameFilterSummaryViewModel));
        Locator.CurrentMutable.RegisterConstant<ILocalizationService>(new UsaLocalizationService());
        var appState = new ApplicationController(new Lazy<IBaseballDataProvider>(() => null!), None<IBaseballAuthenticationService>(), None<IOfflineConfiguration>());
        var vm = new MultiGameViewModel(None<IDataService>(), filterState, new MessageBusNavigationStateProvider(Bus),
            chartState, new MessageBusMainMenuStateProvider(Bus), None<IZoneSprayChartNamingService>(), Charts,
            new MessageBusSavedReportStateProvider(Bus), None<INotificationService>(), None<IDbConstantsService>(), appState, None<IConfigurationProvider>(), None<IScoutingContextBuilder>());
        var chart = new ZoneSprayChart(new ZoneSprayChartReport("Walsh", true, DataFilterMode.MultiGame), DataFilter.CreateNew(Pelberia.Tests.Baseball.DataFilterTests.DbConstants(),
            DataSourceType.Server, DataFilterMode.MultiGame), ZoneSprayChartReloadMode.LoadFromServerForMultiGame, Pelberia.Baseball.Model.DataPanel.DataPanelReports.HR, true, true);
        chart.Rename("Walsh 2025");
        var chartView = new MultiGameVisualizationViewModel(filterState, chartState, new MessageBusNavigationStateProvider(Bus), None<INotificationService>(),
            new MessageBusLocalizationStateProvider(Bus), Charts, None<ILocalizationService>(), None<IConfigurationProvider>(), None<IDataService>(), None<ICsvExportHelper>(),
            new DispatcherWrapper(Dispatcher.UIThread)) { Model = chart };
        var dialog = Shown(new MultiGameView { ViewModel = vm }).GetLogicalDescendants().OfType<FilterSummaryDialog>().Single();
        Assert.False(dialog.IsEffectivelyVisible);

        chartView.SelectedChartType = Pelberia.Baseball.Resources.Core.Master.EditDisplay;
        Dispatcher.UIThread.RunJobs();
        Assert.True(dialog.IsEffectivelyVisible);
        var summary = Assert.IsType<MultiGameFilterSummaryViewModel>(dialog.DataContext);
        Assert.Equal("Walsh 2025", summary.Name);
        Assert.False(string.IsNullOrEmpty(summary.FilterCriteria));

        summary.LinkUrl = "https://example.com/walsh";
        summary.SaveCommand.Execute(null);
        Dispatcher.UIThread.RunJobs();
        Assert.Equal("https://example.com/walsh", chart.LinkUrl);
        Assert.False(dialog.IsEffectivelyVisible);
    }

    // A chart's CSV menu follows the chart's export: greyed while its stats count no pitch, enabled once they count its
    // pitches, for a user who may export multi-game data; greyed again when an applied data filter hides them.
    [AvaloniaFact]
    public void The_chart_csv_menu_is_enabled_once_its_stats_count_its_pitches_and_follows_the_data_filter()
    {
        var chartState = new MessageBusMultiGameStateProvider(new MessageBus());
        var vm = new MultiGameVisualizationViewModel(new MessageBusMultiGameDataFilterStateProvider(new MessageBus()), chartState,
            new MessageBusNavigationStateProvider(Bus), None<INotificationService>(), new MessageBusLocalizationStateProvider(Bus), Charts, None<ILocalizationService>(),
            None<IConfigurationProvider>(), None<IDataService>(), None<ICsvExportHelper>(), new DispatcherWrapper(Dispatcher.UIThread));
        Locator.CurrentMutable.RegisterConstant<ILocalizationService>(new UsaLocalizationService());
        var chart = new ZoneSprayChart(new ZoneSprayChartReport("Walsh", true, DataFilterMode.MultiGame), DataFilter.CreateNew(Pelberia.Tests.Baseball.DataFilterTests.DbConstants(),
            DataSourceType.Server, DataFilterMode.MultiGame), ZoneSprayChartReloadMode.LoadFromServerForMultiGame, Pelberia.Baseball.Model.DataPanel.DataPanelReports.HR, true, true);
        vm.Model = chart;
        var csv = Shown(new MGZoneSprayView { DataContext = vm }).GetLogicalDescendants().OfType<ComboBox>().Single(c => c.PlaceholderText == "CSV");
        Assert.False(csv.IsEnabled);

        chart.Pitches.Source.AddRange(BullpenOfOnePitch().Events.Select(AtBatEventEx.Create));
        chart.ApplyDataFilter();
        chartState.DataFilterApplied.Send(chart);
        Dispatcher.UIThread.RunJobs();

        Assert.Equal(1, chart.Stats.BasicStats.PlateAppearanceStats.Count);
        Assert.True(csv.IsEnabled);

        // A data filter that hides his pitch (pitcher's pickoff attempts, all bases), applied: the chart's pitches, its
        // stats (which the CSV Stats export writes) and its CSV menu follow it as the chart does.
        chart.DataFilter.PickoffAttemptsFilter.PickoffAttemptsPitcher.GetFacet(PickoffAttemptType.PickoffAttemptsAll).IsSelected = true;
        chart.DataFilter.EndEdit();
        chart.ApplyDataFilter();
        chartState.DataFilterApplied.Send(chart);
        Dispatcher.UIThread.RunJobs();

        Assert.Empty(chart.Pitches);
        Assert.Equal(0, chart.Stats.BasicStats.PlateAppearanceStats.Count);
        Assert.False(csv.IsEnabled);
    }
    // A chart's Duplicate, picked from its chart type menu, asks for a copy of the chart, and the menu shows the chart's type
    // again (so Duplicate can be picked again).
    [AvaloniaFact]
    public void A_charts_duplicate_leaves_its_chart_type_menu_on_the_chart_type()
    {
        var chartState = new MessageBusMultiGameStateProvider(new MessageBus());
        var vm = new MultiGameVisualizationViewModel(new MessageBusMultiGameDataFilterStateProvider(new MessageBus()), chartState,
            new MessageBusNavigationStateProvider(Bus), None<INotificationService>(), new MessageBusLocalizationStateProvider(Bus), Charts, None<ILocalizationService>(),
            None<IConfigurationProvider>(), None<IDataService>(), None<ICsvExportHelper>(), new DispatcherWrapper(Dispatcher.UIThread));
        Locator.CurrentMutable.RegisterConstant<ILocalizationService>(new UsaLocalizationService());
        vm.Model = new ZoneSprayChart(new ZoneSprayChartReport("Walsh", true, DataFilterMode.MultiGame), DataFilter.CreateNew(Pelberia.Tests.Baseball.DataFilterTests.DbConstants(),
            DataSourceType.Server, DataFilterMode.MultiGame), ZoneSprayChartReloadMode.LoadFromServerForMultiGame, Pelberia.Baseball.Model.DataPanel.DataPanelReports.HR, true, true);
        ZoneSprayChart? copied = null;
        chartState.DuplicateChart.Listen(vm, c => copied = c);
        var menu = Shown(new MGZoneSprayView { DataContext = vm }).GetLogicalDescendants().OfType<ComboBox>().Single(c => c.Name == "chartTypesComboBox");
        Assert.Equal(vm.Model.VisualSettings.ChartType, menu.SelectedItem);

        menu.SelectedItem = Pelberia.Baseball.Resources.Core.Master.Duplicate;
        Dispatcher.UIThread.RunJobs();

        Assert.Same(vm.Model, copied);
        Assert.Equal(vm.Model.VisualSettings.ChartType, menu.SelectedItem);
    }
}
