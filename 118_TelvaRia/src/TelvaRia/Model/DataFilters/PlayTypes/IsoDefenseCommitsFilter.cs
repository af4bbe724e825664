/*
 * Declares the play-type filter shown as "Overall ISO - Defense Commits"; the rest comes from
 * PlayTypeFilterBase.
 */
using Pelberia.Filtering;
using TelvaRia.Model.DataFilters.Persistance;

namespace TelvaRia.Model.DataFilters.PlayTypes
{
    [DataFilterKey("PlayTypeIsoDefenseCommitsFilter")]
    public class IsoDefenseCommitsFilter : PlayTypeFilterBase<IsoDefenseCommitsFilter>
    {
        public override string Name
        {
            get { return "Overall ISO - Defense Commits"; }
        }
    }
}
