using TelvaRia.Data.Services;
using TelvaRia.Data.Services.Facets.PlayTypes;
using TelvaRia.Model.DataFilters.Persistance;
using TelvaRia.Model.DataFilters.PlayTypes;

namespace Pelberia.Tests.TelvaRia;

// A play type filter shows the play catalogue one level a group, and a selection resolves to the
// most specific play types under the selected parents.
public class PlayTypeTreeTests
{
    [Fact]
    public async Task SelectedLevelsResolveToThePlayTypesUnderTheirParents()
    {
        var filter = new HandOffFilter();
        await new PlayTypeFacetsService(new PlayTypeValuesDataProvider(), FiltrationPlayType.HandOff).PopulateFilter(filter);

        var fromDribble = filter.FacetsGroups.ElementAt(0).Single(f => f.Model.Label == "From Dribble");
        var left = filter.FacetsGroups.ElementAt(1).Single(f => f.Model.Label == "Left");
        Assert.Equal(FiltrationPlayType.HandOffFromStationaryLeft, left.Model.GetPlayType(FiltrationPlayType.HandOffFromStationary));

        fromDribble.IsSelected = true;
        left.IsSelected = true;

        Assert.Equal(new[] { FiltrationPlayType.HandOffFromDribbleLeft }, filter.GetSelectedPlayTypes());
    }

    // A saved selection without the overall choice turns the overall choice off when it is loaded,
    // so the filter asks for the facets chosen in it.
    [Fact]
    public async Task LoadingASelectionWithoutOverallTurnsOverallOff()
    {
        var filter = new HandOffFilter();
        await new PlayTypeFacetsService(new PlayTypeValuesDataProvider(), FiltrationPlayType.HandOff).PopulateFilter(filter);
        filter.FacetsGroups.ElementAt(0).Single(f => f.Model.Label == "From Dribble").IsSelected = true;
        var saved = new DataFiltersSelectionState();
        filter.Save(saved);

        filter.IsOverallSelected = true;
        filter.Load(saved);

        Assert.False(filter.IsOverallSelected);
    }
}
