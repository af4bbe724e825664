/*
 * Snapshot of a PossessionFilter's two flags, copied when the object is constructed. It is used to
 * restore the flags or to tell whether the filter changed since the snapshot.
 */
using Pelberia.Controls.HeatMap.Specialized.MultiGame.Model;
using Pelberia.Filtering;

namespace TelvaRia.Model.DataFilters.Possession
{
    public class PossessionFilterState : FilterFacetGroupState<HeatMapShot>
    {
        private bool _possession;
        private bool _nonPossession;

        public PossessionFilterState(PossessionFilter filter)
            : base(filter)
        {
            _possession = filter.Possession;
            _nonPossession = filter.NonPossession;
        }

        public override void RestoreState(IFilterFacetGroup<HeatMapShot> group)
        {
            base.RestoreState(group);

            CommonContract.RequiresArgumentNotNull(group != null, "group");

            // The cast throws InvalidCastException when group is another filter type.
            var filter = (PossessionFilter)group;
            filter.Possession = _possession;
            filter.NonPossession = _nonPossession;
        }

        public override bool IsChanged(IFilterFacetGroup<HeatMapShot> group)
        {
            CommonContract.RequiresArgumentNotNull(group != null, "group");

            var filter = (PossessionFilter)group;

            // The filter counts as changed if the base reports a change or if either flag differs
            // from the snapshot.
            return base.IsChanged(group) || _possession != filter.Possession || _nonPossession != filter.NonPossession;
        }
    }
}
