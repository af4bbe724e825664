/*
 * Declares the "Isolation Overall" play-type filter, made of the derived-offense and
 * single-covered isolation sub-filters. It passes these sub-filters to the sub-group base class.
 */
#region

using TelvaRia.Model.DataFilters.Persistance;

#endregion

namespace TelvaRia.Model.DataFilters.PlayTypes
{
    [DataFilterKey("PlayTypeIsoGroupFilter")]
    public class IsoGroupFilter : PlayTypeWithSubGroupsFilter<IsoGroupFilter>
    {
        /// <summary>
        /// Each instance creates its own pair of sub-filter objects.
        /// </summary>
        public IsoGroupFilter()
            : base(new IPlayTypeFilter[] {new IsoDerivedOffenseFilter(), new IsoSingleCoveredFilter()})
        {
        }

        public override string Name
        {
            get { return "Isolation Overall"; }
        }
    }
}
