/*
 * Records product-usage telemetry for two client features, tagged PCLA and MGSC. Each event
 * becomes one counter increment plus a short-lived activity carrying the same tags. Most public
 * Track methods are Meter extensions that look up a named counter through the shared
 * OpenTelemetryClient instance. They build key/value tags from filters or heat-map settings and
 * pass both to the private Add helper. Three MGSC events take another path: their Track methods
 * only push into static Rx subjects, and pipelines built by InitializeSubscriptions debounce, gate
 * or batch them before recording on the task-pool scheduler. The static constructor builds those
 * pipelines, so they exist before any Track call.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.Metrics;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using ReactiveUI;
using TelvaRia.Model.DataFilters;
using TelvaRia.Model.HeatMap;
using TelvaRia.Model.HeatMap.Contracts;
using Pelberia.Client.Telemetry;
using Pelberia.Common;
using Pelberia.Controls.HeatMap.Contracts;
using Pelberia.Controls.HeatMap.Specialized.MultiGame.Model;
using Pelberia.Filtering;

namespace TelvaRia.Core.Telemetry;

/// <summary>
/// Holds only static state, so every Meter receiver shares the same subjects, pipelines and counter
/// lookups.
/// </summary>
public static class MeterExtensions
{
    /// <summary>
    /// Unit string passed to every counter created below.
    /// </summary>
    private const string CountUnit = "{count}";

    /// <summary>
    /// Event sources for the MGSC pipelines: Track methods call OnNext on these, and the
    /// subscriptions built in InitializeSubscriptions consume them. Being static, they outlive any
    /// single set of subscriptions.
    /// </summary>
    private static readonly Subject<HeatMapSettings> _heatMapSettingsChanged = new();
    private static readonly Subject<HeatMapSettings> _heatMapInitialized = new();
    private static readonly Subject<ZoomChangedParams> _zoomChanged = new();

    /// <summary>
    /// Handles to the current pipelines, kept so InitializeSubscriptions can dispose them before
    /// building replacements; null until the first build.
    /// </summary>
    private static IDisposable? _heatMapInitializedSubscription;
    private static IDisposable? _heatMapSettingsChangedSubscription;
    private static IDisposable? _zoomChangedSubscription;

    #region Counters

    /// <summary>
    /// Each getter asks the client for an instrument by a fixed name, supplying a factory that
    /// creates a long counter on the client's Meter. The factory returns null when that Meter is
    /// null, and the as-cast gives null for anything that is not a Counter&lt;long&gt;, so callers
    /// can receive null.
    /// </summary>
    private static Counter<long>? GetPclaUiInitializedCounter(IOpenTelemetryClient client)
        => client.GetOrCreateInstrument("basketball-client.pcla.ui_initialized",
            name => client.Meter?.CreateCounter<long>(name, CountUnit, "Number of timesUI was initialzied")) as Counter<long>;

    private static Counter<long>? GetPclaFilterAppliedCounter(IOpenTelemetryClient client)
        => client.GetOrCreateInstrument("basketball-client.pcla.filter_applied",
            name => client.Meter?.CreateCounter<long>(name, CountUnit, "Number of times filters were applied")) as Counter<long>;

    private static Counter<long>? GetLinkClickedCounter(IOpenTelemetryClient client)
        => client.GetOrCreateInstrument("basketball-client.pcla.link_clicked",
            name => client.Meter?.CreateCounter<long>(name, CountUnit, "Number of times video or rank link was clicked")) as Counter<long>;

    /// <summary>
    /// Shared by TrackPclaRowAdded and TrackPclaRowCloned; only the "cloned" tag tells their
    /// increments apart.
    /// </summary>
    private static Counter<long>? GetPclaRowAddedCounter(IOpenTelemetryClient client)
        => client.GetOrCreateInstrument("basketball-client.pcla.row_added",
            name => client.Meter?.CreateCounter<long>(name, CountUnit, "Number of times a row was added to PCLA")) as Counter<long>;

    private static Counter<long>? GetPclaLoadSavedReportCounter(IOpenTelemetryClient client)
        => client.GetOrCreateInstrument("basketball-client.pcla.load_saved_report",
            name => client.Meter?.CreateCounter<long>(name, CountUnit, "Number of times a saved report was loaded")) as Counter<long>;

    private static Counter<long>? GetPclaComparisonAppliedCounter(IOpenTelemetryClient client)
        => client.GetOrCreateInstrument("basketball-client.pcla.comparison_applied",
            name => client.Meter?.CreateCounter<long>(name, CountUnit, "Number of times a comparison was applied")) as Counter<long>;

    private static Counter<long>? GetPclaComparisonSettingsChangedCounter(IOpenTelemetryClient client)
        => client.GetOrCreateInstrument("basketball-client.pcla.comparison_settings_changed",
            name => client.Meter?.CreateCounter<long>(name, CountUnit, "Number of times comparison settings were changed")) as Counter<long>;

    private static Counter<long>? GetPclaTeamSiteLinkClickedCounter(IOpenTelemetryClient client)
        => client.GetOrCreateInstrument("basketball-client.pcla.team_site_link_clicked",
            name => client.Meter?.CreateCounter<long>(name, CountUnit, "Number of times the team site link was clicked from PCLA")) as Counter<long>;

    private static Counter<long>? GetMgscFilterAppliedCounter(IOpenTelemetryClient client)
        => client.GetOrCreateInstrument("basketball-client.mgsc.filter_applied",
            name => client.Meter?.CreateCounter<long>(name, CountUnit, "Number of times filters were applied")) as Counter<long>;

    private static Counter<long>? GetMgscTeamSiteLinkClickedCounter(IOpenTelemetryClient client)
        => client.GetOrCreateInstrument("basketball-client.mgsc.team_site_link_clicked",
            name => client.Meter?.CreateCounter<long>(name, CountUnit, "Number of times the team site MGSC link was clicked")) as Counter<long>;

    private static Counter<long>? GetMgscUiSettingsChangedCounter(IOpenTelemetryClient client)
        => client.GetOrCreateInstrument("basketball-client.mgsc.ui_settings_changed",
            name => client.Meter?.CreateCounter<long>(name, CountUnit, "Number of times UI settings were changed")) as Counter<long>;

    private static Counter<long>? GetMgscUiInitializedCounter(IOpenTelemetryClient client)
        => client.GetOrCreateInstrument("basketball-client.mgsc.ui_initialized",
            name => client.Meter?.CreateCounter<long>(name, CountUnit, "Number of times UI was loaded")) as Counter<long>;

    private static Counter<long>? GetMgscZoomChangedCounter(IOpenTelemetryClient client)
        => client.GetOrCreateInstrument("basketball-client.mgsc.zoom_changed",
            name => client.Meter?.CreateCounter<long>(name, CountUnit, "Number of times zoom was changed")) as Counter<long>;
    
    #endregion

    /// <summary>
    /// Runs before the first member access, wiring the pipelines with the default schedulers so
    /// subject-based Track calls have a consumer even if InitializeSubscriptions is never called
    /// explicitly.
    /// </summary>
    static MeterExtensions() => InitializeSubscriptions();

    /// <summary>
    /// Rebuilds all three pipelines. Schedulers can be injected, for example a test scheduler to
    /// drive the time-based operators. Nulls fall back to the Rx default scheduler for timing and
    /// ReactiveUI's task-pool scheduler for delivery. Calling it again replaces the old pipelines,
    /// and values still pending in their buffers or throttles are discarded with the disposal.
    /// </summary>
    public static void InitializeSubscriptions(
        IScheduler? defaultScheduler = null,
        IScheduler? taskPoolScheduler = null)
    {
        defaultScheduler ??= DefaultScheduler.Instance;
        taskPoolScheduler ??= RxApp.TaskpoolScheduler;

        // Disposing before reassigning keeps each static subject feeding only one pipeline;
        // otherwise every event would be counted once per past initialization.
        _heatMapInitializedSubscription?.Dispose();
        _heatMapSettingsChangedSubscription?.Dispose();
        _zoomChangedSubscription?.Dispose();

        _heatMapInitializedSubscription = CreateHeatMapInitializedSubscription(taskPoolScheduler);
        _heatMapSettingsChangedSubscription = CreateHeatMapSettingsChangedSubscription(defaultScheduler, taskPoolScheduler);
        _zoomChangedSubscription = CreateZoomChangedSubscription(defaultScheduler, taskPoolScheduler);
    }

    /// <summary>
    /// Counts every initialization event, one increment per OnNext, tagged with the settings that
    /// came with it.
    /// </summary>
    private static IDisposable CreateHeatMapInitializedSubscription(IScheduler taskPoolScheduler)
        => _heatMapInitialized
            .ObserveOn(taskPoolScheduler)
            .Subscribe(settings =>
            {
                // The Meter is read at delivery time, not when the event was pushed, so events
                // delivered while the client has no Meter are dropped without error.
                var meter = OpenTelemetryClient.Instance.Meter;
                if (meter is null)
                    return;

                meter.Add(
                    GetMgscUiInitializedCounter(OpenTelemetryClient.Instance)!,
                    HeatMapSettingsToTelemetryTags(settings)
                );
            });

    /// <summary>
    /// Settings changes count only after an initialization. Each initialized event starts a new
    /// inner stream over the change subject, and Switch drops the previous one. Inside it, Skip
    /// ignores changes in the first two seconds and Throttle emits only the last change after five
    /// quiet seconds. Example: init at 0 s, changes at 1 s, 3 s and 4 s; the 1 s change is skipped,
    /// and one increment with the 4 s settings is recorded at 9 s. Before any initialization, no
    /// change is counted.
    /// </summary>
    private static IDisposable CreateHeatMapSettingsChangedSubscription(
        IScheduler defaultScheduler, 
        IScheduler taskPoolScheduler)
        => _heatMapInitialized
            .Select(_ => _heatMapSettingsChanged
                .Skip(TimeSpan.FromSeconds(2), defaultScheduler)
                .Throttle(TimeSpan.FromSeconds(5), defaultScheduler))
            .Switch()
            .ObserveOn(taskPoolScheduler)
            .Subscribe(settings =>
            {
                var meter = OpenTelemetryClient.Instance.Meter;
                if (meter is null)
                    return;

                meter.Add(
                    GetMgscUiSettingsChangedCounter(OpenTelemetryClient.Instance)!,
                    HeatMapSettingsToTelemetryTags(settings)
                );
            });
    
    /// <summary>
    /// Zoom events are batched into five-second windows on the default scheduler. Empty windows are
    /// filtered out, so each window holding at least one event produces exactly one increment whose
    /// tags summarize the whole batch.
    /// </summary>
    private static IDisposable CreateZoomChangedSubscription(
        IScheduler defaultScheduler, 
        IScheduler taskPoolScheduler) 
        => _zoomChanged
            .Buffer(TimeSpan.FromSeconds(5), defaultScheduler)
            .Where(x => x.Any())
            .ObserveOn(taskPoolScheduler)
            .Subscribe(zoomChangedParamsList =>
            {
                // Checked per batch at delivery time; a batch delivered while the Meter is null is
                // lost.
                var meter = OpenTelemetryClient.Instance.Meter;
                if (meter is null)
                    return;

                meter.Add(
                    GetMgscZoomChangedCounter(OpenTelemetryClient.Instance)!,
                    ZoomChangedParamsToTelemetryTags(zoomChangedParamsList)
                );
            });

    #region Track Methods
    
    /// <summary>
    /// Tags are the PCLA filter slots followed by the report-set key and the comparison flag. The
    /// (object) cast gives the array a (string, object) element type so it can be concatenated with
    /// the filter tags.
    /// </summary>
    public static void TrackPclaFilterApplied(
        this Meter meter,
        IReadOnlyCollection<IDataFilter> filters, 
        string selectedReportsSet, 
        bool comparisonMode = false)
    {
        meter.Add(
            GetPclaFilterAppliedCounter(OpenTelemetryClient.Instance)!,
            PclaFiltersToTelemetryTags(filters).Concat(new []
            {
                ("selectedreportsset", (object)selectedReportsSet),
                ("comparison", comparisonMode)
            })
        );
    }

    /// <summary>
    /// Records the PCLA filter state present when the UI is initialized, using the same slot list
    /// as filter application.
    /// </summary>
    public static void TrackPclaUiInitialized(
        this Meter meter,
        IReadOnlyCollection<IDataFilter> filters)
    {
        meter.Add(
            GetPclaUiInitializedCounter(OpenTelemetryClient.Instance)!,
            PclaFiltersToTelemetryTags(filters)
        );
    }

    /// <summary>
    /// The enum value itself becomes the tag value.
    /// </summary>
    public static void TrackLinkClicked(
        this Meter meter,
        LinkClickedType linkClickedType)
    {
        meter.Add(
            GetLinkClickedCounter(OpenTelemetryClient.Instance)!,
            [("type", linkClickedType)]
        );
    }

    public static void TrackPclaRowAdded(this Meter meter)
    {
        meter.Add(
            GetPclaRowAddedCounter(OpenTelemetryClient.Instance)!,
            [("cloned", false)]
        );
    }

    public static void TrackPclaRowCloned(this Meter meter)
    {
        meter.Add(
            GetPclaRowAddedCounter(OpenTelemetryClient.Instance)!,
            [("cloned", true)]
        );
    }

    /// <summary>
    /// No tags: only the count is recorded.
    /// </summary>
    public static void TrackPclaLoadSavedReport(this Meter meter)
    {
        meter.Add(
            GetPclaLoadSavedReportCounter(OpenTelemetryClient.Instance)!,
            []
        );
    }

    /// <summary>
    /// Game counts go in as integer tag values, so each distinct combination of selected and total
    /// counts forms its own attribute set on the counter.
    /// </summary>
    public static void TrackPclaComparisonApplied(
        this Meter meter, 
        int selectedGamesCount, 
        int totalGamesCount, 
        bool showColors, 
        bool showComparisonRow)
    {
        meter.Add(
            GetPclaComparisonAppliedCounter(OpenTelemetryClient.Instance)!,
            [
                ("selectedgamescount", selectedGamesCount),
                ("totalgamescount", totalGamesCount),
                ("showcolors", showColors),
                ("showcomparisonrow", showComparisonRow)
            ]
        );
    }

    public static void TrackPclaComparisonSettingsChanged(
        this Meter meter,
        bool showColors,
        bool showComparisonRow)
    {
        meter.Add(
            GetPclaComparisonSettingsChangedCounter(OpenTelemetryClient.Instance)!,
            [
                ("showcolors", showColors),
                ("showcomparisonrow", showComparisonRow)
            ]
        );
    }

    /// <summary>
    /// MGSC filter tags are followed by the full heat-map settings tags, so one increment records
    /// both the filters and the view they were applied in.
    /// </summary>
    public static void TrackMgscFilterApplied(
        this Meter meter,
        IReadOnlyCollection<IDataFilter> filters,
        HeatMapSettings heatMapSettings)
    {
        meter.Add(
            GetMgscFilterAppliedCounter(OpenTelemetryClient.Instance)!,
            MgscFiltersToTelemetryTags(filters)
                .Concat(HeatMapSettingsToTelemetryTags(heatMapSettings))
        );
    }

    public static void TrackMgscTeamSiteLinkClicked(
        this Meter meter)
    {
        meter.Add(
            GetMgscTeamSiteLinkClickedCounter(OpenTelemetryClient.Instance)!,
            []
        );
    }

    public static void TrackPclaTeamSiteLinkClicked(
        this Meter meter, string reportSetKey)
    {
        meter.Add(
            GetPclaTeamSiteLinkClickedCounter(OpenTelemetryClient.Instance)!,
            [
                ("report_set", reportSetKey)
            ]
        );
    }

    /// <summary>
    /// Nothing is recorded here directly; the settings reach the counter only if the gated and
    /// throttled pipeline built in InitializeSubscriptions lets them through.
    /// </summary>
    public static void TrackMgscUiSettingsChanged(
        this Meter meter,
        HeatMapSettings heatMapSettings)
    {
        _heatMapSettingsChanged.OnNext(heatMapSettings);
    }

    /// <summary>
    /// Pushing here records an initialization through its own pipeline and also restarts the
    /// settings-change pipeline, opening a new two-second skip window.
    /// </summary>
    public static void TrackMgscUiInitialized(
        this Meter meter,
        HeatMapSettings heatMapSettings)
    {
        _heatMapInitialized.OnNext(heatMapSettings);
    }

    /// <summary>
    /// Queued into the current five-second batch; nothing is recorded until that batch closes.
    /// </summary>
    public static void TrackZoomChanged(
        this Meter meter,
        ZoomChangedParams zoomChangedParams)
    {
        _zoomChanged.OnNext(zoomChangedParams);
    }
    
    #endregion

    /// <summary>
    /// Central recording step: one increment with the tags, then an activity named after the
    /// counter carrying the same tags. The Meter receiver is only null-checked; the counter comes
    /// from the caller.
    /// </summary>
    private static void Add(
        this Meter meter,
        Counter<long> counter,
        IEnumerable<(string Key, object? Value)> properties)
    {
        // Callers pass counters with the null-forgiving operator, so a getter that returned null
        // reaches this check and the event is dropped without error.
        if (meter is null
            || counter is null)
            return;

        // Materialized once for the counter; properties is enumerated a second time below, so lazy
        // tag iterators run twice per call.
        var tags = properties
            .Select(x => new KeyValuePair<string, object?>(x.Key, x.Value))
            .ToArray();
        
        counter.Add(1, tags);

        // The using declaration ends the activity when the method returns, so it spans only the
        // tagging below. The null-conditional calls cover the case where no activity is created.
        using var activity = OpenTelemetryClient.Instance.StartActivity(counter.Name);
        
        foreach (var (key, value) in properties)
        {
            activity?.SetTag(key, value);
        }
        
        activity?.SetStatus(ActivityStatusCode.Ok);
    }

    /// <summary>
    /// Emits tags in a fixed order, but which keys appear depends on ShowType, so the tag set
    /// varies between increments.
    /// </summary>
    private static IEnumerable<(string, object?)> HeatMapSettingsToTelemetryTags(
        HeatMapSettings settings)
    {
        yield return ("ui.view", settings.ShowType);
        
        // Attempt, number and shape options are reported for every view except HeatMap, and for
        // Zones only when ZoneItemsState is not None. Example: Zones with ZoneItemsState None
        // yields none of the three; Zones with ZoneItemsState Zones yields all three.
        if (settings.ShowType is not MultiGameShowType.HeatMap
            && (settings.ShowType is not MultiGameShowType.Zones || settings.ZoneItemsState is not HeatMapZoneItemsState.None))
        {
            yield return ("ui.attemptsoption", settings.AttemptsOptionKey);
            yield return ("ui.displaynumbers", settings.DisplayNumbers);
            yield return ("ui.shape", settings.ShapeType);
        }

        if (settings.ShowType is MultiGameShowType.Zones)
        {
            yield return ("ui.displaypercentages", settings.DisplayPercentages);
            // Maps the zone layout to a string label; any other HeatMapShowType gives an empty
            // string rather than omitting the tag.
            yield return ("ui.zonesdefinitions", settings.HeatMapShowType switch
            {
                HeatMapShowType.ElevenZones => "11",
                HeatMapShowType.SixteenZones => "16",
                HeatMapShowType.FortyZones => "40",
                _ => ""
            });
            // fgmfga and displayleagueaverage each accept two template types, and
            // FieldGoalsAttempted is in both, so that template reports both as On. FieldGoals
            // turns on only the first, and Players only the second.
            yield return ("ui.fgmfga", 
                settings.ZoneTemplateType is ZoneTemplateType.FieldGoals or ZoneTemplateType.FieldGoalsAttempted 
                    ? "On" 
                    : "Off" );
            yield return ("ui.zonesheatmap", settings.ZoneItemsState == HeatMapZoneItemsState.Zones ? "On" : "Off");
            yield return ("ui.displayleagueaverage", 
                settings.ZoneTemplateType is ZoneTemplateType.Players or ZoneTemplateType.FieldGoalsAttempted
                    ? "On" 
                    : "Off");
        }
        
        // Emitted for every view, after the view-specific tags.
        yield return ("ui.efficiencycolorscheme", settings.BrushSetKey);
    }
    
    /// <summary>
    /// Yields one tag per MGSC filter slot in a fixed order, whether or not that filter is present,
    /// so every increment carries the same keys. Absent filters show as "None" or an empty array.
    /// Being an iterator, it reads filters only when Add enumerates it.
    /// </summary>
    private static IEnumerable<(string, object?)> MgscFiltersToTelemetryTags(
        IReadOnlyCollection<IDataFilter> filters)
    {
        // Grouping by name first means filters sharing a name cannot collide in ToDictionary; each
        // lookup later takes the first filter of the wanted type from that group.
        var groupedFilters = filters
            .GroupBy(f => f.Name)
            .ToDictionary(g => g.Key);
        
        // Returns the first matching filter's ShortSummary, or "None" when the name is absent, no
        // filter of that type is in the group, or the summary is null.
        string? GetDropdownSlicers<TFilter>(string name) where TFilter : class, IDataFilter 
            => groupedFilters.GetValueOrDefault(name)
                ?.OfType<TFilter>()
                .FirstOrDefault()
                ?.ShortSummary ?? "None";
        
        // Returns the first filter of the given type under the name, or null. Null-conditional
        // access and GetSelectedOptionsArray downstream turn that null into empty values.
        TFilter? GetFilter<TFilter>(string name) where TFilter : class, IDataFilter 
            => groupedFilters.GetValueOrDefault(name)
                ?.OfType<TFilter>()
                .FirstOrDefault();

        yield return ("filter.players", GetDropdownSlicers<Model.DataFilters.Players.PlayersFilter>("Players"));
        
        // Fetched once and reused for the combined tag and its three sub-filter tags.
        var playTypeDriveDirectionFilter = GetFilter<Model.DataFilters.PlayTypesDriveDirections.PlayTypesDriveDirectionsFilter>("Play Type / Drive Direction");
        
        // The whole filter's selected facets come first, then those of each sub-filter, each as
        // its own tag.
        yield return ("filter.playtypedrivedirection", GetSelectedOptionsArray(playTypeDriveDirectionFilter));
        yield return ("filter.playtypedrivedirection.playtypes", GetSelectedOptionsArray(playTypeDriveDirectionFilter?.PlayTypesFilter));
        yield return ("filter.playtypedrivedirection.drivedirections", GetSelectedOptionsArray(playTypeDriveDirectionFilter?.DriveDirectionsFilter));
        yield return ("filter.playtypedrivedirection.postupdrives", GetSelectedOptionsArray(playTypeDriveDirectionFilter?.PostUpsFilter));
        
        var derivedFromAfterPassPlayTypes = GetFilter<Model.DataFilters.DerivedFromAfterPass.DerivedFromAfterPassFilter>("Derived From / After Pass Play Types");
        
        yield return ("filter.derivedfromafterpassplaytypes", derivedFromAfterPassPlayTypes?.ShortSummary);
        yield return ("filter.derivedfromafterpassplaytypes.derivedfrom", GetSelectedOptionsArray(derivedFromAfterPassPlayTypes?.DerivedFromFilter));
        yield return ("filter.derivedfromafterpassplaytypes.afterpass", GetSelectedOptionsArray(derivedFromAfterPassPlayTypes?.AfterPassFilter));
        yield return ("filter.possessionresults", GetSelectedOptionsArray(GetFilter<Model.DataFilters.ShotResults.ShotResultsFilter>("Possession Results")));
        yield return ("filter.shotdistances.shotdistances", GetSelectedOptionsArray(GetFilter<Model.DataFilters.ShotDistances.ShotDistancesFilter>("Shot Distances")?.BespokeShotDistancesFilter));
        // Shot Distances is reported twice: the selected bespoke distances as names, and the range
        // sub-filter's Summary text, which falls back to "None" when any link in the chain is
        // missing.
        yield return ("filter.shotdistances.sliders", GetFilter<Model.DataFilters.ShotDistances.ShotDistancesFilter>("Shot Distances")?.RangeShotDistancesFilter?.Summary ?? "None");
        yield return ("filter.shottypes", GetSelectedOptionsArray(GetFilter<Model.DataFilters.ShotTypes.ShotTypesFilter>("Shot Types")));
        yield return ("filter.games", GetDropdownSlicers<Model.DataFilters.Games.GamesFilter>("Game"));
        yield return ("filter.opponents", GetDropdownSlicers<Model.DataFilters.Opponents.OpponentsFilter>("Opponents"));
        yield return ("filter.primarydefender", GetDropdownSlicers<Model.DataFilters.PrimaryDefenders.PrimaryDefendersFilter>("Primary Defender"));
        
        // Like Play Type / Drive Direction, this filter is fetched once; its summary and two
        // sub-filters each get a tag.
        var defenseHalfCourtFilter = GetFilter<Model.DataFilters.DefenseHalfCourt.DefenseHalfCourtFilter>("Defense - Half Court");
        
        yield return ("filter.defensehalfcourt", defenseHalfCourtFilter?.ShortSummary ?? "None");
        
        var defenseFilter = defenseHalfCourtFilter?.DefenseFilter;
        var doubleTrapFilter = defenseHalfCourtFilter?.DoubleTrapFilter;
        
        yield return ("filter.defensehalfcourt.defense", GetSelectedOptionsArray(defenseFilter));
        yield return ("filter.defensehalfcourt.doubletrap", GetSelectedOptionsArray(doubleTrapFilter));

        yield return ("filter.outofbounds", GetSelectedOptionsArray(GetFilter<Model.DataFilters.OutOfBounds.OutOfBoundsTypesFilter>("Out Of Bounds")));
        yield return ("filter.assistedby", GetDropdownSlicers<Model.DataFilters.AssistedBy.AssistedByFilter>("Assisted By"));
        yield return ("filter.periodtime", GetDropdownSlicers<Model.DataFilters.PeriodTime.PeriodTimeFilter>("Period / Time"));
        yield return ("filter.spread", GetDropdownSlicers<Model.DataFilters.Spread.SpreadFilter>("Spread"));
    }
    
    /// <summary>
    /// Collapses a batch into two flags, each true if any event in the batch had it set. Example:
    /// three events where only the second changed the level and none changed the offset give
    /// levelchanged true and offsetchanged false. An empty list gives false for both, though the
    /// zoom pipeline never passes one.
    /// </summary>
    public static IEnumerable<(string, object?)> ZoomChangedParamsToTelemetryTags(
        IList<ZoomChangedParams> zoomChangedParamsList)
    {
        yield return ("zoom.levelchanged", zoomChangedParamsList.Any(x => x.ZoomLevelChanged));
        yield return ("zoom.offsetchanged", zoomChangedParamsList.Any(x => x.OffsetChanged));
    }
    
     /// <summary>
     /// Follows the MGSC tag builder but with the PCLA slot list: it adds possession, offensive and
     /// defensive lineup, ball handler and tagged-by slots, and has no assisted-by slot. Order and
     /// the "None" and empty-array defaults follow the same rules.
     /// </summary>
     private static IEnumerable<(string, object?)> PclaFiltersToTelemetryTags(
        IReadOnlyCollection<IDataFilter> filters)
    {
        // Grouping by name keeps duplicate names from colliding in ToDictionary; each lookup takes
        // the first filter of the requested type.
        var groupedFilters = filters
            .GroupBy(f => f.Name)
            .ToDictionary(g => g.Key);
        
        string? GetDropdownSlicers<TFilter>(string name) where TFilter : class, IDataFilter 
            => groupedFilters.GetValueOrDefault(name)
                ?.OfType<TFilter>()
                .FirstOrDefault()
                ?.ShortSummary ?? "None";
        
        TFilter? GetFilter<TFilter>(string name) where TFilter : class, IDataFilter 
            => groupedFilters.GetValueOrDefault(name)
                ?.OfType<TFilter>()
                .FirstOrDefault();

                yield return ("filter.possessionfilter", GetDropdownSlicers<Model.DataFilters.Possession.PossessionFilter>("Possession filter"));
                yield return ("filter.players", GetDropdownSlicers<Model.DataFilters.Players.PlayersFilter>("Players"));
                yield return ("filter.offensivelineup", GetDropdownSlicers<Model.DataFilters.Lineup.OffensiveLineupFilter>("Offensive Lineup"));
                yield return ("filter.defensivelineup", GetDropdownSlicers<Model.DataFilters.Lineup.DefensiveLineupFilter>("Defensive Lineup"));
                yield return ("filter.ballhandler", GetDropdownSlicers<Model.DataFilters.BallHandlers.BallHandlersFilter>("Ball Handler"));
        
                // Fetched once and shared by the combined tag and its three sub-filter tags.
                var playTypeDriveDirectionFilter = GetFilter<Model.DataFilters.PlayTypesDriveDirections.PlayTypesDriveDirectionsFilter>("Play Type / Drive Direction");
        
                yield return ("filter.playtypedrivedirection", GetSelectedOptionsArray(playTypeDriveDirectionFilter));
                yield return ("filter.playtypedrivedirection.playtypes", GetSelectedOptionsArray(playTypeDriveDirectionFilter?.PlayTypesFilter));
                yield return ("filter.playtypedrivedirection.drivedirections", GetSelectedOptionsArray(playTypeDriveDirectionFilter?.DriveDirectionsFilter));
                yield return ("filter.playtypedrivedirection.postupdrives", GetSelectedOptionsArray(playTypeDriveDirectionFilter?.PostUpsFilter));
        
                var derivedFromAfterPassPlayTypes = GetFilter<Model.DataFilters.DerivedFromAfterPass.DerivedFromAfterPassFilter>("Derived From / After Pass Play Types");
        
                yield return ("filter.derivedfromafterpassplaytypes", derivedFromAfterPassPlayTypes?.ShortSummary ?? "None");
                yield return ("filter.derivedfromafterpassplaytypes.derivedfrom", GetSelectedOptionsArray(derivedFromAfterPassPlayTypes?.DerivedFromFilter));
                yield return ("filter.derivedfromafterpassplaytypes.afterpass", GetSelectedOptionsArray(derivedFromAfterPassPlayTypes?.AfterPassFilter));
                yield return ("filter.possessionresults", GetSelectedOptionsArray(GetFilter<Model.DataFilters.ShotResults.ShotResultsFilter>("Possession Results")));
                yield return ("filter.shotdistances.shotdistances", GetSelectedOptionsArray(GetFilter<Model.DataFilters.ShotDistances.ShotDistancesFilter>("Shot Distances")?.BespokeShotDistancesFilter));
                yield return ("filter.shotdistances.sliders", GetFilter<Model.DataFilters.ShotDistances.ShotDistancesFilter>("Shot Distances")?.RangeShotDistancesFilter?.Summary ?? "None");
                yield return ("filter.shottypes", GetSelectedOptionsArray(GetFilter<Model.DataFilters.ShotTypes.ShotTypesFilter>("Shot Types")));
                yield return ("filter.games", GetDropdownSlicers<Model.DataFilters.Games.GamesFilter>("Game"));
                yield return ("filter.opponents", GetDropdownSlicers<Model.DataFilters.Opponents.OpponentsFilter>("Opponents"));
                yield return ("filter.primarydefender", GetDropdownSlicers<Model.DataFilters.PrimaryDefenders.PrimaryDefendersFilter>("Primary Defender"));
        
                // Fetched once; its summary and its defense and double-trap sub-filters each
                // produce a tag.
                var defenseHalfCourtFilter = GetFilter<Model.DataFilters.DefenseHalfCourt.DefenseHalfCourtFilter>("Defense - Half Court");
        
                yield return ("filter.defensehalfcourt", defenseHalfCourtFilter?.ShortSummary ?? "None");
        
                var defenseFilter = defenseHalfCourtFilter?.DefenseFilter;
                var doubleTrapFilter = defenseHalfCourtFilter?.DoubleTrapFilter;
        
                yield return ("filter.defensehalfcourt.defense", GetSelectedOptionsArray(defenseFilter));
                yield return ("filter.defensehalfcourt.doubletrap", GetSelectedOptionsArray(doubleTrapFilter));

                yield return ("filter.outofbounds", GetSelectedOptionsArray(GetFilter<Model.DataFilters.OutOfBounds.OutOfBoundsTypesFilter>("Out Of Bounds")));
                yield return ("filter.periodtime", GetDropdownSlicers<Model.DataFilters.PeriodTime.PeriodTimeFilter>("Period / Time"));
                yield return ("filter.spread", GetDropdownSlicers<Model.DataFilters.Spread.SpreadFilter>("Spread"));
                yield return ("filter.taggedby", GetDropdownSlicers<Model.DataFilters.TagAuthors.TagAuthorsFilter>("Tagged By"));
    }

    /// <summary>
    /// Collects the names of selected facets in AllFacets order. A null filter or facet list yields
    /// an empty array, never null, so every facet tag has an array value. Example: facets A
    /// (selected), B and C (selected) give ["A", "C"].
    /// </summary>
    private static string[] GetSelectedOptionsArray<T>(IFilterFacetGroup<T>? filter) 
        => filter?.AllFacets
               ?.Where(f => f.IsSelected)
               ?.Select(x => x.Name)
               ?.ToArray() 
           ?? [];
}
