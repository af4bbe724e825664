/*
 * Opens filter views in headless Avalonia, drives their controls, and checks what each filter
 * hands on and whether it closes. Each test shares one MessageBus among its state providers, so
 * the view model's messages reach the lists the test subscribes to ApplyFilter, ApplyTeamFilter or
 * CurrentFilter. Services come from Make, imported from SavedStatesTests; some get a handler that
 * answers by the called method's name. Show lays a view out in a window and runs the dispatcher's
 * queued jobs, and ProgramStyles adds the program's themes, so parts inside a view's templates can
 * be found by caption.
 */
using System.Reactive.Subjects;
using System.Reflection;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Headless;
using Avalonia.Input;
using Avalonia.LogicalTree;
using Avalonia.Markup.Xaml.Styling;
using Avalonia.ReactiveUI;
using Avalonia.Styling;
using Avalonia.Themes.Fluent;
using Avalonia.Headless.XUnit;
using Avalonia.Threading;
using Avalonia.VisualTree;
using ReactiveUI;
using Splat;
using TelvaRia.App;
using TelvaRia.App.Services.DataGrid;
using TelvaRia.App.Utilities;
using TelvaRia.App.Views.Filters;
using TelvaRia.App.Views.TagQueryBuilder;
using TelvaRia.Controls;
using TelvaRia.App.Views.ToolsAndFilters;
using TelvaRia.Core.Services;
using TelvaRia.Core.Services.Modals;
using TelvaRia.Core.Services.StateProvider.Tags;
using TelvaRia.Core.Services.Reporting;
using TelvaRia.Core.Services.Video;
using TelvaRia.Core.Services.StateProvider.Filters;
using TelvaRia.Core.StateProviders;
using TelvaRia.Core.ViewModels;
using TelvaRia.Core.ViewModels.Filters;
using TelvaRia.Core.ViewModels.Filters.Games;
using TelvaRia.Core.ViewModels.Filters.Lineup;
using TelvaRia.Core.ViewModels.Filters.Possession;
using TelvaRia.Core.ViewModels.Filters.ShotResults;
using TelvaRia.Core.ViewModels.Filters.Spread;
using TelvaRia.Core.ViewModels.Filters.Team;
using TelvaRia.Core.ViewModels.Tags;
using TelvaRia.Core.ViewModels.Tags.Lineup;
using TelvaRia.Core.ViewModels.ToolsAndFilters;
using TelvaRia.Data.Services;
using TelvaRia.Data.Services.Facets;
using TelvaRia.Model.DataFilters;
using TelvaRia.Model.DataFilters.Games;
using TelvaRia.Model.DataFilters.Lineup;
using TelvaRia.Model.DataFilters.Possession;
using TelvaRia.Model.DataFilters.ShotResults;
using TelvaRia.Model.DataFilters.Spread;
using TelvaRia.Model.DataFilters.Team;
using TelvaRia.Model;
using TelvaRia.Model.Games;
using TelvaRia.Model.Services;
using Pelberia.Common;
using EntityId = Pelberia.Baseball.Model.EntityId;

using static Pelberia.Tests.TelvaRia.SavedStatesTests;

namespace Pelberia.Tests.TelvaRia;

public class FilterViewsTests
{
    /// <summary>
    /// Registers create under TFilter in a new resolver. ModernDependencyResolver.Register keeps
    /// the delegate and calls it on each lookup, so every lookup of TFilter gets a fresh instance
    /// from create.
    /// </summary>
    static IDataFiltersFactory Filters<TFilter>(Func<TFilter> create) where TFilter : IDataFilter
    {
        var resolver = new ModernDependencyResolver();
        resolver.Register(() => create(), typeof(TFilter));
        return new DataFiltersFactory(resolver);
    }

