/*
 * Checks the program's PDF printing against its own container. A container built by
 * RegisterPdfComponents gets a fixed team selection and a message-bus tag-reports state, and from
 * it come the page builder, the multigame controls factory and the page content factory. Each
 * layout test lays its built control out at A4 through SetLayout and compares the visible text
 * blocks in visual order. The save-service test and the modal test use DispatchProxy fakes from
 * PrintMultigameViewTests.Fake that record the calls they get, so they check what was asked of the
 * PDF side, not a written file. The start test runs the program's start-up and puts the previous
 * Splat locator back afterwards.
 */
using System.Reflection;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.Markup.Xaml.Styling;
using Avalonia.Themes.Fluent;
using Avalonia.Threading;
using Avalonia.VisualTree;
using ReactiveUI;
using TelvaRia.App;
using TelvaRia.App.Extensions;
using TelvaRia.App.Services.Printing;
using TelvaRia.App.Utilities;
using TelvaRia.App.Views;
using TelvaRia.App.Views.Printing.Multigame;
using TelvaRia.Core.Services;
using TelvaRia.Core.Services.Printing;
using TelvaRia.Core.StateProviders;
using TelvaRia.Core.ViewModels.Filters;
using TelvaRia.Core.ViewModels.Filters.Team;
using TelvaRia.Core.ViewModels.Printing;
using TelvaRia.Core.ViewModels.Printing.Multigame;
using TelvaRia.Model.DataFilters.AssistedBy;
using TelvaRia.Model.DataFilters.DefenseHalfCourt;
using TelvaRia.Model.DataFilters.DerivedFromAfterPass;
using TelvaRia.Model.DataFilters.Games;
using TelvaRia.Model.DataFilters.Opponents;
using TelvaRia.Model.DataFilters.OutOfBounds;
using TelvaRia.Model.DataFilters.PeriodTime;
using TelvaRia.Model.DataFilters.Players;
using TelvaRia.Model.DataFilters.PlayTypesDriveDirections;
using TelvaRia.Model.DataFilters.PrimaryDefenders;
using TelvaRia.Model.DataFilters.ShotDistances;
using TelvaRia.Model.DataFilters.ShotResults;
using TelvaRia.Model.DataFilters.ShotTypes;
using TelvaRia.Model.DataFilters.Spread;
using TelvaRia.Model.Games;
using Pelberia.Common;
using Pelberia.Controls.HeatMap.Specialized.MultiGame.Model;
using Pelberia.HeatMap.Model;
using Pelberia.Filtering;
using Pelberia.Pdf;

namespace Pelberia.Tests.TelvaRia;

// The print jobs: the tag reports' PDF pages framed by the title, the team filter and the page
// numbering, and the multi-game printout's filter summary page.
public class PrintingTests
{
    /// <summary>
    /// Every print control in this class reads this selection; its Offensive flag is why "Offense"
    /// appears in the printed team filter.
    /// </summary>
    private sealed class Selection : ITeamFilterSelectionProvider
    {
        /// <summary>
        /// Builds a new selection on each call, so the page builder test can pass one without
        /// resolving the container's instance.
        /// </summary>
        public TeamFilterSelection GetFilterSelection() => new()
        {
            Season = new Season(Pelberia.Baseball.Model.EntityId.Empty, "2024-25", null),
            League = new League(Pelberia.Baseball.Model.EntityId.Empty, "Premier", "PL"),
            Team = new Team(Pelberia.Baseball.Model.EntityId.Empty, "Harbour Hawks", "Hawks", "HAW", null, null, null),
            Offensive = true
        };
    }

    // The program's own PDF registrations, over the filter state the print controls read.
    private static AppContainer Container()
    {
        var container = new AppContainer().RegisterPdfComponents();
        // The multigame summary test sends its composite filter to the tag-reports provider this
        // resolves, and the summary control built afterwards reads that same registered instance.
        container
            .RegisterInstance<ITagReportsStateProvider, MessageBusTagReportsStateProvider>(new MessageBusTagReportsStateProvider(new MessageBus()))
            .RegisterInstance<ITeamFilterSelectionProvider, Selection>(new Selection());
        return container;
    }

    /// <summary>
    /// Collects the text of each visible TextBlock under the control in visual-tree order, so the
    /// tests can compare sequences. A null Text becomes "", so blocks without text still take a
    /// place in the sequence.
    /// </summary>
    private static string[] Texts(Control control) =>
        control.GetVisualDescendants().OfType<TextBlock>().Where(t => t.IsEffectivelyVisible).Select(t => t.Text ?? "").ToArray();

