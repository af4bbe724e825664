/*
 * Checks how practice sessions and stored game events become multi-game objects, how the sign-in
 * scope check answers for each role, how report columns map to service statistics, how the
 * multi-practice load handles unusable report results, and how plate-appearance stats count a home
 * run. Nonpublic builders, services and helpers are looked up by full type name in the assembly
 * that holds EntityId and called through reflection. Interfaces are faked with FakeOf.Create,
 * which takes pairs of a member path (dotted for nested members) and the value that member
 * returns.
 */
using System.Reflection;
using LanvaLix.Baseball;
using Pelberia.Baseball.Data;
using LanvaLix.Baseball.Consolidated.Source;
using Pelberia.Baseball.DataContracts;
using Pelberia.Baseball.DataContracts.Source;
using Pelberia.Baseball.Model.DataPanel;
using Pelberia.Baseball.DataContracts.Baseball;
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.MultiGame;
using BatterInfo = Pelberia.Baseball.DataContracts.Source.BatterInfo;
using Contact = Pelberia.Baseball.DataContracts.Source.Contact;
using DbBuntType = LanvaLix.Baseball.BuntType;
using DbFieldZone = LanvaLix.Baseball.Consolidated.Source.FieldZone;
using DbPitch = Pelberia.Baseball.DataContracts.Source.Pitch;
using DbSwingType = LanvaLix.Baseball.SwingType;
using EventType = LanvaLix.Baseball.Consolidated.Source.EventType;
using FieldZone = Pelberia.Baseball.Model.Games.FieldZone;
using GameRef = Pelberia.Baseball.DataContracts.GameRef;
using LeagueRef = Pelberia.Baseball.DataContracts.LeagueRef;
using GameTeamRef = Pelberia.Baseball.DataContracts.TeamRef;
using BuntType = Pelberia.Baseball.Model.Games.BuntType;
using SwingType = Pelberia.Baseball.Model.Games.SwingType;
using LineupEntry = Pelberia.Baseball.DataContracts.Source.LineupEntry;
using Runners = Pelberia.Baseball.DataContracts.Source.Runners;
using Defense = Pelberia.Baseball.DataContracts.Source.Defense;
using DefensiveLineup = Pelberia.Baseball.DataContracts.Source.DefensiveLineup;
using DbSession = Pelberia.Baseball.DataContracts.Baseball.Practice.PracticeSession;
using DbSessionType = LanvaLix.Baseball.Practice.PracticeSessionType;
using MonikerRef = Pelberia.Baseball.DataContracts.MonikerRef;
using PracticeSessionType = Pelberia.Baseball.Model.Practice.PracticeSessionType;
using TeamRef = Pelberia.Baseball.DataContracts.Sport.TeamRef;

namespace Pelberia.Tests.Baseball;

// The rules of the multi-game model and the sign-in that the baseball app rests on.
public class MultiGameModelTests
{
    /// <summary>
    /// Every reflective lookup starts from this assembly. If a looked-up type or method is renamed,
    /// GetType or GetMethod returns null and the null-forgiving access right after it throws a
    /// NullReferenceException, so the test fails there rather than at an assertion.
    /// </summary>
    private static readonly Assembly Library = typeof(EntityId).Assembly;

    /// <summary>
    /// Builds a practice session of the given type through the nonpublic static
    /// BuildPracticeSession, passing null as its second argument. Every session gets the same ids,
    /// date and a 3–5 line score, so type is the only thing that differs between calls. A null code
    /// array becomes an empty one.
    /// </summary>
    private static IMultiGameGame Build(DbSessionType type, string[]? awayPitchCom = null, string[]? homePitchCom = null) => (IMultiGameGame)
        Library.GetType("Pelberia.Baseball.Data.MultiSessionBuilder")!.GetMethod("BuildPracticeSession", BindingFlags.Static | BindingFlags.NonPublic)!
            .Invoke(null, [new DbSession
            {
                Id = "s1", Type = type, Date = new DateTime(2024, 5, 1), League = new MonikerRef { Id = "l1", Name = "League" },
                Season = new BasicMonikerRef { Id = "y1", Name = "2024" }, AwayTeam = new TeamRef { Id = "a1", Name = "Away" },
                HomeTeam = new TeamRef { Id = "h1", Name = "Home" }, Labels = [], LineScore = new LineScore { Runs = new LineScoreItem { Away = 3, Home = 5 } },
                PitchComAwayTeam = awayPitchCom ?? [], PitchComHomeTeam = homePitchCom ?? [],
            }, null])!;

