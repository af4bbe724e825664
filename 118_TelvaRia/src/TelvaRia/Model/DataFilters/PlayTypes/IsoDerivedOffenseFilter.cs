/*
 * Declares the play-type filter shown as "ISO Derived Offense", one of the two sub-filters used by
 * IsoGroupFilter.
 */
using Pelberia.Filtering;
using TelvaRia.Model.DataFilters.Persistance;

namespace TelvaRia.Model.DataFilters.PlayTypes
{
    [DataFilterKey("PlayTypeIsoDerivedOffenseFilter")]
    public class IsoDerivedOffenseFilter : PlayTypeFilterBase<IsoDerivedOffenseFilter>
    {
        public override string Name
        {
            get { return "ISO Derived Offense"; }
        }
    }
}
