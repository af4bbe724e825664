/*
 * Groups the bespoke band filter and the range distance filter under one composite shot-distance
 * filter. Each child is created once, registered with the base in the constructor and exposed
 * through a property. GetFilterSelectionState assembles a combined state from what each child
 * reads out of the shared DataFiltersSelectionState.
 */
using TelvaRia.Model.DataFilters.Persistance;

namespace TelvaRia.Model.DataFilters.ShotDistances
{
    /// <summary>
    /// Defines a shot distance filter.
    /// </summary>
    [DataFilterKey("ShotDistances")]
    public class ShotDistancesFilter : SubCompositeFilter
    {
        #region private readonly fields

        private readonly BespokeShotDistancesFilter _bespokeShotDistanceFilter = new BespokeShotDistancesFilter();

        private readonly RangeShotDistancesFilter _rangeShotDistancesFilter = new RangeShotDistancesFilter();

        #endregion

        #region public constructors

        public ShotDistancesFilter()
        {
            base.AddGroups(_bespokeShotDistanceFilter, _rangeShotDistancesFilter);
            CalculatedProperties.Add("IsChanged");
        }
        #endregion

        #region public properties
        
        public override string Name => "Shot Distances";

        public BespokeShotDistancesFilter BespokeShotDistancesFilter => _bespokeShotDistanceFilter;

        public RangeShotDistancesFilter RangeShotDistancesFilter => _rangeShotDistancesFilter;

        public override ISelectionState GetFilterSelectionState(DataFiltersSelectionState state)
        {
            // The as casts yield null for either part when a child returns a state of another
            // type, so consumers must allow null members.
            return new ShotDistancesFilterSelectionState
            {
                BespokeShotDistances = this.BespokeShotDistancesFilter.GetFilterSelectionState(state) as BespokeShotDistancesFilterSelectionState,
                RangeShotDistances = this.RangeShotDistancesFilter.GetFilterSelectionState(state) as RangeShotDistancesFilterSelectionState,
            };
        }
        #endregion
    }
}
