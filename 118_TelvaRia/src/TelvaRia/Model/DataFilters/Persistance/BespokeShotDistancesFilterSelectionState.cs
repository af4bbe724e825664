/*
 * Keeps the saved bespoke shot-distance choices as an array of filtration items.
 */
using TelvaRia.Model.DataFilters.ShotDistances;

namespace TelvaRia.Model.DataFilters.Persistance
{
    public class BespokeShotDistancesFilterSelectionState : ISelectionState
    {
        public FiltrationShotDistance[] FiltrationItems { get; set; }
    }
}
