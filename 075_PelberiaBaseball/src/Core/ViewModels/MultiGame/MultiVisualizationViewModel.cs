/*
 * Coordinates a pitch zone chart, a spray chart, an infield spray chart and a stats table that all
 * share one multi-entity model, and keeps them in step as filters and the model change. The
 * constructor builds show/hide and view-switch commands whose enabled state mirrors the property
 * they toggle. It also sets up subscriptions that refresh the filter summary and bat hand, and
 * write legend and summary visibility back into the report. Overrides of the base class hooks push
 * the model and filter changes down to the child charts and recompute derived state. Pitch
 * selection updates flags on pitches and groups, remembers them for the next call and broadcasts
 * through the chart state. Chart interactions are reported through the telemetry helper.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Core.Services.StateProvider;
using Pelberia.Baseball.Core.Services.Telemetry;
using Pelberia.Baseball.Core.Services.StateProvider.Localization;
using Pelberia.Baseball.Core.UIModel;
using Pelberia.Baseball.Core.ViewModels.DataFilters;
using Pelberia.Baseball.Data;
using Pelberia.Baseball.Data.DataExport;
using Pelberia.Baseball.Data.Service;
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Baseball.UIModel;
using Pelberia.Common;
using Pelberia.Common.Services;
using Pelberia.Controls.Wrappers;
using Pelberia.Filtering;
using ReactiveUI;
using ReactiveUI.SourceGenerators;

namespace Pelberia.Baseball.Core.ViewModels.MultiGame;

public abstract partial class MultiVisualizationViewModel : ZoneSprayVisualizationViewModelBase, IMultiVisualizationViewModel
{
    #region Notifications

    public IDataService DataService { get; }
    public ICsvExportHelper CsvExportHelper { get; }
    public IConfigurationProvider ConfigurationProvider { get; }
    /// <summary>
    /// The notification service is also handed to the base constructor; all four services are
    /// assigned once in the constructor and never replaced.
    /// </summary>
    public INotificationService NotificationService { get; }

    #endregion

    #region Properties

    private readonly ILocalizationService _localization;

    /// <summary>
    /// Read live from the localization service on every get, so the view only refreshes when the
    /// velocity-unit listener in the constructor raises this property by name.
    /// </summary>
    public MeasureVelocity MeasureVelocity => _localization.MeasureVelocity;

    public ReactiveCommand<Unit> ShowFilterSummaryCommand { get; }

    public ReactiveCommand<Unit> HideFilterSummaryCommand { get; }

    public MGChartStatsViewModel StatsViewModel { get; }

    public ICommand ClearVisualFilterCommand { get; }

    public ICommand ToggleBipOutLinesCommand { get; }

    /// <summary>
    /// Starts as every UI pitch type and is later narrowed by UpdatePitchTypes. The private setter
    /// raises no notification, so that method raises it by name.
    /// </summary>
    public PitchType[] PitchTypes { get; private set; }

    public ICommand ShowFilterCommand { get; }
    public ICommand HideFilterCommand { get; }

    /// <summary>
    /// Only the two filter commands change this while the view model runs, and OnFilterDataLoaded
    /// resets it to false once new filter data arrives.
    /// </summary>
    [Reactive]
    public partial bool IsFilterVisible { get; private set; }

    [Reactive]
    public partial string FilterCriteria { get; set; }

    [Reactive]
    public partial bool IsFilterSummaryVisible { get; set; }

    private Hand _batHand;
    public Hand BatHand
    {
        get => _batHand;
        set
        {
            // Both is stored as Unknown, so the view never sees Both; setting Both while the value
            // is already Unknown raises no change.
            if (value == Hand.Both)
                value = Hand.Unknown;
            this.RaiseAndSetIfChanged(ref _batHand, value);
        }
    }

    public bool IsBaseball => ConfigurationProvider.IsBaseball;

    /// <summary>
    /// Defaults to Pitcher, so the pitcher-view command starts disabled and the catcher-view
    /// command starts enabled.
    /// </summary>
    [Reactive]
    public partial PlayerFilterType PlayerFilterType { get; set; } = PlayerFilterType.Pitcher;
    public ReactiveCommand<Unit> SwitchToPitchersViewCommandInZone { get; }
    public ReactiveCommand<Unit> SwitchToCatchersViewCommandInZone { get; }
    #endregion

    #region Constructor
    protected MultiVisualizationViewModel(
        IDataFilterStateProvider dataFilterState,
        IMultiEntityStateProvider chartState,
        INavigationStateProvider navigation,
        INotificationService notificationService,
        ILocalizationStateProvider localizationStateProvider,
        IChartsSettingsService settings,
        ILocalizationService localization,
        IConfigurationProvider configurationProvider,
        IDataService dataService,
        ICsvExportHelper csvExportHelper,
        IDispatcherWrapper dispatcher)
        : base(dataFilterState, chartState, navigation, notificationService, settings, configurationProvider)
    {
        // The base constructor has already run with these arguments by the time these checks
        // execute.
        ArgumentNullException.ThrowIfNull(dispatcher);
        ArgumentNullException.ThrowIfNull(dataFilterState);
        ArgumentNullException.ThrowIfNull(chartState);
        ArgumentNullException.ThrowIfNull(navigation);
        ArgumentNullException.ThrowIfNull(notificationService);
        ArgumentNullException.ThrowIfNull(localizationStateProvider);
        ArgumentNullException.ThrowIfNull(settings);
        ArgumentNullException.ThrowIfNull(localization);
        ArgumentNullException.ThrowIfNull(configurationProvider);
        ArgumentNullException.ThrowIfNull(dataService);
        ArgumentNullException.ThrowIfNull(csvExportHelper);

        _localization = localization;
        DataService = dataService;
        ConfigurationProvider = configurationProvider;
        NotificationService = notificationService;
        CsvExportHelper = csvExportHelper;

        // Each command can run only in the opposite state to the other: Show while the panel is
        // hidden, Hide while it is shown.
        ShowFilterCommand = ReactiveCommand.Create(() => IsFilterVisible = true, this.WhenAnyValue(vm => vm.IsFilterVisible, value => !value));
        HideFilterCommand = ReactiveCommand.Create(() => IsFilterVisible = false, this.WhenAnyValue(vm => vm.IsFilterVisible));
        PitchTypes = ModelEnumHelper.GetEnumValuesForUI<PitchType>();

        // The stats table shares the chart and filter state with this view model and is disposed
        // together with it.
        StatsViewModel = new MGChartStatsViewModel(chartState, dataFilterState, dispatcher);
        StatsViewModel.DisposeWith(this);

        ShowFilterSummaryCommand = ReactiveCommandFactory.Create(
            this.WhenAnyValue(vm => vm.IsFilterSummaryVisible, val => !val),
            () => { IsFilterSummaryVisible = true; });
        HideFilterSummaryCommand = ReactiveCommandFactory.Create(
            this.WhenAnyValue(vm => vm.IsFilterSummaryVisible),
            () => { IsFilterSummaryVisible = false; });




        // Each switch is enabled only while PlayerFilterType is not its target. Pitcher mode pairs
        // with the Pitcher viewpoint and Catcher mode with the Batter viewpoint. Setting the zone
        // viewpoint fires the telemetry subscription below.
        SwitchToPitchersViewCommandInZone = ReactiveCommandFactory.Create(
            this.WhenAnyValue(vm => vm.PlayerFilterType).Select(value => value != PlayerFilterType.Pitcher),
            () =>
            {
                PlayerFilterType = PlayerFilterType.Pitcher;
                ZoneViewModel.PitchViewPoint = PitchViewPoint.Pitcher;
            });
        SwitchToCatchersViewCommandInZone = ReactiveCommandFactory.Create(
            this.WhenAnyValue(vm => vm.PlayerFilterType).Select(value => value != PlayerFilterType.Catcher),
            () =>
            {
                PlayerFilterType = PlayerFilterType.Catcher;
                ZoneViewModel.PitchViewPoint = PitchViewPoint.Batter;
            });

        // WhenAnyValue emits the current value on subscription; Skip(1) drops it, so telemetry
        // fires only for real viewpoint changes.
        ZoneViewModel.WhenAnyValue(vm => vm.PitchViewPoint)
            .Skip(1)
            .Subscribe(TrackPitchViewChanged)
            .DisposeWith(this);

        // Filter summary
        dataFilterState.CompleteFilter.AsObservable(this)
            .Where(_ => Model?.DataFilter != null)
            .ReportErrorAndRetry()
            .Subscribe(_ =>
            {
                // Runs on every complete-filter change for which a model with a data filter
                // exists, and recomputes both the summary text and the single bat hand.
                FilterCriteria = Model.DataFilter.GetPdfFilterSummary();
                SetBatHand();
            })
            .DisposeWith(this);

        localizationStateProvider.CurrentMeasureVelocityChanged.Listen(this, () =>
            {
                // Without a model or data filter the summary becomes null. MeasureVelocity is a
                // computed property, so it is raised here for the view to re-read the new unit.
                FilterCriteria = Model?.DataFilter?.GetPdfFilterSummary() ?? null;
                this.RaisePropertyChanged(nameof(MeasureVelocity));
            })
            .DisposeWith(this);

        // Legend visibility (stored in the report)
        this.WhenAnyValue(vm => vm.IsLegendVisible)
            .Where(_ => Model?.Report != null)
            .ReportErrorAndRetry()
            .Subscribe(v =>
            {
                // Writes the legend flag into the report so it is restored by OnModelChanged;
                // changes made while no report exists are not stored.
                Model.Report.IsLegendVisible = v;
            })
            .DisposeWith(this);

        // Filter summary visibility (stored in the report)
        this.WhenAnyValue(vm => vm.IsFilterSummaryVisible)
           .Where(_ => Model?.Report != null)
           .ReportErrorAndRetry()
           .Subscribe(v =>
           {
               Model.Report.IsFilterSelectionVisible = v;
           })
           .DisposeWith(this);

        // Enabled only while the visual filter has at least one selection; this path clears the
        // filters with telemetry turned on.
        ClearVisualFilterCommand = ReactiveCommandFactory.Create(
            this.WhenAnyValue(vm => vm.Model.VisualFilter.IsEmpty).Select(value => !value),
            () => ClearVisualFilters(trackTelemetry: true));

        // Does nothing while no model is loaded.
        ToggleBipOutLinesCommand = ReactiveCommand.Create(() =>
        {
            if (Model != null)
            {
                Model.VisualSettings.ShowBipOutLines = !Model.VisualSettings.ShowBipOutLines;
            }
        });
    }
    #endregion

    #region Selection
    /// <summary>
    /// A call to NotifyPitchSelectionChanged made while a selection update is already running
    /// returns at once.
    /// </summary>
    private bool _selectionProcessActive;
    /// <summary>
    /// The pitches and groups selected by the last call, so the next call can deselect them; both
    /// lists are rebuilt on every call.
    /// </summary>
    private readonly List<IAtBatEventEx> _previousSelection = new();
    private readonly List<PitchGroup> _previousSelectionGroups = new();

    public void NotifyPitchSelectionChanged(
        IEnumerable<PitchGroup> oldGroup, IEnumerable<PitchGroup> newGroup,
        IEnumerable<IAtBatEventEx> oldSelected, IEnumerable<IAtBatEventEx> newSelected, bool groupSelection)
    {
        if (_selectionProcessActive) return;
        if (Model == null) return;
        _selectionProcessActive = true;

        // Clear previous IAtBatEventEx selection
        foreach (var prev in _previousSelection)
            prev.IsSelected = false;
        // Every pitch selected by the previous call is deselected first, whatever mode this call
        // uses.
        _previousSelection.Clear();

        // Clear previous group selection that is no longer in the new selection
        foreach (var prevGroup in _previousSelectionGroups.Except(newGroup ?? Array.Empty<PitchGroup>()))
            prevGroup.IsSelected = false;
        // Previous groups that are also in the new set keep their flag. For example, previous {A,
        // B} and new {B, C} clear only A. A null newGroup counts as empty here.
        _previousSelectionGroups.Clear();

        if (groupSelection)
        {
            // In group mode oldGroup and newGroup must be non-null, since Except throws on null
            // input. Old groups that are missing from the new set are deselected without being
            // recorded. Every new group and its pitches are then selected and remembered.
            SelectGroups(oldGroup.Except(newGroup), false);

            SelectGroups(newGroup, true, _previousSelection, _previousSelectionGroups);
        }
        else
        {
            // Deselect old
            // Deselect IAtBatEventEx directly, not group pitches
            if (oldSelected != null)
            {
                // An empty old set with a non-empty new set makes the model supply the old set:
                // every selected pitch not in newSelected. For example, P1 and P2 selected with
                // new {P2} deselects P1.
                if (!oldSelected.Any() && newSelected != null && newSelected.Any())
                    oldSelected = Model.Pitches
                        .Where(p => p.IsSelected && !newSelected.Contains(p));

                foreach (var p in oldSelected)
                    p.IsSelected = false;
            }
            // Select new and remember the selection
            if (newSelected != null)
            {
                foreach (var p in newSelected)
                {
                    p.IsSelected = true;
                    _previousSelection.Add(p);
                }
            }
        }

        // The guard is released before the stats table and the broadcast run, so handlers of the
        // broadcast are not blocked by it.
        _selectionProcessActive = false;
        StatsViewModel.ClearTableFilterForChartInteraction();
        _chartState.PitchesSelectionChanged.Send(this, Model);
    }

    /// <summary>
    /// Clears the stats table filter and syncs search-result counts from the model ahead of each
    /// chart telemetry event, so the counts reported reflect the current selection.
    /// </summary>
    private void PrepareChartTelemetryCounts()
    {
        StatsViewModel.ClearTableFilterForChartInteraction();
        MultiEntityTelemetryHelper.SyncSearchResultCounts(Model);
    }

    /// <summary>
    /// Area and zone selections on the same chart share one activity name; they differ only by the
    /// filterAction passed to the helper.
    /// </summary>
    public void TrackPitchChartAreaSelected(bool hadPriorSelection = false)
        => TrackChartAreaSelection("visualFilters.pitchChartAreaSelected", "User selected pitches on pitch chart", hadPriorSelection);

    public void TrackSprayChartAreaSelected(bool hadPriorSelection = false)
        => TrackChartAreaSelection("visualFilters.sprayChartAreaSelected", "User selected pitches on stadium chart", hadPriorSelection);

    public void TrackPitchChartAreaCleared()
        => TrackChartAreaClear("visualFilters.pitchChartAreaSelected", "User cleared pitch chart selection");

    public void TrackSprayChartAreaCleared()
        => TrackChartAreaClear("visualFilters.sprayChartAreaSelected", "User cleared stadium chart selection");

    public void TrackPitchChartZoneSelection(int oldSelectedZoneCount, int newSelectedZoneCount, bool hadPriorSelection = false)
        => TrackChartZoneSelection("visualFilters.pitchChartAreaSelected", "User selected zones on pitch chart",
            oldSelectedZoneCount, newSelectedZoneCount, hadPriorSelection);

    public void TrackSprayChartZoneSelection(int oldSelectedZoneCount, int newSelectedZoneCount, bool hadPriorSelection = false)
        => TrackChartZoneSelection("visualFilters.sprayChartAreaSelected", "User selected zones on stadium chart",
            oldSelectedZoneCount, newSelectedZoneCount, hadPriorSelection);

    /// <summary>
    /// Depending on the counts and the prior-selection flag, this reports either as a clear or as a
    /// selection. The selection action comes from the old and new zone counts.
    /// </summary>
    private void TrackChartZoneSelection(string activityName, string description, int oldSelectedZoneCount, int newSelectedZoneCount, bool hadPriorSelection)
    {
        if (Model?.DataFilter == null)
            return;

        if (newSelectedZoneCount == 0 && oldSelectedZoneCount > 0 | hadPriorSelection)
        {
            TrackChartAreaClear(activityName, description);
            return;
        }

        PrepareChartTelemetryCounts();
        MultiEntityTelemetryHelper.TrackTabAction(Model.DataFilter.Mode, activityName, description,
            filterAction: MultiEntityTelemetryHelper.ResolveChartZoneSelectionAction(oldSelectedZoneCount, newSelectedZoneCount));
    }

    /// <summary>
    /// Reports the same activity name as the matching selection, with the fixed action "clear";
    /// nothing is sent without a data filter.
    /// </summary>
    private void TrackChartAreaClear(string activityName, string description)
    {
        if (Model?.DataFilter == null)
            return;

        PrepareChartTelemetryCounts();
        MultiEntityTelemetryHelper.TrackTabAction(Model.DataFilter.Mode, activityName, description, filterAction: "clear");
    }

    /// <summary>
    /// The helper picks the action from whether a selection already existed before this one.
    /// </summary>
    private void TrackChartAreaSelection(string activityName, string description, bool hadPriorSelection)
    {
        if (Model?.DataFilter == null)
            return;

        PrepareChartTelemetryCounts();
        MultiEntityTelemetryHelper.TrackTabAction(Model.DataFilter.Mode, activityName, description,
            filterAction: MultiEntityTelemetryHelper.ResolveChartAreaSelectionAction(hadPriorSelection));
    }
    #endregion

    #region On props changed

    /// <summary>
    /// Expects a non-null model with a data filter. The base runs first; then the three charts
    /// refresh, followed by pitch types, summary text and bat hand.
    /// </summary>
    protected override void OnDataFilterApplied()
    {
        base.OnDataFilterApplied();
        ZoneViewModel.FilterApplied();
        SprayViewModel.FilterApplied();
        InfieldSprayViewModel.FilterApplied();
        UpdatePitchTypes();
        FilterCriteria = Model.DataFilter.GetPdfFilterSummary();
        SetBatHand();
    }

    /// <summary>
    /// The summary text comes from the data filter, so it is not recomputed when only the visual
    /// filter changes.
    /// </summary>
    protected override void OnVisualFilterApplied()
    {
        base.OnVisualFilterApplied();
        ZoneViewModel.FilterApplied();
        SprayViewModel.FilterApplied();
        InfieldSprayViewModel.FilterApplied();
        UpdatePitchTypes();
        SetBatHand();
    }


    /// <summary>
    /// The charts reprocess the new data before the visual filter facets are reset. The reset goes
    /// without telemetry because the user did not request it.
    /// </summary>
    protected override void OnFilterDataLoaded()
    {
        base.OnFilterDataLoaded();
        ZoneViewModel.ProcessData();
        InfieldSprayViewModel.ProcessData();
        SprayViewModel.ProcessData();

        // Reset visual filter facets so the UI doesn't show stale selections
        ClearVisualFilters();

        // Hide the filter panel after apply
        IsFilterVisible = false;
    }

    /// <summary>
    /// Follows the charts currently shown: with both charts visible, either legend counts. A
    /// missing model or an unrecognised chart type gives false.
    /// </summary>
    protected override bool GetIsLegendVisible()
    {
        if (Model == null) return false;
        return Model.VisualSettings.ChartType switch
        {
            ZoneSprayChartType.PitchOnly => ZoneViewModel.IsLegendVisible,
            ZoneSprayChartType.SprayOnly => SprayViewModel.IsLegendVisible,
            ZoneSprayChartType.EqualPitchSpray => ZoneViewModel.IsLegendVisible || SprayViewModel.IsLegendVisible,
            ZoneSprayChartType.EqualSprayInfieldSpray => ZoneViewModel.IsLegendVisible,
            _ => false
        };
    }

    /// <summary>
    /// All three charts get the value whatever the chart type, so switching the type keeps the
    /// legends consistent. The computed property is raised by name.
    /// </summary>
    protected override void SetIsLegendVisible(bool value)
    {
        ZoneViewModel.IsLegendVisible = value;
        SprayViewModel.IsLegendVisible = value;
        InfieldSprayViewModel.IsLegendVisible = value;
        this.RaisePropertyChanged(nameof(IsLegendVisible));
    }

    /// <summary>
    /// The child view models receive the new model before the base hook runs; a null model stops
    /// here once they have been cleared.
    /// </summary>
    protected override void OnModelChanged()
    {
        ZoneViewModel.Model = Model;
        SprayViewModel.Model = Model;
        InfieldSprayViewModel.Model = Model;
        StatsViewModel.Model = Model;
        base.OnModelChanged();

        if (Model == null) return;
        SelectedChartType = Model.VisualSettings.ChartType;
        this.RaisePropertyChanged(nameof(SelectedChartType));
        UpdatePitchTypes();
        FilterCriteria = Model.DataFilter.GetPdfFilterSummary();
        this.RaisePropertyChanged(nameof(FilterCriteria));
        // Restores the visibility flags saved in the report. The report-writing subscriptions fire
        // again, but they only write back the same values.
        SetIsLegendVisible(Model.Report.IsLegendVisible);
        IsFilterSummaryVisible = Model.Report.IsFilterSelectionVisible;


        // A new subscription is added on every non-null model change and is disposed with that
        // model. The throttle groups rapid SelectedStats changes before the click state is recorded.
        StatsViewModel.WhenAnyValue(vm => vm.SelectedStats)
            .ThrottleOnUIMiddle()
            .Where(_ => Model != null)
            .ReportErrorAndRetry()
            .Subscribe(selectedStats =>
            {
                // The effective result is "stats selected and no image click". For example, a
                // selected row while IsClickOnImage is true leaves IsClickRow false.
                ClickRowStateStruct.IsClickRow = selectedStats != null;
                if (ClickRowStateStruct.IsClickRow && ClickOnImageStateStruct.IsClickOnImage)
                    ClickRowStateStruct.IsClickRow = !ClickOnImageStateStruct.IsClickOnImage;
                var table = "";
                var row = "";
                if (selectedStats != null)
                {
                    // The table name is the first stat's logging Item1. Rows join every stat's
                    // Item2 with ", ", so two stats "A" and "B" give "A, B". Both stay empty when
                    // nothing is selected.
                    table = selectedStats.FirstOrDefault()?.ToLoggingString()?.Item1 ?? "";
                    row = string.Join(", ", selectedStats.Select(stat => stat.ToLoggingString()?.Item2 ?? ""));
                }
                ClickRowStateStruct.Table = table;
                ClickRowStateStruct.Row = row;
            })
            .DisposeWithModel(this);
        // Reached only with a non-null model, because of the early return above.
        SetBatHand();
    }
    #endregion

    #region Private Methods
    /// <summary>
    /// Keeps only the distinct pitch types of visible, enabled pitches, ordered by a sort index
    /// that depends on the baseball setting; a non-null model is required.
    /// </summary>
    private void UpdatePitchTypes()
    {
        PitchTypes = Model.Pitches.Where(p=> p.IsVisible && !p.IsDisabled)
            .Select(p => p.AtBatEvent.PitchType)
            .Distinct()
            .OrderBy(pt => pt.GetTypeSortIndex(ConfigurationProvider.IsBaseball))
            .ToArray();
        this.RaisePropertyChanged(nameof(PitchTypes));
    }


    /// <summary>
    /// Sets the flag on each group and all of its pitches. The lists are filled only when they are
    /// passed, so deselection leaves the remembered selection untouched.
    /// </summary>
    private static void SelectGroups(IEnumerable<PitchGroup> groups, bool value, List<IAtBatEventEx> selection = null, List<PitchGroup> groupSelection = null)
    {
        foreach (var group in groups)
        {
            group.IsSelected = value;
            groupSelection?.Add(group);
            foreach (var pitch in group.Pitches)
            {
                pitch.IsSelected = value;
                selection?.Add(pitch);
            }
        }
    }


    /// <summary>
    /// Every facet in every group is deselected. Telemetry is sent only when requested and the
    /// filter mode is multi-entity, while the log entry is always written.
    /// </summary>
    private void ClearVisualFilters(bool trackTelemetry = false)
    {
        foreach (var group in Model.VisualFilter.FacetGroups)
            foreach (var facet in group.AllFacets)
                facet.IsSelected = false;

        // Telemetry is opt-in
        if (trackTelemetry
            && MultiEntityTelemetryHelper.IsMultiEntityMode(Model.DataFilter.Mode))
        {
            MultiEntityTelemetryHelper.TrackTabAction(Model.DataFilter.Mode,
                "visualFilters.cleared", "User cleared visual filters", filterAction: "clear");
        }
        this.LogInformation(LogAreaBaseballClient.VisualFilter, "Visual Filter {@ResetType} action performed",
            "ResetVisualFilterAll");
    }



    /// <summary>
    /// Known bat hands of visible pitches are collected without duplicates. Left, Left and Unknown
    /// give Left. Left and Right give Unknown. No known hand gives the enum's default value, and a
    /// single Both becomes Unknown through the setter.
    /// </summary>
    private void SetBatHand()
    {
        if (Model == null)
        {
            BatHand = Hand.Unknown;
            return;
        }
        var hands = Model.Pitches.Where(w => w.IsVisible).Select(p => p.AtBatEvent.BatHand).Distinct()
            .Where(p => p != Hand.Unknown);
        BatHand = hands.Count() > 1 ? Hand.Unknown : hands.FirstOrDefault();
    }

    /// <summary>
    /// Reports only in multi-entity mode. The Pitcher viewpoint maps to "pitcher" and any other to
    /// "catcher", matching the catcher command that sets the Batter viewpoint.
    /// </summary>
    private void TrackPitchViewChanged(PitchViewPoint viewPoint)
    {
        if (Model?.DataFilter == null || !MultiEntityTelemetryHelper.IsMultiEntityMode(Model.DataFilter.Mode))
            return;

        var viewName = viewPoint == PitchViewPoint.Pitcher ? "pitcher" : "catcher";
        MultiEntityTelemetryHelper.TrackTabAction(Model.DataFilter.Mode, "pitchViewChanged",
            "User changed pitch chart view", actionContext: viewName);
    }

    #endregion
}
