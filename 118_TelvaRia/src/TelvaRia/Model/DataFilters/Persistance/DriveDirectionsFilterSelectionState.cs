/*
 * Saved selection of drive-direction items, held inside the play-types drive-directions container.
 */
namespace TelvaRia.Model.DataFilters.Persistance
{
    public class DriveDirectionsFilterSelectionState : ISelectionState
    {
        public TelvaRia.Model.DataFilters.PlayTypesDriveDirections.FiltrationDriveDirection[] FiltrationItems { get; set; }
    }
}
