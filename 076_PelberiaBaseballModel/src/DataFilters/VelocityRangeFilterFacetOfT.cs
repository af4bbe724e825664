using Pelberia.Baseball.Model.MultiGame;

namespace Pelberia.Baseball.Model.DataFilters;

public class VelocityRangeFilterFacet<T> : RangeFilterFacet<double>
{
    private readonly bool _fixPrecision = true;

    internal VelocityRangeFilterFacet(RangeFilterFacetGroup<double> parent, double minimum, double maximum, bool fixPrecision = true) : base(parent, minimum, maximum)
    {
        _fixPrecision = fixPrecision;
    }

    public override bool IsFiltered(IMultiGameAtBatEvent item)
    {
        ModelContract.RequiresArgumentNotNull(item != null, nameof(item));

        // An empty facet hides nothing.
        if (IsEmpty) return false;

        if (_fixPrecision)
        {
            // if min and max are whole numbers, handle them a little differently than fractional values
            var value = ConvertToDecimal(Parent.SelectPitchValue(item));
            var min = ConvertToDecimal(Minimum);
            var max = ConvertToDecimal(Maximum);

            // Whole-number limits widen by just under half a unit on top, so 90 to 95 becomes 89.5
            // up to 95.49, but a pitch at 95.49 or faster is still hidden.
            if (min % 1 == 0 && max % 1 == 0)
            {
                // this is trickier. we don't want to increment to a different whole number
                min -= 0.5m;
                max += 0.49m;
            }
            else
            {
                // Fractional limits widen by different amounts below and above.
                min -= 0.310686m;
                max += 0.3044719m;
            }

            // The range is half-open: a pitch is hidden when below min or at or above max.
            return !(value >= min) || !(value < max);
        }

        var value1 = Parent.SelectPitchValue(item);
        var min1 = Minimum;
        var max1 = Maximum;

        return !(value1 >= min1) || !(value1 < max1);
    }
}
