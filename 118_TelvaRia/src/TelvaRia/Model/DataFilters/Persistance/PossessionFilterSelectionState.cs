/*
 * Records which of the possession and non-possession options are selected.
 */
namespace TelvaRia.Model.DataFilters.Persistance
{
    public class PossessionFilterSelectionState : ISelectionState
    {
        public bool Possession { get; set; }
        public bool NonPossession { get; set; }
    }
}
