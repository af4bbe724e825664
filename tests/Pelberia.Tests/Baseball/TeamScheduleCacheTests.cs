using Pelberia.Baseball.Core.Services.Scouting;
using Pelberia.Baseball.Model.Games;

namespace Pelberia.Tests.Baseball;

public class TeamScheduleCacheTests
{
    // The first load of the user's schedule fails while the data service is unreachable: the next
    // request asks again and gets the schedule, and a request the caller cancels ends cancelled.
    [Fact]
    public async Task AFailedScheduleLoadIsAskedForAgain()
    {
        var cache = new TeamScheduleCache();
        IReadOnlyList<Game> schedule = new List<Game>();

        Assert.Empty(await cache.GetOrAddAsync("user", "team", "2026", _ => Task.FromException<IReadOnlyList<Game>>(new HttpRequestException("unreachable"))));
        Assert.Same(schedule, await cache.GetOrAddAsync("user", "team", "2026", _ => Task.FromResult(schedule)));
        await Assert.ThrowsAnyAsync<OperationCanceledException>(() => cache.GetOrAddAsync("user", "team", "2027", Task.FromCanceled<IReadOnlyList<Game>>, new CancellationToken(true)));
    }
}
