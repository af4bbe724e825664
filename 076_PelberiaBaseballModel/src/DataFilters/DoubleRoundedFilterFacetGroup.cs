using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.MultiGame;

namespace Pelberia.Baseball.Model.DataFilters;

/// <summary>
/// Represents a filter facet that uses double values and supports rounding with configurable precision.
/// </summary>
/// <param name="parent">The parent filter to which this facet belongs.</param>
/// <param name="minimum">The minimum value of the filter facet.</param>
/// <param name="maximum">The maximum value of the filter facet.</param>
/// <param name="precision">The number of decimal places to round values to. Defaults to 0.</param>
internal class DoubleRoundedFilterFacet<T>
    (RangeFilterFacetGroup<double> parent, double minimum, double maximum, int precision = 0) : RangeFilterFacet<double>(parent, minimum, maximum)
{
    /// <summary>
    /// Shows the range rounded to the group's precision. For example, 5.83 and 6.27 at precision 1
    /// give "5.8 - 6.3".
    /// </summary>
    public override string Name
    {
        get => string.Join(" - ", Math.Round(Minimum, precision), Math.Round(Maximum, precision));
        // The name is always derived from the bounds, so any value assigned here is ignored.
        set { }
    }
}

/// <summary>
/// Represents a <see cref="PitchTypeFilterFacetGroup{Decimal}"/> that uses double precision values.
/// </summary>
internal class DoubleRoundedFilterFacetGroup : PitchTypeFilterFacetGroup<double>
{
    /// <param name="parent">The parent filter base that contains this pitch type facet group.</param>
    /// <param name="filterPitchType">The pitch type filter options defining which pitch types this facet group applies to.</param>
    /// <param name="selected">Whether this facet group is selected initially. Defaults to <see langword="false"/>.</param>
    protected DoubleRoundedFilterFacetGroup(PitchTypeFilterBase<double> parent, FilterPitchTypeOptions filterPitchType, bool selected = false) :
        base(parent, filterPitchType, selected)
    {
    }

    /// <summary>
    /// Calculates the average of the provided values.
    /// </summary>
    /// <param name="values">The values to calculate the average from.</param>
    /// <returns>The average of the provided values.</returns>
    internal override double CalcAverage(IEnumerable<double> values) => values.Average();

    /// <summary>
    /// 0 is only a placeholder
    /// </summary>
    internal override double SelectPitchValue(IMultiGameAtBatEvent atBatEvent) => 0;

    /// <summary>
    /// Creates a new <see cref="RangeFilterFacet{Double}"/> with the specified minimum and maximum values.
    /// </summary>
    /// <param name="minimum">The minimum value of the filter facet.</param>
    /// <param name="maximum">The maximum value of the filter facet.</param>
    /// <returns>A new <see cref="RangeFilterFacet{Double}"/> instance configured with the specified range and precision.</returns>
    internal override RangeFilterFacet<double> CreateFacet(double minimum, double maximum) => new DoubleRoundedFilterFacet<double>(this, minimum, maximum, Precision);

    /// <summary>
    /// Gets the precision value used for rounding decimal values.
    /// </summary>
    /// <value>The number of decimal places to round to.</value>
    protected virtual int Precision { get; }
}
