/*
 * Container pairing the after-pass and derived-from selections within one filter slot.
 */
namespace TelvaRia.Model.DataFilters.Persistance
{
    public class DerivedFromAfterPassSelectionState : ISelectionState
    {
        public AfterPassSelectionState AfterPass { get; set; }
        public DerivedFromSelectionState DerivedFrom { get; set; }
    }
}
