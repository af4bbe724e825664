/*
 * Drives the statistics panel of a multi-game chart. It recomputes the chart model's stats, shows
 * them as plate-appearance rows plus five selectable tables, and turns a row selection in one
 * table into a filter on the model's pitches. Each table's SelectionChanged events are queued onto
 * the main thread one after another. A selection is applied through Select, which flags pitches
 * that no chosen row matches, saves the choice in the model's visual settings and broadcasts
 * PitchesSelectionChanged. The other four tables are then cleared. Chart and data-filter
 * notifications feed back into UpdateStats and can restore a saved selection. Several flags and a
 * counter keep programmatic table changes from being applied as user filtering or logged as
 * telemetry.
 */
#nullable enable
using Avalonia.Controls.Selection;
using Avalonia.Threading;
using ReactiveUI;
using ReactiveUI.SourceGenerators;
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Core.Services.Telemetry;
using Pelberia.Baseball.Core.UIModel;
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.DataFilters;
using static Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Baseball.Resources.Core;
using Pelberia.Common;
using Pelberia.Controls.Wrappers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Baseball.Model.Persistance;

namespace Pelberia.Baseball.Core.ViewModels.MultiGame;

public partial class MGChartStatsViewModel : ViewModelBase<ZoneSprayChart>
{
    /// <summary>
    /// Starts as null, which the Model != null filter in Initialize drops. OnModelChanged pushes
    /// each new model so a model swap recomputes stats through the same throttled path as
    /// VisualFilterApplied.
    /// </summary>
    private readonly BehaviorSubject<ZoneSprayChart> _modelChangedObservable = new(null!);
    private readonly IDataFilterStateProvider _dataFilterState;
    /// <summary>
    /// The five table selection models, in the order they are cleared.
    /// </summary>
    private readonly IEnumerable<ISelectionModel> _selectionModels;
    private readonly IMultiEntityStateProvider _chartsState;
    private readonly IDispatcherWrapper _dispatcher;

    /// <summary>
    /// Strikeout column header text, chosen in UpdateColumnsName from whether the main player
    /// filter is a pitcher.
    /// </summary>
    [Reactive] public partial string KStrikeout { get; set; }
    [Reactive] public partial bool IsPitcher { get; set; }
    [Reactive] public partial IEnumerable<PlateAppearanceStats> PlateAppearanceStats { get; set; }
    [Reactive] public partial IEnumerable<PitchTypeStat> PitchTypeStats { get; set; }
    [Reactive] public partial IEnumerable<PitchResultStat> PitchResultStats { get; set; }
    [Reactive] public partial IEnumerable<BipTypeStat> BipTypeStats { get; set; }
    [Reactive] public partial IEnumerable<BipResultStat> BipResultStats { get; set; }
    [Reactive] public partial IEnumerable<NonBipResultStat> NonBipResultStats { get; set; }
    /// <summary>
    /// Rows behind the most recent saved table state, set in CreateSelectedRowsTableState.
    /// </summary>
    [Reactive] public partial StatsBase[] SelectedStats { get; set; }
    /// <summary>
    /// Set from outside. While either modifier flag is true, UpdateSelectionOnSingleItemClick
    /// leaves a multi-row selection as it is.
    /// </summary>
    public bool ShiftPressed { get; set; }
    public bool ControlPressed { get; set; }
    /// <summary>
    /// Compared with _lastCallId. Only the first selection change after CallId rises counts as a
    /// new call, and only a new call can collapse a multi-row selection to one row.
    /// </summary>
    public int CallId { get; set; }
    /// <summary>
    /// Static, so one in-progress handler blocks selection handling in every instance of this view
    /// model until its finally block runs.
    /// </summary>
    private static bool _processingSelectionChange;
    /// <summary>
    /// While true, OnSelectionModelSelectionChanged returns at once. It is set around programmatic
    /// clears and source swaps.
    /// </summary>
    private bool _ignoreNextSelection;
    /// <summary>
    /// While true, an empty selection is not treated as the user clearing the filter (see
    /// ApplyTableSelection and Select), so a table refresh keeps the saved filter.
    /// </summary>
    private bool _refreshingTableStatsSources;

