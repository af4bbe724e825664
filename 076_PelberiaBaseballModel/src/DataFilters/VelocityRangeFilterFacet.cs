/*
 * A velocity range facet that decides whether a pitch lies outside its bounds. In fixed-precision
 * mode the comparison uses decimals, and the bounds are widened in MPH or KPH so that displayed
 * whole values catch nearby readings.
 */
using Pelberia.Baseball.Model.MultiGame;

namespace Pelberia.Baseball.Model.DataFilters;
#pragma warning restore IDE0130 // Namespace does not match folder structure
public class VelocityRangeFilterFacet : RangeFilterFacet<double> {
    private readonly bool _fixPrecision;

    /// <summary>
    /// Gets or sets the current measure velocity.
    /// </summary>
    /// <value>The current measure velocity.</value>
    public MeasureVelocity CurrentMeasureVelocity { get; set; } = MeasureVelocity.MPH;

    internal VelocityRangeFilterFacet(RangeFilterFacetGroup<double> parent, double minimum, double maximum, bool fixPrecision = true)
      : base(parent, minimum, maximum)
        => _fixPrecision = fixPrecision;

    /// <summary>
    /// Returns true when the item should be filtered out; an empty facet filters nothing.
    /// </summary>
    public override bool IsFiltered(IMultiGameAtBatEvent item) {
        ModelContract.RequiresArgumentNotNull(item != null, nameof(item));
        if(IsEmpty) {
            return false;
        }

        if(_fixPrecision) {
            var itemValue = ConvertToDecimal(Parent.SelectPitchValue(item));
            var minimum = ConvertToDecimal(Minimum);
            var maximum = ConvertToDecimal(Maximum);
            if(CurrentMeasureVelocity == MeasureVelocity.MPH) {
                // With bounds 90-95 MPH, a pitch passes when 89.5 <= value < 95.49.
                minimum = minimum - 0.5m;
                maximum = maximum + 0.49m;
            }else if(CurrentMeasureVelocity == MeasureVelocity.KPH) {
                // In km/h the margins are half a km/h (in mph); other units get no widening.
                minimum = minimum - 0.310686m;
                maximum = maximum + 0.3044719m;
            }
            // The interval is half-open: a value equal to the widened maximum is filtered out.
            return !(itemValue >= minimum && itemValue < maximum);
        }

        // Without fixed precision, the raw double is tested against the unwidened half-open range
        // [Minimum, Maximum).
        var val = Parent.SelectPitchValue(item);
        var min = Minimum;
        var max = Maximum;

        return !(val >= min && val < max);
    }
}
#pragma warning restore IDE0130 // Namespace does not match folder structure
