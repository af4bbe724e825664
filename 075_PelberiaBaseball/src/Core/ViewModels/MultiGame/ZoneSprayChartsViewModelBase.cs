/*
 * Hosts a set of report tabs, each holding zone and spray charts whose pitch data comes from
 * multi-game or multi-entity searches. Reports holds the tabs, and _reportsWithSelectCharts
 * remembers which chart was last selected in each tab; this dictionary comes from the shared chart
 * state, so other views read the same selection. The constructor wires state messages from the
 * chart, data-filter and navigation providers to handlers here. Changing SelectedReport starts a
 * load: saved charts are rebuilt first, then LoadChartsData fetches events through the abstract
 * GetMultiEntityEvents and applies each chart's filters. Telemetry search contexts are kept per
 * report, restored on tab switches and cloned when a tab is duplicated.
 */
#region Using

using DynamicData;
using Humanizer;
using ReactiveUI;
using Pelberia.Api.Commands;
using Pelberia.Baseball.App;
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Core.Services.Scouting;
using Pelberia.Baseball.Core.Services.Telemetry;
using Pelberia.Baseball.Core.UIModel;
using Pelberia.Baseball.Core.ViewModels.DataFilters;
using Pelberia.Baseball.Core.ViewModels.DataPanel;
using Pelberia.Baseball.Core.ViewModels.Games;
using Pelberia.Baseball.Core.ViewModels.Persistence;
using Pelberia.Baseball.Core.ViewModels.Practice;
using Pelberia.Baseball.Data.Service;
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.DataFilters.Persistance;
using Pelberia.Baseball.Model.DataPanel;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Baseball.Model.MultiGame.VisualFilters;
using VisualFilter = Pelberia.Baseball.Model.MultiGame.VisualFilters.VisualFilter;
using Pelberia.Baseball.Model.Persistance;
using Pelberia.Baseball.Resources.Core;
using BusyIndicator = Pelberia.Baseball.Resources.Core.BusyIndicator;
using Pelberia.Common;
using Pelberia.Common.Collections;
using Pelberia.Common.Services;
using Pelberia.Controls;
using Pelberia.Filtering;
using Pelberia.Infrastructure.Telemetry;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive.Threading.Tasks;
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Common.ViewModels;
using DataFilter = Pelberia.Baseball.Model.DataFilters.DataFilter;

#endregion // Using

namespace Pelberia.Baseball.Core.ViewModels.MultiGame
{
    /// <summary>
    /// Derived view models supply the data mode, the supported saved-report modes and the two
    /// server lookups. All constructor subscriptions are disposed with the instance through
    /// DisposeWith(this).
    /// </summary>
    public abstract class ZoneSprayChartsViewModelBase : RoutableViewModelBase, IRootViewModel, IDataFilterOwnerViewModel
    {
        #region Fields

        protected readonly IChartsSettingsService _chartSettings;
        protected readonly IDataFilterStateProvider _dataFilterState;
        protected readonly IDataService _dataProvider;
        protected readonly IDbConstantsService _dbConstantsService;
        protected readonly IMainMenuStateProvider _menuState;
        protected readonly IMultiEntityStateProvider _chartState;
        protected readonly INavigationStateProvider _navigationState;
        /// <summary>
        /// Maps each open report to its selected chart. A null value means the report is registered
        /// but no chart has been picked yet; LoadReportChartsAndSelectChart then picks the first
        /// chart. Additions and value changes to this dictionary push SelectedChart through
        /// OnSelectedChartChanged, and the reverse direction is wired in the constructor.
        /// </summary>
        protected readonly IReactiveDictionary<ZoneSprayChartReport, ZoneSprayChart> _reportsWithSelectCharts;
        protected readonly IZoneSprayChartNamingService _namingService;
        protected readonly IConfigurationProvider _configurationProvider;
        /// <summary>
        /// Set when a blank tab is added, and consumed once by SetHorizontalScrollToRightNewReport.
        /// Cancelling the filter or navigating away clears it.
        /// </summary>
        protected bool NeedMoveHorizontalScrollToRight;
        /// <summary>
        /// Selection snapshot of DataFilter, taken when an edit begins on a filter that has no
        /// unsaved changes yet.
        /// </summary>
        protected DataFilterSelectionSource HistoryDataFilterState;
        private readonly INotificationService _notification;
        protected readonly ISavedReportStateProvider _savedReportsState;
        private readonly IScoutingContextBuilder _scoutingContextBuilder;
        private ZoneSprayChart _selectedChart;
        private ZoneSprayChartReport _selectedReport;
        /// <summary>
        /// Report last counted for tab-change telemetry. Null means no tab has been tracked yet, so
        /// the next non-null report is treated as the start of a session rather than as a switch.
        /// </summary>
        private ZoneSprayChartReport _lastSelectedReportForTelemetry;
        /// <summary>
        /// Kept current from the application state. It decides export rights on new charts, the
        /// read-only check on saved reports, and the user passed to the scouting context builder.
        /// </summary>
        private User _currentUser;

        /// <summary>
        /// Telemetry view context per report. Entries are removed when a tab closes, cloned when a
        /// tab is duplicated, and cleared when the last tab closes.
        /// </summary>
        private readonly Dictionary<ZoneSprayChartReport, TelemetryViewContextSnapshot> _reportSearchContexts =
            new Dictionary<ZoneSprayChartReport, TelemetryViewContextSnapshot>();

        #endregion // Fields

        #region Constructors

        /// <summary>
        /// Every dependency is required and null throws ArgumentNullException. After the fields are
        /// assigned, the remaining steps only subscribe, so no data is loaded until a report is
        /// selected.
        /// </summary>
        protected ZoneSprayChartsViewModelBase(
            IDataService dataProvider,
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
            IScoutingContextBuilder scoutingContextBuilder)
        {
            if (dataProvider == null) throw new ArgumentNullException("dataProvider");
            if (dataFilterState == null) throw new ArgumentNullException("dataFilterState");
            if (navigationState == null) throw new ArgumentNullException("navigationState");
            if (chartState == null) throw new ArgumentNullException("chartState");
            if (namingService == null) throw new ArgumentNullException("namingService");
            if (chartSettings == null) throw new ArgumentNullException("chartSettings");
            if (menuState == null) throw new ArgumentNullException("menuState");
            if (savedReportsState == null) throw new ArgumentNullException("savedReportsState");
            if (notification == null) throw new ArgumentNullException("notification");
            if (dbConstantsService == null) throw new ArgumentNullException("dbConstantsService");
            if (appState == null) throw new ArgumentNullException(nameof(appState));
            if (configurationProvider == null) throw new ArgumentNullException(nameof(configurationProvider));
            if (scoutingContextBuilder == null) throw new ArgumentNullException(nameof(scoutingContextBuilder));

            _dataProvider = dataProvider;
            _dataFilterState = dataFilterState;
            _navigationState = navigationState;
            _chartState = chartState;
            _namingService = namingService;
            _chartSettings = chartSettings;
            _menuState = menuState;
            _notification = notification;
            _savedReportsState = savedReportsState;
            _dbConstantsService = dbConstantsService;
            _configurationProvider = configurationProvider;
            _scoutingContextBuilder = scoutingContextBuilder;

            // StartWith seeds the current user right away, so _currentUser is set before any chart
            // is created. DistinctUntilChanged skips state changes that keep the same user.
            appState.Changed
                .Select(x => x.New.User)
                .StartWith(appState.Current.User)
                .DistinctUntilChanged()
                .ReportErrorAndRetry()
                .Subscribe(user =>
                {
                    _currentUser = user;
                })
                .DisposeWith(this);

            Subscribe(_chartState.RevertToSaved, RevertToSaved);
            Subscribe(chartState.CloseReportTab, report => CloseReportTab(report));
            Subscribe(chartState.ViewFilterSummary, chart => { EditedChart = chart; });
            Subscribe(chartState.CloseFilterSummary, chart => { EditedChart = null; });
            // A visual filter change is applied here, and the chart is then re-broadcast as
            // VisualFilterApplied, which the next subscription handles.
            Subscribe(chartState.VisualFilterChanged, OnVisualFilterChangedForTelemetry);
            Subscribe(chartState.VisualFilterApplied, OnChartFiltersChangedForTelemetry);
            // The message carries a tuple whose second item is the chart. As with Observe, the
            // true argument is the includeLastest flag, so the most recent selection is replayed
            // on subscription.
            _chartState.PitchesSelectionChanged
                .AsObservable(this, true)
                .Subscribe(args => OnChartFiltersChangedForTelemetry(args?.Item2))
                .DisposeWith(this);
            // The dictionary is taken once at construction, and both of its event streams below
            // feed OnSelectedChartChanged. That handler only moves SelectedChart when the entry
            // belongs to the currently selected report.
            _reportsWithSelectCharts = chartState.ReportsWithSelectedChart.GetCurrentOrDefault();
            _reportsWithSelectCharts.ItemsAdded
                .ReportErrorAndRetry()
                .Subscribe(e => OnSelectedChartChanged(e.Key, e.Value))
                .DisposeWith(this);

            _reportsWithSelectCharts.ValueChanged
                .ReportErrorAndRetry()
                .Subscribe(e => OnSelectedChartChanged(e.Key, e.NewValue))
                .DisposeWith(this);

            // The view's selection and the shared SelectedReport message mirror each other. When
            // the value comes back unchanged, RaiseAndSetIfChanged raises nothing, so the round
            // trip stops.
            Subscribe(chartState.SelectedReport, report => SelectedReport = report);
            Subscribe(chartState.AddNewReportTab, AddNewReportTab);
            Subscribe(chartState.DuplicateChart, DuplicateChart);
            Subscribe(chartState.DeleteChart, DeleteChart);
            Subscribe(chartState.DuplicateReportTab, DuplicateReport);
            Subscribe(chartState.MultipleDuplicateReportTab, MultipleDuplicateReport);
            Subscribe(chartState.LoadingAndSavingReport, OnLoadingAndSavingReport);
            Subscribe(chartState.CalculatePitchAtBat, CalculatePitchAtBat);
            this.ObservableForProperty(x => x.SelectedReport)
                .ReportErrorAndRetry()
                .Subscribe(x =>
                {
                    chartState.SelectedReport.Send(x.Value);
                })
                .DisposeWith(this);
            // Announces the new report's stored scroll position. This class also handles that
            // message in SaveDataFilterScrollPosition, and SelectedReport is already the new
            // report at that point, so the value is written back to the same report instead of
            // overwriting it.
            this.ObservableForProperty(x => x.SelectedReport)
                .Where(w => w != null)
                .ReportErrorAndRetry()
                .Subscribe(x =>
                {
                    _navigationState.SaveDataFilterScrollVerticalPosition.Send(
                        new DataFilterScrollPositionParameters(false, x.Value?.DataFilterScrollPosition));
                })
                .DisposeWith(this);
            this.ObservableForProperty(x => x.SelectedReport)
                .ReportErrorAndRetry()
                .Subscribe(x =>
                {
                    // The returned task is not awaited. Loading proceeds while further tab
                    // switches can start overlapping loads. A failure is passed to the default
                    // exception handler on the main thread, as its message box needs.
                    LoadReportChartsAndSelectChart(x.Value).ContinueWith(
                        t => RxApp.MainThreadScheduler.Schedule(() => RxApp.DefaultExceptionHandler.OnNext(t.Exception)),
                        TaskContinuationOptions.OnlyOnFaulted);
                })
                .DisposeWith(this);
            // WhenAnyValue also emits the current value once, which is null at construction, and
            // TrackReportTabChanged ignores it.
            this.WhenAnyValue(vm => vm.SelectedReport)
                .Subscribe(TrackReportTabChanged)
                .DisposeWith(this);
            // Records each non-null chart selection against the current report, so clearing
            // SelectedChart keeps the stored choice. Writing the entry raises ValueChanged, which
            // sets SelectedChart to the same value and raises nothing further.
            this.ObservableForProperty(x => x.SelectedChart)
                .Where(a => _selectedReport != null && a.Value != null)
                .ReportErrorAndRetry()
                .Subscribe(x =>
                {
                    _reportsWithSelectCharts[_selectedReport] = x.Value;
                })
                .DisposeWith(this);
            Subscribe(_dataFilterState.SelectedMenu, value => SelectedDataFilterMenu = value);
            // The snapshot is taken only when the filter exists and IsChanged is false. The
            // property pattern fails on null, so a missing filter takes no snapshot.
            Subscribe(_dataFilterState.BeginEdit, v =>
            {
                var df = DataFilter;
                if (df is { IsChanged: false })
                {
                    HistoryDataFilterState = DataFilter.CreateSelectionSource();
                }
            });
            Subscribe(_dataFilterState.CompleteFilter, v => CompleteDataFilter(v.Item2));
            Subscribe(_dataFilterState.SelectedMenu, menuItem => IsFilterMenuShown = menuItem != DataFilterMenuItem.None);
            Subscribe(_dataFilterState.ResetFilter, ResetFilter);
            Subscribe(_dataFilterState.CancelFilter, CancelDataFilter);
            Subscribe(_navigationState.SaveDataFilterScrollVerticalPosition, SaveDataFilterScrollPosition);

            // A null report is ignored. Otherwise EditedReport receives the report along with the
            // name and id pairs of the existing reports, and a non-null EditedReport marks a save
            // or save-as in progress.
            _chartState.RequestToSaveReport.Listen(this, (report, listNameReports, isSaveAs) =>
            {
                if (report is null)
                {
                    return;
                }

                EditedReport = new SaveAsReportData(report, listNameReports.Select(v => new SaveAsReportData.ReportInfo(v.Item1, v.Item2)).ToArray(), isSaveAs);
            }).DisposeWith(this);

            // Confirming the save forwards the report to ToSaveReport and clears EditedReport.
            // Cancelling a rename only clears it.
            Subscribe(_chartState.UpdateRequestToSaveReport, (report) =>
            {
                _chartState.ToSaveReport.Send(report);
                EditedReport = null;
            });
            Subscribe(_chartState.CancelRenameReport, (report) => EditedReport = null);
        }

