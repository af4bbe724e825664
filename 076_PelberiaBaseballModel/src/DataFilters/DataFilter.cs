/*
 * Builds the root filter of a baseball screen and exposes each child filter as a get-only
 * property. The constructor creates the main player, games and seasons filters first and registers
 * them with AddGroups, then creates the remaining child filters and registers them in a second
 * AddGroups call. Pitches holds the loaded events and is filtered by this root. A subscription
 * keeps the seasons and score filters following the main player's role. Players filters can be
 * added at run time under increasing keys. Duplicate copies everything by saving the selection
 * state and loading it into a fresh filter over the same games and events, and GetSelectedIds
 * merges the main player with the players filters' choices.
 */
using Pelberia.Baseball.Model.DataFilters.Persistance;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Common;
using Pelberia.Filtering;
using ReactiveUI;

namespace Pelberia.Baseball.Model.DataFilters;

/// <summary>
/// The root filter of a baseball screen: the main player, the games and the seasons, the other
/// players filters and the rest of the child filters, all combined with AND.
/// </summary>
public partial class DataFilter : CompositeDataFilter
{
    /// <summary>
    /// Each backing field here is written through RaiseAndSetIfChanged, so ReactiveUI observers are
    /// notified only when a set changes the value.
    /// </summary>
    private DataFilterMode _mode;
    private DataSourceType _dataSourceType;
    private bool _isLoadingReportWithDataFilter;
    private bool _isPickoffReportSelected;
    /// <summary>
    /// Grows only through AddMultiplePlayersFilter, which uses the count before the Add as the new
    /// filter's key, so a filter's position in this list always equals its key. The same filters
    /// are also child groups, and GetSelectedIds, ResetMultiplePlayersFilter and Duplicate walk
    /// this list.
    /// </summary>
    private readonly List<MultiplePlayersFilter> _multiplePlayersFilters = new();
    /// <summary>
    /// Kept so Duplicate can build its copy with the same service; DivisionFilter and
    /// ConferenceFilter are also constructed from it.
    /// </summary>
    private readonly IDbConstantsService _dbConstantsService;

