/*
 * Writes rosters into a temporary LiteDB file through PermanentStore, then builds the internal
 * LocalRostersDataProvider over that store by reflection. It checks which rosters GetByPlayer
 * returns, both by source, where the owner decides, and with no date, where the latest roster
 * wins. Each test creates and removes its own database file.
 */
using System.Reflection;
using Pelberia.Baseball.Data.Provider;
using Pelberia.Data.Local;
using Pelberia.Data.Local.LiteDb;
using Pelberia.Data.Local.Storage;
using Pelberia.Data.OfflineSupport;
using LanvaLix;
using LanvaLix.Sport;

namespace Pelberia.Tests.Baseball;

public class LocalRostersTests
{
    // Offline, a player's Official and MyTeam rosters are those without an owner, Opponent
    // rosters those with one.
    [Fact]
    public async Task RosterSourceIsReadFromTheOwner()
    {
        // A fresh GUID in the file name keeps each run's database apart.
        var path = Path.Combine(Path.GetTempPath(), $"offline-rosters-{Guid.NewGuid():N}.db");
        using var proxy = new LiteDbDatabaseProxy(path);
        try
        {
            var namer = new CollectionNamer();
            namer.RegisterName(typeof(BaseballTeamRoster), "Rosters");
            // Every database the store opens is backed by the one proxy, so the provider reads
            // what Refresh wrote.
            var store = new PermanentStore<BaseballTeamRoster>(() => new LocalDatabase(namer, _ => proxy));
            await store.Refresh(new[]
            {
                new BaseballTeamRoster { Id = "own", Player = new BaseballPlayer { Id = "p" } },
                new BaseballTeamRoster { Id = "opp", Player = new BaseballPlayer { Id = "p" }, Owner = new OwnerRef { Id = "u" } },
            });
            var type = typeof(IdFactory).Assembly.GetType("Pelberia.Baseball.Data.Provider.Local.LocalRostersDataProvider")!;
            // Only non-public constructors are searched, and the two trailing dependencies are
            // null.
            var provider = Activator.CreateInstance(type, BindingFlags.Instance | BindingFlags.NonPublic, null, [store, null, null], null)!;
            // The overload is picked by its parameter types, because GetByPlayer also has a form
            // that takes several player ids.
            var byPlayer = type.GetMethod("GetByPlayer", [typeof(string), typeof(Source?), typeof(CancellationToken)])!;
            async Task<string> Read(Source source)
                => Assert.Single(await (Task<IEnumerable<BaseballTeamRoster>>)byPlayer.Invoke(provider, ["p", source, CancellationToken.None])!).Id;

            Assert.Equal("own", await Read(Source.Official));
            Assert.Equal("own", await Read(Source.MyTeam));
            Assert.Equal("opp", await Read(Source.Opponent));
        }
        finally
        {
            // The proxy is disposed before the file is deleted, because the using declaration's
            // own disposal only runs after the finally block.
            proxy.Dispose();
            File.Delete(path);
        }
    }

    // Offline, players' rosters asked for with no date give each player's latest roster.
    [Fact]
    public async Task RostersOfPlayersWithNoDateAreTheLatest()
    {
        var path = Path.Combine(Path.GetTempPath(), $"offline-rosters-{Guid.NewGuid():N}.db");
        using var proxy = new LiteDbDatabaseProxy(path);
        try
        {
            var namer = new CollectionNamer();
            namer.RegisterName(typeof(BaseballTeamRoster), "Rosters");
            var store = new PermanentStore<BaseballTeamRoster>(() => new LocalDatabase(namer, _ => proxy));
            await store.Refresh(new[]
            {
                new BaseballTeamRoster { Id = "2025", Player = new BaseballPlayer { Id = "p" }, StartDate = new DateTime(2025, 3, 1), EndDate = new DateTime(2025, 10, 1) },
                new BaseballTeamRoster { Id = "2026", Player = new BaseballPlayer { Id = "p" }, StartDate = new DateTime(2026, 3, 1), EndDate = new DateTime(2026, 10, 1) },
            });
            var type = typeof(IdFactory).Assembly.GetType("Pelberia.Baseball.Data.Provider.Local.LocalRostersDataProvider")!;
            var provider = (IRosterDataProvider)Activator.CreateInstance(type, BindingFlags.Instance | BindingFlags.NonPublic, null, [store, null, null], null)!;

            // Both rosters belong to player p. With a null date, the roster with the later start
            // and end dates is the single one returned.
            Assert.Equal("2026", Assert.Single(await provider.GetByPlayer(new[] { "p" }, null)).Id);
        }
        finally
        {
            proxy.Dispose();
            File.Delete(path);
        }
    }
}
