using Pelberia.Common;

namespace Pelberia.Filtering
{
    /// <summary>
    /// The captured selection of one facet.
    /// </summary>
    public interface IFilterFacetState
    {
        bool IsSelected { get; }

        void RestoreState(ISelectableModel facet);
    }

    /// <summary>
    /// A snapshot of one facet's selection, used by RestoreState to put it back.
    /// </summary>
    public interface IFilterFacetState<T> : IFilterFacetState
    {
        bool IsSelected { get; }

        void RestoreState(IFilterFacet<T> facet);
    }
}