        #endregion Constructors

        #region Abstract Members

        /// <summary>
        /// When false, LoadReportCharts rebuilds saved charts but loads no pitch data for them.
        /// </summary>
        protected abstract bool IsChartDataNeeded { get; }
        public abstract Task CompleteDataFilter(DataFilter filter);
        public abstract DataFilterMode DataFilterMode { get; }
        public abstract DataSourceType DefaultDataSource { get; }
        /// <summary>
        /// Saved reports whose DataFilterMode is not listed here are skipped by LoadSavedReports.
        /// </summary>
        protected abstract DataFilterMode[] SupportedReportTypes { get; }
        /// <summary>
        /// Resolves game or session ids to games. It is used when rebuilding charts from a saved
        /// report.
        /// </summary>
        protected abstract Task<IEnumerable<IMultiGameGame>> GetMultiEntityGames(string[] gameOrSessionIds, CancellationToken cancellation = default);
        /// <summary>
        /// Must return a dictionary keyed by the very DataFilter instances it was given.
        /// LoadChartsDataInternal looks up the charts for each returned key, and any other key
        /// would fail that lookup.
        /// </summary>
        protected abstract Task<IReadOnlyDictionary<DataFilter, IEnumerable<IMultiGameGame>>> GetMultiEntityEvents(DataFilter[] filters, IProgress<string> progressReporter = null, CancellationToken cancellation = default);

        #endregion // Abstract Members

        #region Methods

        /// <summary>
        /// Subscribes a handler to a state message for the lifetime of this view model. With
        /// includeLastest set, the latest value already sent is also delivered.
        /// </summary>
        protected void Subscribe<T>(IStateMessage<T> state, Action<T> subscription, bool includeLastest = false)
        {
            Observe(state, includeLastest).Subscribe(subscription).DisposeWith(this);
        }

        protected void Subscribe(IStateMessage state, Action subscription, bool includeLastest = false)
        {
            Observe(state, includeLastest).Subscribe(_ => subscription()).DisposeWith(this);
        }

        /// <summary>
        /// Builds charts for a report from its saved definition. All game ids across every saved
        /// chart go to the server in one call, and each chart then picks its own games from that
        /// result. A null saved report leaves the report untouched, including its load state.
        /// </summary>
        private async Task InitializeSavedReportCharts(ZoneSprayChartReport report, Report savedReport)
        {
            if (savedReport is null)
            {
                return;
            }

            var gameIds = savedReport.Charts.Where(c => c.DataFilter.Games is not null)
                .SelectMany(c => c.DataFilter.Games)
                .Select(id => id.Id).ToArray();
            var allGames = await GetMultiEntityGames(gameIds);

            // If the report already holds exactly as many charts as were saved, those charts are
            // reused in order and only their filters are reloaded. Any other count, zero included,
            // creates one new chart per saved chart and appends it.
            var areChartsExist = report.Charts.Count == savedReport.Charts.Length;
            var chartIndex = 0;
            foreach (var chartData in savedReport.Charts)
            {
                // A saved chart with no game list matches no games, because the null-conditional
                // Any yields false.
                var games = allGames.Where(g =>
                        chartData.DataFilter.Games?.Any(gameId => gameId == g.Id) ?? false)
                    .ToArray();
                var selectionSource = new DataFilterSelectionSource(chartData.DataFilter, games, Enumerable.Empty<IMultiGameAtBatEvent>())
                {
                    State =
                    {
                        DataFilterMode = DataFilterMode
                    }
                };
                ZoneSprayChart chart;
                DataFilter dataFilter;

                if (areChartsExist)
                {
                    chart = (ZoneSprayChart)report.Charts[chartIndex];
                    dataFilter = chart.DataFilter;
                }
                else
                {
                    dataFilter = new DataFilter(_dbConstantsService) { Mode = DataFilterMode };
                    // A saved report type of All is opened as HR. Language falls back to the
                    // current UI culture when none was saved.
                    chart = new ZoneSprayChart(report, dataFilter, ZoneSprayChartReloadMode.LoadFromServerForMultiGame, chartData.ReportType == DataPanelReports.All ? DataPanelReports.HR : chartData.ReportType, _configurationProvider.IsBaseball, _currentUser.CanExportDataFromMultiGame(), name: chartData.Name)
                    {
                        LinkUrl = chartData.LinkUrl,
                        Summary = chartData.Summary,
                        Language = string.IsNullOrEmpty(chartData.Language) ? CultureInfo.CurrentUICulture.Name : chartData.Language,
                        VisualSettings =
                        {
                            RangeSet =_chartSettings.PitchChartRangeSet
                        },
                        IsVisibleInStackedView = true
                    };
                    // ChartType None keeps the chart's default type. A missing saved selection
                    // becomes four zeros for each area selection.
                    chart.VisualSettings.ChartType = chartData.ChartType != ZoneSprayChartType.None ? chartData.ChartType : chart.VisualSettings.ChartType;
                    chart.VisualSettings.SavedAreaSelectionsZone = chartData.SelectedPitches?.SavedAreaSelectionsZone ?? new double[4];
                    chart.VisualSettings.SavedAreaSelectionsSpray = chartData.SelectedPitches?.SavedAreaSelectionsSpray ?? new double[4];
                    chart.VisualSettings.SavedAreaSelectionsInfieldSpray = chartData.SelectedPitches?.SavedAreaSelectionsInfieldSpray ?? new double[4];
                    chart.VisualSettings.SelectedPitchesById = chartData.SelectedPitches?.SelectedPitchesById;
                    chart.VisualSettings.SelectedRowsTableState = chartData.SelectedRowsTableState;
                    report.Charts.Add(chart);
                }
                // The filter is loaded from the saved state together with its resolved games, and
                // the events list starts empty. ReloadDataMode Server then marks the chart for
                // loading from the server.
                dataFilter.LoadFrom(selectionSource);
                chart.ReloadDataMode = ZoneSprayChartReloadMode.Server;
                // The first rebuilt chart's filter becomes the panel's DataFilter when none is set
                // yet.
                if (DataFilter is null)
                {
                    DataFilter = dataFilter;
                }

                var playerName = dataFilter.MainPlayerFilter.Name;
                var defaultName = _namingService.GetDefaultChartName(dataFilter, playerName);
                var legacyName = _namingService.GetDefaultLegacyChartName(dataFilter, playerName);
                // A name equal to either the current default or the legacy default counts as
                // generated, so it is rewritten to the current default form. Any other name is
                // left as the user set it.
                if (chart.Name == defaultName || chart.Name == legacyName)
                {
                    chart.Rename(defaultName);
                }

                chartIndex++;
            }

            report.Rename(report.Name, savedReport.IsNameAutoGenerated);
            report.Language = savedReport.Language;
            report.IsDirty = false;
            report.ChartsLoadState = ZoneSprayChartsLoadState.Complete;
            LogLoadReport(report);
        }