    public SelectionModel<PitchTypeStat> PitchTypeStatsSelectionModel { get; } = new();
    public SelectionModel<PitchResultStat> PitchResultStatsSelectionModel { get; } = new();
    public SelectionModel<BipTypeStat> BipTypeStatsSelectionModel { get; } = new();
    public SelectionModel<BipResultStat> BipResultStatsSelectionModel { get; } = new();
    public SelectionModel<NonBipResultStat> NonBipResultStatsSelectionModel { get; } = new();

    public MGChartStatsViewModel(
        IMultiEntityStateProvider chartState,
        IDataFilterStateProvider dataFilterState,
        IDispatcherWrapper dispatcher)
    {
        _chartsState = chartState ?? throw new ArgumentNullException(nameof(chartState));
        _dataFilterState = dataFilterState ?? throw new ArgumentNullException(nameof(dataFilterState));
        _dispatcher = dispatcher ?? throw new ArgumentNullException(nameof(dispatcher));

        _selectionModels = new ISelectionModel[]
        {
            PitchTypeStatsSelectionModel,
            PitchResultStatsSelectionModel,
            BipTypeStatsSelectionModel,
            BipResultStatsSelectionModel,
            NonBipResultStatsSelectionModel
        };

        // Enables multi-row selection. FromAsync on the main-thread scheduler plus Concat runs
        // each change's handler only after the previous one has completed.
        _selectionModels.DoNow(selectionModel =>
        {
            selectionModel.SingleSelect = false;
            Observable.FromEventPattern<SelectionModelSelectionChangedEventArgs>(selectionModel, "SelectionChanged")
                .Select(pattern => Observable.FromAsync(_ => OnSelectionModelSelectionChanged(pattern),
                    RxApp.MainThreadScheduler))
                .Concat()
                .Subscribe()
                .DisposeWith(this);
        });
    }

    private int _lastCallId;
    /// <summary>
    /// True until stats are first created for the current model. OnModelChanged sets it again.
    /// </summary>
    private bool _createStats = true;

    protected override void Initialize()
    {
        base.Initialize();

        // Reacts only to pitch selection changes on this chart's model that were sent by someone
        // else, so this view model's own Select broadcast is ignored. It runs with table-filter
        // telemetry suppressed.
        _chartsState.PitchesSelectionChanged.AsObservable(this)
            .Where(v => v?.Item1 != this && Model != null && v?.Item2 == Model)
            .Select(v => v?.Item2)
            .Subscribe(_ => RunWithoutTableFilterTelemetry(OnChartPitchSelectionChanged))
            .DisposeWith(this);

        _chartsState.DataFilterApplied.AsObservable(this)
            .Where(chart => chart == Model && Model != null)
            .Subscribe(_ => OnDataFilterApplied())
            .DisposeWith(this);

        // Visual filter changes and model swaps share one throttled path into UpdateStats.
        _chartsState.VisualFilterApplied.AsObservable(this)
            .Merge(_modelChangedObservable)
            .Where(chart => chart == Model && Model != null)
            .ThrottleOnUIBig()
            .Subscribe(_ => UpdateStats())
            .DisposeWith(this);

        // The end of a data load for this model's filter forces CreateStats even when stats were
        // already created.
        _dataFilterState.EndLoadData.AsObservable(this)
            .Where(d => Model != null && d == Model?.DataFilter)
            .Subscribe(_ => CreateStatsIfNeeded(true))
            .DisposeWith(this);

        this.WhenAnyValue(v => v.Model.DataFilter)
            .Subscribe(_ => UpdateStats())
            .DisposeWith(this);
    }

    /// <summary>
    /// A pitch selection made elsewhere on the same chart cannot coexist with a table filter, so
    /// the table filter is dropped before stats are recomputed and search counts are synced.
    /// </summary>
    private void OnChartPitchSelectionChanged()
    {
        ClearTableFilterForChartInteraction();
        UpdateStats();
        MultiEntityTelemetryHelper.SyncSearchResultCounts(Model);
    }

    internal void ClearTableFilterForChartInteraction()
    {
        // Does nothing when there is no model or no active table filter.
        if (Model == null || !MultiEntityTelemetryHelper.HasActiveTableFilter(Model))
            return;

        // The refresh flag stays set until background dispatcher work runs, so empty selections
        // produced by clearing the tables do not count as user clears.
        BeginTableStatsRefresh();
        try
        {
            // Clears the saved pitch flags and row state before the tables, so the following
            // UpdateStats sees unfiltered pitches.
            RunWithoutTableFilterTelemetry(ClearSavedTableFilter);
            ClearTableSelectionUiOnly();
            UpdateStats();
        }
        finally
        {
            EndTableStatsRefresh();
        }
    }