    // A practice session joins the multi-game view under the model's session type of the same name,
    // and only a simulated game carries the runs of its line score.
    [Fact]
    public void PracticeSessionKeepsItsTypeAndOnlyASimGameItsScore()
    {
        // Both sessions carry the same 3–5 line score, so any difference in Score below can only
        // come from the session type.
        var simGame = Build(DbSessionType.SimGame);
        var velocity = Build(DbSessionType.PitchVelocity);

        Assert.Equal(PracticeSessionType.SimGame, simGame.SessionType);
        // The simulated game keeps Away 3 and Home 5 from its LineScore.Runs.
        Assert.Equal((3, 5), (simGame.Score.Away, simGame.Score.Home));
        Assert.Equal(PracticeSessionType.PitchVelocity, velocity.SessionType);
        // The velocity session was given the same 3–5 line score but reports 0–0, so the runs are
        // dropped for any type other than SimGame.
        Assert.Equal((0, 0), (velocity.Score.Away, velocity.Score.Home));
    }

    // Each team of a practice session keeps its own PitchCom codes.
    [Fact]
    public void PracticeSessionKeepsEachTeamsPitchCom()
    {
        // Distinct single values for each side make a swap of away and home visible in the
        // assertions.
        var session = Build(DbSessionType.SimGame, ["away"], ["home"]);

        Assert.Equal(["away"], session.PitchComAwayTeam);
        Assert.Equal(["home"], session.PitchComHomeTeam);
    }

    // A practice session's ball in play lands on the multi-practice spray chart at its at-bat's landing point.
    [Fact]
    public void PracticeBallInPlayLandsOnTheSprayChart()
    {
        // A pitch hit into play whose at-bat belongs to a batting-practice session and landed at
        // (0.3, 0.6). The session type is reached through the nested AtBat.InningHalf.Inning.Game
        // path.
        var ball = FakeOf.Create<IMultiGameAtBatEvent>(("AtBatEventType", AtBatEventType.Pitch), ("Result", Pelberia.Baseball.Model.Games.PitchResult.HitIntoPlay),
            ("AtBat.InningHalf.Inning.Game.SessionType", PracticeSessionType.BattingPractice), ("AtBat.HitFallPositionX", 0.3), ("AtBat.HitFallPositionY", 0.6));

        // The wrapper reads its landing point from the event's at-bat.
        var eventEx = Pelberia.Baseball.Core.UIModel.MultiPracticeAtBatEventEx.Create(ball);

        Assert.True(eventEx.HasHitFallPosition);
        // The point's X and Y are the at-bat's HitFallPositionX and HitFallPositionY unchanged.
        Assert.Equal(new Avalonia.Point(0.3, 0.6), eventEx.HitFallPosition);
    }

    // Sign-in refuses a customer, limited or full user who lacks the client's required scope.
    [Fact]
    public void SignInNeedsTheRequiredScopeForCustomerRoles()
    {
        // The scope check is a nonpublic static method that takes only the user and returns a
        // bool.
        var validate = Library.GetType("Pelberia.Baseball.Model.Games.Extensions")!.GetMethod("ValidateUserScopes", BindingFlags.Static | BindingFlags.NonPublic)!;
        // Builds a user with the given role and adds each given scope to the user's Scopes
        // collection. With no scopes, the collection stays as the constructor leaves it.
        User NewUser(UserRole role, params string[] scopes)
        {
            var user = new User(new EntityId("u", 1), "user", EntityId.Empty) { Role = role };
            foreach (var s in scopes) user.Scopes.Add(s);
            return user;
        }

        // An external customer with no scopes is refused.
        Assert.False((bool)validate.Invoke(null, [NewUser(UserRole.ExternalCustomer)])!);
        // The same role passes once the user holds the Baseball_Client_Site scope.
        Assert.True((bool)validate.Invoke(null, [NewUser(UserRole.ExternalCustomer, "Baseball_Client_Site")])!);
        // An internal role passes with no scopes at all, so the scope requirement applies only to
        // the customer roles.
        Assert.True((bool)validate.Invoke(null, [NewUser(UserRole.InternalLogger)])!);
    }

