/*
 * Drives the whole program through SignInTests.Program over a fake data server. Each server call
 * lands in Server.Answer, which picks a reply by method name and return type and keeps saved files
 * in a list, so save, reset and load run through the program's own view models, modals and storage
 * services. The tests find controls in the window's visual tree and press them through
 * SavedStatesTests.Press, PressMenu and PressButton. They call Settle between steps to let async
 * work and UI jobs finish. AppStyles adds the program's themes for the length of a test. The last
 * test calls the legacy serializer directly to check which $type entries it accepts.
 */
using System.Reactive.Linq;
using System.Reflection;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.Markup.Xaml.Styling;
using Avalonia.Themes.Fluent;
using Avalonia.Threading;
using Avalonia.VisualTree;
using LanvaLix;
using LanvaLix.Basketball;
using LanvaLix.Config;
using LanvaLix.Sport;
using Splat;
using TelvaRia.Core.Services.StateProvider.Tags;
using TelvaRia.Core.ViewModels;
using TelvaRia.Core.ViewModels.AppState;
using TelvaRia.Core.ViewModels.Filters.PeriodTime;
using TelvaRia.Core.ViewModels.Filters.Team;
using TelvaRia.Core.ViewModels.ReportGrid;
using TelvaRia.Model.Constants;
using TelvaRia.Model.DataFilters.Expressions;
using TelvaRia.Model.DataFilters.PeriodTime;
using TelvaRia.Model.DataFilters.Persistance;

using static Pelberia.Tests.TelvaRia.SavedStatesTests;

namespace Pelberia.Tests.TelvaRia;

// Saved states through the program as its start builds it: the tools menu's save, reset and load,
// the saved files kept by the data server's application storage.
[Collection(nameof(TelvaRiaStart))]
public class SavedStatesRestoreTests
{
    /// <summary>
    /// Links the team and the season to league "l1", the league GetAll returns.
    /// </summary>
    static readonly MonikerRef LeagueRef = new() { Id = "l1", Iid = 1, Name = "League" };
    /// <summary>
    /// Id "t1" and Iid 7 match the identifier in the legacy state's data, so that state resolves to
    /// this team.
    /// </summary>
    static readonly BasketballTeam Team = new() { Id = "t1", Iid = 7, Name = "Hawks", League = LeagueRef };

    // The data server holds one league (four quarters), one season and one team, keeps the saved
    // files and reports a row of no possessions for each expression.
    sealed class Server
    {
        /// <summary>
        /// The server's storage. Create adds to it, Get and GetTeamData read from it, and a test
        /// may seed it before the program starts.
        /// </summary>
        public readonly List<AppStorage> Files = new();

        /// <summary>
        /// Matches calls by method name and, where names repeat across services, by return type or
        /// the declaring interface's generic argument; anything else gets null.
        /// </summary>
        public object? Answer(MethodInfo method, object?[]? args)
        {
            var owner = method.DeclaringType!;
            // The switch arms are tried in order, so the "Get" for teams is matched by return type
            // before the storage "Get" is matched by declaring type.
            return method.Name switch
            {
                "GetAll" when method.ReturnType == typeof(Task<PagedResponse<BasketballLeague>>) => Task.FromResult(Paged(new BasketballLeague
                {
                    Id = "l1", Iid = 1, Name = "League",
                    Settings = new Settings { perinf = new() { new PeriodInfo { numperrp = 4, minperrp = 10, minperet = 5 } } },
                })),
                "GetByLeague" when method.ReturnType == typeof(Task<PagedResponse<Season>>) => Task.FromResult(Paged(new Season { Id = "s1", Iid = 2025, Name = "2025", League = LeagueRef })),
                "GetTeamsWithStats" => Task.FromResult(Paged(Team)),
                "GeneratePbpsCombinedReport" => Task.FromResult(((ReportExpressionsDescriptor)args![0]!).Expressions.Select(_ => new PossessionReport { Id = new PossessionReportId() }).ToList()),
                "Create" when args![0] is AppStorage file => Task.FromResult(new Response<string>(Keep(file))),
                "Get" when method.ReturnType == typeof(Task<Response<BasketballTeam>>) => Task.FromResult(new Response<BasketballTeam>(Team)),
                "Get" when owner.GenericTypeArguments.SingleOrDefault() == typeof(AppStorage) => Task.FromResult(new Response<AppStorage>(Files.Single(f => f.Id == (string)args![0]!))),
                "GetTeamData" => Task.FromResult(new PagedResponse<AppStorage>(Files.Where(f => f.Directoryname == (string)args![2]!).ToList(), Files.Count)),
                _ => null,
            };
        }

