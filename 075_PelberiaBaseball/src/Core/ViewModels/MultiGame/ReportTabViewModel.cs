/*
 * Drives one report tab in a multi-game chart view. It tracks whether its report is the selected
 * one and offers menu commands to add, rename, duplicate, close, save, revert and undo. It marks
 * the report dirty when its charts or filters change. Most actions send messages on the shared
 * chart-state and data-filter-state providers and react to their broadcasts instead of changing
 * the tab list directly. Filter edits become undo snapshots by pairing a begin-edit message, which
 * captures the filter's state, with the matching complete message. Saving loads the user's saved
 * report names once, then either saves directly or asks the host for a save-as dialog, finishing
 * only when a ToSaveReport message names the pending report.
 */
using System.Reactive.Linq;
using ReactiveUI;
using Pelberia.Baseball.App;
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Core.Services.Telemetry;
using Pelberia.Baseball.Core.UIModel;
using Pelberia.Baseball.Core.ViewModels.DataFilters;
using Pelberia.Baseball.Data.Service;
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.DataPanel;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Baseball.Model.Persistance;
using Pelberia.Baseball.Resources.Core;
using Pelberia.Common;
using Pelberia.Common.Collections;
using Pelberia.Common.History;
using Pelberia.Common.Services;
using Pelberia.Filtering;
using MultiGameResources = Pelberia.Baseball.Resources.Core.MultiGame;
using Pelberia.Common.ViewModels;
using DataFilter = Pelberia.Baseball.Model.DataFilters.DataFilter;

namespace Pelberia.Baseball.Core.ViewModels.MultiGame;

/// <summary>
/// Derived classes supply the Model. CloseTabCommand is the only command created in the
/// constructor; all the others are created in Initialize.
/// </summary>
public abstract class ReportTabViewModel : SelectableViewModel<ZoneSprayChartReport>
{
    /// <summary>
    /// Latest signed-in user, kept current by the subscription in the constructor. It supplies the
    /// owner of a saved report that has none and the id used to load saved reports.
    /// </summary>
    private User _user;
    private readonly IMultiEntityStateProvider _chartState;
    private readonly IDataFilterStateProvider _dataFilterState;
    private readonly IDataService _dataProvider;
    private readonly INotificationService _notificationService;
    private readonly IConfigurationProvider _configurationProvider;
    /// <summary>
    /// Filter state captured when editing starts on a filter of an existing chart. OnCompleteFilter
    /// consumes it and sets it back to null.
    /// </summary>
    private ReportTabViewModel.HistoryFilterState _editedFilterState;
    private bool _isInRenameMode;
    private bool _isMenuOpened;
    private bool _canCreateMultiplePlayersDuplicateTab;
    /// <summary>
    /// Cache of (name, id) pairs of the user's saved reports. An empty list means it is reloaded on
    /// the next save. It is cleared when this tab becomes selected and on every ToSaveReport
    /// message.
    /// </summary>
    private List<Tuple<string, string>> _reportNames = [];
    /// <summary>
    /// Report waiting for the user's answer in the save-as dialog. Only a ToSaveReport message for
    /// this same instance triggers the save.
    /// </summary>
    private ZoneSprayChartReport reportsToRequestToSaveReport;

    protected ReportTabViewModel(
        IApplicationStateProvider appState,
        IMultiEntityStateProvider chartState,
        IDataFilterStateProvider dataFilterState,
        IDataService dataProvider,
        INotificationService notificationService,
        IConfigurationProvider configurationProvider)
    {
        ArgumentNullException.ThrowIfNull(chartState);
        ArgumentNullException.ThrowIfNull(dataFilterState);
        ArgumentNullException.ThrowIfNull(dataProvider);
        ArgumentNullException.ThrowIfNull(notificationService);
        ArgumentNullException.ThrowIfNull(configurationProvider);
        _chartState = chartState;
        _dataFilterState = dataFilterState;
        _dataProvider = dataProvider;
        _notificationService = notificationService;
        _configurationProvider = configurationProvider;
        CloseTabCommand = ReactiveCommand.CreateFromTask(TryCloseTab);
        // StartWith seeds the current user so _user is set at once, and DistinctUntilChanged
        // ignores state changes that keep the same user.
        appState.Changed.Select(x => x.New.User)
            .StartWith(appState.Current.User)
            .DistinctUntilChanged()
            .Subscribe(user => _user = user)
            .DisposeWith(this);
    }

