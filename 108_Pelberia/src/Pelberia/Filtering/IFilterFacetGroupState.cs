/*
 * Captured group state that can be compared against a group and restored onto it.
 */
namespace Pelberia.Filtering
{
    public interface IFilterFacetGroupState<T>
    {
        bool IsChanged(IFilterFacetGroup<T> group);

        void RestoreState(IFilterFacetGroup<T> group);
    }
}
