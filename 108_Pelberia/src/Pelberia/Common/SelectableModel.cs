/*
 * Selection state that is itself an observable of bools: IsSelected raises ReactiveUI change
 * notifications, Subscribe forwards observers to a property-change stream built lazily on first
 * subscription, and the generic form also carries a model.
 */
using System;
using System.Reactive.Subjects;

using ReactiveUI;

namespace Pelberia.Common
{
    public class SelectableModel : ReactiveObject, ISelectableModel
    {
        private readonly Lazy<IObservable<bool>> _selectedObservable;
        private bool _isSelected;

        public SelectableModel(bool isSelected = false)
        {
            _isSelected = isSelected;
            _selectedObservable  = new Lazy<IObservable<bool>>(() => this.ObservableForProperty(x => x.IsSelected, x => x));
        }

        public bool IsSelected
        {
            get => _isSelected;
            // RaiseAndSetIfChanged notifies only when the value differs, so setting true twice
            // notifies once.
            set => this.RaiseAndSetIfChanged(ref _isSelected, value);
        }

        public IDisposable Subscribe(IObserver<bool> observer)
        {
            return _selectedObservable.Value.Subscribe(observer);
        }
    }

    public class SelectableModel<T> : SelectableModel, ISelectableModel<T> 
    {
        public SelectableModel(T model, bool isSelected = false) : base(isSelected)
        {
            Model = model;
        }

        public T Model { get; private set; }
    }
}
