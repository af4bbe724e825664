/*
 * Snapshots which facets of a group are selected at construction. A caller can later ask whether
 * the selection has changed, or roll the group back to that snapshot, including its facet list.
 */
using System.Linq;
using System.Collections.Generic;

namespace Pelberia.Filtering
{
    public class FilterFacetGroupState<T> : IFilterFacetGroupState<T>
    {
        protected readonly IDictionary<IFilterFacet<T>, IFilterFacetState<T>> _state;

        public FilterFacetGroupState(IFilterFacetGroup<T> group)
        {
            CommonContract.RequiresArgumentNotNull(group != null, nameof(group));

            // ToDictionary throws ArgumentException if the group lists the same facet twice.
            _state = group.AllFacets.ToDictionary(f => f, f => GetState(f));
        }

        public virtual bool IsChanged(IFilterFacetGroup<T> group)
        {
            CommonContract.RequiresArgumentNotNull(group != null, nameof(group));

            // Only selected facets are compared, so facets that are in the list but unselected
            // play no part in the result.
            var isEqual = _state
                .Where(s => s.Value.IsSelected)
                .Select(s => s.Key)
                .IsEquivalentTo(group.AllFacets.Where(f => f.IsSelected));

            return !isEqual;
        }

        protected virtual IFilterFacetState<T> GetState(IFilterFacet<T> facet)
        {
            return new FilterFacetState<T>(facet);
        }

        protected virtual void RestoreState(IFilterFacet<T> facet, IFilterFacetState<T> state)
        {
            state.RestoreState(facet);
        }

        public virtual void RestoreState(IFilterFacetGroup<T> group)
        {
            CommonContract.RequiresArgumentNotNull(group != null, nameof(group));

            foreach (var keyValue in _state)
            {
                RestoreState(keyValue.Key, keyValue.Value);
            }

            // The selection is restored first, and then the group's list is replaced with the
            // snapshotted facets.
            group.SetFacets(_state.Keys);
        }
    }
}