    internal void PrepareChartPitchSelection()
    {
        ClearTableFilterForChartInteraction();
    }

    private void ClearSavedTableFilter()
    {
        if (Model == null)
            return;

        // Re-enables every pitch for multi-game stats, removes the saved row state, and zeroes the
        // telemetry counts so the next selection reports "set".
        Model.AllPitches.DoNow(p => p.SetMultigameStatsDisabledState(false));
        Model.VisualSettings.SelectedRowsTableState = null;
        _tableFilterSelectionCounts.Clear();
    }

    private void OnDataFilterApplied()
    {
        BeginTableStatsRefresh();
        try
        {
            UpdateStats();
            
            // A new main player makes the saved row selection meaningless. The refresh flag is
            // dropped first because Select returns early on an empty selection while it is set,
            // and the clear must go through.
            if (_mainPlayerId != Model.DataFilter.MainPlayerFilter.PlayerId)
            {
                _mainPlayerId = Model.DataFilter.MainPlayerFilter.PlayerId;
                _refreshingTableStatsSources = false;
                RunWithoutTableFilterTelemetry(() => Select(null!));
            }
            else
            {
                // Same player: the saved filter is reapplied to the pitches, stats are recomputed
                // under it, and the matching table rows are selected again.
                MultiEntityTelemetryHelper.ReapplySavedTableFilter(Model);
                UpdateStats();
                RestoreSelectedRowsTables();
                MultiEntityTelemetryHelper.SyncSearchResultCounts(Model);
            }
        }
        finally
        {
            EndTableStatsRefresh();
        }
    }

    private void BeginTableStatsRefresh()
    {
        _refreshingTableStatsSources = true;
    }

    private void EndTableStatsRefresh()
    {
        // Resets at Background priority rather than immediately, so selection events queued during
        // the refresh at higher priority still see the flag set.
        _dispatcher.Post(() => _refreshingTableStatsSources = false, DispatcherPriority.Background);
    }

    private void ClearTableSelectionUiOnly()
    {
        // Clears every table without reaching Select, leaving pitch flags and saved state
        // untouched.
        _ignoreNextSelection = true;
        try
        {
            _selectionModels.DoNow(d => d.Clear());
        }
        finally
        {
            _ignoreNextSelection = false;
        }
    }

    private void RunWithoutTableFilterTelemetry(Action action)
    {
        // A counter rather than a bool, so nested calls work. OnChartPitchSelectionChanged wraps
        // ClearTableFilterForChartInteraction, which wraps ClearSavedTableFilter, taking the count
        // 1, 2, then back to 1 and 0, and telemetry resumes only at 0.
        _suppressTableFilterTelemetry++;
        try
        {
            action();
        }
        finally
        {
            _suppressTableFilterTelemetry--;
        }
    }

    protected override void OnModelChanged()
    {
        base.OnModelChanged();

        // Records the new model's main player (Empty without a model) so OnDataFilterApplied can
        // detect a player change.
        _mainPlayerId = this.Model?.DataFilter.MainPlayerFilter.PlayerId ?? EntityId.Empty;
        _createStats = true;
        _modelChangedObservable.OnNext(Model!);
    }

    private async Task OnSelectionModelSelectionChanged(
        System.Reactive.EventPattern<SelectionModelSelectionChangedEventArgs> pattern)
    {
        try
        {
            // Skips changes made while tables are being cleared or refilled, and re-entrant
            // changes while another handler is running.
            if (_ignoreNextSelection || _processingSelectionChange)
                return;

            var newCall = false;
            if (CallId > _lastCallId)
            {
                _lastCallId = CallId;
                newCall = true;
            }

            _processingSelectionChange = true;

            var (sender2, args) = pattern;
            var currentSelectionModel = (ISelectionModel)sender2!;

            // When the selection was collapsed to a single row, the handler stops here without
            // applying it or clearing the other tables.
            if (await AdjustTopItemSelectionAndDecideWhetherToReturn(args, currentSelectionModel, newCall))
                return;

            ApplyTableSelection(currentSelectionModel);

            // The flag is raised around clearing the other tables so that a handler running while
            // it is set returns without filtering.
            _ignoreNextSelection = true;

            _selectionModels
                .Where(sm => sm != currentSelectionModel)
                .DoNow(d => d.Clear());

            _ignoreNextSelection = false;
        }
        finally
        {
            _processingSelectionChange = false;
        }
    }

