/*
 * Builds app-state view models by resolving them from Splat's Locator.Current. Whether instances
 * are shared depends on their registration. For info view models it sets the model and the
 * optional edit-labels callback after resolution.
 */
using System;
using Splat;
using TelvaRia.Core.ViewModels.AppState;
using TelvaRia.Model.DataFilters.Persistance;

namespace TelvaRia.Core.Services.AppState
{
    public class AppStateViewModelFactory : IAppStateViewModelFactory
    {
        public IAppStateInfoViewModel GetAppStateInfoViewModel(ApplicationStateInfo appStateInfo, Action<AppStateInfoViewModel> editLabelsCallback = null)
        {
            var viewModel = GetFromContainer<AppStateInfoViewModel>();
            viewModel.Model = appStateInfo;
            viewModel.EditLabelsCallback = editLabelsCallback;

            return viewModel;
        }

        public AppStatesViewModel GetAppStatesViewModel()
        {
            return GetFromContainer<AppStatesViewModel>();
        }

        private T GetFromContainer<T>()
        {
            return Locator.Current.GetService<T>();
        }

    }
}
