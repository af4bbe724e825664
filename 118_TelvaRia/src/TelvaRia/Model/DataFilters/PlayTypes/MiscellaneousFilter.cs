/*
 * Declares the play-type filter shown as "Miscellaneous Overall"; the rest comes from
 * PlayTypeFilterBase.
 */
using TelvaRia.Model.DataFilters.Persistance;

namespace TelvaRia.Model.DataFilters.PlayTypes
{
    [DataFilterKey("PlayTypeMiscellaneousFilter")]
    public class MiscellaneousFilter : PlayTypeFilterBase<MiscellaneousFilter>
    {
        public override string Name
        {
            get { return "Miscellaneous Overall"; }
        }
    }
}