    public DataFilter(IDbConstantsService dbConstantsService) : base(true)
    {
        _dbConstantsService = dbConstantsService;
        // These three are registered in their own AddGroups call, ahead of every other child
        // filter.
        MainPlayerFilter = new PlayerFilter(this);
        GamesFilter = new GamesFilter(this);
        PlayerSeasonsFilter = new PlayerSeasonsFilter(this);
        AddGroups(MainPlayerFilter, GamesFilter, PlayerSeasonsFilter);
        EventTypesFilter = new EventTypesFilter();
        DataSourceFilter = new DataSourceFilter(this);
        CameraAngleFilter = new CameraAngleFilter(this);
        FielderThrowAccuracyFilter = new FielderThrowAccuracyFilter(this);
        InZoneFilter = new InZoneFilter(this);
        PreviousFielderFilter = new PreviousFielderFilter(this);
        NextFielderFilter = new NextFielderFilter(this);
        FielderPositionFilter = new FielderPositionFilter(this);
        ScoreFilter = new ScoreFilter(this);
        IntendedPitchZoneFilter = new IntendedPitchZoneFilter(this);
        BipTypeFilter = new BipTypeFilter(this);
        PreviousGamesFilter = new PreviousGamesFilter(this);
        PreviousAtBatsFilter = new PreviousAtBatsFilter(this);
        NonBipResultFilter = new NonBipResultFilter(this);
        PitchTypeVerticalReleaseAngleFilter = new PitchTypeVerticalReleaseAngleFilter();
        PitchTypeVerticalBreakFilter = new PitchTypeVerticalBreakFilter();
        PitchTypeVerticalApproachAngleFilter = new PitchTypeVerticalApproachAngleFilter();
        PitchTypeVelocityFilter = new PitchTypeVelocityFilter();
        PitchTypeTimeToHomePlateFilter = new PitchTypeTimeToHomePlateFilter();
        PitchTypeTiltFilter = new PitchTypeTiltFilter();
        PitchTypeSpinRateFilter = new PitchTypeSpinRateFilter();
        PitchTypeSpinAxisFilter = new PitchTypeSpinAxisFilter();
        PitchTypeReleaseSideFilter = new PitchTypeReleaseSideFilter();
        PickoffAttemptsFilter = new PickoffAttemptsFilter(this);
        CatcherPopTimeFilter = new CatcherPopTimeFilter(this);
        BaserunnersFilter = new BaserunnersFilter(this);
        StartBaserunnerLocationFilter = new StartBaserunnerLocationFilter(this);
        PracticeTypeFilter = new PracticeTypeFilter();
        PitcherPitchDeliveryFilter = new PitcherPitchDeliveryFilter(this);
        PitcherMoundPositionFilter = new PitcherMoundPositionFilter(this);
        PitcherLegKickFilter = new PitcherLegKickFilter(this);
        PitcherArmReleaseAngleFilter = new PitcherArmReleaseAngleFilter(this);
        PitchTypeReleaseHeightFilter = new PitchTypeReleaseHeightFilter();
        PitchTypeInducedVerticalBreakFilter = new PitchTypeInducedVerticalBreakFilter();
        PitchTypeHorizontalReleaseAngleFilter = new PitchTypeHorizontalReleaseAngleFilter();
        PitchTypeHorizontalBreakFilter = new PitchTypeHorizontalBreakFilter();
        PitchTypeHorizontalApproachAngleFilter = new PitchTypeHorizontalApproachAngleFilter();
        PitchTypeHomePlateSpeedFilter = new PitchTypeHomePlateSpeedFilter();
        PitchTypeExtensionFeetFilter = new PitchTypeExtensionFeetFilter();
        PitchTypeEffectiveVelocityFilter = new PitchTypeEffectiveVelocityFilter();
        PitchSequenceFilter = new PitchSequenceFilter();
        PitchResultFilter = new PitchResultFilter(this);
        PitchExecutionFilter = new PitchExecutionFilter();
        PitchCountFilter = new PitchCountFilter();
        OutsFilter = new OutsFilter(this);
        LeftRightFilter = new LeftRightFilter();
        LabelsFilter = new LabelsFilter();
        InningsFilter = new InningsFilter(this);
        HitSpeedFilter = new HitSpeedFilter();
        GameTypeFilter = new GameTypeFilter(this);
        GameStartDateFilter = new GameStartDateFilter();
        GameEndDateFilter = new GameEndDateFilter();
        GameDayOfTheWeekFilter = new GameDayOfTheWeekFilter();
        FielderTouchOrderFilter = new FielderTouchOrderFilter(this);
        FielderThrowTypeFilter = new FielderThrowTypeFilter(this);
        FielderThrowToBaseFilter = new FielderThrowToBaseFilter(this);
        FielderFieldingTypeFilter = new FielderFieldingTypeFilter(this);
        FielderFieldingExtraEffortFilter = new FielderFieldingExtraEffortFilter(this);
        FielderFieldingDirectionFilter = new FielderFieldingDirectionFilter(this);
        EndBaserunnerLocationFilter = new EndBaserunnerLocationFilter(this);
        // Unlike most other child filters, these two receive the constants service rather than the
        // root filter.
        DivisionFilter = new DivisionFilter(dbConstantsService);
        CountFilter = new CountFilter(this);
        ConferenceFilter = new ConferenceFilter(dbConstantsService);
        CatcherThrowsFilter = new CatcherThrowsFilter(this);
        CatcherBlocksFilter = new CatcherBlocksFilter(this);
        BuntsFilter = new BuntsFilter(this);
        BipZoneFilter = new BipZoneFilter(this);
        BipResultFilter = new BipResultFilter(this);
        BipHardnessFilter = new BipHardnessFilter(this);
        BattingPositionFilter = new BattingPositionFilter(this);
        BattingOrderFilter = new BattingOrderFilter(this);
        BatterSwingTypeFilter = new BatterSwingTypeFilter(this);
        BatterSwingResultFilter = new BatterSwingResultFilter();
        BatterStrideFilter = new BatterStrideFilter(this);
        BatterLegKickFilter = new BatterLegKickFilter(this);
        BatterLaunchAngleFilter = new BatterLaunchAngleFilter(this);
        BatterLastTrackedDistanceFilter = new BatterLastTrackedDistanceFilter(this);
        BatterHitSpinRateFilter = new BatterHitSpinRateFilter(this);
        BatterHangTimeFilter = new BatterHangTimeFilter(this);
        BatterHandsFilter = new BatterHandsFilter(this);
        BatterExitVelocityFilter = new BatterExitVelocityFilter(this);
        BatterEstimatedHitDistanceFilter = new BatterEstimatedHitDistanceFilter(this);
        BatterDirectionFilter = new BatterDirectionFilter(this);
        BatterBearingFilter = new BatterBearingFilter(this);
        BaserunnerMovementFilter = new BaserunnerMovementFilter(this);
        // A new child filter needs a line in the constructor above, a get-only property below, and
        // an entry in this call; without the entry it is not registered as one of the child
        // filters.
        AddGroups(
            EventTypesFilter,
            DataSourceFilter,
            CameraAngleFilter,
            FielderThrowAccuracyFilter,
            InZoneFilter,
            PreviousFielderFilter,
            NextFielderFilter,
            FielderPositionFilter,
            ScoreFilter,
            IntendedPitchZoneFilter,
            BipTypeFilter,
            PreviousGamesFilter,
            PreviousAtBatsFilter,
            NonBipResultFilter,
            PitchTypeVerticalReleaseAngleFilter,
            PitchTypeVerticalBreakFilter,
            PitchTypeVerticalApproachAngleFilter,
            PitchTypeVelocityFilter,
            PitchTypeTimeToHomePlateFilter,
            PitchTypeTiltFilter,
            PitchTypeSpinRateFilter,
            PitchTypeSpinAxisFilter,
            PitchTypeReleaseSideFilter,
            PickoffAttemptsFilter,
            CatcherPopTimeFilter,
            BaserunnersFilter,
            StartBaserunnerLocationFilter,
            PracticeTypeFilter,
            PitcherPitchDeliveryFilter,
            PitcherMoundPositionFilter,
            PitcherLegKickFilter,
            PitcherArmReleaseAngleFilter,
            PitchTypeReleaseHeightFilter,
            PitchTypeInducedVerticalBreakFilter,
            PitchTypeHorizontalReleaseAngleFilter,
            PitchTypeHorizontalBreakFilter,
            PitchTypeHorizontalApproachAngleFilter,
            PitchTypeHomePlateSpeedFilter,
            PitchTypeExtensionFeetFilter,
            PitchTypeEffectiveVelocityFilter,
            PitchSequenceFilter,
            PitchResultFilter,
            PitchExecutionFilter,
            PitchCountFilter,
            OutsFilter,
            LeftRightFilter,
            LabelsFilter,
            InningsFilter,
            HitSpeedFilter,
            GameTypeFilter,
            GameStartDateFilter,
            GameEndDateFilter,
            GameDayOfTheWeekFilter,
            FielderTouchOrderFilter,
            FielderThrowTypeFilter,
            FielderThrowToBaseFilter,
            FielderFieldingTypeFilter,
            FielderFieldingExtraEffortFilter,
            FielderFieldingDirectionFilter,
            EndBaserunnerLocationFilter,
            DivisionFilter,
            CountFilter,
            ConferenceFilter,
            CatcherThrowsFilter,
            CatcherBlocksFilter,
            BuntsFilter,
            BipZoneFilter,
            BipResultFilter,
            BipHardnessFilter,
            BattingPositionFilter,
            BattingOrderFilter,
            BatterSwingTypeFilter,
            BatterSwingResultFilter,
            BatterStrideFilter,
            BatterLegKickFilter,
            BatterLaunchAngleFilter,
            BatterLastTrackedDistanceFilter,
            BatterHitSpinRateFilter,
            BatterHangTimeFilter,
            BatterHandsFilter,
            BatterExitVelocityFilter,
            BatterEstimatedHitDistanceFilter,
            BatterDirectionFilter,
            BatterBearingFilter,
            BaserunnerMovementFilter);
        // Starts with no events. Loaded events are added to its Source later, as Duplicate does
        // when it fills a copy before restoring its selections.
        Pitches = new FilterableCollection<IMultiGameAtBatEvent>(Array.Empty<IMultiGameAtBatEvent>(), this);

        // The seasons and the score are the main player's, in the role he is chosen in.
        MainPlayerFilter.WhenAnyValue(f => f.PlayerType).Subscribe(type =>
        {
            ((IApplyableToPitcherOrBatter)PlayerSeasonsFilter).ApplyToPlayerType = type;
            // WhenAnyValue emits the current PlayerType as soon as the subscription is made, so
            // both filters get the initial role here and then follow every later change of the
            // main player's role.
            ScoreFilter.ApplyToPlayerType = type;
        });
    }

