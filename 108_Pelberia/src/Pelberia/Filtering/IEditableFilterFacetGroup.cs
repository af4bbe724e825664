/*
 * Adds IEditableObject edit transactions, change tracking and state capture to a facet group.
 */
using System.ComponentModel;

namespace Pelberia.Filtering
{
    public interface IEditableFilterFacetGroup<T> : IFilterFacetGroup<T>, IEditableObject
    {
        bool IsChanged { get; }

        IFilterFacetGroupState<T> GetState();
    }
}