    // The pages a tag report is saved as (the PDF service's own page builder and print
    // controls, laid out at the PDF page size); drawing them needs the program's Skia platform.
    [AvaloniaFact]
    public void Tag_report_pages_show_the_title_team_filter_and_page_numbering()
    {
        // Builds one page from a single PagePrintContext; Single() fails if the builder yields any
        // other number of pages.
        var container = Container();
        var page = container.GetInstance<ITaggingPdfPageBuilder>()
            .WithTitle("Half-court sets")
            .WithTeamSelectionInfo(new Selection().GetFilterSelection())
            .WithPages(new[] { new PagePrintContext(new TextBlock { Text = "Horns" }, () => "Page 1 of 1") })
            .Build().Single();
        // SetLayout sizes and lays the page out at A4 for the using block, so the texts are read
        // while that layout holds.
        using (PdfRenderingServiceExtensions.SetLayout(PdfDocumentSettings.A4, page))
        {
            var texts = Texts(page);
            // Take(9) checks only the order of the header: the title, the season, the league, the
            // team's "Hawks" name, three more blocks, the side, then the page's own content. The
            // footer's page numbering and © line are only required to appear somewhere.
            Assert.Equal(new[] { "Half-court sets", "2024-25", "Premier", "Hawks", "", "", "", "Offense", "Horns" }, texts.Take(9));
            Assert.Contains("Page 1 of 1", texts);
            Assert.Contains(texts, t => t.StartsWith("©"));
        }
    }

    /// <summary>
    /// Fourteen filters go into one composite filter. The summary page must show the team filter
    /// and one FilteringSummaryItem for each of the fourteen.
    /// </summary>
    [AvaloniaFact]
    public void The_multigame_printout_opens_with_the_team_filter_and_each_filter_with_its_summary()
    {
        var container = Container();
        var players = new PlayersFilter();
        var filters = new IFilterFacetGroup<HeatMapShot>[]
        {
            players, new PlayTypesDriveDirectionsFilter(), new DerivedFromAfterPassFilter(), new ShotResultsFilter(),
            new ShotDistancesFilter(), new ShotTypesFilter(), new GamesFilter(), new OpponentsFilter(),
            new PrimaryDefendersFilter(), new DefenseHalfCourtFilter(), new OutOfBoundsTypesFilter(),
            new AssistedByFilter(), new PeriodTimeFilter(), new SpreadFilter()
        };
        // The filter is sent before GetFilteringSummary is called, so the summary reads it from
        // the state provider when it is built.
        container.GetInstance<ITagReportsStateProvider>().CompositeFilter.Send(new CompositeDataFilter(filters));

        var page = container.GetInstance<IMultigamePdfControlsFactory>().GetFilteringSummary();
        using (PdfRenderingServiceExtensions.SetLayout(PdfDocumentSettings.A4, page))
        {
            var texts = Texts(page);
            Assert.Contains("Hawks", texts);
            Assert.Contains("Offense", texts);
            // 14 is the length of the filters array above; adding a filter to or removing one from
            // that array changes this count.
            Assert.Equal(14, page.GetVisualDescendants().OfType<FilteringSummaryItem>().Count());
            // players is kept in its own variable so that its Name can be checked here.
            Assert.Contains(players.Name, texts);
        }
    }

    // Each ticked table prints its rows; one with no rows (a list not yet shown, or a filter that
    // matches nothing) is left out instead of failing the printout.
    [AvaloniaFact]
    public async Task The_multigame_printout_prints_the_ticked_tables_that_have_rows()
    {
        // Gets the promise passed to each AddDataTablePages call, in call order.
        var tables = new List<PagePrintPromise>();
        // The document builder is a proxy. It records AddDataTablePages calls and returns itself
        // from each method whose return type it fits, so fluent chains keep going; other calls get
        // null.
        var document = DispatchProxy.Create<IMultigamePdfDocumentBuilder, PrintMultigameViewTests.Fake>();
        ((PrintMultigameViewTests.Fake)(object)document).Answer = (m, a) =>
        {
            if (m.Name == nameof(IMultigamePdfDocumentBuilder.AddDataTablePages))
                tables.Add((PagePrintPromise)a![0]!);
            return m.ReturnType.IsInstanceOfType(document) ? document : null;
        };
        // The builders factory hands out the same recording document for every call, whatever is
        // asked.
        var builders = DispatchProxy.Create<IMultigamePdfBuildersFactory, PrintMultigameViewTests.Fake>();
        ((PrintMultigameViewTests.Fake)(object)builders).Answer = (_, _) => document;
        // Only the page content factory is real, taken from the container. The message box proxy
        // has no Answer, so each of its calls returns null.
        var service = new MultigamePdfGenerationService(builders, Container().GetInstance<IMultigamePdfPageContentFactory>(),
            DispatchProxy.Create<IMessageBoxService, PrintMultigameViewTests.Fake>());
        // Two table options are ticked. The defenders table has no rows and the play-types table
        // has one "Spot Up" row, so tables.Single() below requires that only the play-types table
        // reaches the builder.
        var args = new MultigamePdfArgs
        {
            PrintOption = MultigamePrintOption.DefendersData | MultigamePrintOption.TypesData,
            Defenders = Array.Empty<MGFGPStatInfoBase>(),
            PlayTypes = new MGFGPStatInfoBase[] { new MGPlayTypeStatInfo("Spot Up") },
            PlayersOrderedColumnKeys = Array.Empty<string>(),
        };

        // SaveToPdf still reports success with the empty defenders table among the ticked options.
        Assert.True(await service.SaveToPdf("Shot chart", args, "chart.pdf"));
        // The recorded promise is expanded here into page contexts. One row gives one page, whose
        // control holds the "Spot Up" cell.
        Assert.Contains(Texts(tables.Single().GetPagesContexts().Pages.Single().PageControl), t => t == "Spot Up");
    }

