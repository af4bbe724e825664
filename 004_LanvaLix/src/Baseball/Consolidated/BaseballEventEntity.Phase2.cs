/*
 * Holds one baseball event as a flat set of settable properties. Pitch, batter, pitcher, catcher,
 * fielding, runner and video detail sit in nested Source objects, while game state such as inning,
 * outs, score and count sits in plain fields. Several values appear more than once under different
 * names, and the class keeps none of them in step. Nothing is initialised, so nested objects and
 * lists are null and numbers are zero until a caller sets them.
 */
using System;
using System.Collections.Generic;

namespace LanvaLix.Baseball.Consolidated
{
    /// <summary>
    /// SaveGameEventsPhase2Request uses this type for the events it updates, while its inserts take
    /// BaseballEventEntity instead.
    /// </summary>
    public class BaseballEventEntityPhase2
    {
        public string Id { get; set; }
        public Source.LineupEntry Batter { get; set; }
        public Source.BatterInfo BatterInfo { get; set; }
        public Source.PitcherInfoPhase2 PitcherInfo { get; set; }
        public Source.CatcherInfo CatcherInfo { get; set; }
        public Source.PitchPhase2 Pitch { get; set; }
        public Source.PickoffAttempt PickoffAttempt { get; set; }
        public Source.Substitution Substitution { get; set; }
        /// <summary>
        /// Touches is null, not empty, until it is assigned, so readers must check it before
        /// iterating.
        /// </summary>
        public List<Source.Touch> Touches { get; set; }
        public Source.Defense Defense { get; set; }
        public Source.Runners Runners { get; set; }

        /// <summary>
        /// EventType, EventTypeIndex and EventName are set independently; none is derived from
        /// another here.
        /// </summary>
        public Source.EventType EventType { get; set; }

        public Source.PlateAppearanceResult PlateAppearanceResult { get; set; }

        public Source.Contact Contact { get; set; }
        /// <summary>
        /// Count and EventCount are two separate Count objects, so changing one does not affect the
        /// other.
        /// </summary>
        public Source.Count Count { get; set; }

        public List<Source.VideoCameraAngle> HasCameraAngles { get; set; }
        public Source.VideoGroup VideoGroup { get; set; }
        public bool InningTop { get; set; }
        /// <summary>
        /// Inning is a plain int with no range check, so an unset entity reads as inning 0 with
        /// InningTop false.
        /// </summary>
        public int Inning { get; set; }
        public int InningPlateAppearanceNumber { get; set; }
        public int PitchNumInPlateAppearance { get; set; }
        public int EventTypeIndex { get; set; }
        public int Outs { get; set; }
        public int HomeTeamScore { get; set; }
        public int AwayTeamScore { get; set; }

        /// <summary>
        /// Score and EventScore are plain bools with no link to the home and away score totals
        /// beside them.
        /// </summary>
        public bool Score { get; set; }

        /// <summary>
        /// EventId is a separate string from Id, and nothing here sets one from the other.
        /// </summary>
        public string EventId { get; set; }

        /// <summary>
        /// Callers set LastEventInAtbat; the class does not derive it from the count or the
        /// plate-appearance numbers.
        /// </summary>
        public bool LastEventInAtbat { get; set; }

        public Source.Challenge Challenge { get; set; }
        public Source.Interruption Interruption { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public int EventNumInGame { get; set; }
        public int IndexInPlateAppearance { get; set; }
        public DateTime Utc { get; set; }
        public int Duration { get; set; }
        public bool RequiresQa { get; set; }
        public RunType RunType { get; set; }
        public HoldingRunner HoldingRunnerOn1B { get; set; }
        public string EventName { get; set; }
        /// <summary>
        /// EventIid is unsigned, so it cannot hold a negative value.
        /// </summary>
        public uint EventIid { get; set; }
        public Source.Count EventCount { get; set; }
        /// <summary>
        /// Outs, EventOuts, PrevOuts, EventPrevOuts and LegacyEntityEventOuts are five separate
        /// ints, and each must be set on its own.
        /// </summary>
        public int EventOuts { get; set; }
        public int EventPrevOuts { get; set; }
        public int PrevOuts { get; set; }
        public int LegacyEntityEventOuts { get; set; }
        public int EventHomeTeamScore { get; set; }
        public int EventAwayTeamScore { get; set; }
        public bool EventScore { get; set; }
        public List<Source.LineupEntry> EventLineup { get; set; }
        public string EventDescription { get; set; }
        public int LegacyEntityEventNumInGame { get; set; }
        public int LegacyEntityIndexInGame { get; set; }
        public int EventDuration { get; set; }
        public DateTime EventUtc { get; set; }
        /// <summary>
        /// Apart from Flag, this is the only nullable value-type field here, so null is distinct
        /// from every site value.
        /// </summary>
        public SynergySite? LastUpdateSite { get; set; }
        public int GamePlateAppearanceNumber { get; set; }

        public Source.LineupEntry Catcher { get; set; }
        public int Rbi { get; set; }
        public ThirdStrikeKind ThirdStrike { get; set; }
        public HomeRunKind HomeRun { get; set; }

        /// <summary>
        /// Flag is a bool?, so it has three states: null when never set, true or false.
        /// </summary>
        public bool? Flag { get; set; }

        public string Notes { get; set; }
        public int InningHalfPlateAppearanceNumber { get; set; }

        public ActionType ActionResult { get; set; }

        public Source.LineupEntry ActionPlayer { get; set; }

        public Source.LineupEntry ActionSubstitutedPlayer { get; set; }

        public int ActionPreviousPitchNumInPlateAppearance { get; set; }

        /// <summary>
        /// The pitch alignment and depth fields are separate from the Defense object's alignment
        /// and depth, which use other types.
        /// </summary>
        public PitchInfieldAlignment PitchInfieldAlignment { get; set; }

        public PitchOutfieldAlignment PitchOutfieldAlignment { get; set; }

        public PitchInfieldDepth PitchInfieldDepth { get; set; }
        public PitchOutfieldDepth PitchOutfieldDepth { get; set; }
        public Source.ChallengeResult ChallengeResult { get; set; }
        public Source.FlagReason FlagReason { get; set; }
        /// <summary>
        /// This field has type AtbatType2 and is stored apart from PlateAppearanceResult.
        /// </summary>
        public AtbatType2 PlateAppearanceExtraResult { get; set; }
    }
}
