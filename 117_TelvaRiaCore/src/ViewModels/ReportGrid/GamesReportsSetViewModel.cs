/*
 * Drives the games report grid. Rows load lazily, and expanding a row fetches its default details
 * together with the "shot" and "jumperdistance" detail reports. It merges those two and folds them
 * into the existing rows. Two flags track whether the games data provider has delivered default or
 * shot-type stats: a refresh clears both, and the provider's loaded events set them. Switching the
 * view option toggles between stats and shot-type columns, then asks the provider for whichever
 * set is still missing. Clearing the rows cancels any such request still in flight.
 */
using TelvaRia.Core.ViewModels.DataPanel;
using TelvaRia.Core.ViewModels.DataPanel.Games;
using TelvaRia.Data.Services.Performance;
using Pelberia.Common;
using ReactiveUI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using Avalonia.Threading;
using TelvaRia.Core.Extensions;
using TelvaRia.Core.StateProviders;
using TelvaRia.Data;
using TelvaRia.Model;
using TelvaRia.Model.DataFilters.Expressions;
using TelvaRia.Model.DataFilters.Team;
using TelvaRia.Model.Extensions;
using TelvaRia.Model.Reporting;
using TelvaRia.Model.Services.DataGrid;

namespace TelvaRia.Core.ViewModels.ReportGrid
{
    /// <summary>
    /// Game Reports
    /// </summary>
    public class GamesReportsSetViewModel : ReadOnlyReportsSetViewModel
    {
        /// <summary>
        /// Bound through IsCompetitionVisible and recomputed on every team-filter change from the
        /// filter's league id.
        /// </summary>
        private bool _isCompetitionVisible;
        /// <summary>
        /// True once the provider has raised DefaultStatsLoaded since the last DataRefreshing;
        /// GetMissingStats checks it for every view other than shot types.
        /// </summary>
        private bool _hasDefaultData;
        /// <summary>
        /// The shot-type counterpart of the default flag, set by ShotTypeStatsLoaded and checked
        /// only when the shot-types view is selected.
        /// </summary>
        private bool _hasShotTypeData;
        /// <summary>
        /// Source of the missing-stats request that is currently running, or null when none is.
        /// </summary>
        private CancellationTokenSource _missingStatsCancelTokenSource;

        /// <summary>
        /// Comparison is turned off and rows sort by display number by default. Each subscription
        /// made here is tied to this instance's disposal through DisposeWith.
        /// </summary>
        public GamesReportsSetViewModel(
            IReportsSetServicesFacade reportsSetServicesFacade,
            IDataCollectionViewBuilderFactory dataCollectionViewBuilderFactory,
            IAppliedFilterStateProvider appliedFilterStateProvider,
            ITagReportsStateProvider tagReportsStateProvider,
            ITaggingViewModelFactory viewModelFactory,
            IPerformanceCounterFactory performanceCounterFactory,
            IMessageBoxService messageBoxService,
            string key,
            string name,
            IReadOnlyCollection<TagPlaceholder> selectedTags,
            IDispatcher dispatcher = null)
            : base(
                reportsSetServicesFacade,
                dataCollectionViewBuilderFactory,
                appliedFilterStateProvider,
                tagReportsStateProvider,
                viewModelFactory,
                performanceCounterFactory,
                messageBoxService,
                key,
                name,
                selectedTags,
                dispatcher,
                isComparisonAvailable: false,
                defaultSortingColumn: nameof(IReportRowOrder.DisplayNumberInternal))
        {
            IsDetailsLoadLazy = true;
            IsResultVisible = true;
            IsColumnsReorderingEnabled = false;
            IsPossessionPercentageVisible = true;
            IsDisplayNumberVisible = true;
            IsDisplayNumberSortable = true;

            appliedFilterStateProvider
                .ApplyTeamFilter
                .AsObservable(this, false)
                .SafeSubscribe(filterArgs => OnTeamFilterChanged(filterArgs.Filter))
                .DisposeWith(this);

            // Fires on each change of the selected view option: it swaps the column sets, then
            // loads stats the new view still lacks.
            Options.WhenAnyValue(f => f.SelectedViewOption)
                .SafeSubscribeAsync(_ => OnSelectedViewOptionChanged())
                .DisposeWith(this);

            // A refresh invalidates both kinds of loaded stats, so the next view switch fetches
            // again whichever set the selected view needs.
            GamesDataProvider.DataRefreshing
                .Subscribe(_ =>
                {
                    _hasDefaultData = false;
                    _hasShotTypeData = false;
                })
                .DisposeWith(this);

            GamesDataProvider.DefaultStatsLoaded
                .Subscribe(_ => _hasDefaultData = true)
                .DisposeWith(this);

            GamesDataProvider.ShotTypeStatsLoaded
                .Subscribe(_ => _hasShotTypeData = true)
                .DisposeWith(this);
        }

        public bool IsCompetitionVisible
        {
            get => _isCompetitionVisible;
            private set => this.RaiseAndSetIfChanged(ref _isCompetitionVisible, value);
        }

        /// <summary>
        /// Casts the base DataProvider on every access, so it throws InvalidCastException if that
        /// provider is not a games provider.
        /// </summary>
        private IReportSetGamesDataProvider GamesDataProvider =>
            (IReportSetGamesDataProvider)DataProvider;

        public bool IsResultVisible { get; }

