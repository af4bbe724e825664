/*
 * Adds edit transactions to a composite facet group. BeginEdit, CancelEdit and EndEdit are
 * forwarded to every child that implements IEditableObject, and IsChanged is true when any
 * editable child reports a change. GetState returns a composite snapshot of each editable child's
 * own state, and RestoreState writes that snapshot back into this group's children.
 */
using System.ComponentModel;
using System.Linq;
using ReactiveUI;

namespace Pelberia.Filtering
{
    public class CompositeEditableFilterFacetGroup<T> : CompositeFilterFacetGroup<T>, IEditableFilterFacetGroup<T>
    {
        static CompositeEditableFilterFacetGroup()
        {
            // The set is static on CompositeFilterFacetGroup<T>, so adding IsChanged makes the
            // base re-raise it for every composite of the same T whenever a child raises it or the
            // child list changes.
            CalculatedProperties.Add(nameof(IsChanged));
        }

        public virtual void BeginEdit()
        {
            foreach (var group in FacetGroups.OfType<IEditableObject>()) group.BeginEdit();
        }

        public virtual void CancelEdit()
        {
            foreach (var group in FacetGroups.OfType<IEditableObject>()) group.CancelEdit();
        }

        public virtual void EndEdit()
        {
            foreach (var group in FacetGroups.OfType<IEditableObject>()) group.EndEdit();
        }

        public bool IsChanged => FacetGroups.OfType<IEditableFilterFacetGroup<T>>().Any(f => f.IsChanged);

        public virtual IFilterFacetGroupState<T> GetState()
        {
            return new CompositeFilterFacetGroupState<T>(this);
        }

        public virtual void RestoreState(IFilterFacetGroupState<T> state)
        {
            // A null state would otherwise fail on the next line with a NullReferenceException
            // instead of an argument error.
            CommonContract.RequiresArgumentNotNull(state != null, nameof(state));
            state.RestoreState(this);
        }
    }
}
