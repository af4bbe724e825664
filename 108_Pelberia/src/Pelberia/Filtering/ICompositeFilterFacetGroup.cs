/*
 * Extends a facet group with a read-only reactive list of child groups.
 */
using ReactiveUI;

namespace Pelberia.Filtering
{
    public interface ICompositeFilterFacetGroup<T> : IFilterFacetGroup<T>
    {
        IReadOnlyReactiveList<IFilterFacetGroup<T>> FacetGroups { get; }
    }
}
