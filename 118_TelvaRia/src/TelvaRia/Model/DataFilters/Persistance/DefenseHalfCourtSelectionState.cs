/*
 * Pairs the defense and double-trap half-court selections, each stored as its own item array.
 */
namespace TelvaRia.Model.DataFilters.Persistance
{
    public class DefenseHalfCourtSelectionState : ISelectionState
    {
        public DefenseHalfCourtFilterSelectionState Defense { get; set; }
        public DefenseHalfCourtFilterSelectionState DoubleTrap { get; set; }
    }
}