    /// <summary>The events the filter works on, and those of them it lets through.</summary>
    public IFilterableCollection<IMultiGameAtBatEvent> Pitches { get; }

    /// <summary>True while a saved report is being loaded with this filter.</summary>
    public bool IsLoadingReportWithDataFilter
    {
        get => _isLoadingReportWithDataFilter;
        set => this.RaiseAndSetIfChanged(ref _isLoadingReportWithDataFilter, value);
    }

    /// <summary>
    /// Part of the load token built by CreateLoadedToken, so changing it makes a new token and
    /// calls for a new load; CreateNew sets it and Duplicate copies it.
    /// </summary>
    public DataFilterMode Mode
    {
        get => _mode;
        set => this.RaiseAndSetIfChanged(ref _mode, value);
    }

    /// <summary>
    /// Like Mode, it is the second element of the load token and is copied by Duplicate.
    /// </summary>
    public DataSourceType DataSourceType
    {
        get => _dataSourceType;
        set => this.RaiseAndSetIfChanged(ref _dataSourceType, value);
    }

    /// <summary>Whose games the filter looks at, as the scouting context builder sets it for telemetry.</summary>
    public ScoutingType ScoutingType { get; set; }

    /// <summary>
    /// Its PlayerType drives the seasons and score filters through the constructor's subscription
    /// and selects which GetSelectedIds call includes the main player. An empty PlayerId means no
    /// main player is chosen.
    /// </summary>
    public PlayerFilter MainPlayerFilter { get; }

