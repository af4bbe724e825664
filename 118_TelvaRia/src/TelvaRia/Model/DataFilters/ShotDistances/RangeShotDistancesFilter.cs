/*
 * Filters shots by numeric distance ranges, with one facet per RangeShotDistanceDefinition, each
 * keyed by its RangeType. The predicate compares the shot's Distance with the facet's inclusive
 * bounds. Persistence stores each selected facet's RangeType, bounds and exclusion flag, so that
 * LoadSelection can find the matching facet again by that key.
 */
using System.Collections.Generic;
using System.Linq;

using Newtonsoft.Json;
using TelvaRia.Model.DataFilters.Expressions;
using TelvaRia.Model.DataFilters.Persistance;
using TelvaRia.Model.Utilities;
using TelvaRia.Model.Utils;
using Pelberia.Common;

using Pelberia.Controls.HeatMap.Specialized.MultiGame.Model;
using Pelberia.Filtering;

namespace TelvaRia.Model.DataFilters.ShotDistances
{
    /// <summary>
    /// A filter for the shot distance.
    /// </summary>
    [MGSCFilter]
    public class RangeShotDistancesFilter : RangeFilterBase<RangeShotDistancesFilter, RangeShotDistanceDefinition>
    {
        public RangeShotDistancesFilter()
            : base(CreateModelComparer())
        {
            Init((s, pd) =>
            {
                // Both bounds are inclusive. With a facet of 10 to 25, a distance of 20 gives
                // inRange true, so a non-excluded facet returns false and an excluded facet
                // returns true.
                bool inRange = (s.Distance >= pd.SelectionStart) && (s.Distance <= pd.SelectionEnd);
                return pd.IsExcluded == inRange;
            });
        }

        public override string Name => "Shot Distances";

        public override bool IsServerFilter => false;

        public override IFilterFacetGroupState<HeatMapShot> GetState() => new RangeShotDistancesFilterState(this);

        public override ISelectionState GetFilterSelectionState(DataFiltersSelectionState filtersState) => filtersState.ShotDistances.RangeShotDistances;

        protected override void LoadSelection(DataFiltersSelectionState state)
        {
            if (state.ShotDistances?.RangeShotDistances == null)
            {
                return;
            }
            
            var selectedItems = state.ShotDistances.RangeShotDistances.FiltrationItems;
            // ToDictionary throws if two saved items share a RangeType, and a null FiltrationItems
            // is not guarded here.
            var distancesDict = selectedItems.ToDictionary(distanceDefinition => distanceDefinition.RangeType, distanceDefinition => distanceDefinition);

            // Only facets whose RangeType appears in the saved state get their bounds and flag
            // overwritten and become selected. Other facets keep whatever selection they already
            // had.
            foreach (var f in AllFacets.OfType<ISelectableModel<RangeShotDistanceDefinition>>().Where(f => distancesDict.ContainsKey(f.Model.RangeType)))
            {
                var definition = distancesDict[f.Model.RangeType];
                f.Model.SelectionStart = definition.SelectionStart;
                f.Model.SelectionEnd = definition.SelectionEnd;
                f.Model.IsExcluded = definition.IsExcluded;
                f.IsSelected = true;
            }
        }

        protected override void TrueSaveSelectionState(DataFiltersSelectionState selectionState)
        {
            var shotResults = this.Selected
                .Select(p => new RangeShotDistanceState
                {
                    RangeType = p.RangeType,
                    SelectionStart = p.SelectionStart,
                    SelectionEnd = p.SelectionEnd,
                    IsExcluded = p.IsExcluded,
                })
                .ToArray();

            selectionState.ShotDistances.RangeShotDistances = new RangeShotDistancesFilterSelectionState
            {
                FiltrationItems = shotResults,
            };
        }

        /// <summary>
        /// Facets are ordered by RangeType, the same key LoadSelection uses to match saved state.
        /// </summary>
        private static IComparer<RangeShotDistanceDefinition> CreateModelComparer() => new EntityComparer<RangeShotDistanceDefinition>(item => item.RangeType, false);
    }
}
