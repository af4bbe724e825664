/*
 * Checks how the min and max text-box helpers turn typed text into facet bounds, and what text
 * they show back. The facet used here has a parent range of 0 to 100.
 */
using Pelberia.Baseball.App.DataFilters;
using Pelberia.Baseball.Model;

namespace Pelberia.Tests.BaseballApp;

// The min and max boxes of the range data filters write what the user typed back to the facet
// through these helpers.
public class RangeTextBoxTests
{
    private sealed class ParentRange : IReadOnlyRange<int>
    {
        public int Minimum { get; init; }
        public int Maximum { get; init; }
    }

    private sealed class Facet : IChildRange<int>
    {
        public int Minimum { get; set; }
        public int Maximum { get; set; }
        /// <summary>
        /// The parent bounds 0..100 are the outer clamp for a typed minimum.
        /// </summary>
        public IReadOnlyRange<int> Parent { get; init; } = new ParentRange { Minimum = 0, Maximum = 100 };
    }

    [Fact]
    public void TypedMinimumIsClampedToTheFacetMaximumThenToTheParentMinimum()
    {
        var facet = new Facet { Minimum = 10, Maximum = 40 };
        var min = new MinIntTextBoxHelper();

        // 55 exceeds the facet's maximum of 40, so the minimum becomes 40 and the box shows "40".
        Assert.Equal("40", min.ApplyEditedText(facet, "55"));
        Assert.Equal(40, facet.Minimum);
        // -5 lies below the parent minimum of 0, so it becomes 0.
        Assert.Equal("0", min.ApplyEditedText(facet, "-5"));
        Assert.Equal(0, facet.Minimum);
    }

    [Fact]
    public void UnreadableTextShowsTheCurrentBoundAndLeavesTheFacet()
    {
        var facet = new Facet { Minimum = 10, Maximum = 40 };

        // "abc" does not parse, so the max helper shows the current maximum of 40 and writes
        // nothing.
        Assert.Equal("40", new MaxIntTextBoxHelper().ApplyEditedText(facet, "abc"));
        Assert.Equal((10, 40), (facet.Minimum, facet.Maximum));
    }
}
