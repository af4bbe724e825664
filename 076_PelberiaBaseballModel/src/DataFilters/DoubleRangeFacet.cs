namespace Pelberia.Baseball.Model.DataFilters;

/// <summary>
/// A range of a metric measured in doubles (angles, distances, spin); the name shows the bounds
/// with one decimal, e.g. "12.5-40.0".
/// </summary>
internal sealed class DoubleRangeFacet : RangeFilterFacet<double>
{
    internal DoubleRangeFacet(RangeFilterFacetGroup<double> parent, double minimum, double maximum)
        : base(parent, minimum, maximum)
    {
    }

    public override string Name
    {
        get => $"{Minimum:F1}-{Maximum:F1}";
        set { }
    }
}