    // A table wider than a page repeats its frozen column on each later page, and the columns
    // those copies push along still print: 28 columns at 14 a page with one frozen take 3 pages.
    [AvaloniaFact]
    public void A_wide_table_prints_every_column_beside_its_frozen_copies()
    {
        // Capacity of 14 columns a page, with "#" frozen and showing the row value itself.
        var builder = new PrintGridBuilder<string>(1000, 14).AddFrozenColumn("#", row => row);
        // Adds C1 to C27, so there are 28 columns with the frozen one. header is a new local each
        // iteration, so each column's lambda returns its own header.
        for (var i = 1; i < 28; i++)
        {
            var header = "C" + i;
            builder.AddColumn(header, row => header);
        }

        // One row "1" is enough to build the pages the columns need.
        var pages = builder.BuildMany(new[] { "1" }).Pages;

        // Worked count: page 1 holds # and C1–C13, page 2 repeats # beside C14–C26, and page 3
        // repeats # beside C27 alone, which gives 3 pages.
        Assert.Equal(3, pages.Count);
        // C27 is the column the repeated frozen copies push onto the third page.
        Assert.Contains("C27", pages.SelectMany(p => Texts(p.PageControl)));
    }
}

// The multi-game "Save Shot Chart to Pdf" modal over its real view model.
public class PrintMultigameViewTests
{
    /// <summary>
    /// Sends each call to Answer; with no Answer set, every call returns null, void or not.
    /// PrintingTests uses it too.
    /// </summary>
    public class Fake : DispatchProxy
    {
        public Func<MethodInfo, object?[]?, object?>? Answer;

        protected override object? Invoke(MethodInfo? method, object?[]? args) => Answer?.Invoke(method!, args);
    }

    /// <summary>
    /// Creates a proxy of interface T that answers through the given function, or returns null for
    /// everything when none is given.
    /// </summary>
    static T Make<T>(Func<MethodInfo, object?[]?, object?>? answer = null) where T : class
    {
        var fake = DispatchProxy.Create<T, Fake>();
        ((Fake)(object)fake).Answer = answer;
        return fake;
    }

    /// <summary>
    /// Same season, league and team as in PrintingTests but without Offensive. The suggested file
    /// name is built from the season, league and team names.
    /// </summary>
    private sealed class Selection : ITeamFilterSelectionProvider
    {
        public TeamFilterSelection GetFilterSelection() => new()
        {
            Season = new Season(Pelberia.Baseball.Model.EntityId.Empty, "2024-25", null),
            League = new League(Pelberia.Baseball.Model.EntityId.Empty, "Premier", "PL"),
            Team = new Team(Pelberia.Baseball.Model.EntityId.Empty, "Harbour Hawks", "Hawks", "HAW", null, null, null)
        };
    }

