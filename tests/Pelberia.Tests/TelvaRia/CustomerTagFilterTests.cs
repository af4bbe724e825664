using TelvaRia.Model.DataFilters;
using TelvaRia.Model.DataFilters.CustomerTag;
using TelvaRia.Model.DataFilters.Persistance.Tags;
using TelvaRia.Model.Reporting;

namespace Pelberia.Tests.TelvaRia;

// A customer tag filters the reports to the possessions the tag marks, on the user's team and,
// when chosen, only as tagged by the chosen users.
public class CustomerTagFilterTests
{
    private sealed class FilteringContext(uint userTeamIid, uint[] taggedByUsers) : IFilteringContext
    {
        public uint[] TaggedByUsers { get; } = taggedByUsers;
        public uint UserTeamIid { get; } = userTeamIid;
        public ExpressionGrouping Grouping => ExpressionGrouping.Default;
        public bool WithAdditionalStats => false;
    }

    [Fact]
    public void TagMatchesItsPossessionsOnTheTeamAndARestoredTagMatchesNone()
    {
        var tag = new CustomerTag(new CustomerTagDataState { Text = "Press break" });
        var converter = new CustomerTagExpressionConverter { Context = new FilteringContext(12, Array.Empty<uint>()) };

        // Restored from a saved state the tag has no possessions yet: possession 0 matches nothing.
        Assert.Equal("match(tags, team eq 12) and possession in [0]", (string)converter.GetExpression(tag));

        tag.UpdatePossessions(new uint[] { 7, 9 });
        converter.Context = new FilteringContext(12, new uint[] { 5 });

        Assert.Equal("match(tags, user in [5] and team eq 12) and possession in [7, 9]", (string)converter.GetExpression(tag));
    }
}