    // A data panel cell asks the service for the statistic of its column: a group's out column is
    // its all-outs statistic, and the pitcher-ahead column is Ahead for a player's role.
    [Fact]
    public void ReportColumnsAskForTheStatisticOfTheSameMeaning()
    {
        // The plain ground-ball out column maps to the all-outs statistic, not to a statistic of
        // the same name.
        Assert.Equal(FieldingReportStatistic.GroundBallAllOut, FieldingReportColumn.GroundBallOut.ToFieldingReportStatistic());
        // The fielder's-choice out column keeps its own statistic, so the two out columns never
        // ask for the same figure.
        Assert.Equal(FieldingReportStatistic.GroundBallFCOut, FieldingReportColumn.GroundBallFCOut.ToFieldingReportStatistic());
        // The string argument is the player's role; for "pitcher" the pitcher-ahead column maps to
        // Ahead.
        Assert.Equal(PitchReportStatistic.Ahead, CountReportColumn.PitcherAhead.ToPitchReportStatistic("pitcher"));
        // A count column maps to the count statistic with the same balls and strikes, here 1–2 to
        // OneTwo.
        Assert.Equal(PitchReportStatistic.OneTwo, CountReportColumn.Count12.ToPitchReportStatistic("pitcher"));
        // The first-pitch stolen-base column maps to the 0–0 count statistic for a baserunner.
        Assert.Equal(BaseRunningStatistic.ZeroZeroSb, BaserunningReportColumn.FirstPitchSB.ToBaserunningReportStatistic("baserunner"));
    }

    // The multi-game view turns a game's stored events into pitches, reading the stored bunt, swing,
    // contact and zone values as the model's members of the same meaning.
    [Fact]
    public void StoredEventsBecomePitchesWithTheirSwingAndHitValues()
    {
        // One stored pitch event that ends its plate appearance, with a batter, pitcher, catcher
        // and game reference filled in. The builder can then form an at-bat around it, and the
        // bunt, swing and contact values are the ones under test.
        var dbEvent = new BatballEventEntity
        {
            Id = "e1", Datasource = Datasource.BaseballSimulatedGame, EventType = EventType.Pitch, EventId = "ab1", Inning = 1, InningTop = true,
            EventNumInGame = 1, InningHalfPlateAppearanceNumber = 1, Pitch = new DbPitch { LastInPlateAppearance = true },
            Batter = new LineupEntry { Id = "b1", BattingOrder = 1, GamePlayerRef = new DocumentRef { Id = "gb1" } }, Runners = new Runners(),
            Defense = new Defense { Lineup = new DefensiveLineup { Pitcher = new LineupEntry { Id = "p1", GamePlayerRef = new DocumentRef { Id = "gp1" } }, Catcher = new LineupEntry { Id = "c1", GamePlayerRef = new DocumentRef { Id = "gc1" } } } },
            Game = new GameRef
            {
                Id = "g1", Date = new DateTime(2024, 5, 1), League = new LeagueRef { Id = "l1", Name = "League" }, SeasonRef = new BasicMonikerRef { Id = "s1", Name = "2024" },
                AwayTeam = new GameTeamRef { Id = "a1", Name = "Away" }, HomeTeam = new GameTeamRef { Id = "h1", Name = "Home" },
            },
            BatterInfo = new BatterInfo { BuntType = DbBuntType.DragHit, SwingType = DbSwingType.Slap },
            Contact = new Contact { ContactImpact = HardSoft.VeryHard, FieldZone = DbFieldZone.OutfieldLeft, ContactType = Trajectory.LineDrive },
        };
        // TryToBuildVideoEvents is a nonpublic static method that takes the stored events and the
        // signed-in user.
        var build = Library.GetType("Pelberia.Baseball.Data.MultiGameBuilder")!.GetMethod("TryToBuildVideoEvents", BindingFlags.Static | BindingFlags.NonPublic)!;

        // A single-element array goes in, so exactly one video event should come out.
        var events = (IEnumerable<IReadOnlyAtBatVideoEvent>)build.Invoke(null, [new[] { dbEvent }, new User(new EntityId("u", 1), "user", EntityId.Empty)])!;

        // The one event must also be a pitch; Assert.Single fails if the builder produced none or
        // more than one.
        var pitch = Assert.IsAssignableFrom<IReadOnlyPitch>(Assert.Single(events));
        // Each stored enum value maps to the model member with the same name: DragHit to DragHit,
        // Slap to Slap, VeryHard impact to VeryHard quality, and OutfieldLeft to OutfieldLeft.
        Assert.Equal(BuntType.DragHit, pitch.BuntType);
        Assert.Equal(SwingType.Slap, pitch.SwingType);
        Assert.Equal(HitQuality.VeryHard, pitch.HitQuality);
        Assert.Equal(FieldZone.OutfieldLeft, pitch.FieldZone);
        // The stored contact trajectory ends up on the pitch's at-bat, not on the pitch itself.
        Assert.Equal(HitTrajectory.LineDrive, pitch.AtBat.HitTrajectory);
    }

