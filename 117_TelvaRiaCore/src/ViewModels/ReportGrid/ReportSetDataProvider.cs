/*
 * Loads tagging report data for one report set and puts it into the parent set's rows.
 * RefreshReportData checks the team filter, the selected tags and the filter setup, and clears or
 * blanks rows when a check fails. Otherwise it calls GetReportData, which refreshes tag
 * expressions and then fetches either a single report or a comparison report through the virtual
 * GetReport or GetMultiReport. Only one load is tracked at a time, in _loadCancelTokenSrc;
 * starting a new load or logging out cancels the previous one. While a load runs, its progress
 * text is published to the global fetching-reports indicator.
 */
using Pelberia;
using DynamicData;
using ReactiveUI;
using TelvaRia.Core.Extensions;
using TelvaRia.Core.Services.Reporting;
using TelvaRia.Core.StateProviders;
using TelvaRia.Core.ViewModels.DataPanel;
using TelvaRia.Core.ViewModels.Filters;
using TelvaRia.Data.Services.Performance;
using TelvaRia.Model.DataFilters;
using TelvaRia.Model.DataFilters.Expressions;
using TelvaRia.Model.DataFilters.Persistance;
using TelvaRia.Model.DataFilters.Team;
using TelvaRia.Model.Extensions;
using TelvaRia.Model.Reporting;
using TelvaRia.Model.Services;
using Pelberia.Common;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Subjects;

namespace TelvaRia.Core.ViewModels.ReportGrid;

public class ReportSetDataProvider : IReportSetDataProvider
{
    private readonly CompositeDisposable _childDisposables = new();
    private readonly ITagReportsStateProvider _tagReportsStateProvider;
    private readonly IReportExpressionsUpdater _expressionsUpdater;
    private readonly IPerformanceCounterFactory _performanceCounterFactory;
    /// <summary>
    /// Created lazily by DataRefreshing, so RefreshReportData signals nobody until something has
    /// read that property.
    /// </summary>
    private ISubject<Unit>? _dataRefreshing;
    /// <summary>
    /// Source for the load in flight, null when none; GetReportData replaces it and CancelLoad
    /// cancels, disposes and clears it.
    /// </summary>
    private CancellationTokenSource? _loadCancelTokenSrc;

    public ReportSetDataProvider(
        ReportsSetViewModelBase parentSet,
        IReportProvider reportProvider,
        IReportExpressionsFactory reportExpressionsFactory,
        ITagReportsStateProvider tagReportsStateProvider,
        IReportExpressionsUpdater expressionsUpdater,
        IGlobalProgressStateProvider globalProgressStateProvider,
        IPerformanceCounterFactory performanceCounterFactory,
        IMessageBoxService messageBoxService,
        IAuthenticationService authenticationService)
    {
        ParentSet = parentSet;
        ReportExpressionsFactory = reportExpressionsFactory;
        ReportProvider = reportProvider;
        GlobalProgressStateProvider = globalProgressStateProvider;
        _tagReportsStateProvider = tagReportsStateProvider;
        _expressionsUpdater = expressionsUpdater;
        _performanceCounterFactory = performanceCounterFactory;
        MessageBoxService = messageBoxService;
        
        // Logging out cancels any report load still in flight.
        authenticationService.LoggedOut.Subscribe(_ => CancelLoad(), true)
            .DisposeWith(this);
    }

    public void AddChildDisposable(IDisposable disposable) => _childDisposables.Add(disposable);

    /// <summary>
    /// Disposes only what was registered through AddChildDisposable.
    /// </summary>
    public void Dispose() => _childDisposables.Dispose();

    /// <summary>
    /// Subscribers receive events on the main thread scheduler.
    /// </summary>
    public IObservable<Unit> DataRefreshing => _dataRefreshing ??= new ScheduledSubject<Unit>(RxApp.MainThreadScheduler);

    protected ReportsSetViewModelBase ParentSet { get; }
    protected IReportProvider ReportProvider { get; }
    protected IReportExpressionsFactory ReportExpressionsFactory { get; }
    protected IGlobalProgressStateProvider GlobalProgressStateProvider { get; }
    protected IMessageBoxService MessageBoxService { get; }

    public void ClearData()
    {
        ParentSet.ReportRowsSource.Clear();
    }
    
    public async Task RefreshReportData(ICompositeFilter compositeFilter)
    {
        try
        {
            // Raised before any check, so listeners hear it even when the refresh ends early.
            _dataRefreshing?.OnNext(Unit.Default);
            
            var teamFilter = compositeFilter.GetChildFilter<TeamFilter>();

            // With an empty team filter or no tags, the rows are cleared and each input-stage tag
            // gets an empty row in place of its own.
            if (teamFilter.IsEmpty || !ParentSet.SelectedTags.Any())
            {
                ParentSet.ReportRowsSource.Clear();
                ParentSet.SelectedTags
                    .Where(tag => tag.GenerationStageType == ReportGenerationStageType.Inputs)
                    .DoNow(ParentSet.ReplaceRowInReportWithEmptyRow);

                return;
            }

            if (!ParentSet.ValidateFiltersSetup(compositeFilter))
            {
                ParentSet.ReportRowsSource.Clear();
                return;
            }

            var tagPayloadWithData = await GetReportData(compositeFilter, ParentSet.SelectedTags);

            // Null covers missing filters or tags, a cancelled load and an error already shown to
            // the user; in those cases the existing rows are left as they were.
            if (tagPayloadWithData is null)
                return;

            var rootRowsOnly = ReportProvider.CreateDefaultStageTaggingReport(tagPayloadWithData);
            ParentSet.ReplaceAllRows(rootRowsOnly);
        }
        finally
        {
            // Runs on every path, including early returns and exceptions, so listeners always
            // learn the refresh finished.
            _tagReportsStateProvider.ReportsRefreshed.Send();
        }
    }