    // The program's styles (those its App names) for the length of a test.
    internal sealed class ProgramStyles : IDisposable
    {
        /// <summary>
        /// The three styles are kept in a field so that Dispose removes the very instances the
        /// constructor added. Both steps need an Application.Current, as AvaloniaFact tests have.
        /// </summary>
        private readonly IStyle[] _styles =
        {
            new FluentTheme(),
            new StyleInclude((Uri?)null) { Source = new Uri("avares://Avalonia.Controls.DataGrid/Themes/Fluent.xaml") },
            new StyleInclude((Uri?)null) { Source = new Uri("avares://Pelberia/116_TelvaRiaControls/src/DefaultStyles.xaml") },
        };

        public ProgramStyles() => Application.Current!.Styles.AddRange(_styles);

        public void Dispose() => Application.Current!.Styles.RemoveAll(_styles);
    }

    // The view in a window, laid out.
    static T Show<T>(T view) where T : Control
    {
        new Window { Width = 900, Height = 700, Content = view }.Show();
        // Running the queued dispatcher jobs lets bindings, templates and layout settle before the
        // caller searches the visual tree.
        Dispatcher.UIThread.RunJobs();
        return view;
    }

    /// <summary>
    /// Single throws unless exactly one button in the view has this caption as its content, so a
    /// caption that appears twice needs a narrower search, as the Cancel test does.
    /// </summary>
    static void Click(Control view, string caption) =>
        Press(view.GetVisualDescendants().OfType<Button>().Single(b => Equals(b.Content, caption)));

    // The filters router shows a filter through the view the container holds for its view model:
    // each filter the panel lists has one, and its markup loads.
    [AvaloniaFact]
    public void Every_listed_filter_opens_in_its_own_view()
    {
        var container = new AppContainer().RegisterFilters();
        // GetInstance is generic, so it is fetched by reflection and closed over each IViewFor<>
        // found at run time.
        var getInstance = typeof(AppContainer).GetMethod(nameof(AppContainer.GetInstance))!;

        // Takes each IViewFor<> interface implemented by types in TeamFilterView's namespace,
        // leaving out GamesComparisonFilterView. Distinct makes the count one per view model type,
        // so adding or removing such a view changes the expected 20.
        var viewFors = typeof(TeamFilterView).Assembly.GetTypes()
            .Where(t => t.Namespace == typeof(TeamFilterView).Namespace && t != typeof(GamesComparisonFilterView))
            .SelectMany(t => t.GetInterfaces())
            .Where(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IViewFor<>))
            .Distinct()
            .ToArray();