    // The multi-practice load passes over a report result without an event or without its session,
    // as it does when it builds the sessions, rather than failing on it.
    [Fact]
    public async Task MultiPracticeLoadPassesOverEventsWithoutASession()
    {
        // The data provider returns no sessions and no workout groups for any request. LoggedIn
        // never emits, so nothing tied to sign-in runs while the service is built. The last
        // constructor argument is null.
        var service = Activator.CreateInstance(Library.GetType("Pelberia.Baseball.Data.Service.PelberiaPracticeSessionsDataService")!,
            FakeOf.Create<Pelberia.Baseball.Data.Provider.IBaseballDataProvider>(
                ("PracticeSessions.GetByIds", Task.FromResult(Enumerable.Empty<global::LanvaLix.Baseball.Practice.PracticeSession>())),
                ("TrainingWorkoutGroups.GetBySession", Task.FromResult(Enumerable.Empty<global::LanvaLix.Baseball.Practice.TrainingWorkoutGroup>()))),
            FakeOf.Create<Pelberia.Baseball.Data.Service.IAssetsDataServiceBase>(), FakeOf.Create<Pelberia.Baseball.Core.Services.IConfigurationProvider>(),
            FakeOf.Create<Pelberia.Baseball.App.IApplicationStateProvider>(("LoggedIn", System.Reactive.Linq.Observable.Never<User?>())), null)!;
        // The report dictionary's key type is reachable only by name, so the dictionary is built
        // with MakeGenericType.
        var groupType = Library.GetType("Pelberia.Baseball.Data.Service.GroupedFilterInfo")!;
        // Maps each filter group to a task of report results, matching the parameter type the load
        // method expects.
        var reports = (System.Collections.IDictionary)Activator.CreateInstance(typeof(Dictionary<,>).MakeGenericType(groupType,
            typeof(Task<IEnumerable<global::LanvaLix.Baseball.Consolidated.Reports.PracticeEventReportResult>>)))!;
        // The key is made through a nonpublic constructor: server data, no filters, false. Of the
        // two results, the first has no event. The second has an event whose session cannot be
        // found, because the provider returns no sessions.
        reports.Add(Activator.CreateInstance(groupType, BindingFlags.Instance | BindingFlags.NonPublic, null, [DataSourceType.Server, Array.Empty<Pelberia.Baseball.Model.DataFilters.DataFilter>(), false], null)!,
            Task.FromResult<IEnumerable<global::LanvaLix.Baseball.Consolidated.Reports.PracticeEventReportResult>>(
            [
                new() { Item = null },
                new() { Item = new global::LanvaLix.Baseball.Practice.PracticeEventEntity { Id = "e1" } },
            ]));

        // The load is a nonpublic instance method that takes the reports and a cancellation token.
        var load = (Task)service.GetType().GetMethod("GetMultiSessionDataFromEventReport", BindingFlags.Instance | BindingFlags.NonPublic)!
            .Invoke(service, [reports, CancellationToken.None])!;
        // If the load throws on either result, the exception surfaces here and the test fails.
        await load;

        // The task's result type is known only at run time, so Result is read through reflection.
        // It must be an empty collection: both results are skipped and no session is built.
        Assert.Empty((System.Collections.ICollection)load.GetType().GetProperty("Result")!.GetValue(load)!);
    }

    // The chart's stats (and their CSV export) count a home run as a hit once, not also as a double.
    [Fact]
    public void AHomeRunIsNoDoubleInThePlateAppearanceStats()
    {
        // Builds the last pitch of a plate appearance with the given at-bat result. The stats
        // count only pitches that end an at-bat.
        IMultiGameAtBatEvent Ended(AtBatResult result) => FakeOf.Create<IMultiGameAtBatEvent>(
            ("IsLastPitchInAtBat", true), ("AtBat.Result", result));
        // One home run, one double and one single.
        var plateAppearances = new[] { Ended(AtBatResult.HomeRun), Ended(AtBatResult.Double), Ended(AtBatResult.Single) };

        // Only the real double counts as a double, giving 1 rather than 2.
        Assert.Equal(1, Pelberia.Baseball.UIModel.PitchStats.PAStats.Double(plateAppearances));
        // All three are hits, and the home run is counted once, giving 3.
        Assert.Equal(3, Pelberia.Baseball.UIModel.PitchStats.PAStats.H(plateAppearances));
    }
}
