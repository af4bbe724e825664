/*
 * Declares the play-type filter shown as "Off Screen Overall", tagged with its own data filter
 * key.
 */
using TelvaRia.Model.DataFilters.Persistance;

namespace TelvaRia.Model.DataFilters.PlayTypes
{
    [DataFilterKey("PlayTypeOffScreenFilter")]
    public class OffScreenFilter : PlayTypeFilterBase<OffScreenFilter>
    {
        public override string Name
        {
            get { return "Off Screen Overall"; }
        }
    }
}