    private void ApplyTableSelection(ISelectionModel currentSelectionModel)
    {
        var values = currentSelectionModel.SelectedItems.Cast<StatsBase>().ToArray();
        // An empty selection during a source refresh comes from swapping rows, not from the user,
        // so the saved filter is kept and no telemetry is sent.
        if (values.Length == 0 && _refreshingTableStatsSources)
            return;

        Select(values);
        TrackTableFilterTelemetry(currentSelectionModel, values.Length);
    }

    private async Task<bool> AdjustTopItemSelectionAndDecideWhetherToReturn(SelectionModelSelectionChangedEventArgs args,
        ISelectionModel currentSelectionModel, bool newCall) =>
        await UpdateSelectionOnSingleItemClick(args, currentSelectionModel, newCall);

    private async Task<bool> UpdateSelectionOnSingleItemClick(
        SelectionModelSelectionChangedEventArgs args,
        ISelectionModel currentSelectionModel,
        bool newCall)
    {
        var anyDeselected = false;

        // && binds tighter than ||: the click collapses when one non-top row was added, or when
        // any row was deselected. Example: rows 0 and 2 are selected and row 3 is clicked, giving
        // SelectedIndexes [3] and three rows selected, so the selection becomes row 3 alone.
        // Deselecting rows 1 and 2 gives [1,2], so row 2 remains.
        if (newCall && currentSelectionModel.SelectedItems.Count > 1)
        {
            if (args.SelectedIndexes.Count == 1 && args.SelectedIndexes[0] != 0
                || args.DeselectedIndexes.Count >= 1)
            {
                // Shift or Ctrl keeps the multi-selection. So does deselecting only the top row of
                // the ball-in-play results table.
                if (!ShiftPressed && !ControlPressed && !IsOnlyBipResultTopItemDeselected(args, currentSelectionModel))
                {
                    anyDeselected = true;

                    var itemToSelect = args.SelectedIndexes.Count == 1
                        ? args.SelectedIndexes[0]
                        : args.DeselectedIndexes[^1];

                    // Clear and Select run as two separate dispatcher invocations, each awaited in
                    // turn. The anchor is restored so a later shift-range still starts from the
                    // previous anchor row.
                    await _dispatcher.InvokeAsync(() =>
                    {
                        currentSelectionModel.Clear();
                        return Task.CompletedTask;
                    });

                    await _dispatcher.InvokeAsync(() =>
                    {
                        var anchor = currentSelectionModel.AnchorIndex;
                        currentSelectionModel.Select(itemToSelect);
                        currentSelectionModel.AnchorIndex = anchor;
                        return Task.CompletedTask;
                    });
                }
            }
        }

        return anyDeselected;
    }

    /// <summary>
    /// True only when exactly the given row was deselected, nothing was selected, and Shift is not
    /// held.
    /// </summary>
    private bool IsOnlyTopItemDeselected(SelectionModelSelectionChangedEventArgs args, int topItemIndex = 0)
        => args.DeselectedIndexes.Contains(topItemIndex) && args.SelectedIndexes.Count == 0 &&
           args.DeselectedIndexes.Count == 1 && !ShiftPressed;

    /// <summary>True when the change is the ball-in-play results table's top row alone being deselected.</summary>
    private bool IsOnlyBipResultTopItemDeselected(SelectionModelSelectionChangedEventArgs args, ISelectionModel selectionModel)
        => ReferenceEquals(selectionModel, BipResultStatsSelectionModel) && IsOnlyTopItemDeselected(args);

    /// <summary>
    /// Posted to the dispatcher, so it runs later. Only the first and last entries of the range are
    /// used: [4,7,6] selects rows 4 through 6.
    /// </summary>
    private void SelectAllSubItemsPreservingAnchor(ISelectionModel currentSelectionModel, int[] subItemsRange)
    {
        _dispatcher.Post(() =>
        {
            var anchor = currentSelectionModel.AnchorIndex;
            currentSelectionModel.SelectRange(subItemsRange[0], subItemsRange.Last());
            currentSelectionModel.AnchorIndex = anchor;
        });
    }