    protected override void Initialize()
    {
        base.Initialize();
        this.reportsToRequestToSaveReport = null;
        // ListenIncludeLatest also runs for the current selection, so IsSelected is correct from
        // the start. Selecting this tab empties the name cache, so the next save reloads the
        // names.
        _chartState.SelectedReport.ListenIncludeLatest(this, report =>
        {
            IsSelected = report == Model;
            if (IsSelected)
                this._reportNames.Clear();
        }).DisposeWith(this);
        // A tab added for this model opens in rename mode.
        _chartState.ReportTabAdded.AsObservable(this).Where(report => Model == report).Subscribe(_ => IsInRenameMode = true).DisposeWith(this);
        ToggleMenuCommand = ReactiveCommandFactory.Create(() => IsMenuOpened = !_isMenuOpened);
        AddNewTabCommand = ReactiveCommandFactory.Create(AddNewTabReport);
        RenameTabCommand = ReactiveCommandFactory.Create(EnterInRenameMode);
        DuplicateTabCommand = ReactiveCommandFactory.Create(DuplicateTab);
        MultipleDuplicateTabCommand = ReactiveCommandFactory.Create(MultipleDuplicateTab);
        // Revert is enabled only for a report that has a non-empty id and unsaved changes.
        RevertToSavedCommand = ReactiveCommandFactory.CreateAsyncTask(
            this.WhenAnyValue(vm => vm.Model, vm=>vm.Model.Id, vm=>vm.Model.IsDirty)
                .Select(t => t.Item1 != null && !string.IsNullOrEmpty(t.Item2) && t.Item3), RevertToSaved);
        // Undo needs a report that is dirty, has at least one chart and has history that can undo.
        UndoLastCommand = ReactiveCommandFactory.Create(
            this.WhenAnyValue(vm => vm.Model, vm=> vm.Model.Charts.Count, vm => vm.Model.History.CanUndo)
                    .Select(t => t.Item1 != null && t.Item1.IsDirty && t.Item2 > 0 && t.Item3), () =>
                    {
                        IsMenuOpened = false;
                        this.Model.History.Undo();
                        TrackTabAction("undoLast", "User undid last tab change");
                    });

        // Any completed filter that belongs to one of this report's charts marks the report dirty
        // and logs a modification. OnCompleteFilter also listens to CompleteFilter and handles
        // undo snapshots.
        _dataFilterState.CompleteFilter.Listen(this, (item, filter) =>
        {
            if (Model.Charts.Any(chart => chart.DataFilter == filter))
            {
                Model.IsDirty = true;
                LoggingOfModifyReport(Model);
            }
        }).DisposeWith(this);
        _dataFilterState.BeginEdit.Listen(this, OnFilterBeginEdit).DisposeWith(this);
        _dataFilterState.CompleteFilter.Listen(this, OnCompleteFilter).DisposeWith(this);
        _chartState.VisualFilterApplied.AsObservable(this).Subscribe(OnChartChange).DisposeWith(this);
        _chartState.DeleteChart.AsObservable(this).Subscribe(OnChartChange).DisposeWith(this);
        _chartState.DuplicateChart.AsObservable(this).Subscribe(OnChartChange).DisposeWith(this);
        // Multi-player duplicate is allowed only when the loading state's first item is exactly
        // false. A null state leaves it disabled.
        _chartState.DataFilterLoadingState.AsObservable(this, true).Subscribe(a => CanCreateMultiplePlayersDuplicateTab = a?.Item1 == false).DisposeWith(this);
        
        // Both save commands go through PreparationToSaveReports. Save-as passes true so the
        // dialog is always requested.
        SaveTabCommand = ReactiveCommandOld.CreateAsyncTask(this.WhenAnyValue(m => m.Model.IsDirty, m => m.Model.IsReadOnly).Select(s=> s.Item1 && s.Item2), async (o, token) =>
        {
            await this.PreparationToSaveReports(this.Model, token);
        });
        SaveAsTabCommand = ReactiveCommandOld.CreateAsyncTask(this.WhenAnyValue(m => m.Model.IsReadOnly), async (o, token) =>
        {
            await this.PreparationToSaveReports(this.Model, token, true);
        });
        // Name and Language read through to Model, so their change notifications are raised when
        // the model or its name changes.
        this.WhenAnyValue(vm => vm.Model, vm => vm.Model.Name).Subscribe(_ =>
        {
            this.RaisePropertyChanged(nameof(Name));
            this.RaisePropertyChanged(nameof(Language));
        }).DisposeWith(this);
        // Every message clears the name cache. A save runs only for the report this tab asked
        // about, with no cancellation token, and then the request is cleared.
        _chartState.ToSaveReport.AsObservable(this).SubscribeAsync(async report =>
        {
            this._reportNames.Clear();
            // The bus hands a new tab the message's empty latest value (null), which is no request.
            if (report is not null && this.reportsToRequestToSaveReport == report)
            {
                await this.SaveTab(report, default!);
                this.reportsToRequestToSaveReport = null;
            }
        }).DisposeWith(this);
    }

