/*
 * Range facet for times to the plate, labelled with the catcher pop time formatters and compared
 * in milliseconds.
 */
namespace Pelberia.Baseball.Model.DataFilters;

public class TimeSpanTimeToHomePlateFacet : RangeFilterFacet<TimeSpan> {
    internal TimeSpanTimeToHomePlateFacet(RangeFilterFacetGroup<TimeSpan> parent, TimeSpan minimum, TimeSpan maximum) : base(parent, minimum, maximum) { }

    public override string Name {
        get => string.Join(
            "-",
            [
                CatcherPopTimeFilter.FormatMin(Minimum),
                CatcherPopTimeFilter.FormatMax(Maximum)
            ]);
        // Setting the name has no effect.
        set { }
    }

    /// <summary>
    /// For example, 1.25 s converts to 1250.
    /// </summary>
    protected override decimal ConvertToDecimal(TimeSpan value) => Convert.ToDecimal(value.TotalMilliseconds);
}
