/*
 * Practice-mode visualization view model with no behaviour of its own. It hands the practice
 * filter-state and chart-state providers, plus the shared localization, export, data and
 * dispatcher services, to MultiVisualizationViewModel, which does all the work.
 */
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Core.Services.StateProvider.Localization;
using Pelberia.Baseball.Data.DataExport;
using Pelberia.Baseball.Data.Service;
using Pelberia.Common.Services;
using Pelberia.Controls.Wrappers;

namespace Pelberia.Baseball.Core.ViewModels.MultiGame
{
    public sealed class MultiPracticeVisualizationViewModel : MultiVisualizationViewModel
    {
        /// <summary>
        /// Arguments are forwarded positionally in the order they are declared, so any change to
        /// the base signature must be mirrored here.
        /// </summary>
        public MultiPracticeVisualizationViewModel(
           IMultiPracticeDataFilterStateProvider dataFilterState,
           IMultiPracticeStateProvider chartState,
           INavigationStateProvider navigation,
           INotificationService notificationService,
           ILocalizationStateProvider localizationStateProvider,
           IChartsSettingsService settings,
           ILocalizationService localization,
           IConfigurationProvider configurationProvider,
           IDataService dataService,
           ICsvExportHelper csvExportHelper,
           IDispatcherWrapper dispatcher
           ) : base(dataFilterState, chartState, navigation, notificationService, localizationStateProvider, settings, localization, configurationProvider, dataService, csvExportHelper, dispatcher)
        {
        }
    }
}
