using Avalonia.VisualTree;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.ReactiveUI;
using Avalonia.Threading;
using HeatMap.Model.Entities;
using Pelberia.Controls.HeatMap.Contracts;
using Pelberia.Controls.HeatMap.Specialized.MultiGame.Model;
using Pelberia.HeatMap.Model;
using Pelberia.HeatMap.PivotEx;
using ReactiveUI;
using Splat;
using TelvaRia.App.Utilities;
using TelvaRia.App.Views;
using TelvaRia.App.Views.HeatMap;
using TelvaRia.Controls.HeatMap;
using TelvaRia.Controls.HeatMap.Courts;
using TelvaRia.Core.Services;
using TelvaRia.Core.Services.Messaging;
using TelvaRia.Core.StateProviders;
using TelvaRia.Core.ViewModels;
using TelvaRia.Core.ViewModels.Filters;
using TelvaRia.Core.ViewModels.HeatMap;
using TelvaRia.Data.Services.Facets;
using TelvaRia.Data.Services.HeatMap;
using TelvaRia.Model.HeatMap;
using TelvaRia.Model.HeatMap.Contracts;
using TelvaRia.Model.Services;

namespace Pelberia.Tests.TelvaRia;

[CollectionDefinition(nameof(MultigameHeatMapTests), DisableParallelization = true)]
public class MultigameHeatMapCollection { }

// The multigame page: its heat map places the shots the view model hands it on the court, by
// zone, the courts split the surface into shot types and zones, and the stats view lists the
// numbers. Runs alone: it sets the UI scheduler and the locator's heat map settings as the
// program does.
[Collection(nameof(MultigameHeatMapTests))]
public class MultigameHeatMapTests : IDisposable
{
    private sealed class Settings : IHeatMapSettingsProvider
    {
        private HeatMapSettings _settings = new();
        public HeatMapSettings GetSettings() => _settings;
        public void SaveSettings(HeatMapSettings settings) => _settings = settings;
    }

    private readonly System.Reactive.Concurrency.IScheduler _scheduler = RxApp.MainThreadScheduler;

    public MultigameHeatMapTests()
    {
        RxApp.MainThreadScheduler = AvaloniaScheduler.Instance;
        Locator.CurrentMutable.RegisterConstant<IHeatMapSettingsProvider>(new Settings(), null);
        // The page's tools and filters hold the filters' router host, activated as the program's
        // UseReactiveUI sets up.
        Locator.CurrentMutable.RegisterConstant<IActivationForViewFetcher>(new AvaloniaActivationForViewFetcher());
    }

    public void Dispose()
    {
        RxApp.MainThreadScheduler = _scheduler;
        Locator.CurrentMutable.UnregisterCurrent(typeof(IActivationForViewFetcher));
    }

    // The courts are rasterised to find their cells, which needs the program's Skia renderer.
    // A heat map's zoom slider takes its value as the window first lays it out, and the heat map
    // hands that value to the UI scheduler at its next 50 ms sample, from a timer thread. It is let
    // through here, while this test's dispatcher is the UI one: after the test it would make a UI
    // dispatcher of its own, and one made as the next test's session starts cannot run that test.
    private static T Show<T>(T content) where T : Control
    {
        Avalonia.Skia.SkiaPlatform.Initialize();
        var window = new Window { Content = content, Width = 1200, Height = 900 };
        window.Styles.Add(new Avalonia.Themes.Fluent.FluentTheme());
        window.Styles.Add(new global::TelvaRia.Controls.DefaultStyles());
        window.Show();
        Thread.Sleep(150);
        Dispatcher.UIThread.RunJobs();
        return content;
    }

    // A made two a foot in front of the basket and a missed three from the left corner, as the
    // loader hands them over (positions in tenths of a foot from the basket).
    private static async Task<MGViewModel> LoadTwoShots(IMGHeatMapHost? heatMap)
    {
        var players = new[] { new Player { iPlayerId = 7, iTeamId = 1, iNumber = 7, strFirstName = "Ann", strLastName = "Seven" } };
        var game = new Game { iGameID = 1, strGameName = "A - B", iTeamIDA = 1, iTeamIDB = 2, Players = players.ToList() };
        game.Shots.Add(new Shot { iPosX = 0, iPosY = 10, iFGAttempt = 2, iFGMade = 2, bShotMade = true, iPlayerID = 7, bHome = true, arrPlayString = ",", strPlayString = "" });
        game.Shots.Add(new Shot { iPosX = -235, iPosY = 20, iFGAttempt = 3, bShotMade = false, iPlayerID = 7, bHome = true, arrPlayString = ",", strPlayString = "" });
        game.InitializeShots();
        game.UpdateGameShotsPlayers(players);

        var vm = new MGViewModel();
        await vm.Initialize(2024, 1, 1, 1, true, CourtBackgroundLayerType.NBA, new[] { game }, players, Array.Empty<CourtZoneStat>(), Array.Empty<ReportEvent>(), heatMap!);
        vm.UpdateFilters(vm.HeatMapZones);
        Dispatcher.UIThread.RunJobs();
        return vm;
    }

