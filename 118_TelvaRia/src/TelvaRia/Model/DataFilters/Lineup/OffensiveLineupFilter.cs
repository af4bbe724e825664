/*
 * Offensive lineup filter: passing true to the base makes its facets and query clauses use
 * "onoffense". Its persisted selection is read from and written to the OffensiveLineup slot.
 */
using TelvaRia.Model.DataFilters.Expressions;
using TelvaRia.Model.DataFilters.Expressions.Converters;
using TelvaRia.Model.DataFilters.Persistance;
using TelvaRia.Model.Utilities;

namespace TelvaRia.Model.DataFilters.Lineup
{
    [PCLAFilter]
    [DataFilterKey("OffensiveLineupFilter")]
    public class OffensiveLineupFilter : LineupFilter<OffensiveLineupFilter>
    {
        public OffensiveLineupFilter() : base(true)
        {            
        }        

        public override string Name
        {
            get { return "Offensive Lineup"; }
        }

        public override LineupFilterSelectionState GetLineupFilterSelectionState(DataFiltersSelectionState filtersState)
        {
            // Loading and saving both use OffensiveLineup, so this filter's stored selection is
            // kept apart from any other lineup slot.
            return filtersState.OffensiveLineup;
        }

        protected override void SetSelectionState(DataFiltersSelectionState filtersState, LineupFilterSelectionState lineupState)
        {
            filtersState.OffensiveLineup = lineupState;
        }
    }
}
