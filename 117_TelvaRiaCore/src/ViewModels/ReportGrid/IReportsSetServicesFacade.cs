/*
 * Bundles the row factory, data provider factory, report details provider and sorting strategy
 * into one object.
 */
using TelvaRia.Core.Services.Reporting;

namespace TelvaRia.Core.ViewModels.ReportGrid;

public interface IReportsSetServicesFacade
{
    IReportLineViewModelFactory ReportLineViewModelFactory { get; }
    IReportSetDataProviderFactory DataProviderFactory { get; }
    IReportDetailsProvider ReportDetailsProvider { get; }

    IReportRowsSortingStrategy SortingStrategy { get; }
}
