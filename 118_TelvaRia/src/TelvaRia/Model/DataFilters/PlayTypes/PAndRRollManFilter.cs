/*
 * Declares the play-type filter shown as "P&R Roll Man Overall"; the rest comes from
 * PlayTypeFilterBase.
 */
using Pelberia.Filtering;
using TelvaRia.Model.DataFilters.Persistance;

namespace TelvaRia.Model.DataFilters.PlayTypes
{
    [DataFilterKey("PlayTypePAndRRollManFilter")]
    public class PAndRRollManFilter : PlayTypeFilterBase<PAndRRollManFilter>
    {
        public override string Name
        {
            get { return "P&R Roll Man Overall"; }
        }
    }
}