    /// <summary>
    /// Closes the undo step opened in OnFilterBeginEdit. The completed filter must belong to the
    /// currently selected report, and the edited filter must still be among its charts' filters.
    /// When both hold, a history snapshot is recorded whose action restores the captured state and
    /// re-sends CompleteFilter.
    /// </summary>
    private void OnCompleteFilter(DataFilterMenuItem menuItem, DataFilter filter)
    {
        var report = _chartState.SelectedReport.GetCurrentOrDefault();
        if (_editedFilterState is not null && report is not null && report.Charts.Select(chart => chart.DataFilter).Contains(filter))
        {
            if (report.Charts.SelectMany(chart => chart.DataFilter.Filters).Contains(_editedFilterState.EditedFilter))
            {
                // The lambda captures locals because the field is set to null right after the
                // snapshot is taken.
                var historyState = _editedFilterState;
                var state = _editedFilterState;
                Model.History.Snapshot(() =>
                {
                    state.State.RestoreState(historyState.EditedFilter);
                    historyState.StateProvider.CompleteFilter.Send(historyState.Menu, filter);
                });
                this._editedFilterState = null;
            }
        }
    }

    /// <summary>
    /// Captures state only for filters used by this report's charts, excluding player-season
    /// filters. The chart selected in this report must also have a data filter whose IsNew is
    /// false, so filters on new charts are not tracked.
    /// </summary>
    private void OnFilterBeginEdit(DataFilterMenuItem menuItem, IDataFilter dataFilter)
    {
        if (this.Model.Charts.SelectMany(chart => chart.DataFilter.Filters).Contains(dataFilter) &&
            dataFilter is not PlayerSeasonsFilter)
        {
            var chartsWithSelectedChart = _chartState.ReportsWithSelectedChart.GetCurrentOrDefault();
            if (chartsWithSelectedChart is not null && chartsWithSelectedChart.ContainsKey(Model) &&
                chartsWithSelectedChart.TryGetValue(Model, out ZoneSprayChart chart) &&
                chart?.DataFilter?.IsNew is false)
            {
                _editedFilterState = new HistoryFilterState
                {
                    StateProvider = _dataFilterState, EditedFilter = dataFilter, Menu = menuItem,
                    State = dataFilter.GetState()
                };
            }
        }
    }

    private void DuplicateTab()
    {
        // The duplicate itself is made by whoever handles DuplicateReportTab for this model.
        TrackTabAction("duplicateTab", "User duplicated search result tab");
        _chartState.DuplicateReportTab.Send(Model);
        IsMenuOpened = false;
    }

    private void MultipleDuplicateTab()
    {
        TrackTabAction("duplicateTabMultiple", "User opened duplicate tab for multiple players");
        // Asks the data-filter menu to show the multi-player picker used for duplicating.
        _dataFilterState.SelectedMenu.Send(DataFilterMenuItem.MultiPlayersForDuplicate);
        IsMenuOpened = false;
    }

