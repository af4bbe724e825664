/*
 * Bundles the line view model factory, the data provider factory, the details provider and the
 * sorting strategy into one object; each is stored as passed, with no checks, and exposed through
 * a get-only property.
 */
using TelvaRia.Core.Services.Reporting;

namespace TelvaRia.Core.ViewModels.ReportGrid;

public class ReportsSetServicesFacade : IReportsSetServicesFacade
{
    public ReportsSetServicesFacade(
        IReportLineViewModelFactory reportLineViewModelFactory,
        IReportSetDataProviderFactory dataProviderFactory,
        IReportDetailsProvider reportDetailsProvider,
        IReportRowsSortingStrategy sortingStrategy)
    {
        ReportLineViewModelFactory = reportLineViewModelFactory;
        DataProviderFactory = dataProviderFactory;
        ReportDetailsProvider = reportDetailsProvider;
        SortingStrategy = sortingStrategy;
    }

    public IReportLineViewModelFactory ReportLineViewModelFactory { get; }
    public IReportSetDataProviderFactory DataProviderFactory { get; }
    public IReportDetailsProvider ReportDetailsProvider { get; }
    public IReportRowsSortingStrategy SortingStrategy { get; }
}
