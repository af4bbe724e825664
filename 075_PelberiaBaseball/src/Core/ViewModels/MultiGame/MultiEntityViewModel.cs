/*
 * Shared view model for the multi-game and multi-practice chart screens. It turns applied data
 * filters into report tabs and charts, keeps the editing DataFilter in step with the selected
 * chart, and rebuilds the tabs when the screen is shown again. The constructor wires menu "add
 * new" requests, visual-filter changes, chart selection and the online flag. OnNavigateFrom
 * restores tabs from _reportsWithSelectCharts and any pending saved-report load, then reselects a
 * tab. CompleteDataFilterInternal is the main path: it checks the mode and main player, finds or
 * creates the chart and report for the filter, names them, loads server data when needed and
 * applies the filter.
 */
using System.Reactive.Linq;
using ReactiveUI;
using ReactiveUI.SourceGenerators;
using Pelberia.Baseball.App;
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Data.Service;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Baseball.Model.MultiGame.VisualFilters;
using Pelberia.Common;
using ApplicationStateChange = Pelberia.Baseball.App.ApplicationStateChange;
using Pelberia.Baseball.Core.ViewModels.DataPanel;
using Pelberia.Baseball.Core.ViewModels.DataFilters;
using Pelberia.Baseball.Core.UIModel;
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Core.Services.Scouting;
using Pelberia.Baseball.Model.DataPanel;
using Pelberia.Common.Services;
using Pelberia.Filtering;

namespace Pelberia.Baseball.Core.ViewModels.MultiGame;

public abstract partial class MultiEntityViewModel : ZoneSprayChartsViewModelBase
{
    protected MultiEntityViewModel(IDataService dataProvider,
                                    IDataFilterStateProvider dataFilterState,
                                    INavigationStateProvider navigationState,
                                    IMultiEntityStateProvider chartState,
                                    IZoneSprayChartNamingService namingService,
                                    IChartsSettingsService chartSettings,
                                    IMainMenuStateProvider menuState,
                                    ISavedReportStateProvider savedReportsState,
                                    INotificationService notification,
                                    IDbConstantsService dbConstantsService,
                                    IApplicationStateProvider appState,
                                    IConfigurationProvider configurationProvider,
                                    IScoutingContextBuilder scoutingContextBuilder) :
        base(dataProvider,
             dataFilterState,
             navigationState,
             chartState,
             namingService,
             chartSettings,
             menuState,
             savedReportsState,
             notification,
             dbConstantsService,
             appState,
             configurationProvider,
             scoutingContextBuilder)
    {
        // These checks run only after the base constructor has already been called with the same
        // arguments.
        ArgumentNullException.ThrowIfNull(dataProvider);
        ArgumentNullException.ThrowIfNull(dataFilterState);
        ArgumentNullException.ThrowIfNull(navigationState);
        ArgumentNullException.ThrowIfNull(chartState);
        ArgumentNullException.ThrowIfNull(namingService);
        ArgumentNullException.ThrowIfNull(chartSettings);
        ArgumentNullException.ThrowIfNull(menuState);
        ArgumentNullException.ThrowIfNull(savedReportsState);
        ArgumentNullException.ThrowIfNull(notification);
        ArgumentNullException.ThrowIfNull(dbConstantsService);
        ArgumentNullException.ThrowIfNull(appState);
        ArgumentNullException.ThrowIfNull(configurationProvider);

        // A menu "add new" request either opens a fresh filter on first use or adds a chart to the
        // selected report; see AddNew.
        Subscribe(_menuState.AddNew, AddNew);

        Subscribe(chartState.VisualFilterChanged, OnVisualFilterChanged);

        // Each time SelectedChart changes, the editing DataFilter becomes that chart's filter, and
        // a null chart gives a null DataFilter; a non-null value of another chart type would make
        // the explicit cast throw.
        this.ObservableForProperty(vm => vm.SelectedChart)
            .Subscribe(e =>
            {
                DataFilter = ((ZoneSprayChart<IAtBatEventEx>)e.Value)?.DataFilter;
            });

        // StartWith seeds the current online flag, DistinctUntilChanged passes on only real
        // changes, and the value is set on the UI thread; the subscription is disposed together
        // with this view model.
        appState.Changed
            .Select(x => x.New.Online)
            .StartWith(appState.Current.Online)
            .DistinctUntilChanged()
            .ObserveOnUI()
            .Subscribe(v => IsOnlineMode = v)
            .DisposeWith(this);
    }

