using System.Reflection;
using LanvaLix.Baseball;
using Pelberia.Baseball.Data;
using Pelberia.Baseball.DataContracts;
using Pelberia.Baseball.Model.DataPanel;
using Pelberia.Baseball.DataContracts.Baseball;
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.MultiGame;
using DbSession = Pelberia.Baseball.DataContracts.Baseball.Practice.PracticeSession;
using DbSessionType = LanvaLix.Baseball.Practice.PracticeSessionType;
using MonikerRef = Pelberia.Baseball.DataContracts.MonikerRef;
using PracticeSessionType = Pelberia.Baseball.Model.Practice.PracticeSessionType;
using TeamRef = Pelberia.Baseball.DataContracts.Sport.TeamRef;

namespace Pelberia.Tests.Baseball;

// The rules of the multi-game model and the sign-in that the baseball app rests on.
public class MultiGameModelTests
{
    private static readonly Assembly Library = typeof(EntityId).Assembly;

    private static IMultiGameGame Build(DbSessionType type) => (IMultiGameGame)
        Library.GetType("Pelberia.Baseball.Data.MultiSessionBuilder")!.GetMethod("BuildPracticeSession", BindingFlags.Static | BindingFlags.NonPublic)!
            .Invoke(null, [new DbSession
            {
                Id = "s1", Type = type, Date = new DateTime(2024, 5, 1), League = new MonikerRef { Id = "l1", Name = "League" },
                Season = new BasicMonikerRef { Id = "y1", Name = "2024" }, AwayTeam = new TeamRef { Id = "a1", Name = "Away" },
                HomeTeam = new TeamRef { Id = "h1", Name = "Home" }, Labels = [], LineScore = new LineScore { Runs = new LineScoreItem { Away = 3, Home = 5 } },
            }, null])!;

    // A practice session joins the multi-game view under the model's session type of the same name,
    // and only a simulated game carries the runs of its line score.
    [Fact]
    public void PracticeSessionKeepsItsTypeAndOnlyASimGameItsScore()
    {
        var simGame = Build(DbSessionType.SimGame);
        var velocity = Build(DbSessionType.PitchVelocity);

        Assert.Equal(PracticeSessionType.SimGame, simGame.SessionType);
        Assert.Equal((3, 5), (simGame.Score.Away, simGame.Score.Home));
        Assert.Equal(PracticeSessionType.PitchVelocity, velocity.SessionType);
        Assert.Equal((0, 0), (velocity.Score.Away, velocity.Score.Home));
    }

    // Sign-in refuses a customer, limited or full user who lacks the client's required scope.
    [Fact]
    public void SignInNeedsTheRequiredScopeForCustomerRoles()
    {
        var validate = Library.GetType("Pelberia.Baseball.Model.Games.Extensions")!.GetMethod("ValidateUserScopes", BindingFlags.Static | BindingFlags.NonPublic)!;
        User NewUser(UserRole role, params string[] scopes)
        {
            var user = new User(new EntityId("u", 1), "user", EntityId.Empty) { Role = role };
            foreach (var s in scopes) user.Scopes.Add(s);
            return user;
        }

        Assert.False((bool)validate.Invoke(null, [NewUser(UserRole.ExternalCustomer)])!);
        Assert.True((bool)validate.Invoke(null, [NewUser(UserRole.ExternalCustomer, "Baseball_Client_Site")])!);
        Assert.True((bool)validate.Invoke(null, [NewUser(UserRole.InternalLogger)])!);
    }

    // A data panel cell asks the service for the statistic of its column: a group's out column is
    // its all-outs statistic, and the pitcher-ahead column is Ahead for a player's role.
    [Fact]
    public void ReportColumnsAskForTheStatisticOfTheSameMeaning()
    {
        Assert.Equal(FieldingReportStatistic.GroundBallAllOut, FieldingReportColumn.GroundBallOut.ToFieldingReportStatistic());
        Assert.Equal(FieldingReportStatistic.GroundBallFCOut, FieldingReportColumn.GroundBallFCOut.ToFieldingReportStatistic());
        Assert.Equal(PitchReportStatistic.Ahead, CountReportColumn.PitcherAhead.ToPitchReportStatistic("pitcher"));
        Assert.Equal(PitchReportStatistic.OneTwo, CountReportColumn.Count12.ToPitchReportStatistic("pitcher"));
        Assert.Equal(BaseRunningStatistic.ZeroZeroSb, BaserunningReportColumn.FirstPitchSB.ToBaserunningReportStatistic("baserunner"));
    }
}