        /// <summary>
        /// Opens saved reports from the saved-report state as new tabs, skipping unsupported modes
        /// and any id already open. Example: three saved reports with one already open add two
        /// tabs. Setting SelectedReport to the first new tab starts its load through the
        /// constructor subscription, and that load also picks up the other new tabs, since they
        /// have no charts yet.
        /// </summary>
        protected void LoadSavedReports()
        {
            var reports = _savedReportsState.LoadReports.GetCurrentOrDefault();
            if (reports is null)
            {
                return;
            }

            reports = reports.Where(v => SupportedReportTypes.Contains(v.DataFilterMode))
                .Where(savedReport => Reports.All(r => r.Id != savedReport.Id)).ToArray();
            if (!reports.Any())
            {
                return;
            }

            var charts = reports.Select(BuildZoneSprayChartReport).ToArray();

            foreach (var chartReport in charts)
            {
                // A null entry registers the tab without a chosen chart, so selection falls to the
                // first chart once it is loaded.
                _reportsWithSelectCharts[chartReport] = null;
                chartReport.IsDirty = false;
            }

            Reports.AddRange(charts);
            SelectedReport = charts[0];
            _navigationState.SaveHorizontalPositionScrollTabs.Send(-1);
            _navigationState.SaveDataFilterScrollVerticalPosition.Send(
                new DataFilterScrollPositionParameters(false, 0));
        }

        private ZoneSprayChartReport BuildZoneSprayChartReport(Report savedReport)
        {
            // A saved mode left at its default value takes this view's DataFilterMode. State
            // Loading makes the first load rebuild the charts from the saved definition.
            var dataFilterMode = savedReport.DataFilterMode == default ? DataFilterMode : savedReport.DataFilterMode;
            var language = string.IsNullOrEmpty(savedReport.Language) ? CultureInfo.CurrentUICulture.Name : savedReport.Language;
            return new ZoneSprayChartReport(savedReport.Name, savedReport.IsNameAutoGenerated, dataFilterMode)
            {
                Id = savedReport.Id,
                ChartsLoadState = ZoneSprayChartsLoadState.Loading,
                IsDataFilterExpanded = true,
                Language = language,
                IsReadOnly = CheckIsReadOnly(savedReport),
                Permissions = savedReport.Permissions,
                User = savedReport.User
            };
        }

        /// <summary>
        /// A missing owner is replaced with an empty UserReference on the saved report itself. With
        /// no current user id the result is false; otherwise the result is whether the owner id
        /// equals the current user's id.
        /// </summary>
        private bool CheckIsReadOnly(Report savedReport)
        {
            savedReport.User ??= new UserReference();

            var ownerId = (EntityId)savedReport.User?.Id;
            var currentUserId = _currentUser?.Id;
            if (!currentUserId.HasValue)
            {
                return false;
            }

            return ownerId == currentUserId.GetValueOrDefault();
        }

        private void LogLoadReport(ZoneSprayChartReport report)
        {
            LogReport(report, "LoadedReport");
        }

        private void LogDuplicatedReport(ZoneSprayChartReport report)
        {
            LogReport(report, "DuplicatedReport");
        }

        /// <summary>
        /// Writes one information entry per chart, carrying the team and player ids taken from the
        /// third and fourth items of the chart filter's search criteria. A report without a chart
        /// list logs nothing.
        /// </summary>
        private void LogReport(ZoneSprayChartReport report, string stateReport)
        {
            if (report?.Charts is null)
            {
                return;
            }

            foreach (var chart in report.Charts)
            {
                var teamId = chart?.DataFilter?.GetSearchCriteria()?.Item3.Id;
                var playerId = chart?.DataFilter?.GetSearchCriteria()?.Item4.Id;
                this.LogInformation(LogAreaBaseballClient.SavedReports,
                    "StateReport: {@StateReport}, Report Name: {@Report}, ReportId: {@reportId}, TeamId: {@teamId}, PlayerId: {@playerId}",
                    new object[] { stateReport, report?.Name, report?.Id, teamId, playerId });
            }
        }

        /// <summary>
        /// Before switching, the panel state of the current chart's report is stored on that
        /// report, so returning to it restores the panel. PrevSelectedReport is sent before
        /// SelectedReport changes, so it captures the tab being left and its scroll offset;
        /// CloseReportTab uses these to return there when a new, untouched filter is cancelled.
        /// </summary>
        protected virtual void AddNewReportTab()
        {
            var chart = SelectedChart;
            if (chart?.Report is not null)
            {
                chart.Report.IsDataFilterExpanded = IsDataFilterExpanded;
                chart.Report.DataFilterMenuItem = _dataFilterState.SelectedMenu.GetCurrentOrDefault();
            }

            // The new tab has no charts and is in state DataLoaded, so loading it rebuilds nothing
            // and fetches no data until a chart is added.
            var report = new ZoneSprayChartReport(_namingService.GetNewTabName(), true, DataFilterMode) { ChartsLoadState = ZoneSprayChartsLoadState.DataLoaded };
            _reportsWithSelectCharts.Add(report, null);
            Reports.Add(report);
            _chartState.PrevSelectedReport.Send(SelectedReport, _navigationState.SaveHorizontalPositionScrollTabs.GetCurrentOrDefault());
            SelectedReport = report;
            _chartState.ReportTabAdded.Send(report);
            SetHorizontalScrollToRight();
            NeedMoveHorizontalScrollToRight = true;
        }

        /// <summary>
        /// Resets the filter panel's scroll position and builds a chart on the panel's current
        /// DataFilter, with report type HR. With generateNameFromDataFilter the name comes from the
        /// filter and player; otherwise a fresh generic chart name is used.
        /// </summary>
        protected ZoneSprayChart CreateNewChart(ZoneSprayChartReport report, bool generateNameFromDataFilter = false, string playerName = null)
        {
            _navigationState.SaveDataFilterScrollVerticalPosition.Send(new DataFilterScrollPositionParameters(false, 0d));
            var dataFilter = ((IDataFilterOwnerViewModel)this).DataFilter;
            var chart = new ZoneSprayChart(report, dataFilter, ZoneSprayChartReloadMode.LoadFromServerForMultiGame, DataPanelReports.HR, _configurationProvider.IsBaseball, _currentUser.CanExportDataFromMultiGame())
            {
                VisualSettings =
                {
                    RangeSet = _chartSettings.PitchChartRangeSet
                },
                IsVisibleInStackedView = true
            };

            var chartName = generateNameFromDataFilter ? _namingService.GetDefaultChartName(dataFilter, playerName) : _namingService.GetNewChartName();
            chart.Rename(chartName);
            return chart;
        }

        protected static void ClearChartAreaSelectionsForDataFilterApply(ZoneSprayChart chart)
        {
            if (chart is null)
            {
                return;
            }

            // Clears the chart's saved area selections and deselects every pitch, so a newly
            // applied filter starts with no selection.
            chart.VisualSettings.CleanChartAreaSelections();
            chart.AllPitches.DoNow(p => p.IsSelected = false);
        }

        /// <summary>
        /// The order matters: the data filter runs first, the visual filter then runs on its
        /// result, and the filter state is refreshed from the loaded pitches before anyone is
        /// notified. Pending filter telemetry is flushed only when the chart is the selected one,
        /// so background charts do not report on its behalf.
        /// </summary>
        protected void ApplyDataFilter(ZoneSprayChart chart)
        {
            chart.ApplyDataFilter();
            chart.ApplyVisualFilter();
            chart.DataFilter.UpdateState(chart.DataFilter.Pitches.Source);
            _dataFilterState.FilterApplied.Send(chart.DataFilter);
            _chartState.LoadedSavedReportsRestoreSelection.Send(chart);
            _chartState.DataFilterApplied.Send(chart);
            UpdateMultiEntityFilteredResults(chart);
            if (SelectedChart == chart)
            {
                MultiEntityTelemetryBridge.FlushPendingFilterTelemetry();
            }
        }

        /// <summary>
        /// Sends search-loaded telemetry only in multi-entity modes, only while a search
        /// confirmation is pending, and only for a chart with a filter. The last argument to
        /// UpdateSearchMetrics is true for the MultiGame, DataPanel and Teams modes. The resulting
        /// context is then stored for the chart's tab.
        /// </summary>
        protected void TrackMultiEntitySearchLoaded(ZoneSprayChart chart)
        {
            if (!MultiEntityTelemetryHelper.IsMultiEntityMode(DataFilterMode)
                || !MultiEntityTelemetryBridge.HasPendingSearchConfirmation
                || chart?.DataFilter is null)
            {
                return;
            }

            var (teamCount, gameCount) = MultiEntityTelemetryHelper.GetSearchResultCounts(chart);
            MultiEntityTelemetryBridge.TrackSearchLoaded(
                MultiEntityTelemetryHelper.CreateSearchLoadedContext(chart.DataFilter, DataFilterMode, teamCount, gameCount));

            MultiEntityTelemetryBridge.UpdateSearchMetrics(
                MultiEntityTelemetryHelper.MapSearchPlayerType(chart.DataFilter.MainPlayerFilter.PlayerType),
                teamCount,
                gameCount,
                DataFilterMode == DataFilterMode.MultiGame || DataFilterMode == DataFilterMode.DataPanel || DataFilterMode == DataFilterMode.Teams);
            var report = FindReportForChart(chart) ?? SelectedReport;
            SaveReportSearchContextFromCurrent(report, chart);
        }

        /// <summary>
        /// Pushes the chart's team and game counts to the telemetry bridge and into the stored
        /// context of the chart's tab, falling back to the selected tab.
        /// </summary>
        protected void UpdateMultiEntityFilteredResults(ZoneSprayChart chart)
        {
            if (!MultiEntityTelemetryHelper.IsMultiEntityMode(DataFilterMode) || chart is null)
            {
                return;
            }

            var (teamCount, gameCount) = MultiEntityTelemetryHelper.GetSearchResultCounts(chart);
            MultiEntityTelemetryBridge.UpdateSearchResultCounts(teamCount, gameCount);
            var report = FindReportForChart(chart) ?? SelectedReport;
            UpdateReportSearchContextCounts(report, chart);
        }