        /// <summary>
        /// Gives ids from the list's size, so the first saved file is "f1" and the next is "f2". A
        /// seeded file counts towards the size too.
        /// </summary>
        string Keep(AppStorage file)
        {
            file.Id = "f" + (Files.Count + 1);
            Files.Add(file);
            return file.Id;
        }

        /// <summary>
        /// Wraps one item as a page whose total count is 1.
        /// </summary>
        static PagedResponse<T> Paged<T>(T item) => new(new List<T> { item }, 1);
    }

    /// <summary>
    /// Forty rounds of a 20 ms delay, each followed by a dispatcher pump, give about 800 ms for
    /// server tasks and UI jobs to finish. A step that needs longer would still be running when the
    /// next line reads the state.
    /// </summary>
    static async Task Settle()
    {
        for (var i = 0; i < 40; i++)
        {
            await Task.Delay(20);
            Dispatcher.UIThread.RunJobs();
        }
    }

    /// <summary>
    /// Adds the Fluent theme, the DataGrid theme and the program's default styles to
    /// Application.Current. The disposable removes those same instances, so styles do not carry
    /// over to later tests.
    /// </summary>
    static IDisposable AppStyles()
    {
        var styles = new Avalonia.Styling.IStyle[]
        {
            new FluentTheme(),
            new StyleInclude((Uri?)null) { Source = new Uri("avares://Avalonia.Controls.DataGrid/Themes/Fluent.xaml") },
            new StyleInclude((Uri?)null) { Source = new Uri("avares://Pelberia/116_TelvaRiaControls/src/DefaultStyles.xaml") },
        };
        Application.Current!.Styles.AddRange(styles);
        return System.Reactive.Disposables.Disposable.Create(() => Application.Current.Styles.RemoveAll(styles));
    }

    /// <summary>
    /// Returns the first control in visual-tree order whose DataContext is a T; First throws if
    /// there is none.
    /// </summary>
    static T Shown<T>(Window window) => window.GetVisualDescendants().OfType<Control>().Select(c => c.DataContext).OfType<T>().First();

    /// <summary>
    /// Runs the menu item's command with its parameter instead of clicking, so the menu need not be
    /// opened. Single requires exactly one item with the header.
    /// </summary>
    static void PressMenu(Window window, string header)
    {
        var item = window.GetVisualDescendants().OfType<MenuItem>().Single(i => Equals(i.Header, header));
        item.Command!.Execute(item.CommandParameter);
        Dispatcher.UIThread.RunJobs();
    }

    /// <summary>
    /// When several visible buttons share the caption, the last one in visual-tree order is pressed
    /// with a real click.
    /// </summary>
    static void PressButton(Window window, string caption) =>
        Press(window.GetVisualDescendants().OfType<Button>().Last(b => Equals(b.Content, caption) && b.IsEffectivelyVisible));

