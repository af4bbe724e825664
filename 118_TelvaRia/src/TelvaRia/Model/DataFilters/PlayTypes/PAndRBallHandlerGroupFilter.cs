/*
 * Declares the "P&R Ball Handler Overall" play-type filter, made of the derived-offense and
 * single-covered ball-handler sub-filters. It passes these sub-filters to the sub-group base
 * class.
 */
#region

using TelvaRia.Model.DataFilters.Persistance;

#endregion

namespace TelvaRia.Model.DataFilters.PlayTypes
{
    [DataFilterKey("PlayTypePAndRBallHandlerGroupFilter")]
    public class PAndRBallHandlerGroupFilter : PlayTypeWithSubGroupsFilter<PAndRBallHandlerGroupFilter>
    {
        /// <summary>
        /// Each instance creates its own pair of sub-filter objects, in the same order as
        /// IsoGroupFilter.
        /// </summary>
        public PAndRBallHandlerGroupFilter()
            : base(new IPlayTypeFilter[] {new PAndRBallHandlerDerivedOffenseFilter(), new PAndRBallHandlerSingleCoveredFilter()})
        {
        }

        public override string Name
        {
            get { return "P&R Ball Handler Overall"; }
        }
    }
}
