/*
 * Saved selection of derived-from filtration items, kept as a plain array.
 */
namespace TelvaRia.Model.DataFilters.Persistance
{
    public class DerivedFromSelectionState : ISelectionState
    {
        public TelvaRia.Model.DataFilters.DerivedFromAfterPass.FiltrationDerivedFrom[] FiltrationItems { get; set; }
    }
}
