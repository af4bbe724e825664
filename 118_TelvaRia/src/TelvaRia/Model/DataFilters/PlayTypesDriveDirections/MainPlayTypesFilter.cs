/*
 * Filters heat-map shots by play type, using a predicate that maps twelve FiltrationPlayType
 * values to one shot flag each. The constructor supplies a name-ordered comparer and that
 * predicate to the base facet group. Selection loads from and saves to the PlayTypes child of
 * PlayTypesDriveDirections in DataFiltersSelectionState. GetSelectedPlayTypes hands the chosen
 * enum values to IPlayTypeFilterBase callers.
 */
using System.Collections.Generic;
using System.Linq;
using TelvaRia.Model.DataFilters.PlayTypes;
using TelvaRia.Model.DataFilters.Persistance;
using TelvaRia.Model.DataFilters.ShotDistances;
using TelvaRia.Model.Utils;
using Pelberia.Controls.HeatMap.Specialized.MultiGame.Model;

namespace TelvaRia.Model.DataFilters.PlayTypesDriveDirections
{
    public class MainPlayTypesFilter : DataFilterValueFacetGroup<MainPlayTypesFilter, EnumEntity<FiltrationPlayType>>, IPlayTypeFilterBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MainPlayTypesFilter"/>
        /// for Play Type model provider.
        /// </summary>
        public MainPlayTypesFilter()
            : base(CreateModelComparer())
        {
            // Each case answers false when the shot carries the matching flag. The enum and flag
            // names do not always line up: Miscellaneous checks IsAllOtherPlays, ISO checks
            // IsIsolation, and PandRBallHandler checks IsPickAndRollBallHandler.
            Init((s, pd) =>
            {
                switch (pd.Value)
                {
                    case FiltrationPlayType.Cut:
                        if (s.IsCut) return false;
                        break;
                    case FiltrationPlayType.Transition:
                        if (s.IsTransition) return false;
                        break;
                    case FiltrationPlayType.SpotUp:
                        if (s.IsSpotUp) return false;
                        break;
                    case FiltrationPlayType.PandRBallHandler:
                        if (s.IsPickAndRollBallHandler) return false;
                        break;
                    case FiltrationPlayType.PostUp:
                        if (s.IsPostUp) return false;
                        break;
                    case FiltrationPlayType.ISO:
                        if (s.IsIsolation) return false;
                        break;
                    case FiltrationPlayType.HandOff:
                        if (s.IsHandoff) return false;
                        break;
                    case FiltrationPlayType.HalfCourt:
                        if (s.IsHalfCourt) return false;
                        break;
                    case FiltrationPlayType.PandRRollMan:
                        if (s.IsPickAndRollRollMan) return false;
                        break;
                    case FiltrationPlayType.OffensiveRebound:
                        if (s.IsOffensiveRebound) return false;
                        break;
                    case FiltrationPlayType.OffScreen:
                        if (s.IsOffScreen) return false;
                        break;
                    case FiltrationPlayType.Miscellaneous:
                        if (s.IsAllOtherPlays) return false;
                        break;
                }
                // This is reached both when the shot lacks the facet's flag and when the value has
                // no case, so both give true.
                return true;
            });
        }

        /// <inheritdoc/>
        public override bool IsServerFilter { get { return false; } }

        /// <inheritdoc/>
        public override string Name
        {
            get { return "Play Types"; }
        }

        /// <inheritdoc/>
        public override ISelectionState GetFilterSelectionState(DataFiltersSelectionState filtersState)
        {
            // Yields null when the parent PlayTypesDriveDirections state is absent.
            return filtersState.PlayTypesDriveDirections?.PlayTypes;
        }

        /// <inheritdoc/>
        public IReadOnlyCollection<FiltrationPlayType> GetSelectedPlayTypes()
        {
            // Builds a fresh array in the order of Selected, so later selection changes do not
            // alter it. The array is empty when nothing is selected.
            return Selected.Select(app => app.Value).ToArray();
        }

        /// <inheritdoc/>
        protected override void LoadSelection(DataFiltersSelectionState source)
        {
            // If either the parent or the child state is missing, the method returns early and the
            // existing selection stays unchanged.
            if (source.PlayTypesDriveDirections?.PlayTypes == null) return;

            var items = source.PlayTypesDriveDirections.PlayTypes.FiltrationItems;
            SelectFrom(items, pt => pt.Value);
        }

        /// <inheritdoc/>
        protected override void TrueSaveSelectionState(DataFiltersSelectionState selectionState)
        {
            // Assumes PlayTypesDriveDirections already exists on the target state. Its PlayTypes
            // entry is overwritten on every save.
            selectionState.PlayTypesDriveDirections.PlayTypes = new MainPlayTypesFilterSelectionState
            {
                FiltrationItems = Selected.Select(st => st.Value).ToArray()
            };
        }

        private static IComparer<EnumEntity<FiltrationPlayType>> CreateModelComparer()
        {
            // Facets sort by name here, while the drive-direction filter sorts by enum value.
            return EntityComparer.NewComparerForEnumEntityByName<FiltrationPlayType>();
        }
    }
}