        Assert.Equal(20, viewFors.Length);
        foreach (var viewFor in viewFors)
        {
            // Invoke throws if the container cannot build the view, and building the view loads
            // its markup; the result must also be a UserControl.
            Assert.IsAssignableFrom<UserControl>(getInstance.MakeGenericMethod(viewFor).Invoke(container, null));
        }
    }

    // The shot results filter opened in its view, "Make 2 Pts" ticked; what it hands on and
    // whether it closed are recorded.
    async Task<(ShotResultsFilterViewModel Vm, ShotResultsFilterView View, List<IDataFilter> HandedOn, List<IFilterViewModel<IDataFilter>> Closed)> TickInShotResults()
    {
        var bus = new MessageBus();
        var applied = new MessageBusAppliedFiltersStateProvider(bus);
        var routing = new MessageBusFiltersRoutingStateProvider(bus);
        // The facets factory ignores its arguments and always gives a SimpleValuesFacetsService
        // that reads GetShotResults, so the list holds the shot result values.
        var facets = Make<IFilterFacetsServiceFactory>((_, _) => new SimpleValuesFacetsService(new SimpleValuesDataProvider(), p => p.GetShotResults()));
        var vm = new ShotResultsFilterViewModel(applied, routing, Filters(() => new ShotResultsFilter()), facets, Make<IFiltersAvailabilityService>())
        {
            MessageBoxService = Make<IMessageBoxService>(),
        };
        var handedOn = new List<IDataFilter>();
        // Subscribed before navigation, so every filter applied afterwards is recorded.
        applied.ApplyFilter.AsObservable(this, false).Subscribe(handedOn.Add);
        var closed = new List<IFilterViewModel<IDataFilter>>();
        // Each CurrentFilter message is recorded; the tests read a single null entry as the filter
        // having closed.
        routing.CurrentFilter.AsObservable(this, false).Subscribe(closed.Add);

        await vm.OnNavigatedTo(null!);
        var view = Show(new ShotResultsFilterView { DataContext = vm });
        // Ticking sets IsChecked directly and leaves the binding to carry the change to the view
        // model; Single demands exactly one checkbox with this label.
        view.GetVisualDescendants().OfType<CheckBox>().Single(c => Equals(c.Content, "Make 2 Pts")).IsChecked = true;
        return (vm, view, handedOn, closed);
    }

    // A list filter opened shows its values; the one ticked is what Apply hands on, and the
    // filter closes.
    [AvaloniaFact]
    public async Task A_value_ticked_in_a_list_filter_is_what_apply_hands_on()
    {
        using var styles = new ProgramStyles();
        var (vm, view, handedOn, closed) = await TickInShotResults();
        Click(view, "Apply");

        var filter = Assert.IsType<ShotResultsFilter>(Assert.Single(handedOn));
        Assert.Equal(new[] { FiltrationShotResult.Make2Pts }, filter.Selected.Select(s => s.Value));
        // Exactly one routing message arrived, and it is null: the filter closed once.
        Assert.Null(Assert.Single(closed));
    }

    // A value ticked and then cancelled in its filter's action buttons is dropped: nothing is
    // handed on, the filter keeps its earlier choice and closes.
    [AvaloniaFact]
    public async Task A_value_ticked_then_cancelled_in_a_list_filter_is_dropped()
    {
        using var styles = new ProgramStyles();
        var (vm, view, handedOn, closed) = await TickInShotResults();
        // The search is narrowed to the one FilterActionButtons, so only its own Cancel button can
        // match.
        Press(view.GetVisualDescendants().OfType<FilterActionButtons>().Single()
            .GetVisualDescendants().OfType<Button>().Single(b => Equals(b.Content, "Cancel")));

        Assert.Empty(handedOn);
        // The model's selection is back to empty, as it was before the tick.
        Assert.Empty(vm.Model.Selected);
        Assert.Null(Assert.Single(closed));
    }

    // The team filter fills its lists for the signed-in user; the team picked is the one Apply
    // hands on to the filters that depend on it.
    [AvaloniaFact]
    public async Task The_team_picked_in_the_team_filter_is_what_apply_hands_on()
    {
        using var styles = new ProgramStyles();
        var league = new League(new EntityId("1", 1), "NBA", "NBA");
        var hawks = new Team(new EntityId("h", 2), "Atlanta Hawks", "Hawks", "ATL", league, null!, null!);
        var bulls = new Team(new EntityId("b", 3), "Chicago Bulls", "Bulls", "CHI", league, null!, null!);
        // The provider answers by method name: the five listed calls give one league, one season,
        // no divisions or competitions, and two teams. Any other method gets null.
        var data = Make<IDataProvider>((m, _) => m.Name switch
        {
            "GetLeagues" => Task.FromResult<IEnumerable<League>>(new[] { league }),
            "GetSeasons" => Task.FromResult<IEnumerable<Season>>(new[] { new Season(new EntityId("s", 4), "2024-2025", league) }),
            "GetDivisions" => Task.FromResult(Enumerable.Empty<Division>()),
            "GetCompetitions" => Task.FromResult(Enumerable.Empty<Competition>()),
            "GetTeamsWithStats" => Task.FromResult<IEnumerable<Team>>(new[] { hawks, bulls }),
            _ => null,
        });
        var bus = new MessageBus();
        var applied = new MessageBusAppliedFiltersStateProvider(bus);
        var vm = new TeamFilterViewModel(data, applied, new MessageBusFiltersRoutingStateProvider(bus), Filters(() => new TeamFilter()),
            Make<IAuthenticationService>(), Make<IScopeService>(), new ApplicationStateProvider(bus), Make<IMessageBoxService>());
        var handedOn = new List<TeamFilterArgs>();
        applied.ApplyTeamFilter.AsObservable(this, false).Subscribe(handedOn.Add);

        var view = Show(new TeamFilterView { DataContext = vm });
        // Here the view is shown before navigation starts loading the lists.
        await vm.OnNavigatedTo(null!);
        // The lists load asynchronously, so this polls up to 100 times, 20 ms apart (about two
        // seconds), running dispatcher jobs until Teams holds both teams. After the last try the
        // test goes on regardless.
        for (var i = 0; i < 100 && vm.Teams.Count < 2; i++)
        {
            await Task.Delay(20);
            Dispatcher.UIThread.RunJobs();
        }

        // The teams combo is told apart from the other combos by holding the very collection
        // vm.Teams.
        var teams = view.GetVisualDescendants().OfType<ComboBox>().Single(c => c.ItemsSource == vm.Teams);
        teams.SelectedItem = bulls;
        Click(view, "Apply");

        var args = Assert.Single(handedOn);
        // Same checks reference identity: the args carry the picked Team object itself, and the
        // filter carries its id.
        Assert.Same(bulls, args.Team);
        Assert.Equal(bulls.Id, args.Filter.TeamId);
    }

    // After sign-in the tools and filters view lists the filters in its bar; picking one shows its
    // view (the filters router finds it through the locator) and lays the overlay over the
    // reports, and a press on the overlay closes the filter.
    [AvaloniaFact]
    public void A_filter_picked_in_the_bar_opens_under_it_and_a_press_beside_it_closes_it()
    {
        using var styles = new ProgramStyles();
        // What the program's start (UseReactiveUI) and its container give the locator.
        Locator.CurrentMutable.RegisterConstant(new AvaloniaActivationForViewFetcher(), typeof(IActivationForViewFetcher));
        Locator.CurrentMutable.Register(() => new PossessionFilterView(), typeof(IViewFor<PossessionFilterViewModel>));
        try
        {
            var bus = new MessageBus();
            var applied = new MessageBusAppliedFiltersStateProvider(bus);
            var routing = new MessageBusFiltersRoutingStateProvider(bus);
            var reports = new MessageBusTagReportsStateProvider(bus);
            var possession = new PossessionFilterViewModel(applied, routing, Filters(() => new PossessionFilter()));
            // CreateFilterViewModels yields only the possession view model; any other call on the
            // factory gets an empty tags array.
            var filters = Make<IFilteringItemsFactory>((m, _) => m.Name == nameof(IFilteringItemsFactory.CreateFilterViewModels)
                ? new IFilterViewModel<IDataFilter>[] { possession }
                : Array.Empty<ITagsViewModel<IDataFilter>>());
            var selection = new DataFiltersSelectionViewModel(filters, routing, applied, reports,
                new DataFiltersFactory(null!), null!, new ApplicationStateProvider(bus), Make<IFiltersAvailabilityService>());
            // get_LoggedIn is the getter of the LoggedIn property, so the authentication service's
            // LoggedIn is this subject, and OnNext below signs in.
            var loggedIn = new Subject<User>();
            var tools = new ToolsAndFiltersViewModel(new ApplicationStateProvider(bus),
                Make<IFiltersViewModelFactory>((m, _) => m.Name == nameof(IFiltersViewModelFactory.GetDataFiltersSelectionViewModel) ? selection : null),
                reports, routing, new MessageBusTagsStateProvider(bus), applied, Make<IGlobalProgressStateHolder>(), Make<IAppModalsService>(),
                Make<IScopeService>(), Make<IAuthenticationService>((m, _) => m.Name == "get_LoggedIn" ? loggedIn : null));

            var view = new ToolsAndFiltersView { DataContext = tools };
            var overlay = new DataFilterOverlay { DataContext = selection };
            Show(new DockPanel { Children = { view, overlay } });
            DockPanel.SetDock(view, Dock.Top);
            // Signs in with a null user; once the jobs run the bar is filled, but no filter is
            // open yet, so the overlay stays hidden.
            loggedIn.OnNext(null!);
            Dispatcher.UIThread.RunJobs();
            Assert.False(overlay.IsVisible);

            // The bar has exactly one item, and it shows the possession filter's caption.
            var item = view.GetVisualDescendants().OfType<ListBoxItem>().Single();
            Assert.Contains(item.GetVisualDescendants().OfType<TextBlock>(), t => t.Text == "Possession filter");
            Press(item);
            // Pressing the item routes to the possession view model, and the locator's
            // registration supplies its view inside the tools view.
            var opened = Assert.Single(view.GetVisualDescendants().OfType<PossessionFilterView>());
            Assert.Same(possession, opened.DataContext);
            Assert.True(opened.IsEffectivelyVisible);
            Assert.True(overlay.IsVisible);

            Press(overlay);
            // Pressing the overlay empties the router's whole navigation stack, so no possession
            // view stays visible.
            Assert.Empty(tools.FiltersRouter.NavigationStack);
            Assert.DoesNotContain(view.GetVisualDescendants().OfType<PossessionFilterView>(), v => v.IsEffectivelyVisible);
            Assert.False(overlay.IsVisible);
        }
        finally
        {
            Locator.CurrentMutable.UnregisterCurrent(typeof(IViewFor<PossessionFilterViewModel>));
            Locator.CurrentMutable.UnregisterCurrent(typeof(IActivationForViewFetcher));
        }
    }

    // Narrowing the spread range in the view turns the spread filter on; Apply hands on that range.
    [AvaloniaFact]
    public async Task A_spread_range_narrowed_in_the_view_is_what_apply_hands_on()
    {
        using var styles = new ProgramStyles();
        var bus = new MessageBus();
        var applied = new MessageBusAppliedFiltersStateProvider(bus);
        var vm = new SpreadFilterViewModel(new MessageBusFiltersRoutingStateProvider(bus), applied, Filters(() => new SpreadFilter()),
            Make<IFilterFacetsServiceFactory>());
        var handedOn = new List<IDataFilter>();
        applied.ApplyFilter.AsObservable(this, false).Subscribe(handedOn.Add);

        await vm.OnNavigatedTo(null!);
        var view = Show(new SpreadFilterView { DataContext = vm });
        // Before any edit the spread filter is empty, that is, off.
        Assert.True(vm.Model.IsEmpty);
        // The first NumericUpDown in visual order is taken as the lower bound and the second as
        // the upper bound.
        var range = view.GetVisualDescendants().OfType<NumericUpDown>().ToArray();
        range[0].Value = -10;
        range[1].Value = 12;
        Click(view, "Apply");

        // The applied filter's Summary shows the narrowed range.
        Assert.Equal("(-10 to 12)", Assert.Single(handedOn).Summary);
    }

    // The lineup list puts each player on court or off court; Apply hands on the choice, and the
    // team column shows while the team filter looks from the defence.
    [AvaloniaFact]
    public async Task A_player_put_off_court_in_the_lineup_list_is_what_apply_hands_on()
    {
        using var styles = new ProgramStyles();
        var bus = new MessageBus();
        var applied = new MessageBusAppliedFiltersStateProvider(bus);
        var vm = new OffensiveLineupFilterViewModel(applied, new MessageBusFiltersRoutingStateProvider(bus), Filters(() => new OffensiveLineupFilter()),
            Make<IFilterFacetsServiceFactory>(), Make<IScopeService>());
        var handedOn = new List<IDataFilter>();
        applied.ApplyFilter.AsObservable(this, false).Subscribe(handedOn.Add);
        var bulls = new Team(new EntityId("b", 3), "Chicago Bulls", "Bulls", "CHI", null!, null!, null!);

        // A defensive team filter with the Bulls is sent before navigation; the team column check
        // below depends on it.
        applied.ApplyTeamFilter.Send(new TeamFilterArgs(new TeamFilter { Defensive = true }, null!, null!, null!, null!, bulls, true));
        await vm.OnNavigatedTo(new CompositeDataFilter(new[] { new TeamFilter() }));
        // Facets are made directly from one Bulls player, bypassing the facets service.
        vm.Model.CreateFacets(new[] { new Player(new EntityId("p", 9)) { FirstName = "Ann", LastName = "Lee", Team = bulls } });
        var view = Show(new OffensiveLineupFilterView { DataContext = vm });
        view.GetVisualDescendants().OfType<CheckBox>().Single(c => Equals(c.Content, "Off Court")).IsChecked = true;
        Click(view, "Apply");

        // The Bulls name shows in a visible cell because the team filter looks from the defence.
        Assert.Contains(view.GetVisualDescendants().OfType<TextBlock>(), t => t.Text == "Bulls" && t.IsEffectivelyVisible);
        var facet = Assert.IsType<LineupFilterFacet>(Assert.Single(Assert.IsType<OffensiveLineupFilter>(Assert.Single(handedOn)).AllFacets));
        // The single facet is selected and is off court only.
        Assert.True(facet.IsSelected && facet.OffCourt && !facet.OnCourt);
    }

    // The lineup tag's players grid shows the team column while the team filter looks from the
    // defence, and hides it when it looks from the offence.
    [AvaloniaFact]
    public async Task The_lineup_tag_grid_shows_the_team_column_while_the_team_filter_looks_from_the_defence()
    {
        using var styles = new ProgramStyles();
        var bus = new MessageBus();
        var applied = new MessageBusAppliedFiltersStateProvider(bus);
        var vm = new OffensiveLineupTagViewModel(Filters(() => new OffensiveLineupFilter()), new ApplicationStateProvider(bus), applied,
            Make<ITagsStateProvider>(), Make<IFilterFacetsServiceFactory>()) { MessageBoxService = Make<IMessageBoxService>() };
        var view = Show(new LineupTagView { DataContext = vm });
        // The column is found by its header; its IsVisible is what the picks below change.
        var team = view.GetVisualDescendants().OfType<DataGrid>().Single().Columns.Single(c => Equals(c.Header, "Team"));
        // A team picked in the team filter (edited from its empty start) and applied.
        void Pick(bool defensive)
        {
            var filter = new TeamFilter();
            filter.BeginEdit();
            filter.LeagueId = new EntityId("l", 1);
            filter.SeasonId = new EntityId("s", 2);
            filter.TeamId = new EntityId("b", 3);
            filter.Defensive = defensive;
            // Each Pick sends new args, so the column follows the latest side; running the jobs
            // lets the grid update before the assert.
            applied.ApplyTeamFilter.Send(new TeamFilterArgs(filter, null!, null!, null!, null!, null!, true));
            Dispatcher.UIThread.RunJobs();
        }

        Pick(defensive: true);
        Assert.True(team.IsVisible);

        Pick(defensive: false);
        Assert.False(team.IsVisible);
    }

    // The three comparison buttons and the view model's choice follow each other; Custom opens the
    // games list.
    [AvaloniaFact]
    public void The_comparison_buttons_choose_the_comparison_and_custom_opens_the_games()
    {
        using var styles = new ProgramStyles();
        var bus = new MessageBus();
        var vm = new GamesComparisonFilterViewModel(new MessageBusTagReportsStateProvider(bus), new MessageBusAppliedFiltersStateProvider(bus),
            Filters(() => new GamesComparisonFilter()), Make<IFilterFacetsServiceFactory>(), Make<IMessageBoxService>());
        var view = Show(new GamesComparisonFilterView { DataContext = vm });
        // Radio buttons are found by their Name, not by their content.
        RadioButton Button(string name) => view.GetVisualDescendants().OfType<RadioButton>().Single(b => b.Name == name);
        // The games list is the ItemsControl bound to VisibleFacets; whether it shows is read from
        // the nearest DockPanel holding it.
        var games = view.GetLogicalDescendants().OfType<ItemsControl>().Single(i => i.ItemsSource == vm.Model.VisibleFacets);
        bool GamesShown() => games.FindLogicalAncestorOfType<DockPanel>()!.IsVisible;

        // All starts checked and the games list starts hidden.
        Assert.True(Button("ButtonAll").IsChecked);
        Assert.False(GamesShown());

        Press(Button("ButtonOpposite"));
        Assert.Equal(ComparisonSelection.Opposite, vm.CurrentSelection);

        Press(Button("ButtonCustom"));
        Assert.Equal(ComparisonSelection.Custom, vm.CurrentSelection);
        Assert.True(GamesShown());

        // The choice is set from the view model side this time; once the jobs run, the All button
        // is checked again, so the binding works in both directions.
        vm.CurrentSelection = ComparisonSelection.All;
        Dispatcher.UIThread.RunJobs();
        Assert.True(Button("ButtonAll").IsChecked);
    }

    // A saved state holds a team-sourced filter only if it had a selection when saved: loading a
    // state with the team but no opponents loads the team's opponents and picks none.
    [AvaloniaFact]
    public async Task A_saved_state_without_the_filter_loads_the_teams_options_and_picks_none()
    {
        var bus = new MessageBus();
        var vm = new global::TelvaRia.Core.ViewModels.Filters.Opponents.OpponentsFilterViewModel(new MessageBusAppliedFiltersStateProvider(bus),
            new MessageBusFiltersRoutingStateProvider(bus), Filters(() => new global::TelvaRia.Model.DataFilters.Opponents.OpponentsFilter()), Make<IFilterFacetsServiceFactory>())
        {
            MessageBoxService = Make<IMessageBoxService>(),
        };
        // The state sets only the team's league, season and team ids and holds no opponents
        // filter.
        var state = new global::TelvaRia.Model.DataFilters.Persistance.DataFiltersSelectionState
        {
            Team = new() { LeagueId = new EntityId("l1", 1), SeasonId = new EntityId("2025"), TeamId = new EntityId("t1", 2) },
        };

        await vm.LoadFilterSelection(state);

        // No opponent is picked, yet the filter is enabled, since a team is set.
        Assert.True(vm.Model.IsEmpty);
        Assert.True(vm.IsEnabled);
    }

    // The games grid lists the team's games, numbered by date, with the team's statistics of each
    // (the totals, as the games load by default), each figure a link; the Away switch takes the away
    // games only, and a pick of games in the grid sets the switches to the side the picked games share.
    [AvaloniaFact]
    public void The_games_grid_lists_the_games_and_the_away_switch_follows_the_pick()
    {
        using var styles = new ProgramStyles();
        var bus = new MessageBus();
        var vm = new GamesFilterViewModel(Make<IScopeService>(), new MessageBusAppliedFiltersStateProvider(bus), new MessageBusFiltersRoutingStateProvider(bus),
            new MessageBusTagReportsStateProvider(bus), Filters(() => new GamesFilter()), Make<IFilterFacetsServiceFactory>((_, _) => Make<IGamesFacetsService>()),
            Make<IVideoEditorNavigator>(), Make<IReportExpressionsFactory>(), new DataCollectionViewBuilderFactory());
        // T makes a team whose id and every name come from id and name.
        Team T(uint id, string name) => new(new EntityId(name, id), name, name, name, null!, null!, null!);
        var (hawks, bulls, celtics) = (T(1, "Hawks"), T(2, "Bulls"), T(3, "Celtics"));
        // G makes a game on day id of the month, scored 100 to 90, wrapped in the stats of the
        // Hawks against opponent.
        BasketballGameStats G(uint id, Team home, Team away, Team opponent) => new(new Game(new EntityId($"g{id}", id), "s", "1", new DateTime(2025, 1, (int)id),
            new GameTeam(home.Id, home.Name, null!, null!), new BasicMoniker("c", "Regular Season"), new GameTeam(away.Id, away.Name, null!, null!),
            LoggingPhase.ThreeDone, homeScore: 100, awayScore: 90), hawks, opponent);
        // home is the Hawks at home to the Bulls; away is the Hawks at the Celtics.
        var (home, away) = (G(1, hawks, bulls, bulls), G(2, celtics, hawks, celtics));
        // home is rebuilt with reports giving 71 possessions to the team and 70 to the opponent,
        // so a figure of 71 can be looked for in its row.
        home = new(home.Game, hawks, bulls, new global::TelvaRia.Model.Reporting.CustomReport { possessions = 71 }, new global::TelvaRia.Model.Reporting.CustomReport { possessions = 70 });
        vm.Model.CreateFacets(new[] { home, away });

        var view = Show(new GamesFilterView { DataContext = vm });
        // Rows are keyed by the game stats their selectable item wraps; ToDictionary throws on a
        // repeated game.
        var rows = view.GetVisualDescendants().OfType<DataGridRow>().ToDictionary(r => ((ISelectableModel<BasketballGameStats>)r.DataContext!).Model);
        Assert.Equal(2, rows.Count);
        Assert.Contains(rows.Values.SelectMany(r => r.GetVisualDescendants().OfType<TextBlock>()), t => t.Text == "Celtics");
        // Only visible buttons count, and their contents include the team's 71 possessions.
        var figures = rows[home].GetVisualDescendants().OfType<Button>().Where(b => b.IsEffectivelyVisible).Select(b => b.Content).ToArray();
        Assert.Contains(71, figures);
        // The Transition header is either absent or hidden.
        Assert.DoesNotContain(view.GetVisualDescendants().OfType<DataGridColumnHeader>(), h => Equals(h.Content, "Transition") && h.IsVisible);

        var awaySwitch = view.GetVisualDescendants().OfType<CheckBox>().Single(c => Equals(c.Content, "Away"));
        // Turning Away on selects only the away game.
        awaySwitch.IsChecked = true;
        Dispatcher.UIThread.RunJobs();
        Assert.Equal(new[] { away }, vm.Model.Selected);

        // Ticking home and clearing away in the grid leaves home alone selected, so the Away
        // switch turns off.
        rows[home].GetVisualDescendants().OfType<CheckBox>().Single().IsChecked = true;
        rows[away].GetVisualDescendants().OfType<CheckBox>().Single().IsChecked = false;
        Dispatcher.UIThread.RunJobs();
        Assert.Equal(new[] { home }, vm.Model.Selected);
        Assert.False(awaySwitch.IsChecked);

        // Games loaded in any order are numbered by their dates.
        vm.Model.CreateFacets(new[] { G(5, hawks, bulls, bulls), G(3, hawks, bulls, bulls), G(4, celtics, hawks, celtics), G(1, hawks, bulls, bulls) });
        Dispatcher.UIThread.RunJobs();
        Assert.Equal(new[] { (1, 1), (3, 2), (4, 3), (5, 4) }, vm.Model.VisibleFacets.OfType<global::TelvaRia.Model.DataFilters.NumberedFilterFacet<BasketballGameStats>>()
            .Select(f => (f.Model.Date.Day, f.Number)).OrderBy(n => n.Day));
    }
}
