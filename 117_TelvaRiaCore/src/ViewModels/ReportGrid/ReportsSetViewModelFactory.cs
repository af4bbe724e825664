/*
 * Produces the report sets the report grid can show. Every set shares one services facade
 * assembled from the default row factory, a disabled details provider and the default sorting
 * strategy, while the remaining injected services pass straight into each set. The PCLA report
 * builder set is the only one, and it is created only when the scope service grants builder
 * access, so callers can receive an empty list.
 */
using Avalonia.Threading;
using TelvaRia.Core.Services.Reporting;
using TelvaRia.Core.StateProviders;
using TelvaRia.Data.Services.Performance;
using TelvaRia.Model.Services;
using TelvaRia.Model.Services.DataGrid;
using Pelberia.Common;

namespace TelvaRia.Core.ViewModels.ReportGrid;

public class ReportsSetViewModelFactory : IReportsSetViewModelFactory
{
    private readonly IScopeService _scopeService;
    private readonly IAppliedFilterStateProvider _appliedFilterStateProvider;
    private readonly ITagReportsStateProvider _tagReportsStateProvider;
    private readonly ITaggingViewModelFactory _viewModelFactory;
    private readonly IReportSetDataProviderFactory _reportSetDataProviderFactory;
    private readonly IPerformanceCounterFactory _performanceCounterFactory;
    private readonly IReportDetailsProviderFactory _reportDetailsProviderFactory;
    private readonly IReportRowsSortingStrategyFactory _sortingStrategyFactory;
    private readonly IReportLineViewModelFactoryProvider _rowFactoryProvider;
    private readonly IDataCollectionViewBuilderFactory _dataCollectionViewBuilderFactory;
    private readonly IMessageBoxService _messageBoxService;
    /// <summary>
    /// Optional and stored as given, possibly null; it is forwarded unchanged to each report set.
    /// </summary>
    private readonly IDispatcher _dispatcher;

    public ReportsSetViewModelFactory(
        IScopeService scopeService,
        IAppliedFilterStateProvider appliedFilterStateProvider,
        ITagReportsStateProvider tagReportsStateProvider,
        ITaggingViewModelFactory viewModelFactory,
        IReportSetDataProviderFactory reportSetDataProviderFactory,
        IPerformanceCounterFactory performanceCounterFactory,
        IReportDetailsProviderFactory reportDetailsProviderFactory,
        IReportRowsSortingStrategyFactory sortingStrategyFactory,
        IReportLineViewModelFactoryProvider rowFactoryProvider,
        IDataCollectionViewBuilderFactory dataCollectionViewBuilderFactory,
        IMessageBoxService messageBoxService,
        IDispatcher dispatcher = null)
    {
        _scopeService = scopeService;
        _appliedFilterStateProvider = appliedFilterStateProvider;
        _tagReportsStateProvider = tagReportsStateProvider;
        _viewModelFactory = viewModelFactory;
        _reportSetDataProviderFactory = reportSetDataProviderFactory;
        _performanceCounterFactory = performanceCounterFactory;
        _reportDetailsProviderFactory = reportDetailsProviderFactory;
        _sortingStrategyFactory = sortingStrategyFactory;
        _rowFactoryProvider = rowFactoryProvider;
        _dataCollectionViewBuilderFactory = dataCollectionViewBuilderFactory;
        _messageBoxService = messageBoxService;
        _dispatcher = dispatcher;
    }

    /// <summary>
    /// Builds new view models on every call, so each call returns new instances around a newly
    /// built facade.
    /// </summary>
    public async Task<IReadOnlyCollection<ReportsSetViewModelBase>> GetReportsSets()
    {
        var reportsSets = new List<ReportsSetViewModelBase>();

        var lineFactory = _rowFactoryProvider.GetDefaultFactory();
        // Sets built here receive the disabled details provider rather than an active one.
        var detailsProvider = _reportDetailsProviderFactory.GetDisabledProvider();
        var sortingStrategy = _sortingStrategyFactory.GetDefaultStrategy();
        var servicesFacade = new ReportsSetServicesFacade(lineFactory, _reportSetDataProviderFactory,
            detailsProvider, sortingStrategy);

        // Without builder access the method returns an empty list rather than null, so callers can
        // iterate the result directly.
        if (_scopeService.HasPCLABuilderAccess())
        {
            // Passes the shared facade plus a fixed identifier and caption for the PCLA builder,
            // together with the injected services.
            reportsSets.Add(
                new ReportsSetViewModel(servicesFacade, _dataCollectionViewBuilderFactory, _appliedFilterStateProvider,
                    _tagReportsStateProvider, _viewModelFactory, _performanceCounterFactory, _messageBoxService,
                    "PCLAReportBuilder", "PCLA Report Builder", _dispatcher));
        }

        return reportsSets;
    }
}
