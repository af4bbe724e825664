/*
 * Filters heat-map shots by three fixed distance bands, with one facet per FiltrationShotDistance
 * value. The constructor installs a per-facet predicate. LoadSelection restores the selected
 * values from a DataFiltersSelectionState. TrueSaveSelectionState writes the selection back into
 * the ShotDistances.BespokeShotDistances slot, which is the same slot GetFilterSelectionState
 * reads, so saving and loading round-trip through one place.
 */
using System.Collections.Generic;
using System.Linq;

using TelvaRia.Model.DataFilters.Persistance;
using TelvaRia.Model.Utils;
using Pelberia.Controls.HeatMap.Specialized.MultiGame.Model;
using Pelberia.Filtering;

namespace TelvaRia.Model.DataFilters.ShotDistances
{
    /// <summary>
    /// A filter for the shot distance.
    /// </summary>
    [DataFilterKey("BespokeShotDistancesFilter")]
    public class BespokeShotDistancesFilter : DataFilterValueFacetGroup<BespokeShotDistancesFilter, EnumEntity<FiltrationShotDistance>>
    {
        public BespokeShotDistancesFilter()
            : base(CreateModelComparer())
        {
            // The predicate returns false only when the shot falls in the facet's band, for
            // example a Long3pt facet and a shot with IsShotDistanceLong3pt set. Any other facet
            // value, including one with no case, falls through to true.
            Init((s, pd) =>
            {
                switch (pd.Value)
                {
                    case FiltrationShotDistance.Long3pt:
                        if (s.IsShotDistanceLong3pt) return false;
                        break;

                    case FiltrationShotDistance.Medium17to3pt:
                        if (s.IsShotDistanceMedium17) return false;
                        break;

                    case FiltrationShotDistance.Shortto17:
                        if (s.IsShotDistanceShort17) return false;
                        break;
                }

                return true;
            });
        }

        public override string Name => "Shot Distances";

        public override bool IsServerFilter => false;


        public override IFilterFacetGroupState<HeatMapShot> GetState() => new BespokeShotDistancesFilterState(this);

        protected override void LoadSelection(DataFiltersSelectionState source)
        {
            // A missing link anywhere in this chain leaves the current selection as it is rather
            // than clearing it.
            if (source.ShotDistances?.BespokeShotDistances?.FiltrationItems == null)
            {
                return;
            }

            SelectFrom(source.ShotDistances.BespokeShotDistances.FiltrationItems, st => st.Value);
        }

        protected override void TrueSaveSelectionState(DataFiltersSelectionState selectionState)
        {
            var shotResults = this.Selected
                .Select(st => st.Value)
                .ToArray();

            // Replaces the whole bespoke entry. selectionState.ShotDistances is dereferenced
            // directly, so the caller must already have created it.
            selectionState.ShotDistances.BespokeShotDistances = new BespokeShotDistancesFilterSelectionState
            {
                FiltrationItems = shotResults,
            };
        }

        public override ISelectionState GetFilterSelectionState(DataFiltersSelectionState filtersState) => filtersState.ShotDistances.BespokeShotDistances;

        private static IComparer<EnumEntity<FiltrationShotDistance>> CreateModelComparer()
            => EntityComparer.NewComparerForEnumEntityByOrder<FiltrationShotDistance>(false);
    }
}
