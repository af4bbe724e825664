/*
 * A TimeSpan range facet that compares durations as decimal milliseconds and shows its bounds with
 * two decimals.
 */
using System;

namespace Pelberia.Baseball.Model.DataFilters;

internal sealed class TimeSpanRangeFilterFacet : RangeFilterFacet<TimeSpan> {
    internal TimeSpanRangeFilterFacet(RangeFilterFacetGroup<TimeSpan> parent, TimeSpan minimum, TimeSpan maximum)
      : base(parent, minimum, maximum) {
    }

    public override string Name {
        // The helper returns TotalSeconds, so bounds of 1.5 s and 2 s display as "1.50-2.00".
        get => $"{TimeSpanToMillisecondsConverter(Minimum):F2}" + "-" + $"{TimeSpanToMillisecondsConverter(Maximum):F2}";
        set {
        }
    }

    protected override decimal ConvertToDecimal(TimeSpan value) {
        // Comparison values are in milliseconds, so 1.5 s becomes 1500.
        return Convert.ToDecimal(value.TotalMilliseconds);
    }

    static double TimeSpanToMillisecondsConverter(TimeSpan value) {
        return value.TotalSeconds * 1000D / 1000;
    }
}
#pragma warning restore IDE0130 // Namespace does not match folder structure