        protected override async Task LoadReportDetailsAndExpandInternal(
            IReportsPerformanceCounter performanceCounter,
            IReportRow reportRow,
            Action<bool> expandedSetter,
            CancellationToken cancellationToken)
        {
            // The base load and the two extra detail requests all start before anything is
            // awaited, so the three run concurrently under the same token.
            Task loadDefaultStatsTask = base.LoadReportDetailsAndExpandInternal(performanceCounter, reportRow, expandedSetter, cancellationToken);

            Task<TaggingReport> loadShotTypeStatsTask = performanceCounter.ExecuteAndMeasure(() => ReportDetailsProvider.GetReportDetails(reportRow, cancellationToken, "shot"));
            Task<TaggingReport> loadShotDistanceStatsTask = performanceCounter.ExecuteAndMeasure(() => ReportDetailsProvider.GetReportDetails(reportRow, cancellationToken, "jumperdistance"));

            // If any task fails or is cancelled, WhenAll rethrows and the merge and join below
            // never run. Once it completes, reading Result no longer blocks.
            await Task.WhenAll(loadDefaultStatsTask, loadShotTypeStatsTask, loadShotDistanceStatsTask);

            // Only the two extra reports are merged and joined here; the default details go
            // through the base call.
            TaggingReport result = loadShotTypeStatsTask.Result.MergeGamesReports(loadShotDistanceStatsTask.Result);
            JoinRows(result);
        }

        /// <summary>
        /// Builds rows from the incoming report and copies their stats into matching existing rows
        /// that lack them. It then hands the report to the base join.
        /// </summary>
        public override void JoinRows(TaggingReport reportData)
        {
            IEnumerable<IReportRow> newReportRowsList = ReportLineViewModelFactory.CreateRootRows(reportData);
            // Root rows and their direct children are indexed by model id key. Keys must be
            // unique, since ToDictionary throws on a duplicate.
            Dictionary<string, IGameReportRow> newRowsDict = newReportRowsList
                .Union(newReportRowsList.SelectMany(r => r.Children))
                .OfType<IGameReportRow>()
                .ToDictionary(r => r.Model.Id.Key.Value, r => r);

            // Only non-sub-line rows are taken as roots; their children are added on the next line
            // so nested game rows are matched too.
            IReportRow[] existing = ReportRowsSource.Items.Where(r => !r.IsSubLine).ToArray();

            IEnumerable<IGameReportRow> existingRows = existing.Union(existing.SelectMany(r => r.Children)).OfType<IGameReportRow>();
            IEnumerable<IGameReportRow> existingOverlapped = existingRows.Where(r => newRowsDict.ContainsKey(r.Model.Id.Key.Value));

            foreach (IGameReportRow existingRow in existingOverlapped)
            {
                IGameReportRow newRow = newRowsDict[existingRow.Model.Id.Key.Value];

                // Shot-type data wins. If an existing row lacks both kinds and the new row has
                // both, only shot-type and distance stats are copied in this pass.
                if (!existingRow.HasShotTypeData && newRow.HasShotTypeData)
                {
                    existingRow.SetShotTypeAndDistanceStats(newRow.ShotTypeStats, newRow.ShotDistanceStats);
                }
                else if (!existingRow.HasDefaultData && newRow.HasDefaultData)
                {
                    existingRow.SetDefaultStats(newRow);
                }
            }

            // Runs after the stats transfer, so existing rows already carry the new stats when the
            // base join sees the report.
            base.JoinRows(reportData);
        }

        protected override void OnReportRowsCleared()
        {
            base.OnReportRowsCleared();
            // Cancels a missing-stats request that is still running; the null check covers the
            // case where none is in progress.
            _missingStatsCancelTokenSource?.Cancel();
        }

        private void OnTeamFilterChanged(TeamFilter teamFilter)
        {
            // Competition visibility is true only for these two league Iid values and false for
            // any other league.
            IsCompetitionVisible = teamFilter.LeagueId.Iid == 28 ||
                                   teamFilter.LeagueId.Iid == 70;
        }

        /// <summary>
        /// The column flags are set before the await, so the grid switches columns at once even
        /// while missing stats are still loading.
        /// </summary>
        private async Task OnSelectedViewOptionChanged()
        {
            if (Options.SelectedViewOption == ReportsViewOption.ShotTypes)
            {
                AreStatsColumnsVisible = false;
                AreShotTypeColumnsVisible = true;
            }
            else
            {
                AreStatsColumnsVisible = true;
                AreShotTypeColumnsVisible = false;
            }

            await GetMissingStats();
        }

        private async Task GetMissingStats()
        {
            // With no rows loaded there is nothing to fill in, so no request is made.
            if (!ReportRowsSource.Items.Any())
            {
                return;
            }

            // At most one of these is true. The shot-types view needs shot-type data, every other
            // view needs default data, and nothing is fetched once the needed set has loaded.
            bool loadShotTypeStats = Options.SelectedViewOption == ReportsViewOption.ShotTypes &&
                                     !_hasShotTypeData;

            bool loadGameStats = Options.SelectedViewOption != ReportsViewOption.ShotTypes &&
                                 !_hasDefaultData;

            if (loadShotTypeStats || loadGameStats)
            {
                CancellationTokenSource cancelTokenSource = new CancellationTokenSource();
                try
                {
                    // The source is kept in a field so that OnReportRowsCleared can cancel the
                    // request; the finally block disposes it and clears the field, if it still
                    // holds this source, even when the request fails or is cancelled.
                    _missingStatsCancelTokenSource = cancelTokenSource;
                    await GamesDataProvider.GetMissingStats(cancelTokenSource.Token);
                }
                finally
                { 
                    // A later call may have replaced the field with its own source; comparing
                    // first keeps that newer source reachable for cancellation.
                    if (_missingStatsCancelTokenSource == cancelTokenSource)
                    {
                        _missingStatsCancelTokenSource = null;
                    }
                    cancelTokenSource.Dispose();
                }
            }
        }
    }
}
