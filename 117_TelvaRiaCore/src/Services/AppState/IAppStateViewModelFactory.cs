/*
 * Creates view models for saved application states and for the state list. The edit-labels
 * callback is optional.
 */
using TelvaRia.Core.ViewModels.AppState;
using TelvaRia.Model.DataFilters.Persistance;

namespace TelvaRia.Core.Services.AppState;

public interface IAppStateViewModelFactory
{
    IAppStateInfoViewModel GetAppStateInfoViewModel(ApplicationStateInfo appStateInfo, 
        System.Action<AppStateInfoViewModel> editLabelsCallback = null);
    AppStatesViewModel GetAppStatesViewModel();
}