    [AvaloniaFact]
    public async Task The_heat_map_shows_each_shot_zone_at_its_court_position_and_by_zone_with_its_percentage()
    {
        // As on the page, the zoom preview follows the heat map.
        var heatMap = new MultiGameHeatMapControl();
        var preview = new ZoomPreviewControl { Width = 500, Height = 470 };
        Show(new DockPanel { Children = { new Viewbox { Width = 150, Child = preview, [DockPanel.DockProperty] = Dock.Bottom }, heatMap } });
        preview.Host = heatMap;
        heatMap.ShowType = MultiGameShowType.Heat;
        Dispatcher.UIThread.RunJobs();

        await LoadTwoShots(heatMap);

        // One marker per zone, centred on the zone's cell: the two under the basket at (250, 407.5)
        // px, the three in the left corner, 23.5 ft left of the basket.
        var markers = ((ZoomHeatMapLayerControl)heatMap.ObjectsLayer).GetRealizedContainers()
            .ToDictionary(c => ((HeatMapZone)c.DataContext!).Type, c => (X: Canvas.GetLeft(c) + c.Width / 2, Y: Canvas.GetTop(c) + c.Height / 2));
        Assert.Equal((243d, 405d), markers["2pt"]);
        Assert.Equal((9d, 405d), markers["3pt"]);
        Assert.True(heatMap.ObjectsLayer.IsVisible);

        // The page left and shown again (the heat map detached and attached) keeps its markers.
        var window = (Window)TopLevel.GetTopLevel(heatMap)!;
        var page = window.Content;
        window.Content = null;
        Dispatcher.UIThread.RunJobs();
        window.Content = page;
        Dispatcher.UIThread.RunJobs();
        Assert.Equal(2, ((ZoomHeatMapLayerControl)heatMap.ObjectsLayer).GetRealizedContainers().Count());

        // Zones: the rim zone made its one shot, the left corner three missed.
        heatMap.ShowType = MultiGameShowType.ShootingZones;
        heatMap.HeatMapShowType = HeatMapShowType.ShootingZones;
        Dispatcher.UIThread.RunJobs();

        var zones = ((ShootingZonesLayer)heatMap.GetLayerByName("ShootingZonesLayer")!).ShootingZones.ToDictionary(z => z.Group);
        Assert.True(((Control)heatMap.ZonesLayer).IsVisible);
        Assert.False(heatMap.ObjectsLayer.IsVisible);
        Assert.Equal(16, zones.Count);
        Assert.Equal("100", zones["pg01"].FGPercentDescription);
        Assert.Equal("0", zones["pg10"].FGPercentDescription);
        Assert.Null(zones["pg12"].FGPercentDescription);
    }

    // A filter that narrows the shots narrows the zones view's figures too: made shots only leave
    // the missed corner three's zone empty.
    [AvaloniaFact]
    public async Task A_filter_refigures_the_zones()
    {
        var heatMap = Show(new MultiGameHeatMapControl());
        var vm = await LoadTwoShots(heatMap);
        heatMap.ShowType = MultiGameShowType.ShootingZones;
        heatMap.HeatMapShowType = HeatMapShowType.ShootingZones;
        Dispatcher.UIThread.RunJobs();

        vm.HeatMapZones.First().FiltersZone.AddFilter(s => s.bShotMade, "Made", false);
        vm.UpdateFilters(vm.HeatMapZones);
        Dispatcher.UIThread.RunJobs();

        var zones = ((ShootingZonesLayer)heatMap.GetLayerByName("ShootingZonesLayer")!).ShootingZones.ToDictionary(z => z.Group);
        Assert.Equal("100", zones["pg01"].FGPercentDescription);
        Assert.Null(zones["pg10"].FGPercentDescription);
    }

