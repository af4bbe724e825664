/*
 * Drives two data services through fake providers. Answers builds an implementation of an
 * interface whose calls are looked up by method name. Each test wires a root IBaseballDataProvider
 * whose property getters hand back further fakes. The tests then check what the services build
 * from those canned answers.
 */
using System.Reflection;
using LanvaLix;
using LanvaLix.Sport;
using Pelberia.Baseball.Data.Provider;
using Pelberia.Baseball.Data.Service;
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.DataFilters;
using Player = Pelberia.Baseball.Model.Games.Player;

namespace Pelberia.Tests.BaseballApp;

public class PlayerHistoryTests
{
    // Answers the calls named in By; every other call reads null.
    public class Answers : DispatchProxy
    {
        /// <summary>
        /// Keyed by the runtime method name, so a property is reached as "get_Name" and every
        /// overload of one name shares one answer; the handler receives the raw argument array.
        /// </summary>
        public readonly Dictionary<string, Func<object?[], object?>> By = new();

        /// <summary>
        /// DispatchProxy.Create requires T to be an interface, and a later pair with the same name
        /// overwrites an earlier one.
        /// </summary>
        public static T Of<T>(params (string Method, Func<object?[], object?> Answer)[] answers) where T : class
        {
            var proxy = Create<T, Answers>();
            foreach (var (method, answer) in answers)
                ((Answers)(object)proxy).By[method] = answer;
            return proxy;
        }

        protected override object? Invoke(MethodInfo? targetMethod, object?[]? args)
            => By.TryGetValue(targetMethod!.Name, out var answer) ? answer(args!) : null;
    }

    // A player's history holds the seasons of the league whose year falls within each of the
    // player's roster stints, with the stint's team.
    [Fact]
    public async Task HistoryTakesTheSeasonsWithinTheRosterStints()
    {
        var league = new MonikerRef { Id = "L1", Name = "League" };
        // One stint runs from 2021-03-01 to 2022-10-01, on team t1 in league L1.
        var rosters = Answers.Of<IRosterDataProvider>(("GetPlayerTeamHistory", _ => Task.FromResult<IEnumerable<BaseballTeamRoster>>(new[]
        {
            new BaseballTeamRoster
            {
                Player = new BaseballPlayer { Id = "p1" }, Team = new TeamRef { Id = "t1" }, League = league,
                StartDate = new DateTime(2021, 3, 1), EndDate = new DateTime(2022, 10, 1)
            }
        })));
        // Four seasons of L1 are named 2020 to 2023, with Iids 1 to 4; by the stint dates only
        // 2021 and 2022 fall inside.
        var seasons = Answers.Of<ISeasonDataProvider>(("GetByLeagues", _ => Task.FromResult<IEnumerable<Season>>(
            new[] { "2020", "2021", "2022", "2023" }.Select((name, i) => new Season { Id = "s" + name, Iid = (uint)i + 1, Name = name, League = league }).ToArray())));
        var teams = Answers.Of<ITeamDataProvider>(("GetById", _ => Task.FromResult<IEnumerable<Team>>(new[] { new Team { Id = "t1", Name = "Tigers" } })));
        // The service reaches the sub-providers only through these getters.
        var provider = Answers.Of<IBaseballDataProvider>(("get_Rosters", _ => rosters), ("get_Seasons", _ => seasons), ("get_Teams", _ => teams));

        var player = new Player(new EntityId("p1"), new EntityId("sport"));
        await new SynergyHistoricalDataService(provider).LoadPlayerHistory(player, PlayerFilterType.Batter, DataSourceType.Teams, default);

        // Names are sorted so the check does not depend on the order in which the service adds
        // seasons.
        Assert.Equal(new[] { "2021", "2022" }, player.History.Seasons.Select(s => s.Season.Name).OrderBy(n => n));
        Assert.All(player.History.Seasons, s => Assert.Equal("t1", s.Team.Id.Id));
    }

    // Baseball and softball leagues are asked for one after the other, and each sport gets its own.
    [Fact]
    public async Task EachSportGetsItsOwnLeagues()
    {
        // The league's id and name embed the first argument passed to GetBySport, so two calls
        // with different arguments yield different names.
        var leagues = Answers.Of<ILeagueDataProvider>(("GetBySport", args => Task.FromResult<IEnumerable<League>>(
            new[] { new League { Id = "L" + args[0], Name = "League of " + args[0] } })));
        // The second constructor argument is null, so GetLeagues must work without it.
        var service = new PelberiaSportDataService(Answers.Of<IBaseballDataProvider>(("get_Leagues", _ => leagues)), null!);

        var baseball = await service.GetLeagues(true);
        var softball = await service.GetLeagues(false);

        Assert.NotEqual(baseball.Single().Name, softball.Single().Name);
    }
}
