/*
 * Adds a typed Model to the base view model, with a one-time Initialize hook and a set of
 * disposables tied to the current model. Assigning a different model first runs Initialize if it
 * has not run yet. It then calls OnModelChanging, which disposes and replaces non-empty model
 * disposables, raises the changing and changed notifications and calls OnModelChanged. Assigning
 * an equal value does nothing. Dispose releases the model disposables before the base children.
 */
using ReactiveUI;
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;

namespace Pelberia.Common
{
    public class ViewModelBase<TModel> : ViewModelBase, IViewModel<TModel>, IDisposableModelParent
    {
        private TModel _model;

        private CompositeDisposable _modelDisposables = new CompositeDisposable();

        private Boolean _initialized = false;

        public ViewModelBase() : base() { }

        public ViewModelBase(TModel model) : this()
        {
            _model = model;
            // Initialize is virtual and runs here during construction, before the bodies of
            // derived constructors.
            NotifyInitialize();
        }

        [Obsolete("Use DisposeWithModel extension method instead!")]
        protected CompositeDisposable ModelDisposables => _modelDisposables;

        public TModel Model
        {
            get
            {
                return _model;
            }
            set
            {
                if (!Equals(_model, value))
                {
                    NotifyInitialize();

                    // Overrides may change the value through ref before it is stored.
                    OnModelChanging(ref value);
                    this.RaisePropertyChanging(nameof(Model));
                    _model = value;
                    this.RaisePropertyChanged(nameof(Model));
                    OnModelChanged();
                }
            }
        }

        public virtual void SetModel(Object model)
        {
            Model = (TModel)model;
        }

        public void SetModelForced(Object model)
        {
            // Resetting to default first makes an equal model go through the full change path
            // again. For example, with a non-null model m already set, both calls fire, so m's
            // disposables are released and the notifications are raised twice.
            SetModel(default(TModel));
            SetModel(model);
        }

        protected virtual void OnModelChanging(ref TModel newValue)
        {
            if (_modelDisposables.Count > 0)
            {
                _modelDisposables.Dispose();
                _modelDisposables = new CompositeDisposable();
            }
        }

        protected virtual void OnModelChanged()
        {
        }

        protected override void Dispose(Boolean disposing)
        {
            _modelDisposables?.Dispose();

            base.Dispose(disposing);
        }

        void IDisposableModelParent.AddModelDisposable(IDisposable disposable) => _modelDisposables.Add(disposable);

        private void NotifyInitialize()
        {
            if (!_initialized)
            {
                Initialize();
                _initialized = true;
            }
        }

        protected virtual void Initialize()
        {
        }
    }
}
