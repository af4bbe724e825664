/*
 * Extends the report set data provider for games views. When the shot-types view is selected, it
 * fetches a "shot" report and a "jumperdistance" report in parallel and merges them; otherwise it
 * uses the base single-filter fetch. Each successful fetch raises DefaultStatsLoaded or
 * ShotTypeStatsLoaded. GetMissingStats refetches with the current shared filter and joins the
 * result into the existing rows, outside the cancellation tracking that GetReportData uses.
 */
using TelvaRia.Core.Extensions;
using TelvaRia.Core.Services.Reporting;
using TelvaRia.Core.StateProviders;
using TelvaRia.Core.ViewModels.Filters;
using TelvaRia.Data.Services.Performance;
using TelvaRia.Model.DataFilters.Expressions;
using TelvaRia.Model.Extensions;
using TelvaRia.Model.Reporting;
using TelvaRia.Model.Services;
using Pelberia.Common;
using System.Reactive;
using System.Reactive.Subjects;
using ReactiveUI;

namespace TelvaRia.Core.ViewModels.ReportGrid;

public class ReportSetGamesDataProvider : ReportSetDataProvider, IReportSetGamesDataProvider
{
    /// <summary>
    /// Both subjects are created lazily by their properties, so GetReport's signals go nowhere
    /// until someone reads them.
    /// </summary>
    private ISubject<Unit>? _defaultStatsLoaded;
    private ISubject<Unit>? _shotTypeStatsLoaded;

    public ReportSetGamesDataProvider(
        ReportsSetViewModelBase parentSet,
        IReportProvider reportProvider,
        IReportExpressionsFactory reportExpressionsFactory,
        ITagReportsStateProvider tagReportsStateProvider,
        IReportExpressionsUpdater expressionsUpdater,
        IGlobalProgressStateProvider globalProgressStateProvider,
        IPerformanceCounterFactory performanceCounterFactory,
        IMessageBoxService messageBoxService,
        IAuthenticationService authenticationService)
        : base(parentSet, reportProvider, reportExpressionsFactory, tagReportsStateProvider, expressionsUpdater, globalProgressStateProvider,
            performanceCounterFactory, messageBoxService, authenticationService)
    {}
    
    public IObservable<Unit> DefaultStatsLoaded => _defaultStatsLoaded ??= new ScheduledSubject<Unit>(RxApp.MainThreadScheduler);
    public IObservable<Unit> ShotTypeStatsLoaded => _shotTypeStatsLoaded ??= new ScheduledSubject<Unit>(RxApp.MainThreadScheduler);
    
    /// <summary>
    /// GetReportData reaches this only without a comparison; GetMultiReport is not overridden, so
    /// comparison loads raise neither signal.
    /// </summary>
    protected override async Task<TaggingReport> GetReport(IReadOnlyCollection<TagPlaceholder> tags, ICompositeFilter compositeFilter, bool rootRowsOnly, CancellationToken cancellationToken)
    {
        if (ParentSet.Options.SelectedViewOption == ReportsViewOption.ShotTypes)
        {
            var shotTypesReport = await GetShotTypesReport(compositeFilter, rootRowsOnly, cancellationToken);
            // Signals only after the report arrives; a failed or cancelled fetch raises nothing.
            _shotTypeStatsLoaded?.OnNext(Unit.Default);
            return shotTypesReport;
        }
        else
        {
            var result = await base.GetReport(tags, compositeFilter, rootRowsOnly, cancellationToken);
            _defaultStatsLoaded?.OnNext(Unit.Default);
            return result;
        }
    }
    
    private async Task<TaggingReport> GetShotTypesReport(ICompositeFilter compositeFilter, bool rootRowsOnly, CancellationToken cancellationToken)
    {
        // Both payloads are built from ParentSet.SelectedTags, not from the tags argument, and
        // differ only in their third argument.
        var shotTypesInterimPayload = ReportExpressionsFactory.BuildReportPayload(ParentSet.SelectedTags, compositeFilter, "shot");
        var shotDistancesInterimPayload = ReportExpressionsFactory.BuildReportPayload(ParentSet.SelectedTags, compositeFilter, "jumperdistance");

        var shotTypesResultTask = ReportProvider.GetReport(shotTypesInterimPayload, rootRowsOnly, cancellationToken);
        var shotDistancesResultTask = ReportProvider.GetReport(shotDistancesInterimPayload, rootRowsOnly, cancellationToken);

        // Both requests run at once; if either throws, this await rethrows and nothing is merged,
        // and afterwards .Result does not block.
        await Task.WhenAll(shotTypesResultTask, shotDistancesResultTask);
            
        var shotTypesResult = shotTypesResultTask.Result;
        var shotDistancesResult = shotDistancesResultTask.Result;

        // The merged result is returned as one report.
        return shotTypesResult.MergeGamesReports(shotDistancesResult);
    }

    public async Task GetMissingStats(CancellationToken cancellationToken = default)
    {
        var statusSubject = new LoadingStatusSubject(null);
        using var operationToken = GlobalProgressStateProvider.IsFetchingReports.SetProgress(statusSubject.Format(string.Empty));
        using var _ = statusSubject.SafeSubscribe(v => GlobalProgressStateProvider.IsFetchingReports.UpdateProgress(operationToken, v));
        try
        {
            statusSubject.OnNext("Getting stats...");
            // ExecuteAndHandleApiErrors receives three messages for its error cases; cancellation
            // through the caller's token is swallowed after it.
            await MessageBoxService.ExecuteAndHandleApiErrors(
                () => GetMissingStatsBase(cancellationToken), 
                "An error occurred. Unable to load report data.",
                "An error occurred. Unable to load report data. Connection has timed out.",
                "An error occurred. Unable to load report data.");
        }
        catch (OperationCanceledException) when (cancellationToken.IsCancellationRequested)
        {  }
    }

    private async Task GetMissingStatsBase(CancellationToken cancellationToken = default)
    {
        // This fetch uses only the caller's token and tracks no token source, so CancelLoad and
        // logout cannot stop it.
        var rootRowsOnly = ParentSet.IsDetailsLoadLazy;
        var filter = GetCompositeFilter();

        // GetReport is virtual, so the current view option chooses between the shot-type fetch and
        // the default fetch here; no comparison payload is built.
        var report = await GetReport(ParentSet.SelectedTags, filter, rootRowsOnly, cancellationToken);

        if (report is null)
            return;

        var containingRows = ReportProvider.CreateDefaultStageTaggingReport(report);
        // JoinRows merges into the existing rows, whereas RefreshReportData replaces them all.
        ParentSet.JoinRows(containingRows);
    }
}
