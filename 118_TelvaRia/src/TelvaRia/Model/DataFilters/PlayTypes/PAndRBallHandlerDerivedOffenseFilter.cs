/*
 * Declares the play-type filter shown as "P&R Ball Handler Derived Offense", a sub-filter used by
 * PAndRBallHandlerGroupFilter.
 */
using Pelberia.Filtering;
using TelvaRia.Model.DataFilters.Persistance;

namespace TelvaRia.Model.DataFilters.PlayTypes
{
    [DataFilterKey("PlayTypePAndRBallHandlerDerivedOffenseFilter")]
    public class PAndRBallHandlerDerivedOffenseFilter : PlayTypeFilterBase<PAndRBallHandlerDerivedOffenseFilter>
    {
        public override string Name
        {
            get { return "P&R Ball Handler Derived Offense"; }
        }
    }
}