    private void SelectTopItemPreservingAnchor(ISelectionModel currentSelectionModel, int topItem = 0)
    {
        _dispatcher.Post(() =>
        {
            var anchor = currentSelectionModel.AnchorIndex;
            currentSelectionModel.Select(topItem);
            currentSelectionModel.AnchorIndex = anchor;
        });
    }

    private void SelectAllItemsPreservingAnchor(ISelectionModel currentSelectionModel)
    {
        _dispatcher.Post(() =>
        {
            var anchor = currentSelectionModel.AnchorIndex;
            currentSelectionModel.SelectAll();
            currentSelectionModel.AnchorIndex = anchor;
        });
    }

    /// <summary>
    /// Runs synchronously, with the ignore flag raised around the deselect so that change is not
    /// handled as a user filter.
    /// </summary>
    private void DeselectTopItemPreservingAnchorAndIgnoreThisSelection(ISelectionModel currentSelectionModel,
        int topItem = 0)
    {
        _ignoreNextSelection = true;
        var anchor = currentSelectionModel.AnchorIndex;
        currentSelectionModel.Deselect(topItem);
        currentSelectionModel.AnchorIndex = anchor;
        _ignoreNextSelection = false;
    }

    public void Select(params StatsBase[] values)
    {
        if (Model == null)
            return;

        var atBatEvents = Model.AllPitches;
        values = MultiEntityTelemetryHelper.NormalizeTableFilterSelection(values);
        // A null or empty selection clears the filter, except during a refresh, when the saved
        // filter is left in place.
        if (values == null || values.IsEmpty())
        {
            if (_refreshingTableStatsSources)
                return;

            atBatEvents.DoNow(p => { p.SetMultigameStatsDisabledState(false); });
            Model.VisualSettings.SelectedRowsTableState = null;
        }
        else
        {
            atBatEvents.DoNow(p =>
            {
                // Rows combine with OR: a pitch stays enabled if any selected row's Where accepts
                // it. A pitch matched by either of two selected rows is kept, and only pitches
                // matching neither are flagged.
                p.SetMultigameStatsDisabledState(values.All(v => !v.Where(p)));
            });
            Model.VisualSettings.SelectedRowsTableState = CreateSelectedRowsTableState(values);
        }

        // Sent with this instance as sender, so the subscription in Initialize skips it and other
        // listeners update.
        _chartsState.PitchesSelectionChanged.Send(this, Model);
        MultiEntityTelemetryHelper.SyncSearchResultCounts(Model);
    }

    private void TrackTableFilterTelemetry(ISelectionModel selectionModel, int selectedItemCount)
    {
        // Skipped while the suppression counter is above zero.
        if (_suppressTableFilterTelemetry > 0)
            return;

        var chartKind = MultiEntityTelemetryHelper.ResolveChartDataFilterMode(Model);
        var filterName = ResolveTableFilterActivityName(selectionModel);
        if (!chartKind.HasValue || string.IsNullOrWhiteSpace(filterName))
            return;

        if (selectedItemCount > 0)
        {
            // Per table, the first non-zero count after zero reports "set", and later non-zero
            // counts report "edit". Selecting 2 rows gives set, then 3 rows gives edit, then 0
            // rows gives clear.
            var changeKind = _tableFilterSelectionCounts.GetValueOrDefault(selectionModel) == 0 ? "set" : "edit";
            _tableFilterSelectionCounts[selectionModel] = selectedItemCount;
            MultiEntityTelemetryHelper.SyncSearchResultCounts(Model);
            MultiEntityTelemetryHelper.TrackTabAction(
                chartKind.Value,
                filterName,
                "User set table filter",
                actionContext: null,
                filterAction: changeKind);
        }
        else
        {
            _tableFilterSelectionCounts[selectionModel] = 0;
            MultiEntityTelemetryHelper.SyncSearchResultCounts(Model);
            MultiEntityTelemetryHelper.TrackTabAction(
                chartKind.Value,
                filterName,
                "User cleared table filter",
                actionContext: null,
                filterAction: "clear");
        }
    }

