/*
 * Declares the play-type filter shown as "Cut Overall", tagged with its own data filter key.
 */
using TelvaRia.Model.DataFilters.Persistance;

namespace TelvaRia.Model.DataFilters.PlayTypes
{
    [DataFilterKey("PlayTypeCutFilter")]
    public class CutFilter : PlayTypeFilterBase<CutFilter>
    {
        public override string Name
        {
            get { return "Cut Overall"; }
        }
    }
}
