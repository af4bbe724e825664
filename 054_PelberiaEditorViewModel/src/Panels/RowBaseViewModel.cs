/*
 * A base for panel rows that wrap a model object, whose abstract Id decides whether the row is
 * transient (null or empty Id). It fires ModelChanged and TextOverlayModelChanged with the model,
 * but only for non-transient rows, so unsaved rows never notify model listeners. It also carries
 * an IsAlert flag that raises a change only when the value differs.
 */
using System.Runtime.CompilerServices;
using ReactiveUI.Validation.Helpers;
using Pelberia.Editor.Model;

namespace Pelberia.Editor.ViewModel.Panels
{
    public abstract class RowBaseViewModel<TModel> : DynamicNotifiableObject, IItemWithAlert
        where TModel : class
    {
        public abstract string Id { get; }

        /// <summary>
        /// For example, an unsaved row with an empty Id is transient.
        /// </summary>
        public bool IsTransient => string.IsNullOrEmpty(Id);

        public event Action<TModel>? ModelChanged;
        public event Action<TModel>? TextOverlayModelChanged;

        bool _isAlert;

        public bool IsAlert
        {
            get => _isAlert;
            set
            {
                if (_isAlert != value)
                {
                    _isAlert = value;
                    RaisePropertyChanged(nameof(IsAlert));
                }
            }
        }

        protected TModel Model { get; }

        protected RowBaseViewModel(TModel model)
        {
            Model = model;
        }

        public TModel GetModel()
        {
            return Model;
        }

        protected void RaiseModelChanged([CallerMemberName] string propertyName = null)
        {
            // Transient rows return without invoking listeners; the propertyName argument is not
            // passed on.
            if (!IsTransient)
                ModelChanged?.Invoke(Model);
        }

        protected void RaiseTextOverlayModelChanged([CallerMemberName] string propertyName = null)
        {
            if (!IsTransient)
                TextOverlayModelChanged?.Invoke(Model);
        }

    }
}
