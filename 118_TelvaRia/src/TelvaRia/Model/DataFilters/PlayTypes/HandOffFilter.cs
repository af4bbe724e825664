/*
 * Declares the play-type filter shown as "Hand Off Overall", tagged with its own data filter key.
 */
using TelvaRia.Model.DataFilters.Persistance;

namespace TelvaRia.Model.DataFilters.PlayTypes
{
    [DataFilterKey("PlayTypeHandOffFilter")]
    public class HandOffFilter : PlayTypeFilterBase<HandOffFilter>
    {
        public override string Name
        {
            get { return "Hand Off Overall"; }
        }
    }
}
