/*
 * Base for report set data provider factories. GetDataProvider resolves every service a provider
 * needs from the Splat resolver and hands them, together with the parent set, to the subclass's
 * GetDataProviderInternal, which chooses the concrete provider type. Services are resolved again
 * on each call, so the resolver's registrations decide whether providers share instances.
 */
using Splat;
using TelvaRia.Core.Services.Reporting;
using TelvaRia.Core.StateProviders;
using TelvaRia.Data.Services.Performance;
using TelvaRia.Model.Services;
using Pelberia.Common;

namespace TelvaRia.Core.ViewModels.ReportGrid;

public abstract class ReportSetDataProviderFactoryBase : IReportSetDataProviderFactory
{
    /// <summary>
    /// Resolver from which every service is pulled on each GetDataProvider call.
    /// </summary>
    private readonly IReadonlyDependencyResolver _dependencyResolver;

    protected ReportSetDataProviderFactoryBase(IReadonlyDependencyResolver dependencyResolver)
    {
        _dependencyResolver = dependencyResolver;
    }

    /// <summary>
    /// The parent set is the only argument not taken from the resolver.
    /// </summary>
    public IReportSetDataProvider GetDataProvider(ReportsSetViewModelBase parentSet) =>
        GetDataProviderInternal(
            parentSet,
            GetService<IReportProvider>(),
            GetService<IReportExpressionsFactory>(),
            GetService<ITagReportsStateProvider>(),
            GetService<IReportExpressionsUpdater>(),
            GetService<IGlobalProgressStateProvider>(),
            GetService<IPerformanceCounterFactory>(),
            GetService<IMessageBoxService>(),
            GetService<IAuthenticationService>());

    protected abstract IReportSetDataProvider GetDataProviderInternal(
        ReportsSetViewModelBase parentSet,
        IReportProvider reportProvider,
        IReportExpressionsFactory reportExpressionsFactory,
        ITagReportsStateProvider tagReportsStateProvider,
        IReportExpressionsUpdater reportExpressionsUpdater,
        IGlobalProgressStateProvider globalProgressStateProvider,
        IPerformanceCounterFactory performanceCounterFactory,
        IMessageBoxService messageBoxService,
        IAuthenticationService authenticationService);

    /// <summary>
    /// Thin wrapper over Splat's generic GetService extension on the stored resolver.
    /// </summary>
    private T GetService<T>() => _dependencyResolver.GetService<T>();
}
