/*
 * Holds the bespoke and range-based shot distance selections side by side;
 * DataFiltersSelectionState creates it up front.
 */
namespace TelvaRia.Model.DataFilters.Persistance
{
    public class ShotDistancesFilterSelectionState : ISelectionState
    {
        public BespokeShotDistancesFilterSelectionState BespokeShotDistances { get; set; }
        public RangeShotDistancesFilterSelectionState RangeShotDistances { get; set; }
    }
}
