/*
 * Saved selection of out-of-bounds type filtration items, kept as a plain array.
 */
namespace TelvaRia.Model.DataFilters.Persistance
{
    public class OutOfBoundsTypesFilterSelectionState : ISelectionState
    {
        public TelvaRia.Model.DataFilters.OutOfBounds.FiltrationOutOfBoundsType[] FiltrationOutOfBoundsTypes { get; set; }
    }
}
