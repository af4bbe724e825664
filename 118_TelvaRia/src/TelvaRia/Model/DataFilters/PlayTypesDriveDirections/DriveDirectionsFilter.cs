/*
 * Filters heat-map shots by drive direction as a client-side facet group whose facets are values
 * of FiltrationDriveDirection. The constructor hands the base a comparer and a per-facet
 * predicate. Selection is read from and written to the DriveDirections child of
 * PlayTypesDriveDirections in the shared DataFiltersSelectionState. The selected facets are also
 * exposed as ids through IPlaysAndRootsFilter, using the GetSelectedIds extension.
 */
using System.Collections.Generic;
using System.Linq;
using TelvaRia.Model.DataFilters.Persistance;
using TelvaRia.Model.DataFilters.ShotDistances;
using TelvaRia.Model.Extensions;
using TelvaRia.Model.Utils;
using Pelberia.Controls.HeatMap.Specialized.MultiGame.Model;

namespace TelvaRia.Model.DataFilters.PlayTypesDriveDirections
{
    /// <summary>
    /// Represents a drive direction filter.
    /// </summary>
    public class DriveDirectionsFilter : DataFilterValueFacetGroup<DriveDirectionsFilter, EnumEntity<FiltrationDriveDirection>>, IPlaysAndRootsFilter
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DriveDirectionsFilter"/>
        /// for Play Type model provider.
        /// </summary>
        public DriveDirectionsFilter()
            : base(CreateModelComparer())
        {
            // The predicate answers false when the shot has the facet's direction and true
            // otherwise. For example, a shot with IsDriveLeft set gives false for the DrivesLeft
            // facet and true for the DrivesRight facet.
            Init((s, pd) =>
            {
                switch (pd.Value)
                {
                    case FiltrationDriveDirection.DrivesLeft:
                        if (s.IsDriveLeft) return false;
                        break;
                    case FiltrationDriveDirection.DrivesRight:
                        if (s.IsDriveRight) return false;
                        break;
                    case FiltrationDriveDirection.DrivesStraight:
                        if (s.IsDriveStraight) return false;
                        break;
                }
                // An enum value without a case also falls through to here, so it gives true for
                // every shot.
                return true;
            });
        }

        /// <inheritdoc/>
        public override bool IsServerFilter { get { return false; } }

        /// <inheritdoc/>
        public override string Name
        {
            get { return "Drive Directions"; }
        }

        /// <inheritdoc/>
        public override ISelectionState GetFilterSelectionState(DataFiltersSelectionState filtersState)
        {
            // The null-conditional yields null when no play-type/drive-direction state exists yet.
            return filtersState.PlayTypesDriveDirections?.DriveDirections;
        }

        /// <inheritdoc/>
        protected override void LoadSelection(DataFiltersSelectionState source)
        {
            // A missing parent or child state leaves the current selection as it is rather than
            // clearing it.
            if (source.PlayTypesDriveDirections?.DriveDirections == null) return;

            var items = source.PlayTypesDriveDirections.DriveDirections.FiltrationItems;
            SelectFrom(items, pt => pt.Value);
        }

        /// <inheritdoc/>
        protected override void TrueSaveSelectionState(DataFiltersSelectionState selectionState)
        {
            // Requires PlayTypesDriveDirections to be non-null on the target state already. The
            // child state is always replaced, holding an empty array when nothing is selected.
            selectionState.PlayTypesDriveDirections.DriveDirections = new DriveDirectionsFilterSelectionState
            {
                FiltrationItems = Selected.Select(st => st.Value).ToArray()
            };
        }

        IReadOnlyCollection<int> IPlaysAndRootsFilter.GetSelectedAndVisibleValues() => this.GetSelectedIds();

        private static IComparer<EnumEntity<FiltrationDriveDirection>> CreateModelComparer()
        {
            // Facets are ordered by their enum value, whereas the play-type filter orders its
            // facets by name.
            return EntityComparer.NewComparerForEnumEntityByValue<FiltrationDriveDirection>();
        }
    }
}