    /// <summary>
    /// Maps each table's selection model type to its telemetry name. Anything else yields null,
    /// which stops TrackTableFilterTelemetry.
    /// </summary>
    private static string? ResolveTableFilterActivityName(ISelectionModel selectionModel)
    {
        return selectionModel switch
        {
            SelectionModel<PitchTypeStat> => "tableFilters.pitchType",
            SelectionModel<PitchResultStat> => "tableFilters.pitchResult",
            SelectionModel<BipTypeStat> => "tableFilters.bipType",
            SelectionModel<BipResultStat> => "tableFilters.bipResult",
            SelectionModel<NonBipResultStat> => "tableFilters.nonBipResult",
            _ => null
        };
    }

    private int GetBipResultIndex(BipResultStat result) => BipResultStats.IndexOf(result);

    private SelectedRowsTableState CreateSelectedRowsTableState(StatsBase[] selectedValues = null)
    {
        // Each category starts as a one-element array holding its type's default value.
        // BuntBipType always stays that way.
        PitchTypeBS[] pitchTypeBS = new PitchTypeBS[1];
        PitchResult[] pitchResults = new PitchResult[1];
        BipType[] bipTypeBs = new BipType[1];
        BipResult[] bipResults = new BipResult[1];
        NonBipResult[] nonBipResults = new NonBipResult[1];

        if (selectedValues is { Length: > 0 })
        {
            SelectedStats = selectedValues;

            var first = selectedValues[0];
            // The first value picks the category, and all values are cast to that type, so mixed
            // row types throw at Cast.
            switch (first)
            {
                case PitchTypeStat:
                    pitchTypeBS = selectedValues.Cast<PitchTypeStat>().Select(s => s.Table.PitchTypeBS).ToArray();
                    break;
                case PitchResultStat:
                    pitchResults = selectedValues.Cast<PitchResultStat>().Select(s => s.Table.PitchResult).ToArray();
                    break;
                case BipTypeStat:
                    bipTypeBs = selectedValues.Cast<BipTypeStat>().Select(s => s.Table.BipType).ToArray();
                    break;
                case BipResultStat:
                    bipResults = selectedValues.Cast<BipResultStat>().Select(s => s.Table.BipResult).ToArray();
                    break;
                case NonBipResultStat:
                    nonBipResults = selectedValues.Cast<NonBipResultStat>().Select(s => s.Table.NonBipResult).ToArray();
                    break;
            }

            return new SelectedRowsTableState
            {
                PitchTypeBS = pitchTypeBS,
                PitchResult = pitchResults,
                BipType = bipTypeBs,
                BipResult = bipResults,
                NonBipResult = nonBipResults,
                BuntBipType = new BuntBipType[1],
            };
        }

        // Without explicit values, every table with a selection fills its own array, and
        // SelectedStats ends up holding the last such table's rows in this order.
        if (PitchTypeStatsSelectionModel.SelectedItems.Count > 0)
        {
            SelectedStats = PitchTypeStatsSelectionModel.SelectedItems.ToArray()!;
            pitchTypeBS = SelectedStats.Select(s => s.Table.PitchTypeBS).ToArray();
        }

        if (PitchResultStatsSelectionModel.SelectedItems.Count > 0)
        {
            SelectedStats = PitchResultStatsSelectionModel.SelectedItems.ToArray()!;
            pitchResults = SelectedStats.Select(s => s.Table.PitchResult).ToArray();
        }

        if (BipTypeStatsSelectionModel.SelectedItems.Count > 0)
        {
            SelectedStats = BipTypeStatsSelectionModel.SelectedItems.ToArray()!;
            bipTypeBs = SelectedStats.Select(s => s.Table.BipType).ToArray();
        }

        if (BipResultStatsSelectionModel.SelectedItems.Count > 0)
        {
            SelectedStats = BipResultStatsSelectionModel.SelectedItems.ToArray()!;
            bipResults = SelectedStats.Select(s => s.Table.BipResult).ToArray();
        }

        if (NonBipResultStatsSelectionModel.SelectedItems.Count > 0)
        {
            SelectedStats = NonBipResultStatsSelectionModel.SelectedItems.ToArray()!;
            nonBipResults = SelectedStats.Select(s => s.Table.NonBipResult).ToArray();
        }

        return new SelectedRowsTableState
        {
            PitchTypeBS = pitchTypeBS,
            PitchResult = pitchResults,
            BipType = bipTypeBs,
            BipResult = bipResults,
            NonBipResult = nonBipResults,
            BuntBipType = new BuntBipType[1],
        };
    }

