/*
 * Offers the FiltrationPostUp enum values as selectable facets, sorted by value, for filtering
 * post-up plays by drive direction. It is not a server filter. A predicate given to Init compares
 * each play's drive flags with a facet value. Selections are restored from, and saved to, the
 * PostUps entry of the drive-directions part of the shared selection state.
 */
using System.Collections.Generic;
using System.Linq;
using TelvaRia.Model.DataFilters.Persistance;
using TelvaRia.Model.Extensions;
using TelvaRia.Model.Utils;
using Pelberia.Controls.HeatMap.Specialized.MultiGame;
using Pelberia.Controls.HeatMap.Specialized.MultiGame.Model;

namespace TelvaRia.Model.DataFilters.PlayTypesDriveDirections
{
    public class PostUpsFilter : DataFilterValueFacetGroup<PostUpsFilter, EnumEntity<FiltrationPostUp>>,
        IPlaysAndRootsFilter
    {
        public PostUpsFilter()
            : base(CreateModelComparer())
        {
            Init(
                (s, pd) =>
                {
                    // The predicate returns false only for a DriveBaseline facet with
                    // IsDriveBaseline set, or a DriveMiddle facet with IsDriveMiddle set. Any
                    // other facet value, or an unset flag, falls through to true.
                    switch (pd.Value)
                    {
                        case FiltrationPostUp.DriveBaseline:
                            if (s.IsDriveBaseline) return false;
                            break;
                        case FiltrationPostUp.DriveMiddle:
                            if (s.IsDriveMiddle) return false;
                            break;
                    }

                    return true;
                });
        }
        public override bool IsServerFilter
        {
            get { return false; }
        }

        public override string Name
        {
            get { return "Post Up Drives"; }
        }
        public override ISelectionState GetFilterSelectionState(DataFiltersSelectionState filtersState)
        {
            return filtersState.PlayTypesDriveDirections?.PostUps;
        }

        protected override void LoadSelection(DataFiltersSelectionState source)
        {
            // Keeps the current selection when the saved state has no drive-directions section or
            // no PostUps entry.
            if (source.PlayTypesDriveDirections?.PostUps == null)
                return;

            var selectedData = source.PlayTypesDriveDirections.PostUps.FiltrationItems;

            // Saved values are matched against the facets by each entity's enum Value.
            SelectFrom(selectedData, pt => pt.Value);
        }

        protected override void TrueSaveSelectionState(DataFiltersSelectionState selectionState)
        {
            // PlayTypesDriveDirections must already be non-null here, or this assignment throws
            // NullReferenceException. The saved array holds the enum values of the selected
            // facets.
            selectionState.PlayTypesDriveDirections.PostUps = new PostUpsFilterSelectionState
            {
                FiltrationItems = (Selected).Select(st => st.Value).ToArray()
            };
        }

        /// <summary>
        /// This explicit interface member is reachable only through an IPlaysAndRootsFilter
        /// reference, and it delegates to GetSelectedIds.
        /// </summary>
        IReadOnlyCollection<int> IPlaysAndRootsFilter.GetSelectedAndVisibleValues()
        {
            return this.GetSelectedIds();
        }

        /// <summary>
        /// Sorts facets in ascending order of their enum value.
        /// </summary>
        private static IComparer<EnumEntity<FiltrationPostUp>> CreateModelComparer()
        {
            return EntityComparer.NewComparerForEnumEntityByValue<FiltrationPostUp>(
                descending: false);
        }
    }
}