    /// <summary>
    /// Adding, deleting or visually filtering a chart cannot be undone. Undo history is cleared so
    /// earlier filter snapshots are not replayed on a changed chart set. A tab made before any chart
    /// changed is handed the messages' empty latest value (null), which concerns no report.
    /// </summary>
    private void OnChartChange(UIModel.ZoneSprayChart chart)
    {
        if (chart is not null && chart.Report == Model)
        {
            this.Model.IsDirty = true;
            this.Model.History.Clear();
        }
    }

    public IReactiveCommand ToggleMenuCommand { get; private set; }
    public IReactiveCommand AddNewTabCommand { get; private set; }
    public IReactiveCommand SaveTabCommand { get; private set; }
    public IReactiveCommand SaveAsTabCommand { get; private set; }

    public IReactiveCommand RenameTabCommand { get; private set; }
    public IReactiveCommand CloseTabCommand { get; }

    public IReactiveCommand DuplicateTabCommand { get; private set; }
    public IReactiveCommand MultipleDuplicateTabCommand { get; private set; }

    public IReactiveCommand RevertToSavedCommand { get; private set; }
    public IReactiveCommand UndoLastCommand { get; private set; }

    /// <summary>
    /// Setting the name goes through Model.Rename. With no model, the getter returns null and the
    /// setter does nothing.
    /// </summary>
    public string Name
    {
        get => Model?.Name;
        set => Model?.Rename(value);
    }

    public bool IsInRenameMode
    {
        get => _isInRenameMode;
        set => this.RaiseAndSetIfChanged(ref _isInRenameMode, value);
    }

    public bool IsMenuOpened
    {
        get => _isMenuOpened;
        set => this.RaiseAndSetIfChanged(ref _isMenuOpened, value);
    }

    public string Language => Model?.Language;

    public bool CanCreateMultiplePlayersDuplicateTab
    {
        get => _canCreateMultiplePlayersDuplicateTab;
        private set => this.RaiseAndSetIfChanged(ref _canCreateMultiplePlayersDuplicateTab, value);
    }

    /// <summary>
    /// A dirty tab asks for confirmation and closes only on an explicit true result. A clean tab
    /// closes at once.
    /// </summary>
    private async Task TryCloseTab()
    {
        IsMenuOpened = false;
        if (Model.IsDirty)
        {
            var result = await _notificationService.ShowMessage(
                Master.NotSavedWarning, Master.Warning,
                MessageButtons.YesNo,
                MessageIcon.Question, [Master.Close]);
            if (result == true)
                CloseTab();
        }
        else
            CloseTab();
    }

    private void CloseTab()
    {
        TrackTabAction("closeTab", "User closed search result tab");
        _chartState.CloseReportTab.Send(Model);
    }

    /// <summary>
    /// Builds the persisted Report from the UI model. Each chart becomes ChartData holding its data
    /// and visual filter selections and visual settings, with the report type falling back to Game
    /// when the chart has no report data. The owner falls back to the current user when the report
    /// has none.
    /// </summary>
    private async Task SaveTab(ZoneSprayChartReport reportToSave, CancellationToken cancellationToken)
    {
        IsMenuOpened = false;
        var report = new Report
        {
            LastUpdateTime = DateTime.UtcNow,
            Id = reportToSave.Id,
            FormatVersion = 1,
            Language = reportToSave.Language,
            GroupId = Guid.Empty.ToString(),
            Name = reportToSave.Name,
            IsNameAutoGenerated = reportToSave.IsNameAutoGenerated,
            Charts = reportToSave.Charts.Select(zoneSprayChart => new ChartData
            {
                Name = zoneSprayChart.Name,
                LinkUrl = zoneSprayChart.LinkUrl,
                Summary = zoneSprayChart.Summary,
                DataFilter = zoneSprayChart.DataFilter.GetSelectionState(),
                VisualFilter = zoneSprayChart.VisualFilter.GetSelectionState(),
                ReportType = zoneSprayChart.ReportData?.ReportType ?? DataPanelReports.Game,
                ChartType = zoneSprayChart.VisualSettings.ChartType,
                SelectedPitches = zoneSprayChart.VisualSettings.GetSelections(),
                SelectedRowsTableState = zoneSprayChart.VisualSettings.SelectedRowsTableState,
                Language = zoneSprayChart.Language
            }).ToArray(),
            DataFilterMode = reportToSave.DFM,
            User = reportToSave.User ?? new UserReference
            {
                Name = _user.Username,
                Id = _user.Id
            },
            IsBaseball = _configurationProvider.IsBaseball,
            Permissions = reportToSave.Permissions
        };
        try
        {
            _chartState.LoadingAndSavingReport.Send(true, string.Format(MultiGameResources.Saving, report.Name));
            // The id returned by the service is written back to the UI report. This gives it the
            // id that RevertToSavedCommand and the name/id checks in PreparationToSaveReports rely
            // on.
            reportToSave.Id = await _dataProvider.Reports.SaveReport(report, cancellationToken);
            LoggingOfSaveReport(reportToSave);
            TrackTabAction("saveTab", "User saved search result tab");
            // The dirty flag is cleared only after a successful save. On failure the report stays
            // dirty.
            reportToSave.IsDirty = false;
            _chartState.LoadingAndSavingReport.Send(false, string.Empty);
        }
        catch (Exception e)
        {
            // The message call is not awaited. The loading indicator is switched off on both
            // paths.
            _notificationService.ShowMessage(MultiGameResources.SaveReportError);
            this.LogError("PelberiaData", e, "Get SaveTab failed with {GroupId}, {ReportId}, {ReportName}",
                report.GroupId, reportToSave.Id, reportToSave.Name);
            _chartState.LoadingAndSavingReport.Send(false, string.Empty);
        }
    }