    // 730 selected shots are offered as such, cut to 500 with a warning; the pages ticked in the
    // modal are the ones the PDF is asked for, saved where the file dialog points and then opened.
    [AvaloniaFact]
    public async Task The_pages_ticked_are_what_the_pdf_is_saved_with()
    {
        // Gets the title, arguments and path of each SaveToPdf call, in call order.
        var saved = new List<(string Title, MultigamePdfArgs Args, string Path)>();
        var openedLinks = new List<string>();
        // The file dialog answers "reports/" plus its first argument, so the expected opened link
        // shows that the dialog was offered "2024-25_Premier_Hawks_Pelberia Multigame Shot
        // Chart.pdf". The message box proxy answers null.
        var vm = new PrintMultigameViewModel(
            Make<IPdfGenerationService<MultigamePdfArgs>>((_, a) => { saved.Add(((string)a![0]!, (MultigamePdfArgs)a[1]!, (string)a[2]!)); return Task.FromResult(true); }),
            Make<ILinksNavigator>((_, a) => { openedLinks.Add((string)a![0]!); return true; }),
            Make<IAppFileDialogService>((m, a) => Task.FromResult("reports/" + (string)a![0]!)),
            Make<IMessageBoxService>(),
            new Selection());
        // 730 null entries: only their count is asserted on, as the checkbox label and the cut to
        // 500.
        var args = new MultigamePdfArgs { SelectedShotsData = Enumerable.Repeat<MGShotStatInfo>(null!, 730).ToArray() };
        // Runs before the view exists. The later check on args shows that the view model trims the
        // array it was handed from 730 to 500, while the checkbox still shows 730.
        await vm.OnNavigatedTo(args);
        var window = new Window { Width = 900, Height = 700 };
        window.Styles.Add(new FluentTheme());
        // Includes the program's ModalView.xaml by its avares URI, so the modal view's templates
        // resolve.
        window.Styles.Add(new StyleInclude(new Uri("avares://Pelberia/")) { Source = new Uri("avares://Pelberia/116_TelvaRiaControls/src/MessageBox/ModalView.xaml") });
        var view = new PrintMultigameView { DataContext = vm };
        window.Content = view;
        window.Show();
        // Lets bindings, templates and layout run before the visual tree is searched.
        Dispatcher.UIThread.RunJobs();

        // Keys the check boxes by their label text; ToDictionary throws if two boxes share a
        // label.
        var boxes = view.GetVisualDescendants().OfType<CheckBox>().ToDictionary(c => (string)c.Content!);
        Assert.Contains(view.GetVisualDescendants().OfType<TextBlock>(), t => t.IsEffectivelyVisible && t.Text == "Shot entries have been limited to 500");
        Assert.Equal(500, args.SelectedShotsData.Count());
        // With Players unticked and the zones and selected shots ticked, the flags saved below are
        // HeatMap | Zones16 | ShotsData, so HeatMap comes from a box left as it was.
        boxes["Players"].IsChecked = false;
        boxes["16 shooting zones"].IsChecked = true;
        boxes["Selected Shots (730)"].IsChecked = true;
        Dispatcher.UIThread.RunJobs();

        // Runs the Save button's command directly, then pumps the dispatcher so the async save
        // completes before saved is read.
        view.GetVisualDescendants().OfType<Button>().Single(b => (string?)b.Content == "Save").Command!.Execute(null);
        Dispatcher.UIThread.RunJobs();

        var pdf = saved.Single();
        Assert.Equal(MultigamePrintOption.HeatMap | MultigamePrintOption.Zones16 | MultigamePrintOption.ShotsData, pdf.Args.PrintOption);
        Assert.Equal("Pelberia Multigame Shot Chart", pdf.Title);
        // The link opened is the path the file dialog returned, so the PDF is opened where it was
        // saved.
        Assert.Equal(new[] { "reports/2024-25_Premier_Hawks_Pelberia Multigame Shot Chart.pdf" }, openedLinks);
    }
}

// The PDF services as the program's start builds them.
[Collection(nameof(TelvaRiaStart))]
public class PrintingStartTests
{
    // Once the start has made the app's container the locator, the PDF services still find the PDF
    // platform's factory (not the container's own registration asking the locator for itself).
    [AvaloniaFact]
    public void The_pdf_services_find_the_pdf_platforms_factory_in_the_programs_container()
    {
        // Kept so finally can restore it; the start makes the app's container the global locator,
        // and later tests would otherwise resolve through it.
        var locator = Splat.Locator.GetLocator();
        try
        {
            // The same chain the program's start runs: platform services, app services, then
            // InitBasketballApp. The assert below reads the container through AppContainer.Current
            // afterwards.
            Avalonia.AppBuilder.Configure<App>().RegisterAppPlatformServices().RegisterAppServices().InitBasketballApp();

            // The factory is checked by its type's name only.
            Assert.Equal("PdfFactory", AppContainer.Current.GetInstance<IPdfFactory>().GetType().Name);
            Assert.NotNull(AppContainer.Current.GetInstance<IPdfGenerationService<TagReportPdfArgs>>());
        }
        finally
        {
            Splat.Locator.SetLocator(locator);
        }
    }
}
