using System.Reflection;
using Pelberia.Api.Commands.Sport;
using Pelberia.Client;
using Pelberia.Data.OfflineSupport;
using LanvaLix;
using LanvaLix.Sport;

namespace Pelberia.Tests.Baseball;

public class WebPagingTests
{
    // Division teams served two a page out of five, by the offset asked for.
    public class TeamsPages : DispatchProxy
    {
        public static readonly Team[] All = Enumerable.Range(1, 5).Select(i => new Team { Id = $"t{i}" }).ToArray();

        protected override object? Invoke(MethodInfo? method, object?[]? args)
        {
            var skip = (int?)args![1] ?? 0;
            return Task.FromResult(new PagedResponse<Team>(All.Skip(skip).Take(2).ToList(), All.Length));
        }
    }

    // The division's teams come page after page, each asked from the number already read, until
    // the reported total is reached.
    [Fact]
    public async Task DivisionTeamsAreReadPageAfterPageUpToTheTotal()
    {
        var teams = DispatchProxy.Create<ITeamsCommands, TeamsPages>();
        var client = FakeOf.Create<ISynergyClient>(("Sport.Teams", teams));
        var type = typeof(IdFactory).Assembly.GetType("Pelberia.Baseball.Data.Provider.Web.WebTeamsDataProvider")!;
        var provider = Activator.CreateInstance(type, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public, null, [client, null], null)!;

        var read = await (Task<IEnumerable<Team>>)type.GetMethod("GetByDivision")!.Invoke(provider, ["d1", CancellationToken.None])!;

        Assert.Equal(TeamsPages.All.Select(t => t.Id), read.Select(t => t.Id));
    }

    // Records removed while paging: the second page comes back empty below the reported total,
    // and the reading ends with the teams already read.
    [Fact]
    public async Task AnEmptyPageBelowTheTotalEndsTheReading()
    {
        var client = FakeOf.Create<ISynergyClient>();
        using var stop = new CancellationTokenSource(TimeSpan.FromSeconds(5));

        var read = await client.GetAll(
            o => Task.FromResult(new PagedResponse<Team>(TeamsPages.All.Take(2).Skip(o.Skip).ToList(), TeamsPages.All.Length)),
            options: new GetAllOptions { MaxParallelCalls = 1 }, cancellation: stop.Token);

        Assert.Equal(new[] { "t1", "t2" }, read.Select(t => t.Id));
    }

    // A page that comes back empty while the reported total is still ahead ends the reading
    // instead of asking for the same offset again.
    [Fact]
    public async Task AnEmptyPageBeforeTheTotalEndsTheReading()
    {
        var type = typeof(IdFactory).Assembly.GetType("Pelberia.Data.Web.PagedResponseExtensions")!;
        var readAll = type.GetMethods(BindingFlags.Static | BindingFlags.Public)
            .Single(m => m.Name == "ReadAll" && m.GetGenericArguments().Length == 1)
            .MakeGenericMethod(typeof(Team));
        var asked = 0;
        Func<int, Task<PagedResponse<Team>>> pages = skip => ++asked > 5
            ? throw new InvalidOperationException("the same page was asked again and again")
            : Task.FromResult(skip == 0
                ? new PagedResponse<Team>(TeamsPages.All.Take(2).ToList(), 3)
                : new PagedResponse<Team>(new List<Team>(), 3));

        var read = await (Task<IEnumerable<Team>>)readAll.Invoke(null, ["reading teams", pages, null])!;

        Assert.Equal(["t1", "t2"], read.Select(t => t.Id));
    }
}
