/*
 * Games counterpart of ReportSetDataProviderFactory: it takes the same services resolved by
 * ReportSetDataProviderFactoryBase but builds a ReportSetGamesDataProvider, a new one on each
 * call.
 */
using TelvaRia.Core.Services.Reporting;
using TelvaRia.Core.StateProviders;
using TelvaRia.Data.Services.Performance;
using TelvaRia.Model.Services;
using Pelberia.Common;

namespace TelvaRia.Core.ViewModels.ReportGrid;

public class ReportSetGamesDataProviderFactory : ReportSetDataProviderFactoryBase, IReportSetGamesDataProviderFactory
{
    public ReportSetGamesDataProviderFactory(Splat.IReadonlyDependencyResolver dependencyResolver) : base(dependencyResolver)
    {}

    /// <summary>
    /// The result is typed as IReportSetDataProvider, so callers that need games members such as
    /// GetMissingStats must cast it to IReportSetGamesDataProvider.
    /// </summary>
    protected override IReportSetDataProvider GetDataProviderInternal(
        ReportsSetViewModelBase parentSet,
        IReportProvider reportProvider, 
        IReportExpressionsFactory reportExpressionsFactory,
        ITagReportsStateProvider tagReportsStateProvider,
        IReportExpressionsUpdater reportExpressionsUpdater,
        IGlobalProgressStateProvider globalProgressStateProvider,
        IPerformanceCounterFactory performanceCounterFactory,
        IMessageBoxService messageBoxService,
        IAuthenticationService authenticationService) =>
        new ReportSetGamesDataProvider(parentSet, reportProvider, reportExpressionsFactory, tagReportsStateProvider, reportExpressionsUpdater, globalProgressStateProvider,
            performanceCounterFactory, messageBoxService, authenticationService);
}
