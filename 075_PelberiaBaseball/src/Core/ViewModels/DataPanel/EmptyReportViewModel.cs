/*
 * Declares a sealed report view model over the general IReportData type that adds no members, so
 * all its behavior comes from the ReportViewModel base.
 */
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Data.Service;
using Pelberia.Baseball.Model.DataPanel;
using Pelberia.Common.Services;

namespace Pelberia.Baseball.Core.ViewModels.DataPanel;

public sealed class EmptyReportViewModel : ReportViewModel<IReportData>
{
    /// <summary>
    /// Hands the five injected services to the base constructor unchanged and in the same order.
    /// </summary>
    public EmptyReportViewModel(IDataService dataProvider
        , INavigationStateProvider navigationStateProvider
        , INotificationService notificationService
        , IDataPanelStateProvider dataPanelState
        , IDataFilterStateProvider dataFilterState
        ) : base(dataProvider, navigationStateProvider, notificationService, dataPanelState, dataFilterState)
    {
    }
}
