/*
 * Runs the single-game, multi-game and multi-practice CSV exporters against hand-built fakes, then
 * checks the files they write. The fakes are event services that answer lookups by id, and a
 * DispatchProxy that completes every notification call. Each export test writes a CSV under a
 * fresh temp name, reads it back with CsvHelper as dynamic rows and compares chosen columns. The
 * single-game test builds the game's events before exporting. The multi tests load fake visible
 * pitches into a ZoneSprayChart, which a faked multi-visualization view hands to the exporter.
 */
using System.Globalization;
using System.Reflection;
using CsvHelper;
using Pelberia.Baseball.Core.Export;
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Data.DataExport;
using Pelberia.Baseball.Data.Service;
using Pelberia.Baseball.DataBuilders;
using Pelberia.Baseball.DataContracts;
using Pelberia.Baseball.Core.UIModel;
using Pelberia.Baseball.Core.ViewModels.MultiGame;
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.DataPanel;
using Pelberia.Baseball.Model.Games;
using Master = Pelberia.Baseball.Resources.Core.Master;
using Pelberia.Common.Services;
using Pelberia.Controls.Wrappers;
using DbPitch = Pelberia.Baseball.DataContracts.Source.Pitch;
using Defense = Pelberia.Baseball.DataContracts.Source.Defense;
using DefensiveLineup = Pelberia.Baseball.DataContracts.Source.DefensiveLineup;
using EventType = global::LanvaLix.Baseball.Consolidated.Source.EventType;
using LineupEntry = Pelberia.Baseball.DataContracts.Source.LineupEntry;
using Position = global::LanvaLix.Baseball.Consolidated.Source.Position;
using Runners = Pelberia.Baseball.DataContracts.Source.Runners;
using StoredPitchResult = global::LanvaLix.Baseball.Consolidated.Source.PitchResult;

namespace Pelberia.Tests.Baseball;

public class SingleGameCsvExportTests
{
    /// <summary>
    /// Both entries are shared by every built pitch event, so all three pitches fall in one plate
    /// appearance between the same batter and pitcher.
    /// </summary>
    private static readonly LineupEntry Pitcher = new() { Id = "p1", NameLast = "Pitcher", Position = Position.Pitcher, GamePlayerRef = new DocumentRef { Id = "gp1" } };
    private static readonly LineupEntry Batter = new() { Id = "b1", NameLast = "First", BattingOrder = 1, Position = Position.Catcher, GamePlayerRef = new DocumentRef { Id = "gb1" } };

    /// <summary>
    /// The number sets both the Id and EventNumInGame, so PitchEvent(2) has Id "e2" and event
    /// number 2. The fake events service later parses that number back out of the id.
    /// </summary>
    private static BatballEventEntity PitchEvent(int eventNum) => new()
    {
        Id = $"e{eventNum}", EventType = EventType.Pitch, EventId = "ab1", Inning = 1, InningTop = true,
        EventNumInGame = eventNum, InningHalfPlateAppearanceNumber = 1, Batter = Batter,
        Defense = new Defense { Lineup = new DefensiveLineup { Pitcher = Pitcher } }, Runners = new Runners(),
        Pitch = new DbPitch { PitchResult = StoredPitchResult.Ball },
    };

    // The stored events the export loads by id, as the events service gives them.
    private sealed class StoredEvents : IEventsDataService
    {
        /// <summary>
        /// Holds every id requested, in request order; the test sorts it before comparing, so only
        /// which ids were asked matters.
        /// </summary>
        public List<string> Asked { get; } = new();

        public Task<IEnumerable<global::LanvaLix.Baseball.Consolidated.BaseballEventEntity>> GetById(IEnumerable<string> ids, CancellationToken cancellation = default)
        {
            Asked.AddRange(ids);
            // Given back out of order: the export puts them in the game's order.
            return Task.FromResult(ids.Reverse().Select(id => new global::LanvaLix.Baseball.Consolidated.BaseballEventEntity
            {
                // Both numbers come from the id after its first character: "e3"[1..] is "3",
                // giving 3. The pitchNumInPlateAppearance column thus shows each row's source
                // event once the rows are written.
                Id = id, EventType = EventType.Pitch, EventNumInGame = int.Parse(id[1..]), PitchNumInPlateAppearance = int.Parse(id[1..]),
                Game = new global::LanvaLix.Baseball.Consolidated.GameRef { Id = "g", Date = new DateTime(2024, 5, 1) },
            }));
        }
    }

