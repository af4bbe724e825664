using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.Games;
using Pelberia.Tests.Baseball;

namespace Pelberia.Tests.BaseballViewModels;

// A data filter opened new by a screen asks for the pitches; the pickoff report switches it to the
// pickoffs alone, and leaving that report switches it back.
public class DataFilterEventTypesTests
{
    [Fact]
    public void The_pickoff_report_switches_a_new_filter_from_the_pitches_to_the_pickoffs_and_back()
    {
        var dbConstants = FakeOf.Create<IDbConstantsService>(
            new[] { "AmericanLeagueEast", "AmericanLeagueCentral", "AmericanLeagueWest", "NationalLeagueEast", "NationalLeagueCentral", "NationalLeagueWest", "NpbCnt", "NpbPac" }
                .Select((name, i) => (name, (object?)new Division(new EntityId($"64e7000000000000000001{i:00}", (uint)i + 1), name, name, null!)))
                .ToArray());
        var filter = DataFilter.CreateNew(dbConstants, DataSourceType.Practice, DataFilterMode.MultiGame);
        Assert.True(filter.IsNew);
        Assert.Equal(new[] { AtBatEventType.Pitch }, filter.EventTypesFilter.Selected);

        filter.SwitchSelectedEventTypes(true);
        Assert.True(filter.IsPickoffReportSelected);
        Assert.Equal(new[] { AtBatEventType.PickOff }, filter.EventTypesFilter.Selected);

        filter.SwitchSelectedEventTypes(false);
        Assert.Equal(new[] { AtBatEventType.Pitch }, filter.EventTypesFilter.Selected);
    }
}