        /// <summary>
        /// Applies the visual filter and re-broadcasts the chart as VisualFilterApplied. This
        /// class's own subscription to that message calls OnChartFiltersChangedForTelemetry again,
        /// so the selected chart's counts are refreshed twice.
        /// </summary>
        private void OnVisualFilterChangedForTelemetry(VisualFilter filter)
        {
            if (filter?.Chart is not ZoneSprayChart chart)
            {
                return;
            }

            chart.ApplyVisualFilter();
            _chartState.VisualFilterApplied.Send(chart);
            OnChartFiltersChangedForTelemetry(chart);
        }

        /// <summary>
        /// Only the selected chart drives filtered-result counts.
        /// </summary>
        private void OnChartFiltersChangedForTelemetry(ZoneSprayChart chart)
        {
            if (SelectedChart != chart)
            {
                return;
            }

            UpdateMultiEntityFilteredResults(chart);
        }

        /// <summary>
        /// Counts each real tab change in multi-entity modes, and reselecting the same report is
        /// ignored. The first tracked report only seeds its context, with no event. Later switches
        /// restore the report's stored context before sending a tabChanged event named after the
        /// report.
        /// </summary>
        private void TrackReportTabChanged(ZoneSprayChartReport report)
        {
            if (!MultiEntityTelemetryHelper.IsMultiEntityMode(DataFilterMode) || report is null)
            {
                return;
            }

            if (report == _lastSelectedReportForTelemetry)
            {
                return;
            }

            var isSessionStart = _lastSelectedReportForTelemetry is null;
            _lastSelectedReportForTelemetry = report;

            if (isSessionStart)
            {
                EnsureReportSearchContext(report);
            }
            else
            {
                var context = GetReportSearchContext(report);
                if (context is not null)
                {
                    MultiEntityTelemetryBridge.RestoreViewContext(context);
                }

                MultiEntityTelemetryHelper.TrackTabAction(
                    MultiEntityTelemetryHelper.ResolveReportDataFilterMode(report, DataFilterMode),
                    "tabChanged", "User switched search result tab",
                    report.Name);
            }
        }

        /// <summary>
        /// Stores a clone of the bridge's live context when one exists, so later changes in the
        /// bridge do not alter the stored copy. Otherwise it builds a context from the chart and
        /// the report's resolved mode.
        /// </summary>
        private void SaveReportSearchContextFromCurrent(ZoneSprayChartReport report, ZoneSprayChart chart)
        {
            if (report is null || chart?.DataFilter is null)
            {
                return;
            }

            var viewContext = MultiEntityTelemetryBridge.CaptureViewContext();
            if (viewContext is not null)
            {
                _reportSearchContexts[report] =
                    MultiEntityTelemetryHelper.CloneViewContextSnapshot(viewContext);
            }
            else
            {
                var mode = MultiEntityTelemetryHelper.ResolveReportDataFilterMode(report, DataFilterMode);
                _reportSearchContexts[report] =
                    MultiEntityTelemetryHelper.CreateViewContextSnapshotFromChart(chart, mode);
            }
        }

        /// <summary>
        /// Only updates an existing context, and a report without one is left alone. The team count
        /// goes into ViewResultsCount and the game count into ViewFilteredResultsCount, both as
        /// strings.
        /// </summary>
        private void UpdateReportSearchContextCounts(ZoneSprayChartReport report, ZoneSprayChart chart)
        {
            if (report is null || chart is null || !_reportSearchContexts.TryGetValue(report, out var context))
            {
                return;
            }

            var (teamCount, gameCount) = MultiEntityTelemetryHelper.GetSearchResultCounts(chart);
            context.ViewResultsCount = teamCount.ToString();
            context.ViewFilteredResultsCount = gameCount.ToString();
        }

        /// <summary>
        /// Restores the selected tab's telemetry context when the user arrives from a different
        /// main area. Example: arriving from a single-game view, area SingleGame, restores it,
        /// while arriving from a view of the same area or an unknown view type does not.
        /// </summary>
        protected void RestoreTelemetryViewContextIfNeeded(IRootViewModel previousViewModel)
        {
            if (!MultiEntityTelemetryHelper.IsMultiEntityMode(DataFilterMode))
            {
                return;
            }

            var expectedArea = MultiEntityTelemetryHelper.MapViewArea(DataFilterMode);
            var previousArea = ResolveMainTabArea(previousViewModel);
            if (previousArea is null || string.Equals(previousArea, expectedArea, StringComparison.Ordinal))
            {
                return;
            }

            RestoreSelectedReportTelemetryViewContext();
        }

        /// <summary>
        /// Cases are tested from top to bottom, so a view model matching several patterns maps to
        /// the first area listed. Unmatched types give null.
        /// </summary>
        private static string ResolveMainTabArea(IRootViewModel viewModel)
        {
            return viewModel switch
            {
                IGameViewModel _ => "SingleGame",
                IMultiGameViewModel _ => "MultiGame",
                IMultiPracticeViewModel _ => "MultiPractice",
                ISavedReportsViewModel _ => "SavedReports",
                MultiGameDataPanelViewModel _ => "Reports",
                IPracticeViewModel _ => "SinglePractice",
                _ => null
            };
        }

        /// <summary>
        /// Besides restoring the stored context, it pushes the selected chart's current counts,
        /// which may have changed since the context was stored.
        /// </summary>
        private void RestoreSelectedReportTelemetryViewContext()
        {
            if (SelectedReport is null)
            {
                return;
            }

            var context = GetReportSearchContext(SelectedReport);
            if (context is not null)
            {
                MultiEntityTelemetryBridge.RestoreViewContext(context);
            }

            if (SelectedChart is not null)
            {
                UpdateMultiEntityFilteredResults(SelectedChart);
            }
        }

        /// <summary>
        /// Builds a context from the report's first chart if none is stored. A report without
        /// charts gets none.
        /// </summary>
        private void EnsureReportSearchContext(ZoneSprayChartReport report)
        {
            if (_reportSearchContexts.ContainsKey(report))
            {
                return;
            }

            var chart = GetPrimaryChartForTelemetry(report);
            if (chart is null)
            {
                return;
            }

            var mode = MultiEntityTelemetryHelper.ResolveReportDataFilterMode(report, DataFilterMode);
            _reportSearchContexts[report] =
                MultiEntityTelemetryHelper.CreateViewContextSnapshotFromChart(chart, mode);
        }

        /// <summary>
        /// Returns null when the report has no stored context and no charts to build one from.
        /// </summary>
        private TelemetryViewContextSnapshot GetReportSearchContext(ZoneSprayChartReport report)
        {
            if (_reportSearchContexts.TryGetValue(report, out var context))
            {
                return context;
            }

            EnsureReportSearchContext(report);
            return _reportSearchContexts.GetValueOrDefault(report);
        }

        /// <summary>
        /// Prefers the chart's own report while it is still open, otherwise searches the open tabs
        /// for the chart. Returns null when no tab holds it.
        /// </summary>
        private ZoneSprayChartReport FindReportForChart(ZoneSprayChart chart)
        {
            var report = chart?.Report;
            if (report is not null && Reports.Contains(report))
            {
                return report;
            }

            return Reports.FirstOrDefault(r => r.Charts.Contains(chart));
        }

        /// <summary>
        /// Closing the last tab clears every selection, map and telemetry state. Otherwise the tab
        /// to select is chosen while the closed tab is still in the list.
        /// </summary>
        protected virtual void CloseReportTab(ZoneSprayChartReport report)
        {
            if (report is null || !Reports.Contains(report))
            {
                return;
            }

            _reportsWithSelectCharts.Remove(report);
            _reportSearchContexts.Remove(report);
            ZoneSprayChartReport reportToSelect;
            if (Reports.Count == 1)
            {
                SelectedChart = null;
                SelectedReport = null;
                Reports.Remove(report);
                _reportsWithSelectCharts.Clear();
                _reportSearchContexts.Clear();
                _lastSelectedReportForTelemetry = null;
                return;
            }

            var previousSelection = _chartState.PrevSelectedReport.GetCurrentOrDefault();
            var currentReport = SelectedReport;
            IZoneSprayChart chart = SelectedChart ?? currentReport?.Charts.FirstOrDefault();
            var dataFilter = chart?.DataFilter ?? DataFilter;
            // A new, untouched filter with a recorded previous selection returns to the tab that
            // was active before the blank tab was added, and to its scroll offset. That previous
            // tab may be the one being closed, in which case SelectRemainingReportTab falls back
            // to the first tab.
            if (!Reports.IsEmpty && (dataFilter?.IsNew ?? false) && previousSelection is not null)
            {
                reportToSelect = previousSelection.Item1;
                SelectedReport = reportToSelect;
                _navigationState.SaveHorizontalPositionScrollTabs.Send(previousSelection.Item2);
            }
            else
            {
                // Otherwise the right neighbour is chosen, or the left one when closing the last
                // tab. Example: with tabs A, B and C, closing C picks B at index 1, and closing A
                // picks B at index 1 as well.
                var index = Reports.IndexOf(report);
                reportToSelect = index == Reports.Count - 1 ? Reports[Reports.Count - 2] : Reports[index + 1];
                SelectedReport = reportToSelect;
            }

            Reports.Remove(report);
            SelectRemainingReportTab(reportToSelect);
        }

        /// <summary>
        /// Selects the target tab, or the first tab if the target is no longer open, then restores
        /// its chart and panel state. The same steps run again in a call queued through InvokeOnUI,
        /// where the target is recomputed and the list checked for emptiness afresh.
        /// </summary>
        private void SelectRemainingReportTab(ZoneSprayChartReport reportToSelect)
        {
            if (Reports.IsEmpty)
            {
                return;
            }

            var reportSelect = reportToSelect is not null && Reports.Contains(reportToSelect) ? reportToSelect : Reports[0];
            SelectedReport = reportSelect;
            _chartState.SelectedReport.Send(reportSelect);
            SelectReportChart();
            ShowMenuIfEmpty();
            InvokeOnUI(() =>
            {
                if (Reports.IsEmpty)
                {
                    return;
                }

                var r = reportToSelect is not null && Reports.Contains(reportToSelect) ? reportToSelect : Reports[0];
                if (SelectedReport != r)
                {
                    SelectedReport = r;
                }

                _chartState.SelectedReport.Send(r);
                SelectReportChart();
                ShowMenuIfEmpty();
            });
        }

