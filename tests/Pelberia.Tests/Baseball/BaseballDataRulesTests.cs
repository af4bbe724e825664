using System.Text;
using Pelberia.Baseball.Data;
using Pelberia.Baseball.DataContracts.Baseball.Practice;
using Pelberia.Baseball.Model.Games;
using Pelberia.Data.Web;
using LanvaLix.Sport;
using LanvaLix.Sport.Baseball;
using PitchExecution = LanvaLix.Baseball.Consolidated.Source.PitchExecution;

namespace Pelberia.Tests.Baseball;

// The rules the baseball data services and the offline layer rest on.
public class BaseballDataRulesTests
{
    // The game lists sort games into upcoming, in progress and logged by their status.
    [Fact]
    public void GameLogStatusFollowsTheGameStatus()
    {
        var final = new BaseballGame { Status = GameStatus.Final };
        var live = new BaseballGame { Status = GameStatus.InProgress };
        var scheduled = new BaseballGame { Status = GameStatus.PreGame };

        Assert.True(final.HasLogStatus(GameLogStatus.Logged));
        Assert.False(final.HasLogStatus(GameLogStatus.UpComing));
        Assert.True(live.HasLogStatus(GameLogStatus.InProgress));
        Assert.False(live.HasLogStatus(GameLogStatus.Logged));
        Assert.True(scheduled.HasLogStatus(GameLogStatus.UpComing));
    }

    // The practice CSV export writes the pitch execution only for a hit or missed target.
    [Fact]
    public void PracticeExportWritesPitchExecutionOnlyForSuccessOrMiss()
    {
        var hit = new PracticeEventEntity { Pitch = new PracticePitch { PitchExecution = PitchExecution.Success } };
        var unknown = new PracticeEventEntity { Pitch = new PracticePitch { PitchExecution = PitchExecution.Unknown } };

        Assert.Equal("Success", hit.PitchPitchExecution);
        Assert.Null(unknown.PitchPitchExecution);
        Assert.Null(new PracticeEventEntity().PitchPitchExecution);
    }

    // A refreshed sign-in is refused when the token carries a scope the configuration does not allow.
    [Fact]
    public void TokenScopesMustAllBeAllowed()
    {
        static string Token(string payload) =>
            "h." + Convert.ToBase64String(Encoding.UTF8.GetBytes(payload)).TrimEnd('=').Replace('+', '-').Replace('/', '_') + ".s";
        var validator = new AccessTokenScopeValidator();

        Assert.True(validator.AreTokenScopesAllowed(Token("{\"scope\":[\"openid\",\"api\"]}"), "openid profile api"));
        Assert.True(validator.AreTokenScopesAllowed(Token("{\"scope\":\"openid api\"}"), "openid api"));
        Assert.False(validator.AreTokenScopesAllowed(Token("{\"scope\":[\"openid\",\"admin\"]}"), "openid api"));
    }
}