    // Answers every call with a completed task (the notifications of the export).
    public class Answered : DispatchProxy
    {
        /// <summary>
        /// The return value depends only on the method's return type, so the proxy can stand in for
        /// any notification method. A non-generic Task gets a completed task. A Task&lt;T&gt; gets
        /// Task.FromResult&lt;T&gt;(null), built by reflection because T is known only at run time.
        /// </summary>
        protected override object? Invoke(MethodInfo? targetMethod, object?[]? args)
        {
            var type = targetMethod!.ReturnType;
            if (type == typeof(Task)) return Task.CompletedTask;
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Task<>))
                return typeof(Task).GetMethod(nameof(Task.FromResult))!.MakeGenericMethod(type.GetGenericArguments()[0]).Invoke(null, new object?[] { null });
            // Void methods get null. Other value types get their default instance, and reference
            // types get null.
            return type.IsValueType && type != typeof(void) ? Activator.CreateInstance(type) : null;
        }
    }

    // The single game export writes one row per pitch of the game, loaded by the pitches' ids and
    // written in the game's event order.
    [Fact]
    public async Task WritesOneRowPerPitchInEventOrder()
    {
        // The same game values are used again in the file name test: date 2024-05-01, away team
        // "Away", home team "Home", league "League".
        var league = new League(new EntityId("l", 1), "League", "L");
        var game = new Game(new EntityId("g", 1), new DateTime(2024, 5, 1), new Team(new EntityId("a", 1), "Away", "Away", "AW"),
            new Team(new EntityId("h", 1), "Home", "Home", "HO"), new Season(new EntityId("s", 1), "2024", league), new Competition(new EntityId("c", 1), "Season"));
        // The builder's return value is unused. The exporter is later given this game, and the ids
        // it requests are checked against these three entities' ids.
        new GameEventsBuilder(DataSourceType.Pelberia, game, null, new[] { PitchEvent(1), PitchEvent(2), PitchEvent(3) }).BuildEvents();

        var events = new StoredEvents();
        // The data service fake answers Events with StoredEvents. The Answered proxy makes each
        // notification call return a completed task, since awaiting a null Task would throw.
        var exporter = new SingleGameCsvExporter(FakeOf.Create<IWindowWrapper>(), FakeOf.Create<IDataService>(("Events", events)), game, false,
            new CsvExportHelper(), FakeOf.Create<IConfigurationProvider>(), DispatchProxy.Create<INotificationService, Answered>(), FakeOf.Create<ILocalizationService>());
        // A new GUID per run keeps tests that run at the same time from writing to the same file.
        var path = Path.Combine(Path.GetTempPath(), $"{Guid.NewGuid()}.csv");
        try
        {
            await exporter.ExportToCsvFile(path);

            Assert.Equal(new[] { "e1", "e2", "e3" }, events.Asked.OrderBy(i => i));
            // The reader is declared inside the try block, so it is disposed, and the file closed,
            // before the finally block deletes the file.
            using var csv = new CsvReader(new StreamReader(path), CultureInfo.InvariantCulture);
            // CsvHelper's dynamic records are keyed by header name, and their values are the
            // strings read from the file.
            var rows = csv.GetRecords<dynamic>().Cast<IDictionary<string, object>>().ToArray();
            // StoredEvents answered e3, e2, e1. Expecting 1, 2, 3 shows that the rows were put
            // back in event order.
            Assert.Equal(new[] { "1", "2", "3" }, rows.Select(r => r["pitchNumInPlateAppearance"].ToString()));
        }
        finally
        {
            File.Delete(path);
        }
    }

    // The export of a game that is no double header is named by its date, teams and league,
    // each joined by one underscore.
    [Fact]
    public void AGameThatIsNoDoubleHeaderIsExportedUnderItsDateTeamsAndLeague()
    {
        var league = new League(new EntityId("l", 1), "League", "L");
        var game = new Game(new EntityId("g", 1), new DateTime(2024, 5, 1), new Team(new EntityId("a", 1), "Away", "Away", "AW"),
            new Team(new EntityId("h", 1), "Home", "Home", "HO"), new Season(new EntityId("s", 1), "2024", league), new Competition(new EntityId("c", 1), "Season"));

        // No export runs here, so the data service fake needs no events member; FileName comes
        // from the game alone.
        var exporter = new SingleGameCsvExporter(FakeOf.Create<IWindowWrapper>(), FakeOf.Create<IDataService>(), game, false,
            new CsvExportHelper(), FakeOf.Create<IConfigurationProvider>(), DispatchProxy.Create<INotificationService, Answered>(), FakeOf.Create<ILocalizationService>());

        // The expected name joins the date in yyyy-MM-dd form, the away team, the localized
        // Master.At resource, the home team and the league name, separated by underscores.
        Assert.Equal($"2024-05-01_Away_{Master.At}_Home_League", exporter.FileName);
    }

    // The events of two games as the servers give them by id: each event's game reference names its date, league and teams.
    private sealed class GameEvents : IEventsDataService
    {
        /// <summary>
        /// Each id gets its own game, "g" plus the id. e1 is dated June 13 with Granite Bay away;
        /// any other id is June 6 with Riverton away.
        /// </summary>
        public Task<IEnumerable<global::LanvaLix.Baseball.Consolidated.BaseballEventEntity>> GetById(IEnumerable<string> ids, CancellationToken cancellation = default) =>
            Task.FromResult(ids.Select(id => new global::LanvaLix.Baseball.Consolidated.BaseballEventEntity
            {
                Id = id, EventType = EventType.Pitch, EventNumInGame = 1,
                Game = new global::LanvaLix.Baseball.Consolidated.GameRef
                {
                    // e1 is listed first in the chart but is the later game. Expecting the June 6
                    // row first shows that rows follow game date, not chart order.
                    Id = "g" + id, Date = new DateTime(2025, 6, id == "e1" ? 13 : 6),
                    League = new global::LanvaLix.Baseball.Consolidated.LeagueRef { Id = "l", Name = "College" },
                    AwayTeam = new global::LanvaLix.Baseball.Consolidated.TeamRef { Id = "a", Name = id == "e1" ? "Granite Bay" : "Riverton" },
                    HomeTeam = new global::LanvaLix.Baseball.Consolidated.TeamRef { Id = "h", Name = "Northfield" },
                },
            }));
    }

    // The multi-game export writes the chart's pitches with their game's date, league and teams, game by game.
    [Fact]
    public async Task MultiGameRowsNameTheirGamesDateLeagueAndTeamsInGameOrder()
    {
        // The chart is built from this multi-game filter over server data; the player's id and
        // name are set between BeginEdit and the chart's creation.
        var filter = DataFilter.CreateNew(DataFilterTests.DbConstants(), DataSourceType.Server, DataFilterMode.MultiGame);
        filter.MainPlayerFilter.BeginEdit();
        (filter.MainPlayerFilter.PlayerId, filter.MainPlayerFilter.Name) = (new EntityId("p", 9), "Cole Walsh");
        var chart = new ZoneSprayChart(null!, filter, default, DataPanelReports.Count, true, true);
        // Each fake pitch is visible and carries event id e1 or e2; these are the ids the export
        // requests from GameEvents.
        chart.AllPitches.AddRange(new[] { "e1", "e2" }.Select(id => FakeOf.Create<IAtBatEventEx>(("IsVisible", true), ("AtBatEvent.Id", new EntityId(id)))));
        // The exporter reaches everything through this view: the data service with GameEvents as
        // its Events member, the CSV helper, the notification proxy and the chart as Model.
        var view = FakeOf.Create<IMultiVisualizationViewModel>(("DataService", FakeOf.Create<IDataService>(("Events", new GameEvents()))),
            ("CsvExportHelper", new CsvExportHelper()), ("NotificationService", DispatchProxy.Create<INotificationService, Answered>()), ("Model", chart));
        var exporter = new MultiGameCsvExporter(FakeOf.Create<IWindowWrapper>(), view, MultiGameCsvExportType.Events);
        var path = Path.Combine(Path.GetTempPath(), $"{Guid.NewGuid()}.csv");
        try
        {
            await exporter.ExportToCsvFile(path);

            using var csv = new CsvReader(new StreamReader(path), CultureInfo.InvariantCulture);
            var rows = csv.GetRecords<dynamic>().Cast<IDictionary<string, object>>().ToArray();
            // gameDate is written as yyyy-MM-dd, and each row names its own game's league and
            // teams.
            Assert.Equal(new[] { "2025-06-06 College Riverton Northfield", "2025-06-13 College Granite Bay Northfield" },
                rows.Select(r => $"{r["gameDate"]} {r["leagueName"]} {r["awayTeam"]} {r["homeTeam"]}"));
        }
        finally
        {
            File.Delete(path);
        }
    }

    // The practice events as the servers give them by id: each event carries its practice session.
    private sealed class PracticeEvents : IPracticeSessionEventsDataService
    {
        public Task<IEnumerable<global::LanvaLix.Baseball.Practice.PracticeEventEntity>> GetById(IEnumerable<string> ids, CancellationToken cancellation = default) =>
            Task.FromResult(ids.Select(id => new global::LanvaLix.Baseball.Practice.PracticeEventEntity
            {
                Id = id, EventType = EventType.Pitch, EventNumInGame = 1,
                Session = new global::LanvaLix.Baseball.Practice.PracticeSession
                {
                    // e1's session is March 12 and any other id's is March 10. Each id gets its
                    // own session, a bullpen with the same team on both sides.
                    Id = "s" + id, Type = global::LanvaLix.Baseball.Practice.PracticeSessionType.Bullpen, Date = new DateTime(2025, 3, id == "e1" ? 12 : 10),
                    League = new global::LanvaLix.MonikerRef { Id = "l", Name = "College" },
                    AwayTeam = new global::LanvaLix.Sport.TeamRef { Id = "n", Name = "Northfield" }, HomeTeam = new global::LanvaLix.Sport.TeamRef { Id = "n", Name = "Northfield" },
                },
            }));
    }

    // The multi-practice export writes the chart's pitches with their session's date, type, league and teams, session by session.
    [Fact]
    public async Task MultiPracticeRowsNameTheirSessionsDateTypeLeagueAndTeams()
    {
        // In practice mode, the data service fake configures only PracticeSessionEvents, so rows
        // can come only from practice events.
        var filter = DataFilter.CreateNew(DataFilterTests.DbConstants(), DataSourceType.Server, DataFilterMode.MultiPractice);
        filter.MainPlayerFilter.BeginEdit();
        (filter.MainPlayerFilter.PlayerId, filter.MainPlayerFilter.Name) = (new EntityId("p", 9), "Cole Walsh");
        var chart = new ZoneSprayChart(null!, filter, default, DataPanelReports.Count, true, true);
        chart.AllPitches.AddRange(new[] { "e1", "e2" }.Select(id => FakeOf.Create<IAtBatEventEx>(("IsVisible", true), ("AtBatEvent.Id", new EntityId(id)))));
        var view = FakeOf.Create<IMultiVisualizationViewModel>(("DataService", FakeOf.Create<IDataService>(("PracticeSessionEvents", new PracticeEvents()))),
            ("CsvExportHelper", new CsvExportHelper()), ("NotificationService", DispatchProxy.Create<INotificationService, Answered>()), ("Model", chart));
        var exporter = new MultiGameCsvExporter(FakeOf.Create<IWindowWrapper>(), view, MultiGameCsvExportType.Events);
        var path = Path.Combine(Path.GetTempPath(), $"{Guid.NewGuid()}.csv");
        try
        {
            await exporter.ExportToCsvFile(path);

            using var csv = new CsvReader(new StreamReader(path), CultureInfo.InvariantCulture);
            var rows = csv.GetRecords<dynamic>().Cast<IDictionary<string, object>>().ToArray();
            // practiceType is written as the session type's enum name, and the March 10 session
            // comes first although e1 is listed first.
            Assert.Equal(new[] { "2025-03-10 Bullpen College Northfield Northfield", "2025-03-12 Bullpen College Northfield Northfield" },
                rows.Select(r => $"{r["practiceDate"]} {r["practiceType"]} {r["leagueName"]} {r["awayTeam"]} {r["homeTeam"]}"));
        }
        finally
        {
            File.Delete(path);
        }
    }
}