        /// <summary>
        /// Renames only auto-named tabs, using the selected chart if it belongs to this tab, or
        /// else the tab's only chart. With several charts and the selection elsewhere, nothing is
        /// renamed. The tab is renamed when its name, after GetNumberFreeName, differs from the
        /// default for this filter and player, or when it has no name.
        /// </summary>
        protected void AutoRenameReportTab(string playerName)
        {
            if (string.IsNullOrEmpty(playerName)) return;

            var report = SelectedReport;
            if (report is null || !report.IsNameAutoGenerated) return;

            ZoneSprayChart chart = null;
            if (SelectedChart is not null && ReferenceEquals(SelectedChart.Report, report))
            {
                chart = SelectedChart;
            }
            else if (report.Charts.Count == 1)
            {
                chart = report.Charts[0] as ZoneSprayChart;
            }

            if (chart is null) return;

            var df = chart.DataFilter ?? SelectedChart?.DataFilter ?? _dataFilter;
            if (df is null)
            {
                return;
            }

            var defaultTabName = _namingService.GetDefaultTabName(df, playerName);
            if (string.IsNullOrEmpty(defaultTabName)) return;

            var shouldRenameReport = string.IsNullOrEmpty(report.Name)
                || !string.Equals(ZoneSprayChartReport.GetNumberFreeName(report.Name), defaultTabName, StringComparison.Ordinal);

            if (shouldRenameReport)
            {
                report.Rename(defaultTabName, true);
            }

            // Only an auto-named chart with an empty name, for instance one emptied by
            // ResetFilter, gets a default name.
            if (chart is not null && chart.IsNameAutoGenerated && string.IsNullOrEmpty(chart.Name))
            {
                chart.Rename(_namingService.GetDefaultChartName(df, playerName), true);
            }
        }

        /// <summary>
        /// Tries sources in order. First comes the facet, in the multi-player filter of the main
        /// player's type, whose model player matches the main player id. Then the main filter's
        /// Name, then the player in LastValidState, and finally an empty string. Cast expects every
        /// facet there to be a ValueFilterFacet over player-season ids and throws on any other
        /// type.
        /// </summary>
        protected string GetMainPlayerName(DataFilter dataFilter = null)
        {
            dataFilter ??= _dataFilter;
            if (dataFilter == null)
            {
                return string.Empty;
            }

            var playerId = dataFilter.MainPlayerFilter.PlayerId;
            if (!playerId.IsEmpty)
            {
                var multiInputPlayerFilter = dataFilter.MultiplePlayersFilters.FirstOrDefault(f => f.PlayerType == dataFilter.MainPlayerFilter.PlayerType);
                if (multiInputPlayerFilter is not null)
                {
                    var playerNameFilters = multiInputPlayerFilter.AllFacets.Cast<ValueFilterFacet<IMultiGameAtBatEvent, PlayerSeasonId>>().ToArray();
                    if (playerNameFilters.Any())
                    {
                        var playerName = playerNameFilters.FirstOrDefault(f => f.Model.Player == playerId);
                        if (playerName != null)
                        {
                            return playerName.Name;
                        }
                    }
                }
            }

            if (!string.IsNullOrWhiteSpace(dataFilter.MainPlayerFilter.Name))
            {
                return dataFilter.MainPlayerFilter.Name;
            }
            var savedPlayerName = dataFilter.LastValidState?.Player?.Name;
            if (!string.IsNullOrWhiteSpace(savedPlayerName))
            {
                return savedPlayerName;
            }
            return string.Empty;
        }

        /// <summary>
        /// Needs a filter with a main player and both a selected chart and a selected report;
        /// otherwise nothing happens. The selected chart is named first if it is auto-named and
        /// empty, then the tab naming rules of AutoRenameReportTab apply.
        /// </summary>
        protected void EnsureAutoGeneratedReportNames(DataFilter filter)
        {
            if (filter is null || SelectedChart is null || SelectedReport is null) return;

            if (filter.MainPlayerFilter.IsEmpty)
            {
                return;
            }

            var playerName = GetMainPlayerName(filter);
            if (string.IsNullOrEmpty(playerName))
            {
                return;
            }

            if (SelectedChart.IsNameAutoGenerated && string.IsNullOrEmpty(SelectedChart.Name))
            {
                var defaultChartName = _namingService.GetDefaultChartName(filter, playerName);
                if (!string.IsNullOrEmpty(defaultChartName))
                {
                    SelectedChart.Rename(defaultChartName);
                }
            }

            AutoRenameReportTab(playerName);
        }

        /// <summary>
        /// An empty filter forces the panel open. Otherwise the panel takes the expansion and menu
        /// stored on the chart's report, and the menu is not resent while that report is still
        /// loading.
        /// </summary>
        protected void ShowMenuIfEmpty()
        {
            if (SelectedChart?.DataFilter?.IsEmpty == true)
            {
                IsDataFilterExpanded = true;
            }
            else
            {
                if (SelectedChart?.Report is not null)
                {
                    IsDataFilterExpanded = SelectedChart.Report.IsDataFilterExpanded;
                    if (SelectedChart.Report.DataFilterMenuItem is not null && !SelectedChart.Report.IsLoading)
                    {
                        _dataFilterState.SelectedMenu.Send((DataFilterMenuItem)SelectedChart.Report.DataFilterMenuItem);
                    }
                }
            }
        }

        protected virtual void ResetData(ZoneSprayChart chart)
        {
            chart?.ClearData();
        }

        /// <summary>
        /// isNavigating is true when this is sent from OnNavigateTo, which then skips the branch
        /// that closes a tab for a pending reset. The report's menu item is cleared in every case.
        /// </summary>
        protected virtual void CancelDataFilter(bool isNavigating)
        {
            var report = SelectedReport;
            var chart = SelectedChart ?? report?.Charts.FirstOrDefault() as ZoneSprayChart;
            var dataFilter = chart?.DataFilter ?? DataFilter;
            if (report != null) report.DataFilterMenuItem = DataFilterMenuItem.None;
            // A pending reset of a duplicated filter is dropped by closing the tab that owns the
            // chart.
            if (!isNavigating && dataFilter?.PendingResetDuplicateFilter is not null)
            {
                var targetReport = chart != null ? FindReportForChart(chart) : null;
                targetReport ??= report;
                if (targetReport is not null)
                {
                    CancelPendingResetAllSearch(targetReport, dataFilter);
                }
            }
            else if (!Reports.IsEmpty && dataFilter?.IsNew == true)
            {
                if (report is not null)
                {
                    if (report.Charts.Count <= 1)
                    {
                        _chartState.CloseReportTab.Send(report);
                    }
                    else if (SelectedChart is not null)
                    {
                        _chartState.DeleteChart.Send(SelectedChart);
                    }
                }

                // The null-conditional check is true only for a selected report that has charts.
                // In that case a missing chart selection falls to the first chart.
                if (SelectedChart is null && !SelectedReport?.Charts.IsEmpty == true)
                {
                    SelectedChart = (ZoneSprayChart)SelectedReport.Charts.First();
                }
            }

            NeedMoveHorizontalScrollToRight = false;
        }

        /// <summary>
        /// Collapses the panel through CollapseDataFilterPanel rather than the property, so the
        /// filter's CancelEdit is not called. The tab's panel state is cleared before the tab
        /// closes.
        /// </summary>
        protected virtual void CancelPendingResetAllSearch(ZoneSprayChartReport report, DataFilter dataFilter)
        {
            dataFilter.PendingResetDuplicateFilter = null;
            _dataFilterState.SelectedMenu.Send(DataFilterMenuItem.None);
            CollapseDataFilterPanel();
            report.IsDataFilterExpanded = false;
            report.DataFilterMenuItem = DataFilterMenuItem.None;
            _chartState.CloseReportTab.Send(report);
        }

        /// <summary>
        /// Sets the backing field directly, so the setter's CancelEdit on DataFilter is skipped
        /// while the change is still raised.
        /// </summary>
        protected void CollapseDataFilterPanel() => this.RaiseAndSetIfChanged(ref _isDataFilterExpanded, false, nameof(IsDataFilterExpanded));

        /// <summary>
        /// If the report belongs to another data mode, it asks navigation to open the view for that
        /// mode. Only the MultiGame and DataPanel pairing is handled; other modes send nothing.
        /// </summary>
        protected void SwitchReportTab(ZoneSprayChartReport report)
        {
            if (report is not null && DataFilterMode != report.DFM)
            {
                if (DataFilterMode == DataFilterMode.MultiGame)
                {
                    _navigationState.SwitchToDataPanel.Send();
                }
                else if (DataFilterMode == DataFilterMode.DataPanel)
                {
                    _navigationState.SwitchToMultiGame.Send();
                }
            }
        }

        protected void SetHorizontalScrollToRightNewReport()
        {
            if (NeedMoveHorizontalScrollToRight)
            {
                SetHorizontalScrollToRight();
                NeedMoveHorizontalScrollToRight = false;
            }
        }

        /// <summary>
        /// Builds a tab from a stored filter selection. The filter is loaded with no games or
        /// events and its edit is ended, and the tab and its chart are named from the main player.
        /// State Complete makes selecting the tab load the data. The tab is not selected here.
        /// </summary>
        private void AddNewReportTab(DataFilterSelectionState state)
        {
            var df = DataFilter.CreateNew(_dbConstantsService, DefaultDataSource, DataFilterMode);

            var source = new DataFilterSelectionSource(state, Enumerable.Empty<IMultiGameGame>(), Enumerable.Empty<IMultiGameAtBatEvent>());
            df.LoadFrom(source);
            df.EndEdit();
            var report = new ZoneSprayChartReport(_namingService.GetDefaultTabName(df, df.MainPlayerFilter.Name), true, DataFilterMode) { ChartsLoadState = ZoneSprayChartsLoadState.Complete };
            _reportsWithSelectCharts.Add(report, null);
            Reports.Add(report);
            var chart = CreateNewChart(report, df, true, df.MainPlayerFilter.Name);
            report.Charts.Add(chart);
        }

