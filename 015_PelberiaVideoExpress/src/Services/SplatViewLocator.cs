using System;
using System.Collections.Generic;

using ReactiveUI;
using Splat;

namespace Pelberia.VideoExpress.Services
{
    /// <summary>
    /// Locates a view that is bound to a view model using Splat locator.
    /// </summary>
    public sealed class SplatViewLocator : IViewLocator, IEnableLogger
    {
        /// <summary>
        /// Registers a view for the specified view model type.
        /// </summary>
        /// <typeparam name="TViewModel">View model type that a view can be located for.</typeparam>
        /// <typeparam name="TView">View type that can be located for a view model.</typeparam>
        /// <param name="resolveViewCallback"/>
        /// <param name="contract"/>
        public void RegisterViewFor<TViewModel, TView>(Func<TView> resolveViewCallback = null, string contract = null)
            where TViewModel : class
            where TView : class, IViewFor<TViewModel>
        {
            // Without a callback, the view is resolved from Splat each time, under the same
            // contract used to look the view up.
            Func<IViewFor> createViewFunc = resolveViewCallback != null
                ? () => resolveViewCallback()
                : (() => (IViewFor)Locator.Current.GetService(typeof(TView), contract));

            // Dictionary.Add throws when the same view model and contract pair is registered
            // twice.
            _viewsByViewModelAndContract.Add(Tuple.Create(typeof(TViewModel), contract), createViewFunc);
        }

        /// <summary>
        /// Registers a view for the specified view model type.
        /// </summary>
        /// <typeparam name="TViewModel">View model type that a view can be located for.</typeparam>
        /// <param name="resolveViewTypeCallback"/>
        /// <param name="contract"/>
        public void RegisterViewFor<TViewModel>(Func<Type> resolveViewTypeCallback, string contract = null) where TViewModel : class
        {
            CommonContract.RequiresArgumentNotNull(resolveViewTypeCallback != null, nameof(resolveViewTypeCallback));
            // The view type is worked out on each resolve, not at registration time.
            _viewsByViewModelAndContract.Add(Tuple.Create(typeof(TViewModel), contract), () => (IViewFor)Locator.Current.GetService(resolveViewTypeCallback(), contract));
        }

        public IViewFor ResolveView<TViewModel>(TViewModel viewModel, string contract = null)
        {
            CommonContract.RequiresArgumentNotNull(viewModel != null, nameof(viewModel));

            // Uses the runtime type of the view model, so a registration for a base type or
            // interface does not match a derived instance.
            var viewModelAndContract = Tuple.Create(viewModel.GetType(), contract);

            Func<IViewFor> viewFactory;
            if (!_viewsByViewModelAndContract.TryGetValue(viewModelAndContract, out viewFactory))
            {
                // An unregistered view model type or contract fails here rather than returning
                // null.
                throw new ArgumentOutOfRangeException(nameof(viewModel), viewModel,
                                                      $"View for view model type {viewModelAndContract.Item1} is not registed in {GetType().Name}.");
            }

            return viewFactory();
        }

        private readonly Dictionary<Tuple<Type, string>, Func<IViewFor>> _viewsByViewModelAndContract = new Dictionary<Tuple<Type, string>, Func<IViewFor>>();
    }
}
