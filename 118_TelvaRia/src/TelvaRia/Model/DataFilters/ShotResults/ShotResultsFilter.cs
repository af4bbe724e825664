/*
 * Filters heat-map shots by outcome, with one facet per FiltrationShotResult value. The
 * constructor installs a per-facet predicate over the shot's outcome flags. Persistence
 * round-trips the selected enum values through DataFiltersSelectionState.ShotResults, the same
 * object GetFilterSelectionState returns.
 */
using System.Collections.Generic;
using System.Linq;

using TelvaRia.Model.DataFilters.Persistance;
using TelvaRia.Model.Utils;
using Pelberia.Controls.HeatMap.Specialized.MultiGame.Model;
using Pelberia.Filtering;

namespace TelvaRia.Model.DataFilters.ShotResults
{
    /// <summary>
    /// A filter for the shot results.
    /// </summary>
    [DataFilterKey("ShotResultsFilter")]
    public class ShotResultsFilter : EnumFilter<ShotResultsFilter, FiltrationShotResult>
    {
        public ShotResultsFilter()
            : base(CreateModelComparer())
        {
            // Each facet tests only its own flag and returns false when that flag is set. A shot
            // can carry several flags, such as IsAndOneShot together with FG2Made, and then it
            // matches several facets. Values with no case return true.
            Init((s, pd) =>
                    {
                        switch(pd.Value)
                        {
                            case FiltrationShotResult.Plus1:
                                if(s.IsAndOneShot) return false;
                                break;
                            
                            case FiltrationShotResult.Miss2Pts:
                                if(s.FG2Miss) return false;
                                break;
                            
                            case FiltrationShotResult.Make2Pts:
                                if(s.FG2Made) return false;
                                break;

                            case FiltrationShotResult.Miss3Pts:
                                if(s.FG3Miss) return false;
                                break;
                            
                            case FiltrationShotResult.Make3Pts:
                                if(s.FG3Made) return false;
                                break;

                            case FiltrationShotResult.BlockedShot:
                                if (s.IsBlockedShot) return false;
                                break;
                        }

                        return true;
                    });
        }
        
        public override string Name => "Possession Results";

        public override bool IsServerFilter => false;


        public override IFilterFacetGroupState<HeatMapShot> GetState() => new ShotResultsFilterState(this);

        protected override void LoadSelection(DataFiltersSelectionState source)
        {
            // Unlike the distance filters, this dereferences source.ShotResults without a null
            // check, so the caller must supply it.
            SelectFrom(source.ShotResults.FiltrationShotResults, st => st.Value);
        }

        protected override void TrueSaveSelectionState(DataFiltersSelectionState selectionState)
        {
            var shotResults = this.Selected
                .Select(st => st.Value)
                .ToArray();

            // Replaces ShotResults with a fresh state holding only the selected values; an empty
            // selection saves an empty array.
            selectionState.ShotResults = new ShotResultsFilterSelectionState
            {
                FiltrationShotResults = shotResults,
            };
        }

        public override ISelectionState GetFilterSelectionState(DataFiltersSelectionState filtersState) => filtersState.ShotResults;

        /// <summary>
        /// Facets are ordered by enum value, not by the entity order that the bespoke distance
        /// filter uses.
        /// </summary>
        private static IComparer<EnumEntity<FiltrationShotResult>> CreateModelComparer()
            => EntityComparer.NewComparerForEnumEntityByValue<FiltrationShotResult>(false);
    }
}