        /// <summary>
        /// Only a chart in the selected tab is removed. Removing the last chart closes the tab;
        /// otherwise the chart now at the same index is selected, or the previous one when the last
        /// was removed. Example: deleting index 2 of three charts leaves two and selects index 1.
        /// </summary>
        private void DeleteChart(ZoneSprayChart chart)
        {
            if (SelectedReport is null)
            {
                return;
            }

            var destinationReport = SelectedReport;
            var chartIndex = destinationReport.Charts.IndexOf(chart);
            if (chartIndex < 0)
            {
                return;
            }

            try
            {
                destinationReport.Charts.Remove(chart);
                if (destinationReport.Charts.IsEmpty)
                {
                    _chartState.CloseReportTab.Send(SelectedReport);
                }
                else
                {
                    if (chartIndex == destinationReport.Charts.Count)
                    {
                        chartIndex--;
                    }

                    SelectedChart = (ZoneSprayChart)SelectedReport.Charts[chartIndex];
                }
            }
            catch (Exception e)
            {
                this.LogError(e, "Failed delete a chart.");
                _notification.ShowMessage("Failed delete a chart " + e.Message);
            }
        }

        /// <summary>
        /// Adds one tab per state, selects the last open tab and scrolls the tab strip to the
        /// right.
        /// </summary>
        private void MultipleDuplicateReport(IEnumerable<DataFilterSelectionState> dataFilterSelectionStates)
        {
            dataFilterSelectionStates.DoNow(AddNewReportTab);
            SelectedReport = Reports.LastOrDefault();
            SetHorizontalScrollToRight();
        }

        private IObservable<T> Observe<T>(IStateMessage<T> state, bool includeLastest = false) => state.AsObservable(this, includeLastest);
        private IObservable<object> Observe(IStateMessage state, bool includeLastest = false) => state.AsObservable(this, includeLastest);

        private void OnSelectedChartChanged(ZoneSprayChartReport report, ZoneSprayChart chart)
        {
            if (report == SelectedReport)
            {
                SelectedChart = chart;
            }
        }

        /// <summary>
        /// Same as the protected CreateNewChart but takes the filter explicitly and leaves the
        /// panel's scroll position alone.
        /// </summary>
        private ZoneSprayChart CreateNewChart(ZoneSprayChartReport report, DataFilter dataFilter, bool generateNameFromDataFilter, string playerName)
        {
            var chart = new ZoneSprayChart(report, dataFilter, ZoneSprayChartReloadMode.LoadFromServerForMultiGame, DataPanelReports.HR, _configurationProvider.IsBaseball, _currentUser.CanExportDataFromMultiGame())
            {
                VisualSettings =
                {
                    RangeSet = _chartSettings.PitchChartRangeSet
                },
                IsVisibleInStackedView = true
            };
            var chartName = generateNameFromDataFilter ? _namingService.GetDefaultChartName(dataFilter, playerName) : _namingService.GetNewChartName();
            chart.Rename(chartName);
            return chart;
        }

        /// <summary>
        /// The copy goes into the selected tab with a name unique among that tab's chart names. Its
        /// filter is applied before it is inserted after the original. IndexOf gives -1 if the
        /// original is not in that tab, so the copy then goes first. Failures are logged and shown
        /// to the user.
        /// </summary>
        private void DuplicateChart(ZoneSprayChart chart)
        {
            try
            {
                var destinationReport = SelectedReport;
                var duplicateChart = chart.Duplicate(destinationReport);
                var list = destinationReport.Charts.Select(c => c.Name).ToArray();
                var name = _namingService.GetDuplicateChartName(chart.Name, list);
                duplicateChart.Rename(name);
                ApplyDataFilter(duplicateChart);
                var index = destinationReport.Charts.IndexOf(chart);
                destinationReport.Charts.Insert(index + 1, duplicateChart);
                SelectedChart = duplicateChart;
            }
            catch (Exception e)
            {
                this.LogError(e, "Failed duplicating chart.");
                _notification.ShowMessage("Failed Duplicating chart " + e.Message);
            }
        }

        /// <summary>
        /// Being async void, it must handle its own errors, so any failure ends in an error message
        /// box. The saved version is fetched under a busy indicator before local state is touched,
        /// so a failed fetch leaves the tab as it was.
        /// </summary>
        private async void RevertToSaved(ZoneSprayChartReport report)
        {
            try
            {
                Report reportData;
                using (MakeBusy(BusyIndicator.Reverting))
                {
                    reportData = await _dataProvider.Reports.LoadReport(report.Id);
                }

                foreach (var chart in report.Charts)
                {
                    chart.DataFilter.Reset();
                }

                // Dropping the tab's selection entry and marking it Loading makes LoadReportCharts
                // rebuild every chart from the fetched definition. SelectReportChart then falls
                // back to the first chart.
                _reportsWithSelectCharts.Remove(report);
                report.Charts.Clear();
                report.ChartsLoadState = ZoneSprayChartsLoadState.Loading;

                report.Rename(reportData.Name, reportData.IsNameAutoGenerated);
                await LoadReportCharts(report, reportData);
                SelectReportChart();
                // A saved mode that differs from this view switches navigation to the matching
                // view.
                if (reportData.DataFilterMode != DataFilterMode)
                {
                    if (reportData.DataFilterMode == DataFilterMode.DataPanel)
                    {
                        _navigationState.SwitchToDataPanel.Send();
                    }

                    if (reportData.DataFilterMode == DataFilterMode.MultiGame)
                    {
                        _navigationState.SwitchToMultiGame.Send();
                    }
                }
            }
            catch (Exception e)
            {
                await _notification.ShowMessage(e.Message, Errors.ErrorCaption, MessageButtons.OK, MessageIcon.Error);
            }
        }

        /// <summary>
        /// Clears data for the selected tab's remembered chart and empties its name, so automatic
        /// naming can apply again. The tab's name is emptied only when it holds at most one chart.
        /// The panel is opened in all cases.
        /// </summary>
        protected virtual void ResetFilter()
        {
            var report = SelectedReport;
            if (report is not null && _reportsWithSelectCharts.ContainsKey(report))
            {
                var chart = _reportsWithSelectCharts[report];
                ResetData(chart);

                chart?.Rename("");
                if (report.Charts.Count <= 1)
                {
                    report.Rename("");
                }

                report.DataFilterMenuItem = DataFilterMenuItem.None;
            }

            IsDataFilterExpanded = true;
        }

        private void SaveDataFilterScrollPosition(DataFilterScrollPositionParameters parameters)
        {
            if (SelectedReport is null)
            {
                return;
            }

            // Stores the panel's scroll position on the selected tab, so reselecting the tab can
            // restore it.
            SelectedReport.DataFilterScrollPosition = parameters?.Position;
        }

        /// <summary>
        /// The busy scope opened by the last loading or saving message. Each message ends the
        /// previous scope, and a message with isBusy false only ends it.
        /// </summary>
        private IDisposable _loadingAndSavingDisposable;

        private void OnLoadingAndSavingReport(Tuple<bool, string> tuple)
        {
            var (isBusy, message) = tuple;
            _loadingAndSavingDisposable?.Dispose();
            if (isBusy)
            {
                _loadingAndSavingDisposable = MakeBusy(message);
            }
        }

        private void DuplicateReport(ZoneSprayChartReport report)
        {
            var duplicatedReport =
                new ZoneSprayChartReport(string.Format(Master.CopyReportNameTitle, report.Name), false, DataFilterMode) { ChartsLoadState = ZoneSprayChartsLoadState.Complete, Language = report.Language };

            var reportsWithSelectedChart = _chartState.ReportsWithSelectedChart.GetCurrentOrDefault();
            var selectedChartIndex = 0;
            if (reportsWithSelectedChart is not null)
            {
                if (reportsWithSelectedChart.TryGetValue(report, out ZoneSprayChart selectedChart))
                {
                    selectedChartIndex = report.Charts.IndexOf(selectedChart);
                }
            }

            foreach (ZoneSprayChart chart in report.Charts)
            {
                duplicatedReport.Charts.Add(chart.Duplicate(duplicatedReport));
            }
            _reportsWithSelectCharts.Add(duplicatedReport, duplicatedReport.Charts.Any() ? selectedChartIndex >= 0 ? duplicatedReport.Charts[selectedChartIndex] as ZoneSprayChart : null : duplicatedReport.Charts.FirstOrDefault() as ZoneSprayChart);
            // The copy is placed right after the original, or at the end if the original is not
            // open.
            var indexReport = Reports.IndexOf(report);
            if (indexReport != -1)
            {
                Reports.Insert(indexReport + 1, duplicatedReport);
            }
            else
            {
                Reports.Add(duplicatedReport);
            }

            SelectedReport = duplicatedReport;
            _chartState.ReportTabAdded.Send(duplicatedReport);
            // The original's telemetry context is cloned so both tabs report the same search;
            // otherwise one is built from the copy's first chart.
            if (_reportSearchContexts.TryGetValue(report, out var originalContext))
            {
                _reportSearchContexts[duplicatedReport] =
                    MultiEntityTelemetryHelper.CloneViewContextSnapshot(originalContext);
            }
            else
            {
                EnsureReportSearchContext(duplicatedReport);
            }
            SetHorizontalScrollToRight();
            LogDuplicatedReport(duplicatedReport);
        }

        private void SetHorizontalScrollToRight()
        {
            _navigationState.SaveHorizontalPositionScrollTabs.Send(-1);
        }

        /// <summary>
        /// Prefers the chart chosen for video playback and falls back to the selected chart. The
        /// at-bat result is sent for display.
        /// </summary>
        private void CalculatePitchAtBat(Tuple<IReadOnlyAtBatVideoEvent, IEnumerable<VideoAsset>> videoPlayerData)
        {
            var chart = _chartState.SelectedChartToPlayVideo.GetCurrentOrDefault() ?? SelectedChart;
            var atbatInfo = chart.CalculatePitchAtBat(videoPlayerData.Item1, videoPlayerData.Item2);
            _chartState.ShowAtBatVideo.Send(atbatInfo);
        }

        private void ClearReports()
        {
            SelectedChart = null;
            SelectedReport = null;
            Reports.Clear();
            _reportsWithSelectCharts.Clear();
        }

        /// <summary>
        /// Marks this view active and, when the previous view owns a data filter, takes over its
        /// panel expansion state.
        /// </summary>
        public virtual void OnNavigateFrom(IRootViewModel previousViewModel)
        {
            IsActive = true;
            if (previousViewModel is IDataFilterOwnerViewModel ownerViewModel)
            {
                IsDataFilterExpanded = ownerViewModel.IsDataFilterExpanded;
            }
        }

