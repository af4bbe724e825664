namespace Pelberia.Filtering
{
    /// <summary>
    /// A snapshot of one facet's selection, used by RestoreState to put it back.
    /// </summary>
    public interface IFilterFacetState<T> : IFilterFacetState
    {
        bool IsSelected { get; }

        void RestoreState(IFilterFacet<T> facet);
    }
}
