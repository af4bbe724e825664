/*
 * Report tab view model for the multi-game screen. It adds no behaviour of its own and passes the
 * multi-game chart and data-filter state providers, together with app state, data, notification
 * and configuration services, to ReportTabViewModel.
 */
using Pelberia.Baseball.App;
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Data.Service;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Common.Services;

namespace Pelberia.Baseball.Core.ViewModels.MultiGame;

public class MultiGameReportTabViewModel: ReportTabViewModel
{
    /// <summary>
    /// The body is empty; only the multi-game provider types it accepts set it apart.
    /// </summary>
    public MultiGameReportTabViewModel(IApplicationStateProvider appState,
                                        IMultiGameStateProvider chartState,
                                        IMultiGameDataFilterStateProvider dataFilterState,
                                        IDataService dataProvider,
                                        INotificationService notificationService,
                                        IConfigurationProvider configurationProvider)
        : base(appState, 
            chartState,
            dataFilterState,
            dataProvider,
            notificationService,
            configurationProvider)
    {

    }
}