    public async Task<TaggingReport?> GetReportData(ICompositeFilter compositeFilter, IReadOnlyCollection<TagPlaceholder> tags)
    {
        // With no active and available filter, or no tags, nothing is fetched and no progress is
        // shown.
        if (!compositeFilter.GetActiveAndCurrentlyAvailableFilters().Any() || !tags.Any())
            return null;
        
        var teamSelectionState = TeamFilterSelectionState.Create(compositeFilter.GetChildFilter<TeamFilter>());
        var selectedReportsSetKey = ParentSet.Key;
        var statusSubject = new LoadingStatusSubject(null);
        using var operationToken = GlobalProgressStateProvider.IsFetchingReports.SetProgress(statusSubject.Format(string.Empty));
        using var _ = statusSubject.SafeSubscribe(v => GlobalProgressStateProvider.IsFetchingReports.UpdateProgress(operationToken, v));
        // Cancels the previous load before the new source is stored. Example: load A is running
        // when load B starts; this line cancels and disposes A's source, so A's calls see a
        // cancelled token, and if they throw, A returns null and only B fills the rows.
        CancelLoad();

        var loadCancelTokenSrc = new CancellationTokenSource();
        _loadCancelTokenSrc = loadCancelTokenSrc;
        var cancellationToken = loadCancelTokenSrc.Token;

        try
        {
            // Lazy details loading means only root rows are requested.
            var rootRowsOnly = ParentSet.IsDetailsLoadLazy;

            statusSubject.OnNext("Getting possessions data...");
            // Tag expressions are refreshed before any payload is built from the tags.
            await _expressionsUpdater.RefreshTagReports(tags, cancellationToken);
            
            statusSubject.OnNext("Getting report data...");
            var reportsCounter = _performanceCounterFactory.GetReportsCounter(teamSelectionState, selectedReportsSetKey);

            return ParentSet.HasComparison
                ? await reportsCounter.ExecuteAndMeasure(() => GetMultiReport(tags, compositeFilter, rootRowsOnly, cancellationToken))
                : await reportsCounter.ExecuteAndMeasure(() => GetReport(tags, compositeFilter, rootRowsOnly, cancellationToken));
        }
        catch (OperationCanceledException) when (cancellationToken.IsCancellationRequested)
        {
            // Only cancellation of this load's own token lands here; any other
            // OperationCanceledException propagates.
            return null;   
        }
        catch (TimeoutException e)
        {
            // Timeout and HTTP failures are shown to the user and then fall through to return
            // null; other exceptions propagate.
            await MessageBoxService.LogErrorAndNotify(e, "An error occurred. Unable to load report data. Connection has timed out.");
        }
        catch (HttpRequestException e)
        {
            await MessageBoxService.LogErrorAndNotify(e, "An error occurred. Unable to load report data.");
        }
        finally
        {
            // Disposes the source only if no newer load has replaced it. In the A/B example, A's
            // finally leaves B's source alone, because B's CancelLoad already disposed A's.
            if (ReferenceEquals(_loadCancelTokenSrc, loadCancelTokenSrc))
            {
                _loadCancelTokenSrc?.Dispose();
                _loadCancelTokenSrc = null;
            }
        }

        return null;
    }

    /// <summary>
    /// Builds one payload from the tags and a single filter; virtual so a subclass can change how a
    /// plain report is fetched.
    /// </summary>
    protected virtual Task<TaggingReport> GetReport(IReadOnlyCollection<TagPlaceholder> tags, ICompositeFilter compositeFilter, bool rootRowsOnly, CancellationToken cancellationToken)
    {
        var interimPayload = ReportExpressionsFactory.BuildReportPayload(tags, compositeFilter);
        return ReportProvider.GetReport(interimPayload, rootRowsOnly, cancellationToken);
    }

    protected virtual Task<TaggingReport> GetMultiReport(IReadOnlyCollection<TagPlaceholder> tags, ICompositeFilter compositeFilter, bool rootRowsOnly, CancellationToken cancellationToken)
    {
        // The current filter and a comparison filter derived from ParentSet.Comparison.Model go
        // into one payload, which is fetched in a single request.
        var interimPayload = ReportExpressionsFactory.BuildMultiReportPayload(tags, [
            compositeFilter, 
            compositeFilter.GetComparisonCompositeFilter(ParentSet.Comparison.Model)
        ]);
        
        return ReportProvider.GetReport(interimPayload, rootRowsOnly, cancellationToken);
    }

    protected ICompositeFilter? GetCompositeFilter()
    {
        // Current composite filter from shared state, or the default when there is none.
        return _tagReportsStateProvider.CompositeFilter.GetCurrentOrDefault();
    }

    private void CancelLoad()
    {
        // Cancel comes before dispose so that code holding the token sees it cancelled.
        _loadCancelTokenSrc?.Cancel();
        _loadCancelTokenSrc?.Dispose();
        _loadCancelTokenSrc = null;
    }

}