    // With a team applied, a period picked and a tag added, Save keeps them; after Reset, loading
    // the saved state brings back the team, the period filter (which takes its periods from that
    // team's league) with its period, and the tag.
    [AvaloniaFact]
    public async Task A_saved_state_loaded_after_a_reset_brings_back_the_team_and_the_filters()
    {
        var server = new Server();
        // The program's styles also where its App names them, so the report grid's theme finds the
        // theme's brushes as it does in the program.
        using var styles = AppStyles();
        // Disposing the program at the end of the test closes it. Settle then waits until the main
        // view is shown.
        using var program = new SignInTests.Program(server.Answer, ScopesConstants.LegacyPclaAccess, ScopesConstants.PlayCallLineupAnalysisAccess, ScopesConstants.MultiGameShotChartAccess);
        await Settle();
        var main = Shown<MainViewModel>(program.Window);
        var selection = main.ToolsAndFiltersViewModel.DataFiltersSelection;
        var team = selection.DataFilters.OfType<TeamFilterViewModel>().Single();
        var periods = selection.DataFilters.OfType<PeriodTimeFilterViewModel>().Single();

        // Each filter is made the selected one and settled before it is used, so its choices are
        // loaded before one is picked.
        selection.SelectedFilter = team;
        await Settle();
        team.Teams.Selected = team.Teams.Single(t => t.Name == "Hawks");
        await team.ApplyFilterCommand.Execute();
        selection.SelectedFilter = periods;
        await Settle();
        // The first period definition, which the final assert expects as "Q1".
        periods.Model.PeriodDefinitions.First().IsSelected = true;
        await periods.ApplyFilterCommand.Execute();
        // The tag gets its own period filter over the same team context and definitions. Its
        // selection, the last definition, stays separate from the filter's Q1.
        var tag = new PeriodTimeFilter { TeamContext = periods.Model.TeamContext };
        tag.CreateFacets(periods.Model.PeriodDefinitions.Select(p => p.Model).ToArray());
        tag.PeriodDefinitions.Last().IsSelected = true;
        // Sent through the tags state provider found in the Splat locator, where the program's
        // start registered it.
        Locator.Current.GetService<ITagsStateProvider>()!.AddTag.Send(new TagPlaceholder { Name = "Late", ReportExpression = new ConstantExpression(tag) });
        await Settle();

        PressMenu(program.Window, "_Save");
        await Settle();
        // The save modal's name box is found by its watermark.
        program.Window.GetVisualDescendants().OfType<TextBox>().Single(t => t.Watermark == "Name").Text = "Q1 only";
        PressButton(program.Window, "Save");
        await Settle();
        // A single stored file shows that Save reached the server's storage.
        Assert.Single(server.Files);

        // The menu item opens a confirmation, and the Reset button in it does the reset.
        PressMenu(program.Window, "R_eset");
        await Settle();
        PressButton(program.Window, "Reset");
        await Settle();
        Assert.True(team.Model.IsEmpty);
        Assert.True(periods.Model.IsEmpty);
        // The first report set's tags are checked, since the tag was sent to that set.
        var tags = main.AdvancedTaggingMainViewModel.TagReports.ReportsSets.OfType<ReportsSetViewModel>().First();
        Assert.Empty(tags.SelectedTags);

        PressMenu(program.Window, "_Load");
        await Settle();
        // Single requires that the one saved state is the only one listed.
        program.Window.GetVisualDescendants().OfType<ListBoxItem>().Single(i => i.DataContext is IAppStateInfoViewModel).IsSelected = true;
        PressButton(program.Window, "Load");
        await Settle();

        Assert.Equal("Hawks", team.Teams.Selected?.Name);
        // The period filter is enabled again once the loaded team has given it its league's
        // periods.
        Assert.True(periods.IsEnabled);
        Assert.Equal(new[] { "Q1" }, periods.Model.PeriodDefinitions.Where(p => p.IsSelected).Select(p => p.Model.Label));
        // The tag comes back with its expression rebuilt as a ConstantExpression over a
        // PeriodTimeFilter, with its own selection kept apart from the filter's.
        var loaded = Assert.IsType<PeriodTimeFilter>(Assert.IsType<ConstantExpression>(Assert.Single(tags.SelectedTags, t => t.Name == "Late").ReportExpression).Value);
        Assert.Equal(new[] { "OT4" }, loaded.PeriodDefinitions.Where(p => p.IsSelected).Select(p => p.Model.Label));
        // Errors collects what the program reported during the run, so this requires a run without
        // any reported error.
        Assert.Empty(program.Errors);
    }

