/*
 * Concrete factory that turns the services resolved by ReportSetDataProviderFactoryBase into a
 * plain ReportSetDataProvider for the given report set; its sibling
 * ReportSetGamesDataProviderFactory builds the games variant from the same inputs.
 */
using TelvaRia.Core.Services.Reporting;
using TelvaRia.Core.StateProviders;
using TelvaRia.Data.Services.Performance;
using TelvaRia.Model.Services;
using Pelberia.Common;

namespace TelvaRia.Core.ViewModels.ReportGrid;

public class ReportSetDataProviderFactory : ReportSetDataProviderFactoryBase
{
    public ReportSetDataProviderFactory(Splat.IReadonlyDependencyResolver dependencyResolver)
        : base(dependencyResolver)
    {}

    /// <summary>
    /// Passes every argument straight through, in the constructor's order, and returns a new
    /// provider on each call.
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
        new ReportSetDataProvider(parentSet, reportProvider, reportExpressionsFactory, tagReportsStateProvider, reportExpressionsUpdater, globalProgressStateProvider,
            performanceCounterFactory, messageBoxService, authenticationService);
}
