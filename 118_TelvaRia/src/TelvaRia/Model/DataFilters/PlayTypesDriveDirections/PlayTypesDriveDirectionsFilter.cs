/*
 * Groups the play-type, drive-direction and post-up filters into one composite filter registered
 * under the key PlayTypesDriveDirectionsFilter. It also assembles their separate saved selections
 * into a single PlayTypesDriveDirectionsSelectionState.
 */
using TelvaRia.Model.DataFilters.Persistance;
using TelvaRia.Model.Extensions;
using TelvaRia.Model.Utils;
using Pelberia.Filtering;

namespace TelvaRia.Model.DataFilters.PlayTypesDriveDirections
{
    /// <summary>
    /// Represents a play type and drive directions filter.
    /// </summary>
    [DataFilterKey("PlayTypesDriveDirectionsFilter")]
    public class PlayTypesDriveDirectionsFilter : SubCompositeFilter
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PlayTypesDriveDirectionsFilter"/> class.
        /// </summary>
        public PlayTypesDriveDirectionsFilter()
        {
            // The three child properties are filled by their initializers before this constructor
            // body runs, so AddGroups receives live instances.
            AddGroups(
                PlayTypesFilter, 
                DriveDirectionsFilter,
                PostUpsFilter);
            // Registers IsChanged as a calculated property name on the composite.
            CalculatedProperties.Add("IsChanged");
        }

        public MainPlayTypesFilter PlayTypesFilter { get; } = new();
        public DriveDirectionsFilter DriveDirectionsFilter { get; } = new();
        public PostUpsFilter PostUpsFilter { get; } = new();

        /// <inheritdoc/>
        public override string Name
        {
            get { return "Play Type / Drive Direction"; }
        }

        /// <inheritdoc/>
        public override ISelectionState GetFilterSelectionState(DataFiltersSelectionState state)
        {
            // A new state object is built on each call. Each `as` cast gives null for a child
            // whose state is absent or of another type.
            return new PlayTypesDriveDirectionsSelectionState
            {
                PlayTypes = PlayTypesFilter.GetFilterSelectionState(state) as MainPlayTypesFilterSelectionState,
                DriveDirections = DriveDirectionsFilter.GetFilterSelectionState(state) as DriveDirectionsFilterSelectionState,
                PostUps = PostUpsFilter.GetFilterSelectionState(state) as PostUpsFilterSelectionState,
            };
        }
    }
}