    // A state the earlier program saved (its own format and type names) is listed under the load
    // modal's Legacy option; loaded, it brings its team and its period with the period's times.
    [AvaloniaFact]
    public async Task A_legacy_state_loads_its_team_and_filters()
    {
        var server = new Server();
        // Seeded under the legacy directory, so GetTeamData lists it when asked for that
        // directory. Its data names league "l1", team "t1" and one period "Q2" from 2 to 8.
        server.Files.Add(new AppStorage
        {
            Id = "old1",
            Directoryname = PersistanceConstants.LegacyReportsDirectory,
            Data = """
                {"$id":"1","$type":"Reports.Persistance.SerializableReportFilter, Reports","Name":"Old sets","CreatedBy":"coach","UpdatedOn":"2019-03-01T00:00:00",
                 "Filter":{"$id":"2","$type":"Reports.Filters.GamesFilter, Reports","Season":2025,
                  "League":{"$type":"Reports.Identifier, Reports","Id":"l1","Iid":1},
                  "Team":{"$type":"Reports.Identifier, Reports","Id":"t1","Iid":7},
                  "Periods":[{"$id":"3","$type":"Reports.Filters.PeriodFilterEntity, Reports","Label":"Q2","Period":2,"Start":2.0,"End":8.0}]}}
                """,
        });
        using var styles = AppStyles();
        using var program = new SignInTests.Program(server.Answer, ScopesConstants.LegacyPclaAccess, ScopesConstants.PlayCallLineupAnalysisAccess, ScopesConstants.MultiGameShotChartAccess);
        await Settle();
        var selection = Shown<MainViewModel>(program.Window).ToolsAndFiltersViewModel.DataFiltersSelection;
        var team = selection.DataFilters.OfType<TeamFilterViewModel>().Single();
        var periods = selection.DataFilters.OfType<PeriodTimeFilterViewModel>().Single();

        PressMenu(program.Window, "_Load");
        await Settle();
        // The Legacy option is clicked, and the list is settled before the state is picked from
        // it.
        Press(program.Window.GetVisualDescendants().OfType<RadioButton>().Single(b => Equals(b.Content, "Legacy")));
        await Settle();
        program.Window.GetVisualDescendants().OfType<ListBoxItem>().Single(i => i.DataContext is IAppStateInfoViewModel { Name: "Old sets" }).IsSelected = true;
        PressButton(program.Window, "Load");
        await Settle();

        Assert.Equal("Hawks", team.Teams.Selected?.Name);
        var period = Assert.Single(periods.Model.PeriodDefinitions, p => p.IsSelected).Model;
        // The saved Start and End come back as the period's selection bounds, 2 and 8.
        Assert.Equal(("Q2", 2, 8), (period.Label, period.SelectionStart, period.SelectionEnd));
        Assert.Empty(program.Errors);
    }

    // A legacy state's type entries are read only as the earlier program's report types: its
    // expressions load, and an entry naming any other class stops the state from loading (it was
    // built as named).
    [AvaloniaFact]
    public void A_legacy_state_reads_only_the_report_types()
    {
        // TYPE is replaced with each class name under test, so the two reads differ only in that
        // one $type entry.
        const string state = """
            {"$type":"Reports.Persistance.SerializableReportFilter, Reports","Name":"Old sets",
             "Expressions":[{"$type":"Reports.ExpressionPlaceholder, Reports","Name":"Late","Expression":{"$type":"TYPE"}}]}
            """;
        var serializer = new global::TelvaRia.Data.Legacy.Services.LegacyDataProviderSerializer();
        // The earlier program's BinaryExpression name is read as BinaryExpressionLegacy.
        var legacy = serializer.Deserialize<global::TelvaRia.Model.Legacy.DataFilters.Persistance.SerializableReportFilter>(state.Replace("TYPE", "Reports.Expressions.BinaryExpression, Reports"));

        Assert.IsType<global::TelvaRia.Model.Legacy.DataFilters.Persistance.BinaryExpressionLegacy>(Assert.Single(legacy.Expressions).Expression);
        // Even this program's own legacy class, named in full, is refused with a
        // JsonSerializationException.
        Assert.Throws<Newtonsoft.Json.JsonSerializationException>(() => serializer.Deserialize<global::TelvaRia.Model.Legacy.DataFilters.Persistance.SerializableReportFilter>(
            state.Replace("TYPE", "TelvaRia.Model.Legacy.DataFilters.Persistance.ConstantExpressionLegacy`1[[TelvaRia.Model.Legacy.DataFilters.Persistance.BaseEntity, Pelberia]], Pelberia")));
    }
}
