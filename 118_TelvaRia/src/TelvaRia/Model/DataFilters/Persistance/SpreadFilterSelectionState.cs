/*
 * Saved spread range: start and end bounds plus a flag marking the range as excluded.
 */
namespace TelvaRia.Model.DataFilters.Persistance
{
    public class SpreadFilterSelectionState : ISelectionState
    {
        public int SelectionStart { get; set; }
        public int SelectionEnd { get; set; }
        public bool IsExcluded { get; set; }
    }
}
