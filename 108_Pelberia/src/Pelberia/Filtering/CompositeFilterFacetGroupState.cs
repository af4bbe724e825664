/*
 * Snapshots a composite facet group by asking each editable child for its own state at
 * construction, keyed by that child instance. IsChanged and RestoreState look up the snapshot for
 * each current editable child of the group they are given. That group must be composite, or
 * InvalidCastException is thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Pelberia.Filtering
{
    public sealed class CompositeFilterFacetGroupState<T> : IFilterFacetGroupState<T>
    {
        private readonly Dictionary<IEditableFilterFacetGroup<T>, IFilterFacetGroupState<T>> _state;

        public CompositeFilterFacetGroupState(ICompositeFilterFacetGroup<T> group)
        {
            CommonContract.RequiresArgumentNotNull(group != null, nameof(group));

            _state = group.FacetGroups.OfType<IEditableFilterFacetGroup<T>>().ToDictionary(g => g,
                g => g.GetState());
        }

        public bool IsChanged(IFilterFacetGroup<T> group)
        {
            CommonContract.RequiresArgumentNotNull(group != null, nameof(group));
            // Each editable child must have been present when the snapshot was taken; the
            // dictionary indexer throws KeyNotFoundException for a child added since.
            return GetEditableFilterFacetGroups(group).Any(x => _state[x].IsChanged(x));
        }

        public void RestoreState(IFilterFacetGroup<T> group)
        {
            CommonContract.RequiresArgumentNotNull(group != null, nameof(group));
            var fgs = GetEditableFilterFacetGroups(group);
            // Each child restores its own part; children without a snapshot entry would throw as
            // in IsChanged.
            foreach (var g in fgs) _state[g].RestoreState(g);
        }

        private static IEnumerable<IEditableFilterFacetGroup<T>> GetEditableFilterFacetGroups(IFilterFacetGroup<T> group)
        {
            if (!(group is ICompositeFilterFacetGroup<T> cfg))
                throw new InvalidCastException();
            return cfg.FacetGroups.OfType<IEditableFilterFacetGroup<T>>();
        }
    }
}
