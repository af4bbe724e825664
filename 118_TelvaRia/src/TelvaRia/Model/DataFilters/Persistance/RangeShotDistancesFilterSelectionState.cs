/*
 * Saved range-based shot distance selections; each entry holds start and end bounds, an exclusion
 * flag and a RangeType from the shot distances model.
 */
using TelvaRia.Model.DataFilters.ShotDistances;

namespace TelvaRia.Model.DataFilters.Persistance
{
    public class RangeShotDistancesFilterSelectionState : ISelectionState
    {
        public RangeShotDistanceState[] FiltrationItems { get; set; }
    }

    public class RangeShotDistanceState
    {
        public int SelectionStart { get; set; }
        public int SelectionEnd { get; set; }
        public bool IsExcluded { get; set; }
        public RangeType RangeType { get; set; }
    }
}
