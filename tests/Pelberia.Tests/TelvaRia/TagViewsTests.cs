/*
 * Drives the tags-by-games view and the games-of-a-tag view in a headless Avalonia window over
 * their real view models, with their collaborators stubbed by lambdas that answer each call by its
 * method's name. Each test sends a 2025 season filter through a message-bus state provider and
 * builds the "Horns" tag from four possessions spread over games A, B and C. It then navigates the
 * view model and drains the dispatcher so bindings and layout catch up. Last, it reads the
 * rendered text, presses or selects a control, and checks which modal the view model asked to
 * open.
 */
using System.Reflection;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.Markup.Xaml.Styling;
using Avalonia.Themes.Fluent;
using Avalonia.Threading;
using Avalonia.VisualTree;
using ReactiveUI;
using TelvaRia.App.Views;
using TelvaRia.Core.Services.Modals;
using TelvaRia.Core.Services.StateProvider.Tags;
using TelvaRia.Core.Services.Tags;
using TelvaRia.Core.StateProviders;
using TelvaRia.Core.ViewModels;
using TelvaRia.Core.ViewModels.Filters;
using TelvaRia.Core.ViewModels.Tags;
using TelvaRia.Core.ViewModels.Tags.CustomerTags;
using TelvaRia.Model.DataFilters.TagAuthors;
using TelvaRia.Model.DataFilters.Team;
using TelvaRia.Model;
using TelvaRia.Model.Games;
using TelvaRia.Model.Services;
using Pelberia.Common;
using Pelberia.Controls.HeatMap.Specialized.MultiGame.Model;
using Pelberia.Filtering;
using EntityId = Pelberia.Baseball.Model.EntityId;

using static Pelberia.Tests.TelvaRia.SavedStatesTests;

namespace Pelberia.Tests.TelvaRia;

// The Tags + Data modals over their real view models.
public class TagViewsTests
{
    // The view in a window with the program's theme and modal frame, laid out.
    static T Show<T>(T view) where T : Control
    {
        var window = new Window { Width = 900, Height = 700 };
        window.Styles.Add(new FluentTheme());
        window.Styles.Add(new StyleInclude(new Uri("avares://Pelberia/")) { Source = new Uri("avares://Pelberia/116_TelvaRiaControls/src/MessageBox/ModalView.xaml") });
        window.Content = view;
        window.Show();
        // Drains the queued dispatcher work so the window is laid out and its bindings are applied
        // before the caller reads the visual tree.
        Dispatcher.UIThread.RunJobs();
        return view;
    }

    /// <summary>
    /// Each tag gets the id "t&lt;possession&gt;" and the name "Horns", with the given season and
    /// game id, so one call per possession places it in a game and a season.
    /// </summary>
    static CustomerTag Tag(uint possession, string game, string season) =>
        new(new EntityId($"t{possession}"), "Horns", possession, season, "L1", "T2", "T1", new EntityId(game), new DateTime(2025, 1, 10), null!, new DateTime(2025, 1, 10));

    /// <summary>
    /// The event carries the possession number in its id, the same number the tags use, so the
    /// events can be matched to the tags' possessions.
    /// </summary>
    static PossessionEvent Event(uint possession) => new(new EntityId($"e{possession}", possession), 1, null!, default, default, 0, 0, null!, default);