    // Saved settings whose attempts option is no longer offered take the default attempts option,
    // and the rest of them is restored.
    [AvaloniaFact]
    public void Saved_settings_with_an_attempts_option_no_longer_offered_are_restored()
    {
        Locator.Current.GetService<IHeatMapSettingsProvider>()!.SaveSettings(
            new HeatMapSettings { AttemptsOptionKey = "1, 2, 3, 4+", ShowType = MultiGameShowType.Zones, DisplayNumbers = true });

        var heatMap = Show(new MultiGameHeatMapControl());

        Assert.Equal("1, 2, 5, 10, 11+", heatMap.SelectedAttemptsOption.Key);
        Assert.Equal((MultiGameShowType.Zones, true), (heatMap.ShowType, heatMap.DisplayNumbers));
    }

    [AvaloniaFact]
    public void Each_court_splits_the_surface_into_twos_and_threes_and_into_the_eleven_sixteen_and_forty_zones()
    {
        var heatMap = Show(new MultiGameHeatMapControl());
        var cells = heatMap.PossitionGrid.AllCells;
        var basket = cells.Single(c => c.Row == 23 && c.Col == 13);
        var topOfTheKey = cells.Single(c => c.Row == 2 && c.Col == 13);

        foreach (var type in new[] { CourtBackgroundLayerType.NBA, CourtBackgroundLayerType.CM, CourtBackgroundLayerType.CW, CourtBackgroundLayerType.FIBA, CourtBackgroundLayerType.FIBA2009 })
        {
            heatMap.CourtBackgroundLayerType = type;
            Dispatcher.UIThread.RunJobs();

            Assert.Equal(("2pt", "3pt"), (basket.CellType, topOfTheKey.CellType));
            Assert.Equal(new[] { 11, 16, 40 }, new[]
            {
                cells.Select(c => c.CellMainGroup).Distinct().Count(),
                cells.Select(c => c.CellGroup).Distinct().Count(),
                cells.Select(c => c.CellSubGroup).Distinct().Count(),
            });
            Assert.All(cells, c => Assert.StartsWith(c.CellGroup, c.CellSubGroup));
        }
    }

    [AvaloniaFact]
    public async Task The_stats_view_lists_the_players_numbers_and_the_shots()
    {
        var heatMap = Show(new MultiGameHeatMapControl());
        var vm = await LoadTwoShots(heatMap);
        var stats = Show(new HeatMapStatsView { DataContext = vm });

        var players = stats.Get<DataGrid>("playersDataGrid");
        var player = Assert.Single(players.ItemsSource.Cast<MGFGPStatInfoBase>());
        Assert.Equal((1, 2, 1, 1, 0, 1, 2), (player.Order, player.TotalPoints, player.FGM, player.FGA2, player.FGM3, player.FGA3, player.FGA));
        Assert.True(players.IsVisible);

        vm.ViewType = MGViewType.ShotList;
        Dispatcher.UIThread.RunJobs();

        var shots = stats.Get<DataGrid>("shotsDataGrid");
        Assert.True(shots.IsVisible);
        Assert.False(players.IsVisible);
        Assert.Equal(new[] { (1, true), (2, false) }, shots.ItemsSource.Cast<MGShotStatInfo>().Select(s => (s.Order, s.ShotMade)).OrderBy(s => s.Order));
    }

    [AvaloniaFact]
    public void The_page_and_the_heat_maps_other_markup_load()
    {
        var page = new MultigameView();

        Assert.IsType<MultiGameHeatMapControl>(page.Get<MultiGameHeatMapControlBase>("heatMap"));
        Assert.NotNull(page.Get<ZoomPreviewControl>("zoomPreview"));
        Assert.NotNull(page.Get<HeatMapStatsView>("heatMapStats"));
        Assert.NotNull(new ShotsLayerControl());
        Assert.NotNull(new HeatMapControlProperties());
    }

