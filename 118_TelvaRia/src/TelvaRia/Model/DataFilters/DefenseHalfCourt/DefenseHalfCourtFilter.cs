/*
 * Groups the defense and double-trap filters under one half-court defense heading and exposes
 * their saved selections as one composite state. The child filters are created once with the group
 * and registered through AddGroups in the constructor. The placeholder class shares the same
 * display name.
 */
using Pelberia.Controls.HeatMap.Specialized.MultiGame.Model;
using TelvaRia.Model.DataFilters.Persistance;
using TelvaRia.Model.Utils;
using Pelberia.Filtering;

namespace TelvaRia.Model.DataFilters.DefenseHalfCourt
{
    [DataFilterKey("DefenseHalfCourtFilter")]
    public class DefenseHalfCourtFilter : SubCompositeFilter
    {
        public override string Name => "Defense - Half Court";

        public DefenseFilter DefenseFilter { get; } = new DefenseFilter();

        public DoubleTrapFilter DoubleTrapFilter { get; } = new DoubleTrapFilter();

        public DefenseHalfCourtFilter() : base()
        {
            AddGroups(DefenseFilter, DoubleTrapFilter);
            CalculatedProperties.Add("IsChanged");
        }

        public override ISelectionState GetFilterSelectionState(DataFiltersSelectionState state)
        {
            // The as casts give null, rather than throwing, for a child whose state is not a
            // DefenseHalfCourtFilterSelectionState.
            return new DefenseHalfCourtSelectionState
            {
                Defense = DefenseFilter.GetFilterSelectionState(state) as DefenseHalfCourtFilterSelectionState,
                DoubleTrap = DoubleTrapFilter.GetFilterSelectionState(state) as DefenseHalfCourtFilterSelectionState
            };
        }
    }

    public class DefenseHalfCourtPlaceholderFilter : StubFilter<DefenseHalfCourtPlaceholderFilter>
    {
        public override string Name => "Defense - Half Court";
    }
}
