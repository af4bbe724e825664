using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.Games;
using Pelberia.Tests.Baseball;

namespace Pelberia.Tests.BaseballApp;

// Resetting all filters keeps a copy of the filter to go back to, and a duplicated chart gets a
// copy of its chart's filter: the copy has the same choices and is a filter of its own.
public class DataFilterDuplicateTests
{
    private static IDbConstantsService DbConstants() => FakeOf.Create<IDbConstantsService>(
        new[] { "AmericanLeagueEast", "AmericanLeagueCentral", "AmericanLeagueWest", "NationalLeagueEast", "NationalLeagueCentral", "NationalLeagueWest", "NpbCnt", "NpbPac" }
            .Select((name, i) => (name, (object?)new Division(new EntityId($"64e7000000000000000001{i:00}", (uint)i + 1), name, name, null!)))
            .ToArray());

    [Fact]
    public void A_duplicate_keeps_the_mode_and_the_main_player_and_changes_apart_from_the_original()
    {
        var sam = new EntityId("64e700000000000000000001", 1);
        var filter = new DataFilter(DbConstants()) { Mode = DataFilterMode.MultiGame };
        filter.MainPlayerFilter.PlayerType = PlayerFilterType.Batter;
        filter.MainPlayerFilter.PlayerId = sam;

        var copy = filter.Duplicate();

        Assert.NotSame(filter, copy);
        Assert.Equal(DataFilterMode.MultiGame, copy.Mode);
        Assert.Equal((PlayerFilterType.Batter, sam), (copy.MainPlayerFilter.PlayerType, copy.MainPlayerFilter.PlayerId));

        copy.MainPlayerFilter.PlayerType = PlayerFilterType.Pitcher;
        Assert.Equal(PlayerFilterType.Batter, filter.MainPlayerFilter.PlayerType);
    }
}