    // The page with its view model as the program joins them: the quick view shows, titled, only
    // while the heat map is in its quick view, and the filtration summary says what is applied.
    [AvaloniaFact]
    public void The_page_shows_the_quick_view_in_the_heat_maps_quick_view_and_the_filtration_summary()
    {
        static T Fake<T>(Func<System.Reflection.MethodInfo, object?[]?, object?>? answer = null) where T : class
        {
            var fake = System.Reflection.DispatchProxy.Create<T, PrintMultigameViewTests.Fake>();
            ((PrintMultigameViewTests.Fake)(object)fake).Answer = answer;
            return fake;
        }
        var bus = new MessageBus();
        var app = new ApplicationStateProvider(bus);
        var tags = new MessageBusTagReportsStateProvider(bus);
        var applied = new MessageBusAppliedFiltersStateProvider(bus);
        var resolver = new ModernDependencyResolver();
        resolver.Register(() => new ComponentAwareFilteringMessageBroker(app, applied, tags, Fake<global::TelvaRia.Model.Services.IAuthenticationService>((_, _) => System.Reactive.Linq.Observable.Never<global::TelvaRia.Model.User>())), typeof(IComponentAwareFilteringMessageBroker));
        resolver.Register(() => new MGViewModel(), typeof(IMGViewModel));
        resolver.Register(() => new QVViewModel(), typeof(IQVViewModel));
        resolver.Register(() => new FiltrationSummaryViewModel(tags, applied), typeof(IFiltrationSummaryViewModel));
        var vm = new MultigameViewModel(applied, app, tags, Fake<IFilterFacetsServiceFactory>(), new ComponentAwareMessageBrokerFactory(resolver),
            Fake<IMultiGameShotsLoader>(), new FiltersViewModelFactory(resolver), new GlobalProgressStateProvider(bus), new MultigameViewModelsFactory(resolver), Fake<ILinksNavigator>());

        var shotResults = new global::TelvaRia.Model.DataFilters.ShotResults.ShotResultsFilter();
        var made = new global::TelvaRia.Model.DataFilters.EnumEntity<global::TelvaRia.Model.DataFilters.ShotResults.FiltrationShotResult>(global::TelvaRia.Model.DataFilters.ShotResults.FiltrationShotResult.Make2Pts);
        shotResults.CreateFacets(new[] { made });
        shotResults.GetFacet(made).IsSelected = true;
        tags.CompositeFilter.Send(new CompositeDataFilter(new Pelberia.Filtering.IFilterFacetGroup<HeatMapShot>[] { new global::TelvaRia.Model.DataFilters.Team.TeamFilter(), shotResults }));

        // As in the program, the theme is the application's: the summary's item list takes its
        // template from there.
        var fluent = new Avalonia.Themes.Fluent.FluentTheme();
        Avalonia.Application.Current!.Styles.Add(fluent);
        try
        {
            var page = Show(new MultigameView { DataContext = vm });
            var heatMap = page.Get<MultiGameHeatMapControlBase>("heatMap");
            var quickView = page.Get<global::TelvaRia.App.Views.Controls.QuickViewSelectionControl>("quickView");
            Dispatcher.UIThread.RunJobs();
            IEnumerable<string?> Texts() => page.GetVisualDescendants().OfType<TextBlock>().Where(t => t.IsEffectivelyVisible).Select(t => t.Text);

            Assert.Same(vm.QVViewModel, quickView.DataContext);
            Assert.False(quickView.IsEffectivelyVisible);
            Assert.Contains("1 filter applied", Texts());
            Assert.Contains(shotResults.Name, Texts());

            heatMap.HeatMapShowType = HeatMapShowType.QuickView;
            Dispatcher.UIThread.RunJobs();

            Assert.True(vm.IsQuickViewVisible);
            Assert.True(quickView.IsEffectivelyVisible);
            Assert.Contains("Selection Preview", Texts());
        }
        finally
        {
            Avalonia.Application.Current!.Styles.Remove(fluent);
        }
    }

    // Save to PDF hands over every list numbered as the shown one is, the lists never shown too.
    [AvaloniaFact]
    public async Task Save_to_pdf_numbers_the_lists_not_shown()
    {
        var printed = await SaveToPdfFromThePage(_ => { });

        Assert.Equal(new[] { 1 }, printed.Players.Select(p => p.Order));
        Assert.Equal(new[] { 1, 2 }, printed.ShotsData.Select(s => s.Order));
    }

    // The printout switches the map's view for its pages; the view the page showed is put back.
    [AvaloniaFact]
    public async Task Save_to_pdf_puts_back_the_maps_view()
    {
        var printed = await SaveToPdfFromThePage(args => MultiGameHeatMapControlsHelper.SetMultiGameShowType(args.HeatMap, MultiGameShowType.Zones));

        Assert.Equal(MultiGameShowType.HeatMap, ((MultiGameHeatMapControl)printed.HeatMap).ShowType);
    }

