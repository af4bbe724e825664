/*
 * View models that track an IsSelected flag and act as an observable of it. The setter ignores
 * repeated values, calls the OnIsSelectedChanged hook and then raises PropertyChanged. Subscribe
 * forwards observers to a ReactiveUI stream of that property, which the plain variant builds in
 * its constructor and the model-bearing variant builds lazily on first subscription.
 */
using System;
using System.Linq.Expressions;

using ReactiveUI;

namespace Pelberia.Common.ViewModels
{
    public class SelectableViewModel : ViewModelBase, ISelectableModel
    {
        private readonly IObservable<bool> _selectedObservable;

        private bool _isSelected;

        public SelectableViewModel()
        {
            // ObservableForProperty skips the initial value by default, so subscribers see only
            // later changes.
            _selectedObservable = this.ObservableForProperty(x => x.IsSelected, x => x);
        }

        public SelectableViewModel(bool isSelected) : this()
        {
            // Writing the field directly raises no notification and skips OnIsSelectedChanged.
            _isSelected = isSelected;
        }

        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                if (_isSelected == value) return;
                _isSelected = value;
                // The hook runs before PropertyChanged, so an override sees the new value before
                // observers are told.
                OnIsSelectedChanged();
                this.RaisePropertyChanged(nameof(IsSelected));
            }
        }

        public IDisposable Subscribe(IObserver<bool> observer)
        {
            return _selectedObservable.Subscribe(observer);
        }

        protected virtual void OnIsSelectedChanged() { }
    }

    public class SelectableViewModel<TModel> : ViewModelBase<TModel>, ISelectableModel<TModel>
    {
        private readonly Lazy<IObservable<bool>> _selectedObservable;
        private bool _isSelected;

        public SelectableViewModel()
        {
            _selectedObservable = new Lazy<IObservable<bool>>(() => this.ObservableForProperty(x => x.IsSelected, x => x));
        }

        public SelectableViewModel(TModel model) : base(model)
        {
            _selectedObservable = new Lazy<IObservable<bool>>(() => this.ObservableForProperty(x => x.IsSelected, x => x));

        }

        /// <summary>
        /// Chains to this(model), so the lazy stream is set up before the flag is written without
        /// notification.
        /// </summary>
        public SelectableViewModel(TModel model, bool isSelected) : this(model)
        {
            _isSelected = isSelected;
        }

        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                if (_isSelected == value) return;
                _isSelected = value;
                OnIsSelectedChanged();
                this.RaisePropertyChanged(nameof(IsSelected));
            }
        }

        /// <summary>
        /// Notifies interested observers of selection events.
        /// </summary>
        /// <param name="observer"></param>
        /// <returns></returns>
        public IDisposable Subscribe(IObserver<bool> observer)
        {
            return _selectedObservable.Value.Subscribe(observer);
        }

        protected virtual void OnIsSelectedChanged() { }
    }
}
