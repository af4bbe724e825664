/*
 * Holds the saved after-pass filter choices as an array of filtration items.
 */
using TelvaRia.Model.DataFilters.DerivedFromAfterPass;

namespace TelvaRia.Model.DataFilters.Persistance
{
    public class AfterPassSelectionState : ISelectionState
    {
        public FiltrationAfterPass[] FiltrationItems { get; set; }
    }
}