        /// <summary>
        /// Deactivates the view and cancels any filter edit as navigation. The menu item is read
        /// before the cancel because CancelDataFilter resets the tab's menu item to None, and the
        /// captured value is then stored back on the tab.
        /// </summary>
        public void OnNavigateTo(IRootViewModel nextViewModel)
        {
            IsActive = false;
            NeedMoveHorizontalScrollToRight = false;
            var dataFilterMenuItem = _dataFilterState.SelectedMenu.GetCurrentOrDefault();
            _dataFilterState.CancelFilter.Send(true);
            if (this is IDataFilterOwnerViewModel ownerViewModel)
            {
                ownerViewModel.IsDataFilterExpanded = IsDataFilterExpanded;
                if (SelectedChart is not null)
                {
                    SelectedChart.Report.IsDataFilterExpanded = IsDataFilterExpanded;
                    SelectedChart.Report.DataFilterMenuItem = dataFilterMenuItem;
                    var reports = Reports;
                    if (reports?.Any() ?? false)
                    {
                        var i = 0;
                        // Numbers, in tab order, only the reports that are keys of the selection
                        // map. Example: with tabs A, B and C where B is not a key, A gets 0 and C
                        // gets 1.
                        reports.DoNow(report =>
                        {
                            var selectReport = _reportsWithSelectCharts.Select(s => s.Key).FirstOrDefault(f => f == report);
                            if (selectReport is not null)
                            {
                                selectReport.TabNumber = i++;
                            }
                        });
                    }
                }
            }

            if (EditedChart is not null)
            {
                _chartState.CloseFilterSummary.Send(EditedChart);
            }
        }

        /// <summary>
        /// The moved item is removed first, so the insert position is found in the list without it.
        /// Example: in A, B, C, D, moving A after C gives B, C, A, D. Change notifications are
        /// suppressed while the list is reordered.
        /// </summary>
        public void Reorder(ZoneSprayChartReport insertPlaceItem, ZoneSprayChartReport moveItem, bool insertToEnd = true)
        {
            using (Reports.SuppressChangeNotifications())
            {
                var indexRemoveItem = Reports.IndexOf(moveItem);
                Reports.RemoveAt(indexRemoveItem);
                var indexAddItem = Reports.IndexOf(insertPlaceItem);
                if (insertToEnd)
                {
                    Reports.Insert(indexAddItem + 1, moveItem);
                }
                else
                {
                    Reports.Insert(indexAddItem, moveItem);
                }
            }
        }

        /// <summary>
        /// Uses the tab's remembered chart, or its first chart when none is remembered or the entry
        /// is null. With no selected tab the selection becomes null.
        /// </summary>
        protected void SelectReportChart()
        {
            ZoneSprayChart chart = null;
            if (_selectedReport is not null)
            {
                _reportsWithSelectCharts.TryGetValue(_selectedReport, out chart);
                chart ??= (ZoneSprayChart)_selectedReport.Charts.FirstOrDefault();
            }

            SelectedChart = chart;
        }

        /// <summary>
        /// Finds the saved report whose Id matches the tab's, and returns null when saved reports
        /// are not available.
        /// </summary>
        private Report GetSavedReport(ZoneSprayChartReport report)
        {
            var savedReports = _savedReportsState.LoadReports.GetCurrentOrDefault();
            if (savedReports == null)
            {
                return null;
            }

            var savedReport = savedReports.FirstOrDefault(r => r.Id == report.Id);
            return savedReport;
        }

        /// <summary>
        /// A registered tab with no chosen chart, whose charts are built but have no data yet, gets
        /// its first chart selected before loading starts. After the load the remembered or first
        /// chart is selected.
        /// </summary>
        private async Task LoadReportChartsAndSelectChart(ZoneSprayChartReport report)
        {
            if (report is not null && _reportsWithSelectCharts.ContainsKey(report) && _reportsWithSelectCharts[report] is null)
            {
                if (report.ChartsLoadState == ZoneSprayChartsLoadState.Complete && report.Charts.Any())
                {
                    SelectedChart = report.Charts.FirstOrDefault() as ZoneSprayChart;
                }
            }
            await LoadReportCharts(report);
            SelectReportChart();
        }

        /// <summary>
        /// Loads the given tab first, then one by one every other open tab that has no charts yet,
        /// each with its own saved definition. The loading flags are cleared in finally, even if a
        /// load throws.
        /// </summary>
        private async Task LoadReportCharts(ZoneSprayChartReport report)
        {
            if (report is null)
            {
                return;
            }

            IsLoadingTabs = true;
            IsLoadingDataFilter = true;

            try
            {
                var savedReport = new Lazy<Report>(() => GetSavedReport(report));

                var otherReports = Reports.Where(w => !w.Charts.Any()).Except(new[] { report }).ToList();
                await LoadReportCharts(report, savedReport.Value);
                foreach (var reportChartEmpty in otherReports)
                {
                    savedReport = new Lazy<Report>(() => GetSavedReport(reportChartEmpty));
                    await LoadReportCharts(reportChartEmpty, savedReport.Value);
                }
            }
            finally
            {
                IsLoadingDataFilter = IsLoadingTabs = false;
            }
        }

        /// <summary>
        /// A tab still in state Loading is rebuilt from its saved definition under a busy
        /// indicator. With chart data needed, only charts whose filter has never loaded or whose
        /// load token has changed are fetched again.
        /// </summary>
        private async Task LoadReportCharts(ZoneSprayChartReport report, Report savedReport)
        {
            report.IsLoading = true;
            if (report.ChartsLoadState == ZoneSprayChartsLoadState.Loading)
            {
                using (MakeBusy(string.Format(BusyIndicator.LoadingReportCharts, report.Name)))
                {
                    await InitializeSavedReportCharts(report, savedReport);
                }
            }

            if (IsChartDataNeeded)
            {
                var charts = report.Charts.Cast<ZoneSprayChart>().Where(c => c.DataFilter.LoadedToken is null || c.DataFilter.IsTokenChanged(c.DataFilter)).ToArray();
                switch (report.ChartsLoadState)
                {
                    // After a rebuild, data is fetched without search telemetry. Visual facets are
                    // built from the pitches, the saved visual filter with the same index is
                    // loaded, and both filters are applied. The tab then moves to DataLoaded and
                    // one search-loaded event is sent for its first chart.
                    case ZoneSprayChartsLoadState.Complete:
                        if (charts.Any()) await LoadChartsData(charts, false);

                        for (int chartIndex = 0; chartIndex < report.Charts.Count; chartIndex++)
                        {
                            ZoneSprayChart chart = (ZoneSprayChart)report.Charts[chartIndex];
                            chart.VisualFilter.CreateFacets(chart.Pitches.Source);
                            LoadSavedVisualFilter(savedReport, chart, chartIndex);
                            chart.VisualFilter.UpdateState(chart.Pitches);
                            ApplyDataFilter(chart);
                        }

                        report.ChartsLoadState = ZoneSprayChartsLoadState.DataLoaded;
                        TrackMultiEntitySearchLoaded(GetPrimaryChartForTelemetry(report));
                        break;
                    // Already loaded tabs refetch only charts whose filters changed, with search
                    // telemetry on, and then reapply every chart's filters.
                    case ZoneSprayChartsLoadState.DataLoaded:
                        if (charts.Any()) await LoadChartsData(charts);
                        foreach (var chart in report.Charts.Cast<ZoneSprayChart>())
                        {
                            ApplyDataFilter(chart);
                        }
                        break;
                }
            }
            report.IsLoading = false;
        }

        /// <summary>
        /// An index outside the saved charts falls back to the first saved chart, and a definition
        /// with no charts loads nothing. A load failure is logged as a warning and the chart keeps
        /// its current visual filter.
        /// </summary>
        private void LoadSavedVisualFilter(Report savedReport, ZoneSprayChart chart, int chartIndex)
        {
            if (savedReport == null)
                return;
            try
            {
                if (savedReport.Charts.Length == 0)
                    return;
                if (chartIndex < 0 || chartIndex >= savedReport.Charts.Length)
                    chartIndex = 0;
                chart.VisualFilter.Load(savedReport.Charts[chartIndex].VisualFilter);
            }
            catch (Exception ex)
            {
                this.LogWarning(ex, "Error chart.VisualFilter.Load.");
            }
        }

        private static ZoneSprayChart GetPrimaryChartForTelemetry(ZoneSprayChartReport report)
        {
            return report?.Charts.FirstOrDefault() as ZoneSprayChart;
        }

        /// <summary>
        /// Prevents duplicate concurrent fetches. _loading holds the token of the load in progress
        /// for each chart, and a chart whose new token equals it is skipped. Example: reselecting a
        /// tab while its unchanged charts are still loading starts no second fetch. The entries are
        /// removed in finally once the fetch ends.
        /// </summary>
        protected async Task LoadChartsData(IEnumerable<ZoneSprayChart> charts, bool trackSearchLoaded = true)
        {
            var toLoad = new List<ZoneSprayChart>();
            foreach (var chart in charts)
            {
                var newLoadToken = chart.DataFilter.CreateLoadedToken();
                if (!_loading.TryGetValue(chart, out var lastLoadToken) || !Equals(lastLoadToken, newLoadToken))
                {
                    _loading[chart] = newLoadToken;
                    toLoad.Add(chart);
                }
            }

            if (!toLoad.Any())
            {
                return;
            }

            try
            {
                using (MakeBusy(BusyIndicator.PleaseWait))
                {
                    using (var progressReporter = new ProgressReporter(this))
                    {
                        await LoadChartsDataInternal(toLoad.ToArray(), progressReporter, needApplyFilter: true, trackSearchLoaded: trackSearchLoaded);
                    }
                }
            }
            finally
            {
                toLoad.DoNow(c => _loading.Remove(c));
            }
        }

        protected virtual IEnumerable<IAtBatEventEx> CreateAtBatEvents(IEnumerable<IMultiGameAtBatEvent> events) => events.Select(AtBatEventEx.Create);