    /// <summary>
    /// Ignores the MultigameStats bit, so a pitch disabled only by a table filter still counts as
    /// enabled. Any other disabled bit makes it not enabled.
    /// </summary>
    private static bool IsEnabled(IAtBatEventEx atBatEvent)
        => (atBatEvent.DisabledState & ~AtBatEventDisabledState.MultigameStats) == 0;

    internal void RefreshStatsForTests() => UpdateStats();

    private void UpdateStats()
    {
        // Cancels the previous run's token so an earlier stats update can stop.
        _cancelToken?.Cancel();
        _cancelToken = new CancellationTokenSource();

        var allPitchesEnabled = Model!.Pitches.All(IsEnabled);
        // With no selected pitch and no saved area selections, every pitch passes the selection
        // test.
        var noPitchesSelected = Model.Pitches.All(p => !p.IsSelected) && Model.VisualSettings.AreSavedAreaSelectionsEmpty();

        // Stats must exist before UpdateStats, so creation comes first.
        CreateStatsIfNeeded();

        // A pitch counts when it passes the selection test and either every pitch is enabled or it
        // is enabled itself.
        _currentToken = new ChartsStatsToken
        {
            Token = _cancelToken.Token,
            Predicate = p => (noPitchesSelected || p.IsSelected) && (allPitchesEnabled || IsEnabled(p))
        };

        Model.Stats.UpdateStats(_currentToken.Value);
        Model.Stats.EndStats();

        PlateAppearanceStats = Model == null ? null : [Model.Stats.BasicStats.PlateAppearanceStats];

        // Replacing row collections and selection sources can raise SelectionChanged, which must
        // not be taken as user filtering.
        _ignoreNextSelection = true;
        try
        {
            PitchTypeStats = Model?.Stats.BasicStats.PitchTypeStats;
            PitchResultStats = Model?.Stats.BasicStats.PitchResultStats;
            BipTypeStats = Model?.Stats.BasicStats.BipTypeStats;
            BipResultStats = Model?.Stats.BasicStats.BipResultStats;
            NonBipResultStats = Model?.Stats.BasicStats.NonBipResultStats;
            SyncSelectionModelSources();
        }
        finally
        {
            _ignoreNextSelection = false;
        }

        UpdateColumnsName();
        UpdatePlayerTypes();
    }

    private void UpdateColumnsName()
    {
        var isPitcher = this.Model?.DataFilter?.MainPlayerFilter?.IsPitcher();
        // Pitchers get the KPitcher header. Everyone else gets K, or an empty string when K is
        // null.
        this.KStrikeout = isPitcher != true ? Pelberia.Baseball.Resources.Core.DataPanel.K ?? string.Empty : Pelberia.Baseball.Resources.Core.DataPanel.KPitcher;
    }

    private void UpdatePlayerTypes()
    {
        var isPitcher = this.Model?.DataFilter?.MainPlayerFilter?.IsPitcher();
        // True only when IsPitcher() returns true. A missing model, filter or player gives false.
        this.IsPitcher = isPitcher == true;
    }

    private void CreateStatsIfNeeded(bool force = false)
    {
        // Creates stats once per model unless forced, as after a data load.
        if (_createStats || force)
        {
            _createStats = false;
            Model!.Stats.CreateStats();
        }
    }

    private CancellationTokenSource? _cancelToken;
    private ChartsStatsToken? _currentToken;
    private EntityId _mainPlayerId;
    private int _suppressTableFilterTelemetry;
    /// <summary>
    /// Last selected-row count per table, used to choose between set, edit and clear in telemetry.
    /// </summary>
    private readonly Dictionary<ISelectionModel, int> _tableFilterSelectionCounts = new();

