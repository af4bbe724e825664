using System.Reflection;
using Pelberia.Api.Commands.Sport;
using Pelberia.Client;
using Pelberia.Data.OfflineSupport;
using LanvaLix;
using LanvaLix.Sport;

namespace Pelberia.Tests.Baseball;

public class DuplicateGamesTests
{
    static readonly DateTime Start = new(2026, 5, 1, 18, 0, 0, DateTimeKind.Utc);

    static Game G(string id, DateTime utc, string team) => new() { Id = id, Utc = utc, Owner = new OwnerRef { Team = new DocumentRef(team) } };

    // The games the search serves around the game's start: itself, a true duplicate, one of
    // another owner team and one at another time.
    public class GamesSearch : DispatchProxy
    {
        public static readonly Game[] Found = [G("g1", Start, "t1"), G("g2", Start, "t1"), G("g3", Start, "t2"), G("g4", Start.AddHours(3), "t1")];

        protected override object? Invoke(MethodInfo? method, object?[]? args)
            => Task.FromResult(new PagedResponse<Game>(Found.ToList(), Found.Length));
    }

    // A duplicate is another game with the same start and the same owner team.
    [Fact]
    public async Task OnlyOtherGamesOfTheSameStartAndOwnerTeamAreDuplicates()
    {
        var games = DispatchProxy.Create<IGamesCommands, GamesSearch>();
        var client = FakeOf.Create<ISynergyClient>(("Sport.Games", games));
        var type = typeof(IdFactory).Assembly.GetType("Pelberia.Baseball.Data.Provider.Web.WebGamesDataProvider")!;
        var provider = Activator.CreateInstance(type, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public, null, [client, null], null)!;

        var found = await (Task<IEnumerable<Game>>)type.GetMethod("SearchForDuplicateGames")!.Invoke(provider, [GamesSearch.Found[0], CancellationToken.None])!;

        Assert.Equal(["g2"], found.Select(g => g.Id));
    }
}
