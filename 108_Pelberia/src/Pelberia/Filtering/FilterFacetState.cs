/*
 * Records a facet's IsSelected when constructed and writes it back on RestoreState. The generic
 * subclass adds an overload that takes filter facets.
 */
using Pelberia.Common;

namespace Pelberia.Filtering
{
    public class FilterFacetState : IFilterFacetState
    {
        public FilterFacetState(ISelectableModel facet)
        {
            IsSelected = facet.IsSelected;
        }

        public bool IsSelected { get; }

        public virtual void RestoreState(ISelectableModel facet)
        {
            CommonContract.RequiresArgumentNotNull(facet != null, nameof(facet));

            facet.IsSelected = IsSelected;
        }
    }

    public class FilterFacetState<T> : FilterFacetState, IFilterFacetState<T>
    {
        public FilterFacetState(IFilterFacet<T> facet)
            : base(facet)
        {
        }

        /// <summary>
        /// This overload writes the value directly, without the null argument check made by the
        /// base overload.
        /// </summary>
        public virtual void RestoreState(IFilterFacet<T> facet)
        {
            facet.IsSelected = IsSelected;
        }
    }
}
