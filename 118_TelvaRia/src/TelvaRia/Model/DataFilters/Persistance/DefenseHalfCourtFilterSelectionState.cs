/*
 * Saved selection of defense half-court filtration items, kept as an array.
 */
namespace TelvaRia.Model.DataFilters.Persistance
{
    public class DefenseHalfCourtFilterSelectionState : ISelectionState
    {
        public TelvaRia.Model.DataFilters.DefenseHalfCourt.FiltrationDefenseHalfCourt[] FiltrationItems { get; set; }
    }
}
