/*
 * Base for velocity-like facet groups that averages values plainly and creates velocity range
 * facets, passing along FixPrecision, which is true unless a subclass overrides it.
 */
using System.Linq;

using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.MultiGame;

namespace Pelberia.Baseball.Model.DataFilters;

public class VelocityFilterFacetGroup : PitchTypeFilterFacetGroup<double> {
    protected virtual bool FixPrecision { get; } = true;

    protected VelocityFilterFacetGroup(PitchTypeFilterBase<double> parent, FilterPitchTypeOptions filterPitchType, bool selected = false) : base(parent, filterPitchType, selected) { }

    internal override double CalcAverage(IEnumerable<double> values) => values.Average();

    /// <summary>
    /// Returns 0 for every pitch unless a subclass overrides it with a real measurement.
    /// </summary>
    internal override double SelectPitchValue(IMultiGameAtBatEvent atBatEvent) => 0;

    internal override RangeFilterFacet<double> CreateFacet(double minimum, double maximum) => new VelocityRangeFilterFacet(this, minimum, maximum, FixPrecision);
}
