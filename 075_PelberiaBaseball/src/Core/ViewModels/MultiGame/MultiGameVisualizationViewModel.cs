/*
 * Multi-game visualization view model. It adds no behaviour and passes the multi-game data-filter
 * and chart state providers, together with navigation, localization, settings, export, data and
 * dispatcher services, to MultiVisualizationViewModel.
 */
using Pelberia.Baseball.Core.Services;
using Pelberia.Common.Services;
using Pelberia.Baseball.Core.Services.StateProvider.Localization;
using Pelberia.Baseball.Data.DataExport;
using Pelberia.Baseball.Data.Service;
using Pelberia.Controls.Wrappers;

namespace Pelberia.Baseball.Core.ViewModels.MultiGame;

public sealed class MultiGameVisualizationViewModel : MultiVisualizationViewModel
{
    /// <summary>
    /// The multi-game provider interface types taken here are all that separate this from other
    /// variants.
    /// </summary>
    public MultiGameVisualizationViewModel(IMultiGameDataFilterStateProvider dataFilterState, 
        IMultiGameStateProvider chartState, 
        INavigationStateProvider navigation,
        INotificationService notificationService,
        ILocalizationStateProvider localizationStateProvider,
        IChartsSettingsService settings,
        ILocalizationService localization,
        IConfigurationProvider configurationProvider,
        IDataService dataService,
        ICsvExportHelper csvExportHelper,
        IDispatcherWrapper dispatcher)
        : base(dataFilterState,
               chartState, navigation,
               notificationService,
               localizationStateProvider,
               settings,
               localization,
               configurationProvider,
               dataService,
               csvExportHelper,
               dispatcher)
    {
    }
}
