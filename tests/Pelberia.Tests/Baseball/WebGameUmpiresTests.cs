using System.Reflection;
using Pelberia.Client;
using Pelberia.Data.OfflineSupport;
using LanvaLix;
using LanvaLix.Sport;

namespace Pelberia.Tests.Baseball;

public class WebGameUmpiresTests
{
    // The service answers a lookup of umpires by id with an error: the lookup fails with that
    // error instead of answering as if there were no such umpires.
    [Fact]
    public async Task ARefusedUmpireLookupFailsWithTheServiceError()
    {
        var refused = new PagedResponse<BaseballGameUmpire>(new List<BaseballGameUmpire>(), 0) { Failed = true }.WithErrors("Umpire lookup refused");
        var client = FakeOf.Create<ISynergyClient>(("Baseball.GameUmpires.Get", Task.FromResult(refused)));
        var type = typeof(IdFactory).Assembly.GetType("Pelberia.Baseball.Data.Provider.Web.WebGameUmpiresDataProvider")!;
        var provider = Activator.CreateInstance(type, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public, null, [client, null], null)!;

        var error = await Assert.ThrowsAnyAsync<Exception>(() => (Task<IEnumerable<BaseballGameUmpire>>)type.GetMethod("GetById")!.Invoke(provider, [new[] { "u1" }, CancellationToken.None])!);

        Assert.Contains("Umpire lookup refused", error.Message);
    }

    // The service answers one game's umpire request with an error: the lookup by game fails with
    // that error instead of leaving that game's umpires out.
    [Fact]
    public async Task ARefusedGameUmpiresRequestFailsWithTheServiceError()
    {
        var refused = new PagedResponse<BaseballGameUmpire>(new List<BaseballGameUmpire>(), 0) { Failed = true }.WithErrors("Game umpires refused");
        var client = FakeOf.Create<ISynergyClient>(("Baseball.GameUmpires.GetByGame", Task.FromResult(refused)));
        var type = typeof(IdFactory).Assembly.GetType("Pelberia.Baseball.Data.Provider.Web.WebGameUmpiresDataProvider")!;
        var provider = Activator.CreateInstance(type, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public, null, [client, null], null)!;

        var error = await Assert.ThrowsAnyAsync<Exception>(async () => (await (Task<IEnumerable<BaseballGameUmpire>>)type.GetMethod("GetByGame")!.Invoke(provider, [new[] { "g1" }, CancellationToken.None])!).ToList());

        Assert.Contains("Game umpires refused", error.Message);
    }
}
