using Pelberia.Controls;
using Pelberia.Controls.ViewModels;

namespace Pelberia.Tests.Controls;

// A grid column's filter: the values ticked take effect when the filter is applied; ticks made
// afterwards, not yet applied, leave the applied filter as it was.
public class PropertyFilterTests
{
    public sealed class Row
    {
        public string Team { get; init; } = "";
    }

    private sealed class NoOperatorOptions : IFilterOptionsProvider
    {
        public IFilterOperatorOptions Current => null!;
    }

    [Fact]
    public void TicksNotYetAppliedLeaveTheAppliedFilterAsItWas()
    {
        var rows = new[] { new Row { Team = "A" }, new Row { Team = "B" } };
        var filter = new SimplePropertyFilterViewModel(rows, nameof(Row.Team), new NoOperatorOptions());
        filter.AllValues.Single(v => Equals(v.Value, "A")).IsIncluded = true;
        filter.Apply();

        filter.AllValues.Single(v => Equals(v.Value, "B")).IsIncluded = true;

        Assert.Equal(new[] { "A" }, rows.Where(r => filter.Filter!(r)).Select(r => r.Team));
    }
}
