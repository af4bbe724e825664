/*
 * Carries the fields a logged event shares as settable properties; BatballEventEntity inherits
 * them, and BaseballEventEntity inherits them through it. Nothing in the class fills or checks
 * values. Unset value-type fields read as 0, false or DateTime.MinValue, and reference and list
 * fields read as null. Several facts appear twice, once plain and once with an Event prefix (Outs
 * and EventOuts, Count and EventCount, Utc and EventUtc), and the class keeps no link between each
 * pair.
 */
using System;
using System.Collections.Generic;
using LanvaLix.Baseball.Consolidated.Source;

namespace LanvaLix.Baseball.Consolidated
{
    /// <summary>
    /// The fields of one logged event that game events and practice events share: the plate
    /// appearance and its parts, the count, outs and score, the runners and the video.
    /// </summary>
    public abstract class ConsolidatedEventEntity : ApiEntity
    {
        public Datasource Datasource { get; set; }
        public DocumentRef Sport { get; set; }
        public LineupEntry Batter { get; set; }
        public BatterInfo BatterInfo { get; set; }
        public PitcherInfo PitcherInfo { get; set; }
        public CatcherInfo CatcherInfo { get; set; }
        public Pitch Pitch { get; set; }
        public PickoffAttempt PickoffAttempt { get; set; }
        /// <summary>
        /// Touches and the other List properties start as null, not empty, so code that iterates
        /// them must check for null first.
        /// </summary>
        public List<Touch> Touches { get; set; }
        public Defense Defense { get; set; }
        public Runners Runners { get; set; }
        public EventType EventType { get; set; }
        public ChallengeResult ChallengeResult { get; set; }
        public PlateAppearanceResult PlateAppearanceResult { get; set; }
        public Contact Contact { get; set; }
        public Count Count { get; set; }
        public VideoGroup VideoGroup { get; set; }
        public bool InningTop { get; set; }
        public int Inning { get; set; }
        public int InningPlateAppearanceNumber { get; set; }
        public int PitchNumInPlateAppearance { get; set; }
        /// <summary>
        /// Five int properties here carry outs (Outs, EventPrevOuts, PrevOuts, EventOuts and
        /// LegacyEntityEventOuts), and each is set on its own.
        /// </summary>
        public int Outs { get; set; }
        public int EventTypeIndex { get; set; }
        public int HomeTeamScore { get; set; }
        public int AwayTeamScore { get; set; }
        public string EventId { get; set; }
        public Challenge Challenge { get; set; }
        public Interruption Interruption { get; set; }
        public bool Score { get; set; }
        public bool LastEventInAtbat { get; set; }
        public int EventNumInGame { get; set; }
        public int IndexInPlateAppearance { get; set; }
        public HoldingRunner HoldingRunnerOn1B { get; set; }
        /// <summary>
        /// EventIid is a uint, while EventId above is a string. They are distinct properties and
        /// can hold different values.
        /// </summary>
        public uint EventIid { get; set; }
        public int EventPrevOuts { get; set; }
        public int PrevOuts { get; set; }
        /// <summary>
        /// Utc and EventUtc are plain DateTime values. An unset one reads as DateTime.MinValue, and
        /// the property type does not force its Kind to be UTC.
        /// </summary>
        public DateTime Utc { get; set; }
        public List<LineupEntry> EventLineup { get; set; }
        public MonikerRef DefenseTeam { get; set; }
        public MonikerRef OffenseTeam { get; set; }
        public string EventDescription { get; set; }
        public int LegacyEntityEventNumInGame { get; set; }
        public int LegacyEntityIndexInGame { get; set; }
        public AtbatType2 PlateAppearanceExtraResult { get; set; }
        public LineupEntry Catcher { get; set; }
        public int Rbi { get; set; }
        /// <summary>
        /// Flag is a nullable bool, so it can be true, false or not given. The plain bools in this
        /// class read false when unset.
        /// </summary>
        public bool? Flag { get; set; }
        public FlagReason FlagReason { get; set; }
        public string Notes { get; set; }
        public int InningHalfPlateAppearanceNumber { get; set; }
        public ActionType ActionResult { get; set; }
        public LineupEntry ActionPlayer { get; set; }
        public LineupEntry ActionSubstitutedPlayer { get; set; }
        public PitchInfieldAlignment PitchInfieldAlignment { get; set; }
        public PitchOutfieldAlignment PitchOutfieldAlignment { get; set; }
        public PitchInfieldDepth PitchInfieldDepth { get; set; }
        public PitchOutfieldDepth PitchOutfieldDepth { get; set; }
        public VideoAnalysisInfo VideoAnalysis { get; set; }
        public bool IsAutomaticallyCreated { get; set; }
        public bool ActionIsHidden { get; set; }
        /// <summary>
        /// SourceInfo is written with its full namespace, so it resolves to
        /// LanvaLix.Sport.SourceInfo whatever types the using directives bring in.
        /// </summary>
        public LanvaLix.Sport.SourceInfo SourceInfo { get; set; }
        public string Name { get; set; }
        public RunType RunType { get; set; }
        public string EventName { get; set; }
        public Count EventCount { get; set; }
        public int EventOuts { get; set; }
        public int LegacyEntityEventOuts { get; set; }
        public int EventHomeTeamScore { get; set; }
        public int EventAwayTeamScore { get; set; }
        public bool EventScore { get; set; }
        public int GamePlateAppearanceNumber { get; set; }
        public ThirdStrikeKind ThirdStrike { get; set; }
        public HomeRunKind HomeRun { get; set; }
        /// <summary>
        /// LastUpdateSite is nullable, so an event with no recorded site holds null rather than the
        /// enum's default member.
        /// </summary>
        public SynergySite? LastUpdateSite { get; set; }
        public int ActionPreviousPitchNumInPlateAppearance { get; set; }
        public string Description { get; set; }
        public int Duration { get; set; }
        public int EventDuration { get; set; }
        public DateTime EventUtc { get; set; }
        public List<VideoCameraAngle> HasCameraAngles { get; set; }
        public bool RequiresQa { get; set; }
        public Substitution Substitution { get; set; }
    }
}
