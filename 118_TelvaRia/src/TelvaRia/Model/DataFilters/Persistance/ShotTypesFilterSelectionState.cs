/*
 * Saved selection of shot type filtration items, kept as a plain array.
 */
using TelvaRia.Model.DataFilters.ShotTypes;

namespace TelvaRia.Model.DataFilters.Persistance
{
    public class ShotTypesFilterSelectionState : ISelectionState
    {
        public FiltrationShotType[] FiltrationShotTypes { get; set; }
    }
}
