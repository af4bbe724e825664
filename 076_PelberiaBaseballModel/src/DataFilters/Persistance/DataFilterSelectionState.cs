/*
 * Holds the selection of every data filter as plain settable properties, so a whole filter setup
 * can be stored and rebuilt later. Most selections are nullable arrays of the options chosen, or
 * arrays of RangeData for numeric ranges. Pitch measurements are kept per pitch type in
 * dictionaries keyed by FilterPitchTypeOptions. Player choices are held in nested
 * PlayerFilterSelectionState and MultiplePlayerSelectionState objects.
 * DataFilterSerializationBinder in this namespace uses this type's assembly as the set of model
 * types allowed during JSON binding.
 */
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.Persistance;
using Pelberia.Baseball.Model.Practice;
namespace Pelberia.Baseball.Model.DataFilters.Persistance;

/// <summary>
/// Beyond the property initializers, this type has no constructor or validation, so any combination
/// of values, including nulls, can be assigned.
/// </summary>
public class DataFilterSelectionState
{
    public DataSourceType DataSourceType { get; set; }

    //event stuff
    public DataFilterMode DataFilterMode { get; set; }
    /// <summary>
    /// The pickoff flag is stored next to two separate event-type arrays, one per value of the
    /// flag, alongside EventTypes. Restoring a state therefore needs all four to stay consistent.
    /// </summary>
    public bool IsPickoffReportSelected { get; set; }
    public AtBatEventType[]? NonPickoffReportEventTypes { get; set; }
    public AtBatEventType[]? PickoffReportEventTypes { get; set; }
    public AtBatEventType[]? EventTypes { get; set; }
    public bool TieSelected { get; set; }
    public int[]? ExtraInnings { get; set; }
    public int[]? IndividualInnings { get; set; }
    /// <summary>
    /// Innings use three shapes: single innings as integers, the ranges in InningsRanges, and
    /// user-defined ranges in InningsCustomRanges.
    /// </summary>
    public RangeData<int>[]? InningsCustomRanges { get; set; }
    public RangeData<int>[]? InningsRanges { get; set; }
    public int[]? ScoreUps { get; set; }
    public int[]? ScoreDowns { get; set; }
    public int[]? ScoreWithins { get; set; }
    public RangeData<int>[]? ScoreRanges { get; set; }
    /// <summary>
    /// The score filter reuses PlayerFilterType, the same enum that chooses the player side in
    /// Player and in MultiplePlayerSelectionState.
    /// </summary>
    public PlayerFilterType ScoreFilterType { get; set; }
    /// <summary>
    /// Players/Seasons
    /// </summary>
    public PlayerSeasonId[] PlayerSeasons { get; set; }
    /// <summary>
    /// Each pitch type maps to its own array of velocity ranges. DataFilterSerializationBinder
    /// rewrites a stored Dictionary&lt;PitchType, RangeData&lt;int&gt;[]&gt; into this dictionary's
    /// exact type when binding.
    /// </summary>
    public IDictionary<FilterPitchTypeOptions, RangeData<double>[]>? PitchTypeVelocityRanges { get; set; }
    public int[]? PitchSequences { get; set; }
    public bool AllLastPitches { get; set; }
    public RangeData<int>[]? PitchCountRanges { get; set; }
    public int[]? Outs { get; set; }
    /// <summary>
    /// Unlike most selections here, this is declared non-nullable, yet it has no initializer, so a
    /// freshly constructed state holds null until it is assigned.
    /// </summary>
    public EntityId[] Games { get; set; }
    public EntityRefFilterInfo[]? GameTypes { get; set; }
    public EntityRefFilterInfo[]? Conferences { get; set; }
    public EntityRefFilterInfo[]? Divisions { get; set; }
    public BattingPositionFilterOption[]? BattingPositions { get; set; }
    public int[]? BattingOrders { get; set; }
    /// <summary>
    /// This stores the same BaserunnersOption values that BaserunnersExpressionConverter turns into
    /// onb1, onb2 and onb3 tests.
    /// </summary>
    public BaserunnersOption[]? Baserunners { get; set; }
    public LeadOption[]? LeadOptions { get; set; }
    public int[]? Balls { get; set; }
    public int[]? Strikes { get; set; }
    public AtBatCountState[]? AtBats { get; set; }
    /// <summary>
    /// The null! initializer only silences the nullable check. A new instance holds null here until
    /// a deserializer or a caller sets it.
    /// </summary>
    public PlayerFilterSelectionState Player { get; set; } = null!;
    /// <summary>
    /// Several filters are split into separate safe and out arrays; the same split appears in
    /// BaserunnerMovement and EndBaserunnerLocations.
    /// </summary>
    public BipSafeResultFilterOption[]? SafeBipResults { get; set; }
    public BipOutResultFilterOption[]? OutBipResults { get; set; }
    public NonBipResultFilterOption[]? NonBipResults { get; set; }
    public HitQuality[]? BipHardnesses { get; set; }
    public PickoffAttemptType[]? PickoffAttempts { get; set; }
    public PickoffAttemptType[]? PickoffAttemptsPitcher { get; set; }
    public PickoffAttemptType[]? PickoffAttemptsCatcher { get; set; }
    public PitchResultFilterOption[]? PitchResult { get; set; }
    public Hand[]? HandPitcher { get; set; }
    public Hand[]? HandHitter { get; set; }
    public Hand[]? BatArms { get; set; }
    public HandsMixedOption[]? HandPitcherHitter { get; set; }
    public BuntAttemptFilterOption[]? BuntAttempt { get; set; }
    public BuntBipFilterOption[]? BuntBip { get; set; }
    public BipTypeFilterOption[]? BipType { get; set; }
    /// <summary>
    /// Each entry records one extra player choice with its own Key, player type and player seasons.
    /// </summary>
    public List<MultiplePlayerSelectionState>? MultiplePlayersStates { get; set; }
    public InZoneOption[]? InZone { get; set; }
    public PitchZone[]? ZonePitches { get; set; }
    public BaserunnerMovementSafeOption[]? BaserunnerMovementSafe { get; set; }
    public BaserunnerMovementOutOption[]? BaserunnerMovementOut { get; set; }
    public VideoCameraAngle[]? CameraAngles { get; set; }
    /// <summary>
    /// This mode is a nested enum of CameraAngleFilter and is stored separately from the chosen
    /// angles in CameraAngles.
    /// </summary>
    public CameraAngleFilter.CameraAngleFilterMode CameraAngleMode { get; set; }
    public BipZoneOption[]? BipZone { get; set; }
    public FieldZone[]? FieldZones { get; set; }
    public FielderPositionFilterOption[]? FielderPositions { get; set; }
    public int[]? FielderTouchOrders { get; set; }
    public FielderPositionFilterOption[]? PreviousFielders { get; set; }
    public FielderPositionFilterOption[]? NextFielders { get; set; }
    public RunnerLocation[]? FielderThrowsToBase { get; set; }
    public ThrowAccuracy[]? FielderThrowAccuracies { get; set; }
    public ThrowType[]? FielderThrowTypes { get; set; }
    public FieldingType[]? FielderFieldingTypes { get; set; }
    public FieldingDirections[]? FielderFieldingDirections { get; set; }
    public FieldingExtraEfforts[]? FielderFieldingExtraEfforts { get; set; }
    public int[]? StartBaserunnerLocations { get; set; }
    public EndBaserunnerLocationFilterOption[]? SafeEndBaserunnerLocations { get; set; }
    public EndBaserunnerLocationFilterOption[]? OutEndBaserunnerLocations { get; set; }
    public PitchDelivery[]? PitcherPitchDeliveries { get; set; }
    public MoundPosition[]? PitcherMoundPositions { get; set; }
    public PitcherLegKick[]? PitcherLegKicks { get; set; }
    public ArmReleaseAngle[]? PitcherArmReleaseAngles { get; set; }
    public BatterHandsPosition[]? BatterHands { get; set; }
    public BatterStrideFilterOption[]? BatterStrides { get; set; }
    public BatterLegKick[]? BatterLegKicks { get; set; }
    public SwingType[]? BatterSwingTypes { get; set; }
    public CatcherBlocksFilterOption[]? CatcherBlocks { get; set; }
    public CatcherThrowsFilterOption[]? CatcherThrows { get; set; }
    public DateTime[]? GameStartDate { get; set; }
    public DateTime[]? GameEndDate { get; set; }
    /// <summary>
    /// Previous games and at-bats are each kept in two forms: integer values and string identifiers
    /// in the matching Ids array.
    /// </summary>
    public int[]? PreviousGames { get; set; }
    public string[]? PreviousGameIds { get; set; }
    public int[]? PreviousAtBats { get; set; }
    public string[]? PreviousAtBatIds { get; set; }
    public GameDayOfTheWeekFilterOption[]? GameDaysOfTheWeek { get; set; }
    public RangeData<TimeSpan>[]? CatcherPopTime { get; set; }
    public RangeData<double>[]? HitSpeed { get; set; }
    public IDictionary<FilterPitchTypeOptions, RangeData<double>[]>? SpinRateRanges { get; set; }
    public IDictionary<FilterPitchTypeOptions, RangeData<double>[]>? ExtensionFeetRanges { get; set; }
    /// <summary>
    /// Tilt and time to home plate hold TimeSpan ranges, while the other per-pitch-type
    /// dictionaries hold double ranges.
    /// </summary>
    public IDictionary<FilterPitchTypeOptions, RangeData<TimeSpan>[]>? TiltRanges { get; set; }
    public IDictionary<FilterPitchTypeOptions, RangeData<double>[]>? PitchTypeEffectiveVelocityRanges { get; set; }
    public RangeData<double>[]? BatterLaunchAngleDegreesRanges { get; set; }
    public IDictionary<FilterPitchTypeOptions, RangeData<double>[]>? HorizontalBreakRanges { get; set; }
    public IDictionary<FilterPitchTypeOptions, RangeData<double>[]>? VerticalBreakRanges { get; set; }
    public IDictionary<FilterPitchTypeOptions, RangeData<double>[]>? InducedVerticalBreakRanges { get; set; }
    public IDictionary<FilterPitchTypeOptions, RangeData<double>[]>? VerticalReleaseAngleRanges { get; set; }
    public IDictionary<FilterPitchTypeOptions, RangeData<double>[]>? HorizontalReleaseAngleRanges { get; set; }
    public IDictionary<FilterPitchTypeOptions, RangeData<double>[]>? SpinAxisRanges { get; set; }
    public IDictionary<FilterPitchTypeOptions, RangeData<double>[]>? VerticalApproachAngleRanges { get; set; }
    public IDictionary<FilterPitchTypeOptions, RangeData<double>[]>? HorizontalApproachAngleRanges { get; set; }
    public IDictionary<FilterPitchTypeOptions, RangeData<double>[]>? ReleaseHeightRanges { get; set; }
    public IDictionary<FilterPitchTypeOptions, RangeData<double>[]>? ReleaseSideRanges { get; set; }
    public IDictionary<FilterPitchTypeOptions, RangeData<double>[]>? HomePlateSpeedRanges { get; set; }
    /// <summary>
    /// Together with TiltRanges, these dictionaries must be restored into the same
    /// FilterPitchTypeOptions keys that the filters read.
    /// </summary>
    public IDictionary<FilterPitchTypeOptions, RangeData<TimeSpan>[]>? TimeToHomePlateRanges { get; set; }
    public RangeData<double>[]? DirectionDegreesRanges { get; set; }
    public RangeData<double>[]? BatterHitSpinRateRanges { get; set; }
    public RangeData<double>[]? BatterBearingDegreesRanges { get; set; }
    public RangeData<double>[]? BatterEstimatedHitDistanceRanges { get; set; }
    public RangeData<double>[]? BatterLastTrackedDistanceRanges { get; set; }
    /// <summary>
    /// The hang-time ranges are TimeSpans; BatterHangTimeExpressionConverter writes them as
    /// milliseconds.
    /// </summary>
    public RangeData<TimeSpan>[]? BatterHangTimeRanges { get; set; }
    public EntityRefFilterInfo[]? Labels { get; set; }
    public PracticeSessionType[]? PracticeTypes { get; set; }
    public PracticeSwingResult[]? BatterSwingResults { get; set; }
    /// <summary>
    /// This property shares its type's name, which C# allows. Inside this class, the member name
    /// takes precedence where both could apply.
    /// </summary>
    public PitchExecution[]? PitchExecution { get; set; }
    public IntendedPitchZoneOption[]? IntendedPitchZoneOptions { get; set; }
    public IntendedPitchZone[]? IntendedPitchZones { get; set; }
}

/// <summary>
/// Describes one entry of MultiplePlayersStates. PlayerSeasons uses null! and is null on a new
/// instance until assigned.
/// </summary>
public class MultiplePlayerSelectionState
{
    public int Key { get; set; }
    public PlayerFilterType PlayerType { get; set; }
    public PlayerSeasonId[] PlayerSeasons { get; set; } = null!;
}