    // "Horns" is tagged in four possessions: two of game A (the ones the filter keeps), one of game
    // B this season and one of game C last season; the view (its events fetched first) lists it
    // with 4 possessions, 1 game under the filter and 2 over the season, and its games under the
    // filter open those games.
    [AvaloniaFact]
    public async Task Tags_by_games_lists_each_tag_with_its_games_under_the_filter_and_over_the_season()
    {
        // The filter keeps season 2025 only, which is why game C, tagged in season 2024, counts in
        // neither column.
        var state = new MessageBusTagReportsStateProvider(new MessageBus());
        state.CompositeFilter.Send(new CompositeDataFilter(new IFilterFacetGroup<HeatMapShot>[] { new TeamFilter { SeasonId = "2025" }, new TagAuthorsFilter() }));
        var horns = new CustomerTagViewModel(null,
            new global::TelvaRia.Model.DataFilters.CustomerTag.CustomerTag("Horns", new[] { Tag(1, "A", "2025"), Tag(2, "A", "2025"), Tag(3, "B", "2025"), Tag(4, "C", "2024") }),
            "", null!, null, Make<ITagsStateProvider>());
        // The selection answers only its SubTags getter, with "Horns" as the one tag; any other
        // member returns null.
        var selection = Make<ICustomerTagsSelectionViewModel>((m, _) => m.Name == "get_SubTags" ? new List<ICustomerTagViewModel> { horns } : null);
        IReadOnlyCollection<PossessionEvent> all = new[] { Event(1), Event(2), Event(3), Event(4) }, filtered = new[] { Event(1), Event(2) };
        var asked = new List<string>();
        var events = Make<IPossessionEventsProvider>((m, a) =>
        {
            // Records each call by name, and records FetchEvents with the possessions it was
            // given, so the order of calls and the ids asked for can be checked.
            asked.Add(m.Name == "FetchEvents" ? $"FetchEvents {string.Join(",", (IReadOnlyCollection<uint>)a![0]!)}" : m.Name);
            // GetEvents returns all four events together with the two the filter keeps
            // (possessions 1 and 2, both in game A).
            return m.Name == "GetEvents" ? Task.FromResult((all, filtered)) : m.Name == "FetchEvents" ? Task.FromResult(all) : null;
        });
        var opened = new List<CustomerTagArgs>();
        var vm = new TagsByGamesViewModel(Make<ITagsViewModelFactory>((_, _) => selection), state, Make<IPossessionEventsProviderFactory>((_, _) => events),
            Make<ITagsStateProvider>(), new CustomerTagViewModelVisitorFactory(new CustomerTagFilteringService(state)), Make<IMessageBoxService>())
        {
            // Set after construction; it captures the argument of each OpenGamesGroups call so the
            // test can check which tag and view mode were opened.
            ModalsService = Make<IAppModalsService>((m, a) => { if (m.Name == "OpenGamesGroups") opened.Add((CustomerTagArgs)a![0]!); return Task.CompletedTask; }),
        };
        var view = Show(new TagsByGamesView { DataContext = vm });

        await vm.OnNavigatedTo();
        Dispatcher.UIThread.RunJobs();
        // The possessions of all four tags are fetched before the events are read.
        Assert.Equal(new[] { "FetchEvents 1,2,3,4", "GetEvents" }, asked);

        var row = view.GetVisualDescendants().OfType<TreeViewItem>().Single()
            .GetVisualDescendants().OfType<TextBlock>().Select(t => t.Text).ToArray();
        // Row: the name, 4 possessions, then 1 game under the filter (A, from possessions 1 and 2)
        // and 2 games over the season (A and B; C is 2024).
        Assert.Equal(new[] { "Horns", "4", "0.00", "1", "2" }, row.Take(5));
        Assert.Contains(view.GetVisualDescendants().OfType<TextBlock>(), t => t.Text == "Tags + Data");

        // The button whose content is 1 is the under-the-filter games count, so pressing it should
        // open the games in PerFilter mode.
        Press(view.GetVisualDescendants().OfType<TreeViewItem>().Single().GetVisualDescendants().OfType<Button>().Single(b => Equals(b.Content, 1)));
        Assert.Equal((horns, GamesGroupsViewMode.PerFilter), (opened.Single().CustomerTag, opened.Single().ViewMode));
    }