    /// <summary>
    /// The models of its facets are the games passed along by Duplicate and by
    /// CreateSelectionSource in the load-state part.
    /// </summary>
    public GamesFilter GamesFilter { get; }

    public PlayerSeasonsFilter PlayerSeasonsFilter { get; }

    /// <summary>
    /// Every child filter property is assigned once in the constructor and is get-only, so the
    /// instances never change for the life of this filter.
    /// </summary>
    public EventTypesFilter EventTypesFilter { get; }
    public DataSourceFilter DataSourceFilter { get; }
    public CameraAngleFilter CameraAngleFilter { get; }
    public FielderThrowAccuracyFilter FielderThrowAccuracyFilter { get; }
    public InZoneFilter InZoneFilter { get; }
    public PreviousFielderFilter PreviousFielderFilter { get; }
    public NextFielderFilter NextFielderFilter { get; }
    public FielderPositionFilter FielderPositionFilter { get; }
    public ScoreFilter ScoreFilter { get; }
    public IntendedPitchZoneFilter IntendedPitchZoneFilter { get; }
    public BipTypeFilter BipTypeFilter { get; }
    public PreviousGamesFilter PreviousGamesFilter { get; }
    public PreviousAtBatsFilter PreviousAtBatsFilter { get; }
    public NonBipResultFilter NonBipResultFilter { get; }
    public PitchTypeVerticalReleaseAngleFilter PitchTypeVerticalReleaseAngleFilter { get; }
    public PitchTypeVerticalBreakFilter PitchTypeVerticalBreakFilter { get; }
    public PitchTypeVerticalApproachAngleFilter PitchTypeVerticalApproachAngleFilter { get; }
    public PitchTypeVelocityFilter PitchTypeVelocityFilter { get; }
    public PitchTypeTimeToHomePlateFilter PitchTypeTimeToHomePlateFilter { get; }
    public PitchTypeTiltFilter PitchTypeTiltFilter { get; }
    public PitchTypeSpinRateFilter PitchTypeSpinRateFilter { get; }
    public PitchTypeSpinAxisFilter PitchTypeSpinAxisFilter { get; }
    public PitchTypeReleaseSideFilter PitchTypeReleaseSideFilter { get; }
    public PickoffAttemptsFilter PickoffAttemptsFilter { get; }
    public CatcherPopTimeFilter CatcherPopTimeFilter { get; }
    public BaserunnersFilter BaserunnersFilter { get; }
    public StartBaserunnerLocationFilter StartBaserunnerLocationFilter { get; }
    public PracticeTypeFilter PracticeTypeFilter { get; }
    public PitcherPitchDeliveryFilter PitcherPitchDeliveryFilter { get; }
    public PitcherMoundPositionFilter PitcherMoundPositionFilter { get; }
    public PitcherLegKickFilter PitcherLegKickFilter { get; }
    public PitcherArmReleaseAngleFilter PitcherArmReleaseAngleFilter { get; }
    public PitchTypeReleaseHeightFilter PitchTypeReleaseHeightFilter { get; }
    public PitchTypeInducedVerticalBreakFilter PitchTypeInducedVerticalBreakFilter { get; }
    public PitchTypeHorizontalReleaseAngleFilter PitchTypeHorizontalReleaseAngleFilter { get; }
    public PitchTypeHorizontalBreakFilter PitchTypeHorizontalBreakFilter { get; }
    public PitchTypeHorizontalApproachAngleFilter PitchTypeHorizontalApproachAngleFilter { get; }
    public PitchTypeHomePlateSpeedFilter PitchTypeHomePlateSpeedFilter { get; }
    public PitchTypeExtensionFeetFilter PitchTypeExtensionFeetFilter { get; }
    public PitchTypeEffectiveVelocityFilter PitchTypeEffectiveVelocityFilter { get; }
    public PitchSequenceFilter PitchSequenceFilter { get; }
    public PitchResultFilter PitchResultFilter { get; }
    public PitchExecutionFilter PitchExecutionFilter { get; }
    public PitchCountFilter PitchCountFilter { get; }
    public OutsFilter OutsFilter { get; }
    public LeftRightFilter LeftRightFilter { get; }
    public LabelsFilter LabelsFilter { get; }
    public InningsFilter InningsFilter { get; }
    public HitSpeedFilter HitSpeedFilter { get; }
    public GameTypeFilter GameTypeFilter { get; }
    public GameStartDateFilter GameStartDateFilter { get; }
    public GameEndDateFilter GameEndDateFilter { get; }
    public GameDayOfTheWeekFilter GameDayOfTheWeekFilter { get; }
    public FielderTouchOrderFilter FielderTouchOrderFilter { get; }
    public FielderThrowTypeFilter FielderThrowTypeFilter { get; }
    public FielderThrowToBaseFilter FielderThrowToBaseFilter { get; }
    public FielderFieldingTypeFilter FielderFieldingTypeFilter { get; }
    public FielderFieldingExtraEffortFilter FielderFieldingExtraEffortFilter { get; }
    public FielderFieldingDirectionFilter FielderFieldingDirectionFilter { get; }
    public EndBaserunnerLocationFilter EndBaserunnerLocationFilter { get; }
    public DivisionFilter DivisionFilter { get; }
    public CountFilter CountFilter { get; }
    public ConferenceFilter ConferenceFilter { get; }
    public CatcherThrowsFilter CatcherThrowsFilter { get; }
    public CatcherBlocksFilter CatcherBlocksFilter { get; }
    public BuntsFilter BuntsFilter { get; }
    public BipZoneFilter BipZoneFilter { get; }
    public BipResultFilter BipResultFilter { get; }
    public BipHardnessFilter BipHardnessFilter { get; }
    public BattingPositionFilter BattingPositionFilter { get; }
    public BattingOrderFilter BattingOrderFilter { get; }
    public BatterSwingTypeFilter BatterSwingTypeFilter { get; }
    public BatterSwingResultFilter BatterSwingResultFilter { get; }
    public BatterStrideFilter BatterStrideFilter { get; }
    public BatterLegKickFilter BatterLegKickFilter { get; }
    public BatterLaunchAngleFilter BatterLaunchAngleFilter { get; }
    public BatterLastTrackedDistanceFilter BatterLastTrackedDistanceFilter { get; }
    public BatterHitSpinRateFilter BatterHitSpinRateFilter { get; }
    public BatterHangTimeFilter BatterHangTimeFilter { get; }
    public BatterHandsFilter BatterHandsFilter { get; }
    public BatterExitVelocityFilter BatterExitVelocityFilter { get; }
    public BatterEstimatedHitDistanceFilter BatterEstimatedHitDistanceFilter { get; }
    public BatterDirectionFilter BatterDirectionFilter { get; }
    public BatterBearingFilter BatterBearingFilter { get; }
    public BaserunnerMovementFilter BaserunnerMovementFilter { get; }

