/*
 * Drives the data panel: it turns a completed data filter into a report tab and chart, fetches the
 * selected report type from the data service, stores the result on the chart and shows the
 * matching report view model through Router. Constructor observers tie the pieces together, so
 * changing SelectedChart runs OnSelectedChartChangedAsync and changing SelectedDataReport runs
 * report generation. DataFilter, SelectedChart, SelectedReport and SelectedDataReport are the
 * shared state, and the data panel state provider is kept in step with SelectedDataReport.
 * CompleteDataFilter and GenerateReportAsync call each other in the pickoff and filter-change
 * paths. When a server load fails, a warning is shown and the report selection, filter or tab is
 * reverted or closed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows.Input;
using Avalonia.Media;
using ReactiveUI;
using ReactiveUI.SourceGenerators;
using Pelberia.Baseball.App;
using Pelberia.Baseball.Configuration;
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Core.Services.Caching;
using Pelberia.Baseball.Core.Services.Scouting;
using Pelberia.Baseball.Core.Services.Telemetry;
using Pelberia.Baseball.Core.UIModel;
using Pelberia.Baseball.Core.ViewModels.MultiGame;
using Pelberia.Baseball.Data;
using Pelberia.Baseball.Data.Service;
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.DataFilters.Persistance;
using Pelberia.Baseball.Model.DataPanel;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Baseball.Resources.Core;
using Pelberia.Common;
using Pelberia.Common.Services;
using static Pelberia.Helpers;
using DataPanelResources = Pelberia.Baseball.Resources.Core.DataPanel;
using DataFilter = Pelberia.Baseball.Model.DataFilters.DataFilter;

namespace Pelberia.Baseball.Core.ViewModels.DataPanel;

/// <summary>
/// Represents data panel usable both in data filter mode.
/// </summary>
public abstract partial class DataPanelViewModel : ZoneSprayChartsViewModelBase
{
    #region Constants and Fields

    /// <summary>
    /// Contains all data reports available in the data filters.
    /// </summary>
    private static readonly IDictionary<DataPanelReports, Type> AvailableReports = new Dictionary<DataPanelReports, Type>
    {
        { DataPanelReports.BasicStats, typeof(BasicStatsReportViewModel) },
        { DataPanelReports.PitchSummary, typeof(PitchSummaryReportViewModel) },
        { DataPanelReports.Count, typeof(CountReportViewModel) },
        { DataPanelReports.PlateDiscipline, typeof(PlateDisciplineReportViewModel) },
        { DataPanelReports.BallInPlay, typeof(BallInPlayReportViewModel) },
        { DataPanelReports.Pitch, typeof(PitchReportViewModel) },
        { DataPanelReports.HittingApproach, typeof(HittingApproachReportViewModel) },
        { DataPanelReports.PickoffAttempt, typeof(PickoffAttemptReportViewModel) },
        { DataPanelReports.Baserunning, typeof(BaserunningReportViewModel) },
        { DataPanelReports.Fielding, typeof(FieldingReportViewModel) },
        { DataPanelReports.Throwing, typeof(ThrowingReportViewModel) }
    };

    /// <summary>
    /// Both arrays are built once in the constructor, and DataReports chooses between them from the
    /// IsBaseball configuration flag.
    /// </summary>
    private readonly DataPanelReports[] _dataReports;
    private readonly DataPanelReports[] _dataReportsSoftball;

    /// <summary>
    /// Receives each report type the user picks, so other consumers of the provider follow
    /// SelectedDataReport.
    /// </summary>
    private readonly IDataPanelStateProvider _dataPanelStateProvider;
    private readonly INotificationService _notificationService;
    /// <summary>
    /// Supplies report view models by type to NavigateToCurrentModelAsync, which compares the
    /// instance it gets with Router's current one to decide whether to navigate.
    /// </summary>
    private readonly ViewModelCache _viewModelsCache;
    /// <summary>
    /// Busy token held while video assets load; it is replaced on each change of the loading flag
    /// and disposed with the view model.
    /// </summary>
    private IDisposable? _loadingVideoAssetsDisposable;

    #endregion Constants and Fields

    #region Constructors and Destructors

    /// <summary>
    /// Initializes a new instance of the <see cref="DataPanelViewModel"/> class.
    /// </summary>
    protected DataPanelViewModel(
        IDataService dataProvider,
        IDataFilterStateProvider dataFilterState,
        INavigationStateProvider navigationState,
        IZoneSprayChartNamingService namingService,
        INotificationService notificationService,
        IChartsSettingsService chartSettings,
        IMainMenuStateProvider menuState,
        IMultiEntityStateProvider chartState,
        IDataPanelStateProvider dataPanelState,
        ISavedReportStateProvider savedReportsState,
        IViewModelFactory viewModelsFactory,
        IDbConstantsService dbConstantsService,
        IApplicationStateProvider appState,
        IConfigurationProvider configurationProvider,
        IScoutingContextBuilder scoutingContextBuilder)
        : base(dataProvider, dataFilterState, navigationState, chartState, namingService, chartSettings, menuState, savedReportsState, notificationService, dbConstantsService, appState, configurationProvider, scoutingContextBuilder)
    {
        // Fails fast before any subscription below can touch a missing dependency.
        ArgumentNullException.ThrowIfNull(dataProvider);
        ArgumentNullException.ThrowIfNull(dataFilterState);
        ArgumentNullException.ThrowIfNull(navigationState);
        ArgumentNullException.ThrowIfNull(namingService);
        ArgumentNullException.ThrowIfNull(notificationService);
        ArgumentNullException.ThrowIfNull(chartSettings);
        ArgumentNullException.ThrowIfNull(menuState);
        ArgumentNullException.ThrowIfNull(chartState);
        ArgumentNullException.ThrowIfNull(dataPanelState);
        ArgumentNullException.ThrowIfNull(savedReportsState);
        ArgumentNullException.ThrowIfNull(viewModelsFactory);
        ArgumentNullException.ThrowIfNull(dbConstantsService);
        ArgumentNullException.ThrowIfNull(appState);
        ArgumentNullException.ThrowIfNull(configurationProvider);

        _dataReports = [.. AvailableReports.Keys];
        // The softball list is the full key set minus the Pitch report.
        _dataReportsSoftball = AvailableReports.Keys.Except([DataPanelReports.Pitch]).ToArray();

        // Every navigation in this class goes through NavigateToCurrentModelAsync, and Dispose
        // clears this router's stack.
        Router = new RoutingState(null!);

        _viewModelsCache = new ViewModelCache(viewModelsFactory);
        _dataPanelStateProvider = dataPanelState;
        _notificationService = notificationService;

        // Shows a busy indicator for as long as the provider reports video assets loading.
        Subscribe(dataPanelState.LoadingVideoAssets, OnLoadingVideoAssetsChanged);

        // The menu's add-new action only starts a fresh data filter; the chart is created later,
        // once that filter is completed.
        Subscribe(menuState.AddNew, AddNewChart);

        // The returned Task is discarded, so several chart changes can have report loads running
        // at once.
        this.ObservableForProperty(vm => vm.SelectedChart)
            .Subscribe(e => OnSelectedChartChangedAsync(e.Value))
            .DisposeWith(this);

        // Set while the handler below restores the previous report, so that the assignment fails
        // the Where test instead of starting another generation.
        var skipDataReportChange = false;
        this.ObservableForProperty(vm => vm.SelectedDataReport)
            .Where(ev => ev.Sender.DataFilter is not null && !skipDataReportChange)
            .SubscribeAsync(async e =>
            {
                // The previous report is captured before the new one is published, for the revert
                // and for change telemetry.
                var selectedReport = dataPanelState.SelectedReportType.GetCurrentOrDefault();
                dataPanelState.ClearCurrentReportTabTelemetry();
                dataPanelState.SelectedReportType.Send(e.Value);

                // GenerateReportAsync returns false only when it throws before the server returned
                // report data.
                if (!await GenerateReportAsync(e.Value, false))
                {
                    await notificationService.ShowCustomMessage(DataPanelResources.FailedToLoadFromServerReportWillBeReverted, Master.Warning, MessageButtons.OK,
                        MessageIcon.Warning);

                    try
                    {
                        // For example, if BasicStats was shown and Count fails to load,
                        // SelectedDataReport goes back to BasicStats without regenerating, and the
                        // provider is told BasicStats again.
                        skipDataReportChange = true;
                        SelectedDataReport = selectedReport;
                        dataPanelState.SelectedReportType.Send(selectedReport);
                    }
                    finally
                    {
                        // Cleared in finally so that an exception during the revert cannot leave
                        // later selections ignored.
                        skipDataReportChange = false;
                    }
                }

                if (DataFilter is not null && e.Value != DataPanelReports.None)
                {
                    // A real change records a report-change event; picking the same report again
                    // only reapplies the telemetry view context.
                    if (selectedReport != e.Value)
                        ReportsTelemetryHelper.TrackReportChanged(_dataPanelStateProvider, selectedReport, e.Value);
                    else
                        ReportsTelemetryHelper.ApplyReportsViewContext(e.Value);

                    this.LogInformation(
                        LogAreaBaseballClient.Reports,
                        "User selected report: TeamId: {@teamId}, PlayerId: {@playerId}, Report: {@ReportType}",
                        [DataFilter?.MainPlayerFilter?.TeamId.Id, DataFilter?.MainPlayerFilter?.PlayerId.Id, e.Value.GetReportName()]);
                }
            })
            .DisposeWith(this);

        // Set default selected report.
        SelectedDataReport = dataPanelState.SelectedReportType.GetCurrentOrDefault();
        // Runs after the observer is attached, so these assignments reach it too, though its Where
        // clause skips them while DataFilter is null.
        if (SelectedDataReport is DataPanelReports.None)
        {
            SelectedDataReport = DataPanelReports.BasicStats;

            this.LogInformation(
                LogAreaBaseballClient.Reports,
                "User selected report: TeamId: {@teamId}, PlayerId: {@playerId}, Report: {@ReportType}",
                [DataFilter?.MainPlayerFilter?.TeamId.Id, DataFilter?.MainPlayerFilter?.PlayerId.Id, SelectedDataReport.GetReportName()]);
        }

        // The command can execute only while the selected chart has a non-empty LinkUrl.
        GoToBrowserCommand = ReactiveCommandFactory.Create(this.WhenAnyValue(vm => vm.SelectedChart.LinkUrl).Select(s => !string.IsNullOrEmpty(s)), GoToBrowser);

        // Starts from the current online flag, drops repeated values and sets IsOnlineMode on the
        // UI thread.
        appState.Changed.Select(x => x.New.Online).StartWith(appState.Current.Online).DistinctUntilChanged()
            .ObserveOnUI()
            .Subscribe(v => IsOnlineMode = v)
            .DisposeWith(this);
    }

    #endregion Constructors and Destructors

    #region Properties

    /// <summary>
    /// Gets the router used to push data panel to right.
    /// </summary>
    public RoutingState Router { get; }

    /// <summary>
    /// Gets the command used to open the selected chart link in browser.
    /// </summary>
    public ICommand GoToBrowserCommand { get; }

    /// <summary>
    /// Gets colors which reperesent efficiency of pitches.
    /// </summary>
    public IEnumerable<IBrush> Efficiencies => _chartSettings.PitchChartBrushSet.Brushes;

    /// <summary>
    /// Gets the set of available reports to display in the data panel.
    /// </summary>
    public DataPanelReports[] DataReports => _configurationProvider.IsBaseball ? _dataReports : _dataReportsSoftball;

    /// <summary>
    /// Derived from DataFilter, so callers that change the filter raise its change notification by
    /// hand.
    /// </summary>
    public string? FilterCriteria => DataFilter?.GetVelocitySummary();

    [ReactiveAttribute]
    public partial bool IsOnlineMode { get; private set; }

    /// <summary>
    /// Composite format string that puts a single space before the inserted value.
    /// </summary>
    public static string Formatter { get; } = " {0}";

    /// <inheritdoc/>
    public override DataFilterMode DataFilterMode => DataFilterMode.DataPanel;

    /// <summary>
    /// Gets or sets the selected data report.
    /// </summary>
    [ReactiveAttribute]
    public partial DataPanelReports SelectedDataReport { get; set; }

    /// <summary>
    /// The data panel shows report data rather than chart data, so the base class is told not to
    /// load the latter.
    /// </summary>
    protected override bool IsChartDataNeeded => false;

    #endregion Properties

    #region Public Methods

    /// <summary>
    /// Rebuilds the tab list and the selection when this panel becomes active, then republishes its
    /// state and restores telemetry context.
    /// </summary>
    public override void OnNavigateFrom(IRootViewModel? previousViewModel)
    {
        base.OnNavigateFrom(previousViewModel);

        // Adds the report tabs recorded with selected charts, in TabNumber order, skipping any
        // already present.
        Reports.AddRange(_reportsWithSelectCharts.Select(p => p.Key).OrderBy(o => o.TabNumber).Where(r => !Reports.Contains(r)).ToArray());

        // The pending flag is cleared before loading so that the saved report load runs only once.
        var loadReportPending = _savedReportsState.IsMGLoadReportPending;
        var reportsCount = Reports.Count;
        if (loadReportPending)
        {
            _savedReportsState.IsMGLoadReportPending = false;
            LoadSavedReports();
        }

        // Default selection is skipped when a pending load added tabs; for example, with 2 tabs
        // before and 3 after, the loaded reports keep their own selection.
        if (!loadReportPending || Reports.Count == reportsCount)
        {
            // Prefers the report last selected in the shared chart state, otherwise the first tab.
            SelectedReport = _chartState.SelectedReport.GetCurrentOrDefault() ?? Reports.FirstOrDefault();
            if (SelectedReport is not null)
                SelectedReport.DFM = DataFilterMode;

            // A pickoff report with a filter not set for pickoff events switches the filter's
            // event types and re-completes it without waiting.
            if (DataFilter is { IsPickoffReportSelected: false } && SelectedDataReport is DataPanelReports.PickoffAttempt)
            {
                DataFilter.Mode = DataFilterMode;
                DataFilter.SwitchSelectedEventTypes(true);
                _ = CompleteDataFilter(DataFilter);
            }

            SelectReportChart();

            if (SelectedChart is null)
                AddNewChart();
            else
                ShowMenuIfEmpty();
        }

        // No tabs after all of the above means the panel starts with a fresh filter.
        if (Reports.IsEmpty)
            AddNewChart();

        // Send data report changed notification.
        _dataPanelStateProvider.SelectedReportType.Send(SelectedDataReport);

        if (DataFilter is not null) DataFilter.Mode = DataFilterMode;

        // The handler ignores the emitted report and switches to the current SelectedReport.
        Subscribe(_chartState.SelectedReport, (ZoneSprayChartReport report) =>
        {
            SwitchReportTab(SelectedReport);
        }, false);

        RestoreTelemetryViewContextIfNeeded(previousViewModel);
    }

    /// <summary>
    /// Applies a completed filter: a new filter creates or reuses a chart and tab, while an edited
    /// filter reloads the selected chart and reverts on server failure.
    /// </summary>
    public override async Task CompleteDataFilter(DataFilter filter)
    {
        // The busy scope covers the whole method, including the early returns.
        using var busy = MakeBusy(BusyIndicator.PleaseWait);

        // Filters from other modes and filters without a main player are ignored.
        if (filter.Mode != DataFilterMode)
            return;

        if (filter.MainPlayerFilter.IsEmpty)
            return;

        // Adopts the incoming filter only when none is set; later steps work on DataFilter, and
        // the incoming filter is used only for naming.
        if (DataFilter is null)
            DataFilter = filter;

        var playerName = GetMainPlayerName(filter);

        // The selected chart is reused only when the report has charts and that chart belongs to
        // the reused report; otherwise a new chart is created.
        if (DataFilter.IsNew)
        {
            var newReport = CreateZoneSprayChartReport(playerName);
            ZoneSprayChart chart;

            var usedEmptyChart = false;

            if (!newReport.Charts.IsEmpty && SelectedChart is not null && SelectedChart.Report == newReport)
            {
                chart = SelectedChart;
                usedEmptyChart = true;

                // Should reload report data because it's a new data filter selection.
                chart.ReloadDataMode = ZoneSprayChartReloadMode.Server;

                chart.VisualSettings.RangeSet = _chartSettings.PitchChartRangeSet;

                if (chart.IsNameAutoGenerated)
                {
                    var defaultName = _namingService.GetDefaultChartName(filter, playerName);
                    if (!string.IsNullOrEmpty(defaultName))
                        chart.Rename(defaultName);
                }
            }
            else
            {
                chart = CreateZoneSprayChart(newReport, playerName);
                chart.ReloadDataMode = ZoneSprayChartReloadMode.Server;

                chart.VisualSettings.RangeSet = _chartSettings.PitchChartRangeSet;

                if (newReport.Charts.IsEmpty) // Always add new chart to the top.
                    newReport.Charts.Add(chart);
                else
                    newReport.Charts.Insert(0, chart);
            }

            // Notify available report types that previously may be hidden due to insufficient pitches count.
            this.RaisePropertyChanged(nameof(FilterCriteria));

            // A change of SelectedChart reaches OnSelectedChartChangedAsync, which generates the
            // report for a chart without report data.
            SelectedReport = newReport;
            SelectedChart = chart;

            // Commits the edit and records the result as the last valid filter state.
            DataFilter.EndEdit();
            DataFilter.UpdateLastValidState(true);

            // The reused chart's old data is cleared first; otherwise GenerateReportAsync would
            // see a matching ReportType and only redisplay it.
            if (usedEmptyChart)
            {
                SelectedChart.ClearReportData();
                var result = await GenerateReportAsync(SelectedDataReport, false);
                if (!result)
                {
                    await _notificationService.ShowCustomMessage(DataPanelResources.FailedToLoadFromServerReportWillBeReverted,
                        Master.Warning, MessageButtons.OK, MessageIcon.Warning);
                }
            }
        }
        else
        {
            // Edited-filter path: reloads the selected chart, creating a tab and chart first if
            // none is selected.
            ZoneSprayChart? chartToReload = null;

            // Should add new chart if it's not exist until this time.
            if (SelectedChart is null)
            {
                var newReport = CreateZoneSprayChartReport(playerName);
                chartToReload = CreateZoneSprayChart(newReport, playerName);

                // Notify available report types that previously may be hidden due to insufficient pitches count.
                this.RaisePropertyChanged(nameof(FilterCriteria));

                newReport.Charts.Add(chartToReload);
                SelectedReport = newReport;
                SelectedChart = chartToReload;
            }
            else
            {
                chartToReload = SelectedChart;
            }

            // Kept so that a failed load can restore the chart's name.
            var previousChartName = chartToReload.Name;

            // Update chart name.
            if (chartToReload.IsNameAutoGenerated)
            {
                playerName = GetMainPlayerName(filter);
                var defaultName = _namingService.GetDefaultChartName(filter, playerName);
                chartToReload.Rename(defaultName);
            }

            // Any changed server-side filter forces a full server reload.
            bool filterRequiresReloading = DataFilter.Filters.Any(f => f.IsServerFilter && f.IsChanged);

            // Server mode is never downgraded; None becomes Client when only local filters
            // changed.
            if (chartToReload.ReloadDataMode != ZoneSprayChartReloadMode.Server)
            {
                // Full reload if server filter was changed.
                if (filterRequiresReloading)
                    chartToReload.ReloadDataMode = ZoneSprayChartReloadMode.Server;
                // Reset local filter to include or live.
                else if (chartToReload.ReloadDataMode is ZoneSprayChartReloadMode.None)
                    chartToReload.ReloadDataMode = ZoneSprayChartReloadMode.Client;
            }

            // Rebuilds the non-ball-in-play facets from the filter's current pitch source.
            DataFilter.NonBipResultFilter.CreateFacets(DataFilter.Pitches.Source, true);

            DataFilter.EndEdit();
            DataFilter.UpdateLastValidState(true);

            // Notify available report types that previously may be hidden due to insufficient pitches count.
            this.RaisePropertyChanged(nameof(FilterCriteria));

            // Generate report.
            var reportData = chartToReload.ReportData;
            // Cleared so that generation fetches again instead of reusing the data just saved for
            // the revert.
            chartToReload.ClearReportData();
            var result = await GenerateReportAsync(SelectedDataReport, false);

            // Selected report failed tow load from Server.
            // In this case we return selected report, unselect pitches and set initial
            // data filter will all check boxes.
            if (!result)
            {
                // After the warning, the filter goes back to the one stored with the old report
                // data, or to the current one, and is reset and reloaded from the history state
                // inside an edit scope.
                await _notificationService.ShowCustomMessage(DataPanelResources.FailedToLoadFromServerReportWillBeReverted,
                        Master.Warning, MessageButtons.OK, MessageIcon.Warning);

                // Return the previous Report.
                var revertFilter = reportData?.DataFilter ?? DataFilter;
                revertFilter.BeginEdit();
                revertFilter.Filters.DoNow(f =>
                {
                    f.Reset();
                });
                revertFilter.LoadFrom(HistoryDataFilterState);
                revertFilter.EndEdit();

                // Restore previous data filter.
                DataFilter = revertFilter;

                // Restores the chart's previous report data, which may be null.
                SelectedChart.ReportData = reportData;

                if (SelectedChart.IsNameAutoGenerated)
                    SelectedChart.Rename(previousChartName);
            }
        }

        this.RaisePropertyChanged(nameof(FilterCriteria));

        // Tab names, report names and scrolling are updated on every path that got past the early
        // returns.
        AutoRenameReportTab(GetMainPlayerName(filter));
        EnsureAutoGeneratedReportNames(filter);

        SetHorizontalScrollToRightNewReport();
    }

    #endregion Public Methods

    #region Methods

    /// <summary>
    /// After the base reset, the panel shows the empty report view; the navigation is not awaited.
    /// </summary>
    protected override void ResetData(ZoneSprayChart chart)
    {
        base.ResetData(chart);
        _ = NavigateToCurrentModelAsync(null);
    }

    /// <summary>
    /// Releases the video busy token, cancels an untouched data panel filter edit and clears the
    /// router, then empties the tabs after the base disposal.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            _loadingVideoAssetsDisposable?.Dispose();

            // Detach data filter if it's not dirty.
            if (IsDataFilterExpanded)
            {
                var dataFilter = DataFilter;
                // Only an existing, unchanged filter in DataPanel mode has its edit cancelled.
                if (dataFilter is
                    {
                        IsNew: false,
                        IsChanged: false,
                        Mode: DataFilterMode.DataPanel
                    })
                {
                    DataFilter.CancelEdit();
                }
            }

            Router?.NavigationStack?.Clear();
        }

        base.Dispose(disposing);

        SelectedReport = null;
        Reports.Clear();
    }

    /// <summary>
    /// Closing the last tab shows the empty report view and starts a fresh filter.
    /// </summary>
    protected override void CloseReportTab(ZoneSprayChartReport report)
    {
        base.CloseReportTab(report);
        if (Reports.IsEmpty)
        {
            // Reset report panel content.
            _ = NavigateToCurrentModelAsync(null);

            // Clear filter in order to create the new one.
            AddNewChart();
        }
    }

    /// <summary>
    /// Each new tab opens with a fresh filter.
    /// </summary>
    protected override void AddNewReportTab()
    {
        base.AddNewReportTab();
        AddNewChart();
    }

    /// <summary>
    /// Reapplies the restored filter to the selected chart and completes it again only when the set
    /// of visible pitches changed.
    /// </summary>
    protected override void CancelDataFilter(bool isNavigating)
    {
        base.CancelDataFilter(isNavigating);

        // Nothing is reapplied during navigation or without a selected chart.
        if (SelectedChart is null || isNavigating)
            return;

        // Check if any pitches will be selected/deselected after data filter cancellation.
        // If so, update the chart with restored filter.
        var beforeApplyVisiblePitch = SelectedChart.Pitches.Source.Where(p => p.IsVisible).ToList();
        // Visible pitches are compared in order before and after; any difference re-completes the
        // filter without waiting.
        ApplyDataFilter(SelectedChart);
        if (!SelectedChart.Pitches.Source.Where(p => p.IsVisible).SequenceEqual(beforeApplyVisiblePitch))
        {
            // complete filter without saving to apply changes in charts' data
            CompleteDataFilter(DataFilter!);
        }
    }

    #endregion Methods

    private void GoToBrowser()
    {
        // An empty string is passed when no link exists, though the command's condition normally
        // prevents that.
        OpenInBrowser(SelectedChart?.LinkUrl ?? "");
    }

    /// <summary>
    /// Initializes new instance of the <see cref="ZoneSprayChartReport"/> class if report tabs are empty or
    /// return existing one for <see cref="SelectedReport"/>.
    /// </summary>
    private ZoneSprayChartReport CreateZoneSprayChartReport(string playerName)
    {
        ZoneSprayChartReport report;
        if (Reports.IsEmpty)
        {
            report = new ZoneSprayChartReport(_namingService.GetDefaultTabName(DataFilter, playerName), true, DataFilterMode)
            {
                ChartsLoadState = ZoneSprayChartsLoadState.Autogenerated
            };

            Reports.Add(report);
        }
        else
        {
            report = SelectedReport ?? Reports.Last();
            if (report.IsNameAutoGenerated && string.IsNullOrEmpty(report.Name) && !string.IsNullOrWhiteSpace(playerName))
            {
                var newName = _namingService.GetDefaultTabName(DataFilter, playerName);
                if (!string.IsNullOrEmpty(newName))
                    report.Rename(newName);
            }
        }
        return report;
    }

    /// <summary>
    /// Ges or creates new instance of the <see cref="ZoneSprayChart"/> in order
    /// to associate all data result charts regardless of chart mode
    /// (Either new or charts with associated data filters).
    /// For instance display the result of all applied data filters.
    /// </summary>
    private ZoneSprayChart CreateZoneSprayChart(ZoneSprayChartReport report, string? playerName)
    {
        // Charts created here always load from the server and use the current pitch range set.
        var chart = CreateNewChart(report, generateNameFromDataFilter: true, playerName);

        // Should reload report data because it's a new data filter selection.
        chart.ReloadDataMode = ZoneSprayChartReloadMode.Server;

        chart.VisualSettings.RangeSet = _chartSettings.PitchChartRangeSet;

        return chart;
    }

    /// <summary>
    /// Resets the saved vertical scroll of the filter panel to 0, replaces DataFilter with a new
    /// one and expands the filter panel.
    /// </summary>
    private void AddNewChart()
    {
        _navigationState.SaveDataFilterScrollVerticalPosition.Send(new DataFilterScrollPositionParameters(false, 0d));

        DataFilter = DataFilter.CreateNew(_dbConstantsService, DefaultDataSource, DataFilterMode);
        IsDataFilterExpanded = true;
    }

    /// <summary>
    /// Loads the report type into SelectedChart and shows it; returns false only when an exception
    /// occurs before the server call returns, and true for skipped, cached and successful loads.
    /// </summary>
    private async Task<bool> GenerateReportAsync(DataPanelReports reportType, bool force = false)
    {
        // No chart, or the None report, means nothing to load, which counts as success.
        if (SelectedChart is null || reportType is DataPanelReports.None)
            return true;

        // Unless forced, a chart already holding this report type is only redisplayed.
        if (!force && SelectedChart.ReportData is not null && SelectedChart.ReportData.ReportType == reportType)
        {
            await NavigateToCurrentModelAsync(SelectedChart.ReportData);
            return true;
        }

        if (SelectedChart.DataFilter.IsEmpty)
            return true;

        // Update data filter selected events.
        if (DataFilter.Mode == DataFilterMode)
        {
            // CompleteDataFilter may itself call this method for SelectedDataReport; leaving
            // pickoff mode does not wait for it, while entering pickoff mode does.
            if (DataFilter.IsPickoffReportSelected && reportType is not DataPanelReports.PickoffAttempt)
            {
                DataFilter.SwitchSelectedEventTypes(false);
                _ = CompleteDataFilter(DataFilter);
            }
            else if (!DataFilter.IsPickoffReportSelected && reportType is DataPanelReports.PickoffAttempt)
            {
                DataFilter.SwitchSelectedEventTypes(true);
                await CompleteDataFilter(DataFilter);
            }
        }

        // Set once the server call returns, so later failures still report success.
        var reportLoaded = false;
        try
        {
            using var busy = MakeBusy(BusyIndicator.GeneratingReport);

            using var progressReporter = new ProgressReporter(this);

            // Reports progress immediately and then every second, except under a unit test runner.
            using var progressTimer = InUnitTestRunner() ? Disposable.Empty : Observable.Timer(DateTimeOffset.Now, TimeSpan.FromSeconds(1)).Subscribe(_ => { progressReporter.Report(); });

            DataFilter.IsLoadingReportWithDataFilter = true;
            IsLoadingTabs = true;

            var generationDataFilter = DataFilter;

            // If the current filter is not saved, generate the report reading it as a copy to affect the original filter
            if (!DataFilter.IsNew && DataFilter.IsChanged)
            {
                // An existing filter with unsaved edits is duplicated before the server call, so
                // the request uses the copy.
                generationDataFilter = DataFilter.Duplicate();
            }

            var reportData = await _dataProvider.Reports.GetDataPanelReport(generationDataFilter, reportType, progressReporter);

            reportLoaded = true;

            progressReporter.Report(BusyIndicator.BuildingReportUI);

            // Update selected chart with report data.
            SelectedChart.ReportData = reportData;

            // Update the data filter from report data because PlayerFilter
            // might contain additional messages, e.g. batter does not have inning pitchers' stats, etc.
            // So, we need to re-assign to PlayerFilter as a whole.
            var df = SelectedChart.DataFilter;

            // This is for loading sub-filters for history items.
            var deferSearchLoadedTelemetry = false;
            // When the chart filter's token has changed, chart data is loaded after a one-second
            // delay, and only if the same chart is still selected and the filter has not changed
            // again in the meantime.
            if (!df.IsLoading && df.IsTokenChanged(df) == true)
            {
                IsLoadingDataFilter = true;
                df.IsLoading = true;
                var chart = SelectedChart;
                var token = df.CreateLoadedToken();
                var isUnitTestMode = InUnitTestRunner();
                // Under unit tests the deferred load never runs, so the loading flags are cleared
                // at once.
                if (!isUnitTestMode && df.IsTokenChanged(token) == true)
                {
                    deferSearchLoadedTelemetry = true;
                    _ = Task.Run(async () =>
                    {
                        await Task.Delay(1000);
                        ViewModelBase.EnsureInvokeOnUI(async () =>
                        {
                            try
                            {
                                if (chart != SelectedChart)
                                    return;

                                if (!df.IsTokenChanged(token))
                                    return;

                                // A fresh token that differs from the captured one means the
                                // filter moved on during the delay, so this load is dropped.
                                if (!token.Equals(df.CreateLoadedToken()))
                                    return;

                                // The chart keeps the report data just loaded (clearing it would drop it).
                                await LoadChartsDataInternal([chart], new DummyReporter(),
                                        clearChart: false, needApplyFilter: true);

                                // A load that ends stale, invalid or empty clears the chart and
                                // forgets its loaded token.
                                if (df.IsTokenChanged(token) == true || !df.IsValid || df.IsEmpty == true)
                                {
                                    chart.ClearData();
                                    df.LoadedToken = null;
                                }
                            }
                            catch
                            {
                                // On failure the filter is marked as not loading and its token is
                                // forgotten, so a later pass retries.
                                df.IsLoading = false;
                                df.LoadedToken = null;
                            }
                            finally
                            {
                                DataFilter.IsLoadingReportWithDataFilter = false;
                                IsLoadingDataFilter = false;
                            }
                        });
                    });
                }
                else
                {
                    DataFilter.IsLoadingReportWithDataFilter = false;
                    IsLoadingDataFilter = false;
                }
            }
            else
            {
                DataFilter.IsLoadingReportWithDataFilter = false;
            }

            await NavigateToCurrentModelAsync(reportData);

            // When the load is deferred, the immediate filter application and search-loaded
            // tracking are skipped.
            if (!deferSearchLoadedTelemetry && SelectedChart is not null)
            {
                ClearChartAreaSelectionsForDataFilterApply(SelectedChart);
                ApplyDataFilter(SelectedChart);
                TrackMultiEntitySearchLoaded(SelectedChart);
            }
        }
        catch (Exception e)
        {
            // Returns whether the server had answered before the exception, after logging a
            // warning.
            DataFilter.IsLoadingReportWithDataFilter = false;

            this.LogWarning(LogAreaBaseballClient.Reports, e, "GenerateReport failed.");

            return reportLoaded;
        }
        finally
        {
            IsLoadingTabs = false;
        }

        // An empty result shows a no-data notice without waiting for it and expands the filter
        // panel.
        if (SelectedChart.ReportData is null || SelectedChart.ReportData.IsEmpty)
        {
            _notificationService.ShowCustomMessage(DataPanelResources.NoData, "", MessageButtons.OK, MessageIcon.None);

            IsDataFilterExpanded = true;
        }

        return true;
    }

    private async Task NavigateToCurrentModelAsync(IReportData? reportData)
    {
        // Null data shows the empty report view; otherwise SelectedDataReport picks the view model
        // type, so it must be a key of AvailableReports here.
        var viewModelType = typeof(EmptyReportViewModel);
        if (reportData is not null)
        {
            viewModelType = AvailableReports[SelectedDataReport];
        }

        IViewModel viewModel = _viewModelsCache.GetViewModel(viewModelType);

        var currentViewModel = await Router.CurrentViewModel.FirstOrDefaultAsync();
        // Navigates only when the view model instance differs, so reselecting the same report type
        // does not stack a duplicate.
        if (!ReferenceEquals(viewModel, currentViewModel))
            await Router.Navigate.Execute(viewModel as IRoutableViewModel);

        // The model is set after navigation, so the shown view model receives the data.
        viewModel.SetModel(reportData);
    }
    #region Event Handling

    private void OnLoadingVideoAssetsChanged(bool isLoading)
    {
        // The previous token is disposed on every change, so at most one video busy indicator is
        // active.
        _loadingVideoAssetsDisposable?.Dispose();

        if (isLoading)
            _loadingVideoAssetsDisposable = MakeBusy(DataPanelResources.LoadingVideoAssets);
    }

    /// <summary>
    /// Adopts the chart's filter and report type, then generates the report when the chart has none
    /// yet, or shows the stored data.
    /// </summary>
    private async Task OnSelectedChartChangedAsync(ZoneSprayChart? chart)
    {
        if (chart is not null)
        {
            DataFilter = chart.DataFilter;

            if (chart.ReportData != null)
            {
                // Stored report data takes precedence over the chart's own report type; if the
                // value changes, this assignment also reaches the constructor's report observer.
                SelectedDataReport = chart.ReportData.ReportType;
            }
            else if (chart.ReportType != DataPanelReports.None)
            {
                SelectedDataReport = chart.ReportType;
            }

            // Notify available report types that previously may be hidden due to insufficient pitches count.
            this.RaisePropertyChanged(nameof(FilterCriteria));

            // Load data.
            if (chart.ReportData is null && !chart.DataFilter.IsEmpty)
            {
                // A failed load closes the selected tab after the warning.
                var result = await GenerateReportAsync(SelectedDataReport);

                if (!result)
                {
                    await _notificationService.ShowCustomMessage(DataPanelResources.FailedToLoadFromServerReportWillBeClosed,
                            Master.Warning, MessageButtons.OK, MessageIcon.Warning);

                    CloseReportTab(SelectedReport!);
                }
            }
            else
            {
                await NavigateToCurrentModelAsync(chart.ReportData);
            }
        }
    }

    #endregion Event Handling

    private partial class DummyReporter : IProgress<string>
    {
        /// <summary>
        /// Discards progress messages, for the deferred chart load that has no progress display.
        /// </summary>
        public void Report(string value)
        {
        }

    }
}