    /// <summary>
    /// Recomputes selection when a different model is assigned, because the selection listener only
    /// compares on new messages.
    /// </summary>
    protected override void OnModelChanged()
    {
        var report = _chartState.SelectedReport.GetCurrentOrDefault();
        IsSelected = report == Model;
    }

    /// <summary>
    /// Changing selection in either direction closes the menu and leaves rename mode.
    /// </summary>
    protected override void OnIsSelectedChanged()
    {
        base.OnIsSelectedChanged();
        this.IsMenuOpened = false;
        this.IsInRenameMode = false;
    }

    private async Task RevertToSaved()
    {
        IsMenuOpened = false;
        // Only a confirmed true result sends RevertToSaved. Listeners to that message perform the
        // actual reload.
        var result = await _notificationService.ShowCustomMessage(
            string.Format(Master.NotSavedWarning, Model.Name),
            Master.Warning,
            MessageButtons.YesNo,
            MessageIcon.Question, [Master.Continue]);
        if (result == true)
        {
            TrackTabAction("revertToSaved", "User reverted search result tab to saved state");
            _chartState.RevertToSaved.Send(Model);
        }
    }

    private void AddNewTabReport()
    {
        TrackTabAction("addNewTab", "User added new search result tab");
        _chartState.AddNewReportTab.Send();
        IsMenuOpened = false;
    }

    private void EnterInRenameMode()
    {
        TrackTabAction("renameTab", "User renamed search result tab");
        IsInRenameMode = true;
        IsMenuOpened = false;
    }

    /// <summary>
    /// Returns the user's saved reports. On failure it shows an error and returns an empty list, so
    /// the cache stays empty and the next save tries again.
    /// </summary>
    private async Task<IEnumerable<Report>> LoadReports(CancellationToken cancellationToken)
    {
        try
        {
            _chartState.LoadingAndSavingReport.Send(true, MultiGameResources.LoadingListReports);
            var result = await _dataProvider.Reports.LoadUserReports(_user.Id, cancellationToken);
            _chartState.LoadingAndSavingReport.Send(true, string.Empty);
            return result;
        }
        catch (Exception e)
        {
            _notificationService.ShowMessage(MultiGameResources.SaveReportError);
            this.LogError("PelberiaData", e, "Get list saved tab failed.");
            _chartState.LoadingAndSavingReport.Send(true, string.Empty);
        }

        return [];
    }