    /// <summary>True while the pickoff report is shown: the events are then the pickoffs.</summary>
    public bool IsPickoffReportSelected
    {
        // Setting this flag alone leaves the event types as they are; SwitchSelectedEventTypes
        // sets it and also switches the event type selection. Duplicate copies only the flag, and
        // the event types come through the restored selection state.
        get => _isPickoffReportSelected;
        set => this.RaiseAndSetIfChanged(ref _isPickoffReportSelected, value);
    }

    /// <summary>
    /// A read-only view of the live list, so it also shows players filters added after it was read.
    /// </summary>
    public IReadOnlyList<MultiplePlayersFilter> MultiplePlayersFilters => _multiplePlayersFilters;

    /// <summary>The copy kept by a reset of all filters while a main player was set; null otherwise.</summary>
    public DataFilter? PendingResetDuplicateFilter { get; set; }

    /// <summary>
    /// A new filter of the same mode and data source over the same games and events, with this
    /// filter's selections (its players filters included).
    /// </summary>
    public DataFilter Duplicate()
    {
        // The selection state is captured before the copy exists, so the copy's construction
        // cannot affect what is saved.
        var state = new DataFilterSelectionState();
        SaveSelectionState(state);
        var copy = new DataFilter(_dbConstantsService)
        {
            Mode = Mode,
            DataSourceType = DataSourceType,
            IsPickoffReportSelected = IsPickoffReportSelected,
        };
        // Players filters are recreated in the same order, so each one in the copy gets the same
        // key as its original, and its ApplyToPlayerType is set to the original's PlayerType
        // before LoadFrom restores the selections.
        foreach (var filter in _multiplePlayersFilters)
            ((IApplyableToPitcherOrBatter)copy.AddMultiplePlayersFilter()).ApplyToPlayerType = filter.PlayerType;
        // Games are read from the games filter's facets, so the copy sees the same games as this
        // filter.
        var games = GamesFilter.AllFacets.Cast<ISelectableModel<IMultiGameGame>>().Select(f => f.Model);
        // The events go into the copy's source before LoadFrom, so the selections are restored
        // over the same events this filter holds.
        copy.Pitches.Source.AddRange(Pitches.Source);
        copy.LoadFrom(new DataFilterSelectionSource(state, games, Pitches.Source));
        // EndEdit in the load-state part also clears IsNew, so the returned copy is never marked
        // as new.
        copy.EndEdit();
        return copy;
    }