    /// <summary>
    /// The setter is private, so only the app-state subscription in the constructor changes it.
    /// </summary>
    [Reactive]
    public partial bool IsOnlineMode { get; private set; }

    protected override bool IsChartDataNeeded => true;

    /// <summary>
    /// The public entry clears the selected chart's report data before applying the filter;
    /// internal re-applies can skip that step.
    /// </summary>
    public override async Task CompleteDataFilter(DataFilter filter)
    {
        await CompleteDataFilterInternal(filter, true);
    }

    public override void OnNavigateFrom(IRootViewModel previousViewModel)
    {
        base.OnNavigateFrom(previousViewModel);

        // Push the loaded tabs back into the shared state
        // Only add reports that are not already present (preserve loaded reports)
        Reports.AddRange(_reportsWithSelectCharts.Select(p => p.Key)
                                                 .Where(r => !Reports.Contains(r))
                                                 .OrderBy(o => o.TabNumber)
                                                 .ToArray());

        // Each mode has its own pending flag: MultiPractice uses the MP flag and every other mode
        // uses the MG flag.
        var savedReportPending = DataFilterMode == DataFilterMode.MultiPractice
                                    ? _savedReportsState.IsMPLoadReportPending
                                    : _savedReportsState.IsMGLoadReportPending;

        // The count taken here tells whether LoadSavedReports added tabs.
        var reportsCount = Reports.Count;

        // The pending flag is cleared before loading, so a request is handled only once.
        if (savedReportPending)
        {
            if (DataFilterMode == DataFilterMode.MultiPractice)
            {
                _savedReportsState.IsMPLoadReportPending = false;
            }
            else
            {
                _savedReportsState.IsMGLoadReportPending = false;
            }

            LoadSavedReports();
        }

        // The previous selection is restored only when no load was pending or the load added
        // nothing; for example, with 2 tabs before and 3 after, this block is skipped and the
        // selection is left to the load.
        if (!savedReportPending || Reports.Count == reportsCount)
        {
            // Restore the tab that was previously selected in this mode
            SelectedReport = _chartState.SelectedReport.GetCurrentOrDefault() ?? Reports.FirstOrDefault();
            if (SelectedReport != null)
            {
                // The restored tab is stamped with this screen's mode.
                SelectedReport.DFM = DataFilterMode;
            }

            SelectReportChart();
        }

        // With no tabs at all, a fresh filter is created and the panel opened, so the user starts
        // by building a filter.
        if (Reports.IsEmpty)
        {
            DataFilter = DataFilter.CreateNew(_dbConstantsService, DefaultDataSource, DataFilterMode);
            IsDataFilterExpanded = true;
        }
        else
        {
            ShowMenuIfEmpty();
        }

        if (DataFilter is not null)
        {
            DataFilter.Mode = DataFilterMode;
            // A pickoff report, or arriving from the data panel's multi-game list, turns off the
            // selected event types and re-applies the filter without clearing report data; the
            // task is not awaited.
            if (DataFilter.IsPickoffReportSelected ||
                previousViewModel is DataPanelViewModel { SelectedDataReport: DataPanelReports.MultiGameList })
            {
                DataFilter.SwitchSelectedEventTypes(false);
                _ = CompleteDataFilterInternal(DataFilter, false);
            }
        }

        // Each later SelectedReport message switches to the SelectedReport property, not to the
        // message payload.
        Subscribe(_chartState.SelectedReport, report =>
        {
            SwitchReportTab(SelectedReport);
        });

        RestoreTelemetryViewContextIfNeeded(previousViewModel);
    }

    /// <summary>
    /// A new tab gets a first chart straight away, with the filter panel open.
    /// </summary>
    protected override void AddNewReportTab()
    {
        base.AddNewReportTab();
        AddNewReportChart();
    }

    protected override void CancelDataFilter(bool isNavigating)
    {
        var count = Reports.Count;
        base.CancelDataFilter(isNavigating);

        // The filter is re-applied only when the base cancel left the tab count unchanged, a chart
        // is selected and the panel is closed.
        if (Reports.Count == count && SelectedChart != null && !IsDataFilterExpanded)
        {
            ApplyDataFilter(SelectedChart);
        }
    }