    // The games of "Horns": under the filter only game A (both its tags, of the 3 the team has in
    // it); over the season games A and B. Picking a game opens its tags.
    [AvaloniaFact]
    public async Task The_games_of_a_tag_are_listed_under_the_filter_or_over_the_season_and_open_their_tags()
    {
        var state = new MessageBusTagReportsStateProvider(new MessageBus());
        state.CompositeFilter.Send(new CompositeDataFilter(new IFilterFacetGroup<HeatMapShot>[] { new TeamFilter { SeasonId = "2025" }, new TagAuthorsFilter() }));
        var tags = new[] { Tag(1, "A", "2025"), Tag(2, "A", "2025"), Tag(3, "B", "2025"), Tag(4, "C", "2024") };
        var horns = new CustomerTagViewModel(null, new global::TelvaRia.Model.DataFilters.CustomerTag.CustomerTag("Horns", tags), "", null!, null, Make<ITagsStateProvider>());
        IReadOnlyCollection<PossessionEvent> filtered = new[] { Event(1), Event(2) };
        // Both calls return only events 1 and 2, the filtered possessions, which lie in game A.
        var events = Make<IPossessionEventsProvider>((m, _) => m.Name is "GetFilteredEvents" or "FetchEvents" ? Task.FromResult(filtered) : null);
        // Adds the team's "Zone" tag in game A, so game A has 3 team tags, 2 of them "Horns".
        IReadOnlyCollection<CustomerTag> teamTags = tags.Append(new CustomerTag(new EntityId("t5"), "Zone", 5, "2025", "L1", "T2", "T1", new EntityId("A"), default, null!, default)).ToArray();
        // GetTeam looks teams up by id in this map; the names make up the row text.
        var teams = new Dictionary<string, Team> { ["T1"] = new(new EntityId("T1"), "Harbour Hawks", "Hawks", "HAW", null!, null!, null!), ["T2"] = new(new EntityId("T2"), "River Foxes", "Foxes", "FOX", null!, null!, null!) };
        var opened = new List<GameArgs>();
        var vm = new GamesGroupsViewModel(
            Make<IAppModalsService>((m, a) => { if (m.Name == "OpenSingleGameTags") opened.Add((GameArgs)a![0]!); return null; }),
            Make<ITeamsCache>((m, a) => m.Name == "GetTeam" ? Task.FromResult(teams[((EntityId)a![0]!).Id]) : null),
            Make<ITagsCache>((m, _) => m.Name == "GetCustomerTags" ? Task.FromResult(teamTags) : null),
            new CustomerTagFilteringService(state),
            Make<IPossessionEventsProviderFactory>((_, _) => events),
            Make<IAuthenticationService>((m, _) => m.Name == "get_CurrentUser" ? new User(new EntityId("u1"), "coach", new EntityId("T1")) : null),
            Make<IMessageBoxService>());
        var view = Show(new GamesGroupsView { DataContext = vm });
        // Joins each list item's texts with spaces, keeping a bare "/" but dropping any other text
        // that contains a slash.
        string[] Rows() => view.GetVisualDescendants().OfType<ListBoxItem>()
            .Select(i => string.Join(" ", i.GetVisualDescendants().OfType<TextBlock>().Select(t => t.Text).Where(t => !t.Contains('/') || t == "/"))).ToArray();

        await vm.OnNavigatedTo(new CustomerTagArgs(horns, GamesGroupsViewMode.PerFilter));
        Dispatcher.UIThread.RunJobs();
        // Under the filter only game A shows: its 2 "Horns" tags out of the 3 the team has in it.
        Assert.Equal(new[] { "Harbour Hawks - River Foxes 2 / 3" }, Rows());

        // Turning the switch off lists the season view: games A and B, but not C from 2024.
        view.GetVisualDescendants().OfType<ToggleSwitch>().Single().IsChecked = false;
        Dispatcher.UIThread.RunJobs();
        Assert.Equal(2, Rows().Length);

        // Index 1 is game B in the season list, so selecting it should open game B's tags once.
        view.GetVisualDescendants().OfType<ListBox>().Single().SelectedIndex = 1;
        Dispatcher.UIThread.RunJobs();
        Assert.Equal("B", opened.Single().GameId.Id);
    }
}
