/*
 * Combines the derived-from and after-pass filters into one group and rebuilds their saved
 * selections as a single composite state. AddGroups registers DerivedFrom before AfterPass. The
 * state class below simply hands the whole group to its HeatMapShot facet base.
 */
using TelvaRia.Model.DataFilters.Persistance;
using TelvaRia.Model.Utils;
using Pelberia.Controls.HeatMap.Specialized.MultiGame.Model;
using Pelberia.Filtering;

namespace TelvaRia.Model.DataFilters.DerivedFromAfterPass
{
    [DataFilterKey("DerivedFromAfterPassFilter")]
    public class DerivedFromAfterPassFilter : SubCompositeFilter
    {
        public override string Name => "Derived From / After Pass Play Types";

        public AfterPassFilter AfterPassFilter { get; } = new AfterPassFilter();

        public DerivedFromFilter DerivedFromFilter { get; } = new DerivedFromFilter();

        public DerivedFromAfterPassFilter() : base()
        {
            AddGroups(DerivedFromFilter, AfterPassFilter);
            CalculatedProperties.Add("IsChanged");
        }
        
        public override ISelectionState GetFilterSelectionState(DataFiltersSelectionState state)
        {
            // Each as cast leaves its member null if the child returns a state of some other type.
            return new DerivedFromAfterPassSelectionState
            {
                AfterPass = AfterPassFilter.GetFilterSelectionState(state) as AfterPassSelectionState,
                DerivedFrom = DerivedFromFilter.GetFilterSelectionState(state) as DerivedFromSelectionState
            };
        }
    }

    public class DerivedFromAfterPassFilterState : FilterFacetGroupState<HeatMapShot>
    {
        public DerivedFromAfterPassFilterState(DerivedFromAfterPassFilter filter): base(filter) { }
    }
}