    protected override void CloseReportTab(ZoneSprayChartReport report)
    {
        base.CloseReportTab(report);

        if (!Reports.IsEmpty && SelectedChart != null)
        {
            ApplyDataFilter(SelectedChart);
        }

        // Closing the last tab starts over through AddNew, which opens a new filter.
        if (Reports.IsEmpty)
        {
            AddNew();
        }
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && IsDataFilterExpanded)
        {
            // Only cancel when there is no uncommitted edit on the filter.
            var editableGroup = DataFilter as CompositeEditableFilterFacetGroup<IMultiGameAtBatEvent>;
            // The cast gives null for other filter types, and then nothing is cancelled; the
            // filter's mode must also match this screen.
            if (editableGroup is { IsChanged: false } &&
                DataFilter.Mode == DataFilterMode)
            {
                editableGroup.CancelEdit();
            }
        }

        base.Dispose(disposing);

        // The selection and tabs are cleared after the base dispose has run.
        SelectedReport = null;
        Reports.Clear();
    }

    protected override void ResetData(ZoneSprayChart chart)
    {
        base.ResetData(chart);

        // For a null chart only the base reset happens, and no end-of-load message is sent.
        if (chart is null)
        {
            return;
        }

        _dataFilterState.EndLoadData.Send(chart.DataFilter);
        ApplyDataFilter(chart);
    }

    /// <summary>
    /// With tabs present but no selected report, this does nothing.
    /// </summary>
    private void AddNew()
    {
        if (Reports.IsEmpty)
        {
            // First use
            DataFilter = DataFilter.CreateNew(_dbConstantsService, DefaultDataSource, DataFilterMode);
            IsDataFilterExpanded = true;
        }
        else if (SelectedReport is not null)
        {
            AddNewReportChart();
        }
    }

    /// <summary>
    /// SelectedReport must be non-null here, because the new chart is created for it and inserted
    /// into its Charts.
    /// </summary>
    private void AddNewReportChart()
    {
        // Save current scroll position before clearing the data filter panel
        _navigationState.SaveDataFilterScrollVerticalPosition.Send(new(false, 0));

        // The panel gets a fresh filter in this screen's mode and default data source before the
        // chart is created.
        DataFilter = DataFilter.CreateNew(_dbConstantsService, DefaultDataSource, DataFilterMode);

        // Create a new chart for the report
        var chart = CreateNewChart(SelectedReport);

        // Always generate a new chart name
        var name = _namingService.GetNewChartName();
        chart.Rename(name);

        // Insert at the beginning of the Charts collection so new charts appear first
        SelectedReport.Charts.Insert(0, chart);
        SelectedChart = chart;
        // The panel is opened so the user can fill in the new chart's filter.
        IsDataFilterExpanded = true;
    }

    private async Task CompleteDataFilterInternal(DataFilter filter, bool clearReportData = true)
    {
        // A filter in another mode is ignored, and so is a filter with no main player.
        if (filter.Mode != DataFilterMode)
        {
            return;
        }

        // Protect against empty filters - don't reset charts until we have something to show
        if (filter.MainPlayerFilter.IsEmpty)
        {
            return;
        }

        // Clear any pending reset of a duplicate filter
        filter.PendingResetDuplicateFilter = null;

        if (clearReportData)
        {
            // Only the selected chart is cleared, before any switch to another chart below.
            SelectedChart?.ClearReportData();
        }

        // If the selected chart does not own the calling filter, switch to the chart on the
        // selected report that owns it (if any) and reload it.
        if (SelectedChart is not null &&
            SelectedReport is not null &&
            SelectedChart.DataFilter != filter)
        {
            // The lookup compares filter instances and is limited to the selected report. When a
            // match is found, its data is force-loaded, area selections are cleared and the filter
            // is applied. The method returns either way, so no naming or tab creation happens in
            // this case.
            var chartWithFilter = SelectedReport.Charts
                                                 .Where(chart => chart.DataFilter == filter)
                                                 .Cast<ZoneSprayChart>()
                                                 .FirstOrDefault();
            if (chartWithFilter is not null)
            {
                chartWithFilter.ClearReportData();
                SelectedChart = chartWithFilter;
                await LoadChartsData([SelectedChart], true);
                ClearChartAreaSelectionsForDataFilterApply(SelectedChart);
                ApplyDataFilter(SelectedChart);
            }

            return;
        }

        // Without a main player name, no chart is created or renamed, though the selected chart is
        // still applied further down.
        var mainPlayerName = GetMainPlayerName(filter);

        // Only create a new chart when there is no chart to update — either the filter is explicitly
        // "New", or there is no chart/report yet while the filter has real criteria.
        var isNewFilter = filter.IsNew ||
                          (SelectedChart == null && SelectedReport == null &&
                           !filter.IsEmpty && filter.IsValid);
        if (isNewFilter && !string.IsNullOrEmpty(mainPlayerName))
        {
            // New filter -> create new chart
            var name = _namingService.GetDefaultTabName(filter, mainPlayerName);
            // On the first report, the new chart is also recorded as that report's selected chart
            // in _reportsWithSelectCharts, which OnNavigateFrom later uses to restore the tabs.
            if (Reports.IsEmpty)
            {
                // First shown report
                var newReport = new ZoneSprayChartReport(name, true, DataFilterMode)
                { ChartsLoadState = ZoneSprayChartsLoadState.OnDataFilter };
                var chart = CreateNewChart(newReport, true, mainPlayerName);

                newReport.Charts.Add(chart);
                _reportsWithSelectCharts[newReport] = chart;
                Reports.Add(newReport);
                SelectedReport = newReport;
                SelectedChart = chart;
            }
            else if (SelectedReport!.Charts.IsEmpty)
            {
                var newChart = CreateNewChart(SelectedReport, true, mainPlayerName);
                SelectedReport.Charts.Add(newChart);
                SelectedChart = newChart;
            }
            else
            {
                // Here the selected report already has charts, so the selected chart is renamed
                // instead: with the default chart name if the filter is new, otherwise with the
                // tab name.
                SelectedChart!.Rename(filter.IsNew
                                          ? _namingService.GetDefaultChartName(filter, mainPlayerName)
                                          : name);
            }
        }
        else if (SelectedChart is { IsNameAutoGenerated: true} &&
                 !string.IsNullOrEmpty(mainPlayerName))
        {
            // Recompute the auto-generated chart name from the latest data filter.
            if (DataFilter.IsChanged || string.IsNullOrEmpty(SelectedChart.Name))
            {
                var name = _namingService.GetDefaultChartName(filter, mainPlayerName);
                SelectedChart.Rename(name);
            }
        }

        AutoRenameReportTab(mainPlayerName);

        SetHorizontalScrollToRightNewReport();

        if (SelectedChart is not null)
        {
            var chart = SelectedChart;
            // IsNew is read before EndEdit, and the menu reset below depends on that value.
            var isNew = chart.DataFilter.IsNew;

            // Server data is fetched again only if a server-side filter changed or the token
            // differs; otherwise the loaded data is reused and only the filter is applied.
            var loadServerData = chart.DataFilter.Filters.Any(f => f.IsServerFilter && f.IsChanged) ||
                                 chart.DataFilter.IsTokenChanged(chart.DataFilter);

            // The edit is ended before the filter's last valid state is recorded.
            chart.DataFilter.EndEdit();
            filter.UpdateLastValidState(true);
            if (isNew)
            {
                // Reset the filter menu after new filter applying: the scheduler runs it at once on the UI
                // thread, and the closing editor cancels a filter edit that is not ended yet.
                InvokeOnUI(() =>
                {
                    _dataFilterState.SelectedMenu.Send(DataFilterMenuItem.None);
                });
            }
            if (loadServerData)
            {
                await LoadChartsData([chart], true);
            }
            ClearChartAreaSelectionsForDataFilterApply(chart);
            ApplyDataFilter(chart);
        }

        EnsureAutoGeneratedReportNames(filter);
    }

    private void OnVisualFilterChanged(VisualFilter filter)
    {
        // The chart is found by visual-filter instance among the selected report's charts only;
        // changes from other reports are ignored.
        var selectedChart = SelectedReport.Charts
                                          .Cast<ZoneSprayChart>()
                                          .FirstOrDefault(c => c.VisualFilter == filter);
        if (selectedChart is null)
        {
            return;
        }

        selectedChart.ApplyVisualFilter();
        // Listeners are told which chart applied the visual filter.
        _chartState.VisualFilterApplied.Send(selectedChart);
    }
}