    private void RestoreSelectedRowsTables()
    {
        var model = Model;
        if (model == null)
            return;

        var settings = model.VisualSettings?.SelectedRowsTableState;
        // Needs a saved row state and at least one pitch in the model.
        if (settings == null || !model.AllPitches.Any())
            return;

        RunWithoutTableFilterTelemetry(() =>
        {
            _ignoreNextSelection = true;
            try
            {
                _selectionModels.DoNow(d => d.Clear());
            }
            finally
            {
                _ignoreNextSelection = false;
            }

            // Sources are synced before restoring so indexes refer to the current rows.
            SyncSelectionModelSources();

            // Tables are tried in a fixed order, and the first that restores any row ends the
            // search, so at most one table gets rows back.
            if (TryRestorePitchTypeSelection(settings))
                return;

            if (TryRestorePitchResultSelection(settings))
                return;

            if (TryRestoreBipTypeSelection(settings))
                return;

            if (TryRestoreBipResultSelection(settings))
                return;

            TryRestoreNonBipResultSelection(settings);
        });
    }

    /// <summary>
    /// A null collection leaves that table's previous source in place.
    /// </summary>
    private void SyncSelectionModelSources()
    {
        if (PitchTypeStats != null)
            PitchTypeStatsSelectionModel.Source = PitchTypeStats;
        if (PitchResultStats != null)
            PitchResultStatsSelectionModel.Source = PitchResultStats;
        if (BipTypeStats != null)
            BipTypeStatsSelectionModel.Source = BipTypeStats;
        if (BipResultStats != null)
            BipResultStatsSelectionModel.Source = BipResultStats;
        if (NonBipResultStats != null)
            NonBipResultStatsSelectionModel.Source = NonBipResultStats;
    }

    private bool TryRestorePitchTypeSelection(SelectedRowsTableState settings)
    {
        return TryRestoreSelection(
            settings.PitchTypeBS,
            PitchTypeBS.None,
            PitchTypeStats,
            PitchTypeStatsSelectionModel,
            (stat, value) => stat.PitchType == value);
    }

    private bool TryRestorePitchResultSelection(SelectedRowsTableState settings)
    {
        return TryRestoreSelection(
            settings.PitchResult,
            PitchResult.None,
            PitchResultStats,
            PitchResultStatsSelectionModel,
            (stat, value) => stat.PitchResult == value);
    }

    private bool TryRestoreBipTypeSelection(SelectedRowsTableState settings)
    {
        return TryRestoreSelection(
            settings.BipType,
            BipType.None,
            BipTypeStats,
            BipTypeStatsSelectionModel,
            (stat, value) => stat.BipType == value);
    }

    private bool TryRestoreBipResultSelection(SelectedRowsTableState settings)
    {
        return TryRestoreSelection(
            settings.BipResult,
            BipResult.None,
            BipResultStats,
            BipResultStatsSelectionModel,
            (stat, value) => stat.BipResult == value);
    }

    private void TryRestoreNonBipResultSelection(SelectedRowsTableState settings)
    {
        TryRestoreSelection(
            settings.NonBipResult,
            NonBipResult.None,
            NonBipResultStats,
            NonBipResultStatsSelectionModel,
            (stat, value) => stat.NonBipResult == value);
    }

    private static bool TryRestoreSelection<TStat, TValue, TSelectionModel>(
        TValue[] values,
        TValue noneValue,
        IEnumerable<TStat>? stats,
        TSelectionModel selectionModel,
        Func<TStat, TValue, bool> matches)
        where TStat : StatsBase
        where TValue : struct
        where TSelectionModel : ISelectionModel
    {
        // Returns false when every stored value is noneValue or there are no rows, letting the
        // caller try the next table.
        if (!HasNonDefaultValue(values, noneValue) || stats == null)
            return false;

        // Materialised once so each value's index lookup runs over the same list.
        var statsList = stats as IList<TStat> ?? stats.ToList();
        var restored = false;

        // Each stored value selects its first matching row, and values without a row are skipped.
        // Example: [None, X], where X matches row 2, selects row 2 and returns true.
        foreach (var value in values.Where(v => !EqualityComparer<TValue>.Default.Equals(v, noneValue)))
        {
            var index = statsList.IndexOf(stat => matches(stat, value));
            if (index < 0)
                continue;

            selectionModel.Select(index);
            restored = true;
        }

        return restored;
    }

    private static bool HasNonDefaultValue<T>(T[]? values, T noneValue) where T : struct
    {
        // False for null, empty or all-noneValue arrays.
        return values is { Length: > 0 } && values.Any(value => !EqualityComparer<T>.Default.Equals(value, noneValue));
    }
}