    /// <summary>The players filter of one player type, or null when there is none.</summary>
    public MultiplePlayersFilter? GetMultiplePlayersFilterByType(PlayerFilterType playerType)
        => _multiplePlayersFilters.FirstOrDefault(f => f.PlayerType == playerType);

    /// <summary>Updates the facet state of one child filter over the loaded pitches.</summary>
    public void UpdateState(IDataFilter filter) => filter.UpdateState(Pitches.Source);

    /// <summary>Adds a players filter under the next key and makes it one of the child filters.</summary>
    public MultiplePlayersFilter AddMultiplePlayersFilter()
    {
        // The key is the count before the Add: the first players filter gets 0 and the second gets
        // 1, which keeps the list position and the key equal.
        var filter = new MultiplePlayersFilter(this, _multiplePlayersFilters.Count);
        _multiplePlayersFilters.Add(filter);
        // Registers the players filter as a child as well, so it takes part in the composite
        // filter like the filters added in the constructor.
        AddGroups(filter);
        return filter;
    }

    /// <summary>
    /// Each of these properties calls GetSelectedIds again on every read and returns a new array
    /// that reflects the selections at that moment.
    /// </summary>
    public IEnumerable<EntityId> SelectedPitcherIds => GetSelectedIds(PlayerFilterType.Pitcher);

    public IEnumerable<EntityId> SelectedBatterIds => GetSelectedIds(PlayerFilterType.Batter);

    public IEnumerable<EntityId> SelectedFielderIds => GetSelectedIds(PlayerFilterType.Fielder);

    public IEnumerable<EntityId> SelectedBaserunnerIds => GetSelectedIds(PlayerFilterType.Baserunner);

    public IEnumerable<EntityId> SelectedCatcherIds => GetSelectedIds(PlayerFilterType.Catcher);

    /// <summary>
    /// The players of one type the filter narrows to: the main player when he is of that type,
    /// and the players chosen in the players filters of that type.
    /// </summary>
    private IEnumerable<EntityId> GetSelectedIds(PlayerFilterType playerType)
    {
        // Players filters of other types and empty ones are skipped; each selected item
        // contributes its Player id.
        var ids = _multiplePlayersFilters
            .Where(f => f.PlayerType == playerType && !f.IsEmpty)
            .SelectMany(f => f.Selected)
            .Select(ps => ps.Player);
        // The main player is added only when his role matches and his id is not empty, and he is
        // placed first. For example, with main pitcher P1 and a pitchers filter holding P1 and P2,
        // the pitcher ids are P1 and P2, with P1 first.
        if (MainPlayerFilter.PlayerType == playerType && !MainPlayerFilter.PlayerId.IsEmpty)
            ids = ids.Prepend(MainPlayerFilter.PlayerId);
        // Distinct drops repeats while keeping first-seen order, and ToArray fixes the result, so
        // later selection changes do not alter an array already returned.
        return ids.Distinct().ToArray();
    }
}