        /// <summary>
        /// Fetches and distributes pitch data for a batch of charts. Empty filters are not sent to
        /// the server, but their pitches are cleared. A server error gives every filter an empty
        /// result, so the steps after it still run. Any other failure goes to the default exception
        /// handler, and the loading state is then reported as ended with an error.
        /// </summary>
        protected async Task LoadChartsDataInternal(ZoneSprayChart[] charts, IProgress<string> reporter, bool publishMessages = true, bool clearChart = true, bool needApplyFilter = false, bool trackSearchLoaded = true)
        {
            IReadOnlyDictionary<DataFilter, IEnumerable<IMultiGameGame>> gamesByDataFilter;
            try
            {
                var isLoadError = false;
                var progressReporter = reporter as ProgressReporter;
                _chartState.DataFilterLoadingState.Send(true, isLoadError);

                foreach (var chart in charts)
                {
                    if (clearChart) chart.ClearData();
                    chart.DataFilter.ClearLoadedData();
                    chart.DataFilter.IsLoading = true;
                }

                if (publishMessages)
                {
                    charts.Select(c => c.DataFilter).DoNow(df => _dataFilterState.BeginLoadData.Send(df));
                }

                // Only non-empty filters are fetched. If none remain, the server and telemetry
                // steps are skipped, and the charts still get facets built and filters applied.
                var filterToLoad = charts.Select(c => c.DataFilter).Where(f => !f.IsEmpty).ToArray();
                ZoneSprayChart primaryChartForTelemetry = null;
                if (filterToLoad.Any())
                {
                    await _scoutingContextBuilder.PrepareAsync(filterToLoad, _currentUser, DataFilterMode, CancellationToken.None);

                    try
                    {
                        // The timer fires at once and then every second, advancing the progress
                        // reporter until the fetch completes and the subscription is disposed.
                        using (Observable.Timer(DateTimeOffset.Now, TimeSpan.FromSeconds(1))
                                   .Subscribe(_ =>
                                   {
                                       progressReporter?.Report();
                                   }))
                        {
                            gamesByDataFilter = await GetMultiEntityEvents(filterToLoad, reporter);
                        }
                    }
                    catch (Exception exception)
                    {
                        isLoadError = true;
                        _chartState.DataFilterLoadingState.Send(false, isLoadError);
                        // On a server error every filter gets an empty game list, the error is
                        // logged with each filter's server expression, and the message is
                        // reported. The method then waits five seconds before going on with the
                        // empty results.
                        gamesByDataFilter = filterToLoad.ToDictionary(d => d, d => Enumerable.Empty<IMultiGameGame>());
                        var expressions = string.Join(";", filterToLoad.Select(f => f.GetStringExpressionForServerFilters()));
                        this.LogError("SynergyData", exception, "Server error loading charts data {@Method} {@Expressions}", new object[] { "LoadChartsData", expressions });
                        reporter.Report("Server error loading charts data " + exception.Message + "!");
                        await Task.Delay(5000);
                    }

                    reporter.Report(Pelberia.Baseball.Resources.Core.MultiGame.VisualisingPitches);
                    // Charts are grouped by filter instance, so charts sharing one DataFilter each
                    // receive the at-bats built for it. The filter's LoadedToken is set right
                    // after its pitches are filled, which lets later loads skip it while it is
                    // unchanged.
                    var chartsByDataFilter = charts
                        .GroupBy(c => c.DataFilter)
                        .ToDictionary(g => g.Key, g => g.ToArray());

                    foreach (var g in gamesByDataFilter)
                    {
                        var atBats = CreateAtBatEvents(g.Value.SelectMany(g => g.Events))
                            .ToArray();
                        g.Key.AllGames.Clear();
                        g.Key.AllGames.AddRange(g.Value);
                        g.Key.Pitches.Source.Clear();
                        g.Key.Pitches.Source.AddRange(atBats.Select(pe => pe.AtBatEvent));

                        g.Key.LoadedToken = g.Key.CreateLoadedToken();

                        foreach (var chart in chartsByDataFilter[g.Key])
                        {
                            chart.Pitches.Source.Clear();
                            chart.Pitches.Source.AddRange(atBats);
                            chart.GetAtBats(g.Value.SelectMany(g => g.Events));
                        }
                    }

                    // Telemetry goes to the selected chart if it is in the batch, otherwise to the
                    // first chart.
                    primaryChartForTelemetry = charts.FirstOrDefault(c => ReferenceEquals(c, SelectedChart))
                                               ?? charts.FirstOrDefault();
                }

                foreach (var chart in charts.Where(c => c.DataFilter.IsEmpty))
                {
                    chart.DataFilter.Pitches.Source.Clear();
                }

                charts.Select(c => c.DataFilter).DoNow(df => df.IsLoading = false);
                if (publishMessages)
                {
                    charts.Select(c => c.DataFilter).DoNow(df => _dataFilterState.EndLoadData.Send(df));
                }

                foreach (var chart in charts)
                {
                    chart.ReloadDataMode = ZoneSprayChartReloadMode.LoadFromServerForMultiGame;
                    _chartState.DataLoaded.Send(chart);
                    chart.DataFilter.CreateFacets(chart.DataFilter.Pitches.Source, true);
                    // Pending filter edits are committed when the caller asks for it, or when the
                    // panel's filter is in DataPanel mode.
                    if (needApplyFilter || DataFilter.Mode == DataFilterMode.DataPanel)
                    {
                        chart.DataFilter.EndEdit();
                    }

                    ApplyDataFilter(chart);
                }

                if (trackSearchLoaded && primaryChartForTelemetry is not null)
                {
                    TrackMultiEntitySearchLoaded(primaryChartForTelemetry);
                }

                _chartState.DataFilterLoadingState.Send(false, isLoadError);
            }
            catch (Exception e)
            {
                RxApp.DefaultExceptionHandler.OnNext(e);
                _chartState.DataFilterLoadingState.Send(false, true);
            }
        }

        #endregion Methods

        #region Properties

        private bool _isActive;
        private bool _isFilterMenuShown;
        private DataFilter _dataFilter;
        private bool _isDataFilterExpanded = true;
        private DataFilterMenuItem _selectedDataFilterMenu;
        private SaveAsReportData _editedReport;
        private ZoneSprayChart _editedChart;
        private bool _isLoadingTabs;
        private bool _isLoadingDataFilter;
        /// <summary>
        /// Chart to load token for fetches in progress, as managed by LoadChartsData.
        /// </summary>
        private Dictionary<ZoneSprayChart, object> _loading = new Dictionary<ZoneSprayChart, object>();

        public bool IsFullScreen => false;

        public IDataFilterStateProvider DataFilterState => _dataFilterState;

        /// <summary>
        /// Filter shown in the data filter panel. When it is still null,
        /// InitializeSavedReportCharts sets it to the first rebuilt chart's filter.
        /// </summary>
        public virtual DataFilter DataFilter
        {
            get => _dataFilter;
            set => this.RaiseAndSetIfChanged(ref _dataFilter, value);
        }

        /// <summary>
        /// Collapsing the panel first cancels pending edits on DataFilter, then raises the change.
        /// CollapseDataFilterPanel skips the cancel.
        /// </summary>
        public virtual bool IsDataFilterExpanded
        {
            get => _isDataFilterExpanded;
            set
            {
                if (!value)
                {
                    if (DataFilter is not null) DataFilter.CancelEdit();
                }

                this.RaiseAndSetIfChanged(ref _isDataFilterExpanded, value);
            }
        }

        public virtual bool IsFilterMenuShown
        {
            get => _isFilterMenuShown;
            set => this.RaiseAndSetIfChanged(ref _isFilterMenuShown, value);
        }

        public virtual DataFilterMenuItem SelectedDataFilterMenu
        {
            get => _selectedDataFilterMenu;
            set => this.RaiseAndSetIfChanged(ref _selectedDataFilterMenu, value);
        }

        public IMainMenuStateProvider MainMenuState => _menuState;

        public SaveAsReportData EditedReport { get => _editedReport; private set => this.RaiseAndSetIfChanged(ref _editedReport, value); }

        /// <summary>
        /// True when any open tab has unsaved changes.
        /// </summary>
        public virtual bool HasChanges => Reports.Any(report => report.IsDirty);

        public ZoneSprayChart EditedChart { get => _editedChart; private set => this.RaiseAndSetIfChanged(ref _editedChart, value); }

        /// <summary>
        /// The open tabs, in the order they are shown.
        /// </summary>
        public ReactiveList<ZoneSprayChartReport> Reports { get; } = new ReactiveList<ZoneSprayChartReport>();

        /// <summary>
        /// Changes trigger the constructor subscriptions that sync the shared state, restore
        /// scroll, load the tab and track telemetry.
        /// </summary>
        public ZoneSprayChartReport SelectedReport { get => _selectedReport; set { this.RaiseAndSetIfChanged(ref _selectedReport, value); } }

        /// <summary>
        /// Non-null changes are remembered for the selected tab in the selection map.
        /// </summary>
        public ZoneSprayChart SelectedChart { get => _selectedChart; set { this.RaiseAndSetIfChanged(ref _selectedChart, value); } }

        public bool IsActive { get => _isActive; set => this.RaiseAndSetIfChanged(ref _isActive, value); }

        /// <summary>
        /// True while LoadReportCharts is running, together with IsLoadingDataFilter.
        /// </summary>
        public bool IsLoadingTabs
        {
            get => _isLoadingTabs;
            set => this.RaiseAndSetIfChanged(ref _isLoadingTabs, value);
        }

        public bool IsLoadingDataFilter
        {
            get => _isLoadingDataFilter;
            set => this.RaiseAndSetIfChanged(ref _isLoadingDataFilter, value);
        }

        #endregion // Properties

        #region Nested Types

        /// <summary>
        /// Data for a save or save-as dialog: the report being saved, the name and id of each
        /// existing report, and whether this is a save-as.
        /// </summary>
        public class SaveAsReportData
        {
            public SaveAsReportData(ZoneSprayChartReport report, ReportInfo[] reportInfo, bool isSaveAs)
            {
                Report = report;
                ExistingReports = reportInfo;
                IsSaveAs = isSaveAs;
            }

            public ZoneSprayChartReport Report { get; private set; }
            public ReportInfo[] ExistingReports { get; private set; }
            public bool IsSaveAs { get; private set; }

            #region Nested Types

            public class ReportInfo
            {
                public ReportInfo(string name, string id)
                {
                    Name = name;
                    Id = id;
                }

                public string Name { get; set; }
                public string Id { get; set; }
            }

            #endregion // Nested Types
        }

        #endregion // Nested Types
    }
}
