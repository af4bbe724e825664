/*
 * Saved selection of post-up items within the play-types drive-directions container.
 */
namespace TelvaRia.Model.DataFilters.Persistance
{
    public class PostUpsFilterSelectionState : ISelectionState
    {
        public TelvaRia.Model.DataFilters.PlayTypesDriveDirections.FiltrationPostUp[] FiltrationItems { get; set; }
    }
}
