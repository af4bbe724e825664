using System.Globalization;
using LanvaLix.Baseball.Consolidated;
using LanvaLix.Baseball.Consolidated.Source;
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Data.Provider;
using Pelberia.Baseball.Data.Service;
using Pelberia.Baseball.Model;
using static Pelberia.Tests.BaseballApp.PlayerHistoryTests;

namespace Pelberia.Tests.BaseballApp;

public class GamePickTests
{
    sealed class Games(IBaseballDataProvider provider) : GamesDataServiceBase(provider, null!, null!);

    // A game picked in the game chooser (its Schedule source) loads the game with the events its
    // team logged.
    [Fact]
    public async Task APickedGameLoadsItsLoggedEvents()
    {
        Datasource? asked = null;
        var events = Answers.Of<IGameEventDataProvider>(("GetByGame", a => { asked = (Datasource)a[1]!; return Task.FromResult<IEnumerable<BaseballEventEntity>>([]); }));
        var provider = Answers.Of<IBaseballDataProvider>(("get_GameEvents", _ => events),
            ("get_GamePlayers", _ => Answers.Of<IGamePlayerDataProvider>()), ("get_GameUmpires", _ => Answers.Of<IGameUmpireDataProvider>()));

        await Record.ExceptionAsync(() => new Games(provider).LoadGameWithDetails(false, "g1", DataSourceType.Schedule));

        Assert.Equal(Datasource.Pelberia, asked);
    }

    // The game list's date column reads the game's day of the week, month and day.
    [Fact]
    public void TheGameListShowsTheGamesDate()
    {
        var date = new UsaLocalizationService().GetCustomShortDate(new DateTime(2025, 6, 7));

        Assert.Equal($"{Pelberia.Baseball.Resources.Core.Master.DayOfWeekShortSat}, {CultureInfo.CurrentCulture.DateTimeFormat.GetAbbreviatedMonthName(6)} 7", date);
    }

    // A play's title in the video playlist (and a player's later shift) names its half inning by its number.
    [Fact]
    public void APlaysHalfInningReadsTopOrBottomAndItsNumber()
    {
        Assert.Equal("T3", new UsaLocalizationService().GetInningHalf(Pelberia.Baseball.Model.Games.InningHalfKind.Top, 3));
        Assert.Equal("B3", new UsaLocalizationService().GetInningHalf(Pelberia.Baseball.Model.Games.InningHalfKind.Bottom, 3));
    }
}
