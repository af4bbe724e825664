/*
 * Keeps one view model per requested type. It creates each through the injected factory on first
 * request and returns that same instance afterwards. Clear and Dispose both dispose every cached
 * view model that implements IDisposable, then empty the map.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Pelberia.Baseball.Core.ViewModels;
using Pelberia.Common;

namespace Pelberia.Baseball.Core.Services.Caching
{
    public sealed class ViewModelCache : IDisposable
    {
        private readonly IViewModelFactory _viewModelFactory;

        private readonly Dictionary<Type, IViewModel> _cache = new Dictionary<Type, IViewModel>();

        public ViewModelCache(IViewModelFactory viewModelFactory)
        {
            _viewModelFactory = viewModelFactory;
        }

        public IViewModel GetViewModel(Type viewModelType)
        {
            IViewModel viewModel = null;
            // A miss calls the factory once and stores whatever it returns. A null result would
            // also be stored and returned on later calls.
            if (!_cache.TryGetValue(viewModelType, out viewModel))
            {
                viewModel = _viewModelFactory.Create(viewModelType);
                _cache.Add(viewModelType, viewModel);
            }

            return viewModel;
        }

        public void Clear()
        {
            // The values are copied into an array before any Dispose call runs, and the map is
            // emptied only after the loop.
            foreach (IDisposable viewModel in _cache.Values.OfType<IDisposable>().ToArray())
            {
                viewModel.Dispose();
            }

            _cache.Clear();
        }

        public void Dispose()
        {
            this.Clear();
        }
    }
}
