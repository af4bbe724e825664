/*
 * Represents a tilt range facet whose name shows both ends as hours and minutes, for example
 * 1:30-2:45. Setting the name has no effect, and values convert to decimal milliseconds.
 */
namespace Pelberia.Baseball.Model.DataFilters;

public sealed class TimeSpanTiltFacet : RangeFilterFacet<TimeSpan>
{
    internal TimeSpanTiltFacet(
        PitchTypeTiltFilterFacetGroup parent,
        TimeSpan minimum,
        TimeSpan maximum) : base(parent, minimum, maximum)
    {
    }

    public override string Name
    {
        get => $"{Minimum:h\\:mm}-{Maximum:h\\:mm}";
        set { }
    }

    protected override decimal ConvertToDecimal(TimeSpan value)
    {
        return Convert.ToDecimal(value.TotalMilliseconds);
    }
}