    // The printout switches the zone layout for its zones pages; the layout the zones view showed is
    // put back, on screen and in the saved settings.
    [AvaloniaFact]
    public async Task Save_to_pdf_puts_back_the_zone_layout()
    {
        var printed = await SaveToPdfFromThePage(args =>
        {
            MultiGameHeatMapControlsHelper.SetSelectedZoneDefinition(args.HeatMap, "40");
            MultiGameHeatMapControlsHelper.SetMultiGameShowType(args.HeatMap, MultiGameShowType.GameShots);
        }, view =>
        {
            MultiGameHeatMapControlsHelper.SetMultiGameShowType(view, MultiGameShowType.Zones);
            MultiGameHeatMapControlsHelper.SetSelectedZoneDefinition(view, "16");
        });

        Assert.Equal("16", MultiGameHeatMapControlsHelper.GetSelectedZoneDefinitionName(printed.HeatMap));
        Assert.Equal(HeatMapShowType.HeatMapShootingZones, Locator.Current.GetService<IHeatMapSettingsProvider>()!.GetSettings().HeatMapShowType);
    }

    // The page over two loaded shots, set as given, its Save to PDF asked for; the dialog (faked)
    // gets the printout's arguments and does what is given.
    private static async Task<global::TelvaRia.Core.ViewModels.Printing.Multigame.MultigamePdfArgs> SaveToPdfFromThePage(Action<global::TelvaRia.Core.ViewModels.Printing.Multigame.MultigamePdfArgs> print, Action<Control>? set = null)
    {
        static T Fake<T>(Func<System.Reflection.MethodInfo, object?[]?, object?>? answer = null) where T : class
        {
            var fake = System.Reflection.DispatchProxy.Create<T, PrintMultigameViewTests.Fake>();
            ((PrintMultigameViewTests.Fake)(object)fake).Answer = answer;
            return fake;
        }
        var mg = await LoadTwoShots(Show(new MultiGameHeatMapControl()));
        var bus = new MessageBus();
        var app = new ApplicationStateProvider(bus);
        var tags = new MessageBusTagReportsStateProvider(bus);
        var applied = new MessageBusAppliedFiltersStateProvider(bus);
        var resolver = new ModernDependencyResolver();
        resolver.Register(() => new ComponentAwareFilteringMessageBroker(app, applied, tags, Fake<global::TelvaRia.Model.Services.IAuthenticationService>((_, _) => System.Reactive.Linq.Observable.Never<global::TelvaRia.Model.User>())), typeof(IComponentAwareFilteringMessageBroker));
        resolver.Register(() => mg, typeof(IMGViewModel));
        resolver.Register(() => new QVViewModel(), typeof(IQVViewModel));
        resolver.Register(() => new FiltrationSummaryViewModel(tags, applied), typeof(IFiltrationSummaryViewModel));
        var vm = new MultigameViewModel(applied, app, tags, Fake<IFilterFacetsServiceFactory>(), new ComponentAwareMessageBrokerFactory(resolver),
            Fake<IMultiGameShotsLoader>(), new FiltersViewModelFactory(resolver), new GlobalProgressStateProvider(bus), new MultigameViewModelsFactory(resolver), Fake<ILinksNavigator>());
        global::TelvaRia.Core.ViewModels.Printing.Multigame.MultigamePdfArgs? printed = null;
        var modals = Fake<global::TelvaRia.Core.Services.Modals.IAppModalsService>((_, a) => { printed = (global::TelvaRia.Core.ViewModels.Printing.Multigame.MultigamePdfArgs)a![0]!; print(printed); return Task.CompletedTask; });
        var view = Show(new MultigameView(app, tags, modals) { DataContext = vm });

        app.CurrentView.Send("Multigame");
        set?.Invoke(view);
        tags.SaveToPdf.Send();
        Dispatcher.UIThread.RunJobs();

        return printed!;
    }

    // A preset for an unfiltered group gives its blocked-shot and assisted rates too, as it does
    // the other figures.
    [Fact]
    public void A_preset_sets_the_blocked_and_assisted_rates()
    {
        var playType = new MGPlayTypeStatInfo("Spot Up") { DefaultValue = new MGFGPSStatData { ShotsCount = 1, FGA = 1, BLKP = 25, FASTP = 50 } };
        playType.AllShots.Add(new HeatMapShot { iFGAttempt = 2, bShotMade = true, IsFromAssist = true });

        playType.FilterShots(null);

        Assert.Equal((25d, 50d), (playType.BLKP, playType.FASTP));
    }

    // The shot distance bands are bits of one index: clearing a band that is not set, or setting
    // one twice, leaves the others as they were.
    [Fact]
    public void Distance_bands_are_set_and_cleared_on_their_own()
    {
        var distance = new HeatMapRangeFilterShotDistanceValue { IsShort = false, IsMedium = true };
        distance.IsMedium = true;

        Assert.Equal((false, true, false), (distance.IsShort, distance.IsMedium, distance.IsLong));
    }
}
