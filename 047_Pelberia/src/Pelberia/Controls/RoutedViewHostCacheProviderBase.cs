using System;
using System.Linq;
using ReactiveUI;

namespace Pelberia.Controls
{
    /// <summary>
    /// An implementation that handles Views only for the current active ViewModel. That is, when a new
    /// ViewModel becomes active, all other Views are removed from the exposed cache.
    /// </summary>
    /// <seealso cref="IRoutedViewHostCacheProvider" />
    public abstract class RoutedViewHostCacheProviderBase : ReactiveObject, IRoutedViewHostCacheProvider
    {
        /// <summary>
        /// Shared by derived providers, which choose when views are removed.
        /// </summary>
        protected readonly ReactiveList<IViewFor> _views = new ReactiveList<IViewFor>();

        /// <inheritdoc />
        public abstract IViewFor CurrentView { get; set; }

        /// <inheritdoc />
        public IReadOnlyReactiveList<IViewFor> Views => _views;

        /// <inheritdoc />
        public IViewFor GetView(IRoutableViewModel viewModel)
        {
            if (viewModel is null)
            {
                throw new ArgumentNullException(nameof(viewModel));
            }

            // Prefers the view already bound to this exact view model; failing that, any view
            // whose view model is of the same type is reused. Returns null when neither exists.
            return _views.FirstOrDefault(v => v.ViewModel == viewModel) ??
                   _views.FirstOrDefault(v => v.ViewModel?.GetType() == viewModel.GetType());
        }

        /// <inheritdoc />
        public virtual void Clear()
        {
            var view = CurrentView;
            // Keeps only the current view; when CurrentView is null every view is removed.
            _views.RemoveAll(_views.Where(v => v != view).ToList());
        }

        /// <inheritdoc />
        public virtual void AddView(IRoutableViewModel viewModel, IViewFor view)
        {
            if (viewModel is null)
            {
                throw new ArgumentNullException(nameof(viewModel));
            }

            if (view is null)
            {
                throw new ArgumentNullException(nameof(view));
            }

            // Duplicates are not checked, so adding the same view twice stores it twice.
            _views.Add(view);
        }
    }
}
