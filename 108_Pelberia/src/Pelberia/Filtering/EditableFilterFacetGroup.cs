/*
 * Adds edit transactions to a facet group. BeginEdit snapshots the state and watches the facet
 * list, and IsChanged compares the current facets with that snapshot. CancelEdit restores the
 * snapshot, while EndEdit keeps the edits. Both end calls drop the snapshot and subscriptions, so
 * IsChanged is false outside an edit.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using ReactiveUI;

namespace Pelberia.Filtering
{
    public abstract class EditableFilterFacetGroup<T> : FilterFacetGroup<T>, IEditableFilterFacetGroup<T>
    {
        protected IFilterFacetGroupState<T> _state;
        protected CompositeDisposable _editDisposables;

        public virtual void BeginEdit()
        {
            // A repeated BeginEdit keeps the first snapshot, so nested calls do nothing.
            if (_state != null) return;

            _state = GetState();

            // During an edit, any change to the facet list or to a facet raises IsChanged; these
            // subscriptions are disposed when the edit ends.
            _editDisposables = new CompositeDisposable {
                _allFacets.Changed.Subscribe(_ => this.RaisePropertyChanged("IsChanged")),
                _allFacets.ItemChanged.Subscribe(_ => this.RaisePropertyChanged("IsChanged"))
            };
        }

        public virtual void CancelEdit()
        {
            if (_state == null) return;

            // Restoring happens only if something differs from the snapshot.
            if (IsChanged) _state.RestoreState(this);

            _editDisposables?.Dispose();
            _editDisposables = null;

            _state = null;

            // Raised after _state is cleared, so listeners read IsChanged as false.
            if (!IsEmpty) this.RaisePropertyChanged("IsChanged");
        }

        public virtual void EndEdit()
        {
            if (_state == null) return;

            _editDisposables.Dispose();
            _editDisposables = null;

            _state = null;

            // Notifies that IsChanged has dropped to false now the snapshot is gone.
            this.RaisePropertyChanged("IsChanged");
        }

        public bool IsChanged
        {
            get
            {
                return _state != null && _state.IsChanged(this);
            }
        }

        public virtual IFilterFacetGroupState<T> GetState()
        {
            return new FilterFacetGroupState<T>(this);
        }
    }
}
