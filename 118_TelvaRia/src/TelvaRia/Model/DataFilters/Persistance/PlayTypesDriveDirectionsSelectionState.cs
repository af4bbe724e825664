/*
 * Container for the play-types, drive-directions and post-up selections; DataFiltersSelectionState
 * creates it up front.
 */
namespace TelvaRia.Model.DataFilters.Persistance
{
    public class PlayTypesDriveDirectionsSelectionState : ISelectionState
    {
        public MainPlayTypesFilterSelectionState PlayTypes { get; set; }
        public DriveDirectionsFilterSelectionState DriveDirections { get; set; }
        public PostUpsFilterSelectionState PostUps { get; set; }
    }
}
