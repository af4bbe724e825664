using Pelberia.Common;
using Pelberia.Controls.HeatMap.Specialized.MultiGame.Model;
using Pelberia.Filtering;

namespace TelvaRia.Model.DataFilters.AssistedBy;

/// <summary>
/// Adds nothing to the base group state; AssistedByFilter.GetState returns it.
/// </summary>
public class AssistedByState : FilterFacetGroupState<HeatMapShot>
{
    public AssistedByState(AssistedByFilter filter)
        : base(filter)
    {
    }
}
