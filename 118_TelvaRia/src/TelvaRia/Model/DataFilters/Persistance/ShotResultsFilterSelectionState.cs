/*
 * Saved selection of shot result filtration items, kept as a plain array.
 */
using TelvaRia.Model.DataFilters.ShotResults;

namespace TelvaRia.Model.DataFilters.Persistance
{
    public class ShotResultsFilterSelectionState : ISelectionState
    {
        public FiltrationShotResult[] FiltrationShotResults { get; set; }
    }
}