    /// <summary>
    /// Example with cache [("Sliders","A")]. Report id "A" named "Curves" has a saved entry with
    /// its id but another name, so isNameExist is true and the dialog is requested. Report id "B"
    /// named "Sliders" clashes with a name under another id, so isIdExist is true. Report id "A"
    /// named "Sliders" saves directly, and its cache entry is replaced with the current name and
    /// id.
    /// </summary>
    private async Task PreparationToSaveReports(ZoneSprayChartReport report, CancellationToken cancellationToken, bool saveAs = false)
    {
        IsMenuOpened = false;
        reportsToRequestToSaveReport = null;
        if (!this._reportNames.Any())
        {
            var reports = await this.LoadReports(cancellationToken);
            this._reportNames = reports.Select(s => new Tuple<string, string>(s.Name, s.Id)).ToList();
        }

        var isNameExist = this._reportNames.FirstOrDefault(v => v.Item2 == report.Id && v.Item1 != report.Name)?.Item1 is not null;
        var isIdExist = this._reportNames.FirstOrDefault(v => v.Item1 == report.Name && v.Item2 != report.Id) != null;
        if (isNameExist || isIdExist || saveAs)
        {
            // Hides the loading indicator before the dialog opens.
            this._chartState.LoadingAndSavingReport.Send(false, string.Empty);
            this.reportsToRequestToSaveReport = report;
            TrackTabAction("saveAsTab", "User opened save as dialog for search result tab");
        }
        else
        {
            var currentItem = this._reportNames.FirstOrDefault(v => v.Item2 == report.Id);
            if (currentItem != null)
            {
                this._reportNames.Remove(currentItem);
            }

            await this.SaveTab(report, default);
            // report.Id here is the id that SaveTab wrote back, so a newly saved report enters the
            // cache under its service-assigned id.
            this._reportNames.Add(new Tuple<string, string>(report.Name, report.Id));
        }

        // The dialog request carries the cached names and the save-as flag. The save itself
        // happens later, when ToSaveReport returns this report.
        if (this.reportsToRequestToSaveReport != null)
            this._chartState.RequestToSaveReport.Send(this.reportsToRequestToSaveReport, this._reportNames, saveAs);
    }

    /// <summary>
    /// Writes one log entry per chart, taking the team and player ids from the third and fourth
    /// items of the filter's search criteria.
    /// </summary>
    private void LoggingOfSaveReport(ZoneSprayChartReport report)
    {
        foreach (var zoneSprayChart in report.Charts)
        {
            var teamId = zoneSprayChart.DataFilter.GetSearchCriteria().Item3.Id;
            var playerId = zoneSprayChart.DataFilter.GetSearchCriteria().Item4.Id;

            this.LogInformation(LogAreaBaseballClient.SavedReports, "StateReport: {@StateReport}, Report Name: {@Report}, ReportId: {@reportId}, TeamId: {@teamId}, PlayerId: {@playerId}", "SavedReport", report?.Name, report?.Id, teamId, playerId);
        }
    }

    private void LoggingOfModifyReport(ZoneSprayChartReport report)
    {
        foreach (var zoneSprayChart in report.Charts)
        {
            var teamId = zoneSprayChart.DataFilter.GetSearchCriteria().Item3.Id;
            var playerId = zoneSprayChart.DataFilter.GetSearchCriteria().Item4.Id;
            this.LogInformation(LogAreaBaseballClient.SavedReports, "StateReport: {@StateReport}, Report Name: {@Report}, ReportId: {@reportId}, TeamId: {@teamId}, PlayerId: {@playerId}", "ModifiedReport", report?.Name, report?.Id, teamId, playerId);
        }
    }

    /// <summary>
    /// Helper method to track activity with Model context
    /// </summary>
    private void TrackTabAction(string activityName, string description, string? actionContext = null)
    {
        // Telemetry is skipped when there is no model, since the report's data filter mode is sent
        // with each action.
        if (this.Model == null) return;
        
        MultiEntityTelemetryHelper.TrackTabAction(
            this.Model.DFM,
            activityName,
            description,
            actionContext);
    }

    /// <summary>
    /// Everything needed to undo one filter edit: the menu and provider used to re-send the
    /// completion, the filter itself, and its state captured before editing.
    /// </summary>
    private class HistoryFilterState
    {
        public DataFilterMenuItem Menu { get; set; }
        public IDataFilter EditedFilter { get; set; }
        public IFilterFacetGroupState<IMultiGameAtBatEvent> State { get; set; }
        public IDataFilterStateProvider StateProvider { get; set; }
    }
}
