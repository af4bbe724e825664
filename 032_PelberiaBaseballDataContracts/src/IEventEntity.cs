/*
 * Declares a read-only contract for one recorded event. It holds typed nested objects (batter,
 * pitch, contact, runners, defense, video group), game-state counters, and a long tail of flat
 * string and nullable TimeSpan members whose names mirror paths into those objects. Every member
 * is get-only, so holders of an IEventEntity can only read it, and any change goes through an
 * implementing type. Nothing here links a flat member to the object its name echoes, so
 * implementations must fill both consistently. The using aliases bind names such as Pitch, Count
 * and Runners to the Pelberia Source types, so a same-named type in another imported namespace
 * cannot make them ambiguous.
 */
using System;
using System.Collections.Generic;
using Pelberia.Baseball.DataContracts.Baseball.Practice;
using Pelberia.Baseball.DataContracts.Sport;
using Pelberia.Baseball.DataContracts.Source;
using LanvaLix.Baseball;
using LanvaLix.Baseball.Consolidated.Source;
using BatterInfo = Pelberia.Baseball.DataContracts.Source.BatterInfo;
using CatcherInfo = Pelberia.Baseball.DataContracts.Source.CatcherInfo;
using Challenge = Pelberia.Baseball.DataContracts.Source.Challenge;
using Contact = Pelberia.Baseball.DataContracts.Source.Contact;
using Count = Pelberia.Baseball.DataContracts.Source.Count;
using Defense = Pelberia.Baseball.DataContracts.Source.Defense;
using Interruption = Pelberia.Baseball.DataContracts.Source.Interruption;
using LineupEntry = Pelberia.Baseball.DataContracts.Source.LineupEntry;
using PickoffAttempt = Pelberia.Baseball.DataContracts.Source.PickoffAttempt;
using Pitch = Pelberia.Baseball.DataContracts.Source.Pitch;
using PitcherInfo = Pelberia.Baseball.DataContracts.Source.PitcherInfo;
using Runners = Pelberia.Baseball.DataContracts.Source.Runners;
using Touch = Pelberia.Baseball.DataContracts.Source.Touch;
using VideoAnalysisInfo = Pelberia.Baseball.DataContracts.Source.VideoAnalysisInfo;
using VideoGroup = Pelberia.Baseball.DataContracts.Source.VideoGroup;

namespace Pelberia.Baseball.DataContracts
{
    /// <summary>
    /// Any implementer must also satisfy IApiEntity and IDocument, so an event can be passed
    /// wherever either of those contracts is expected.
    /// </summary>
    public interface IEventEntity : IApiEntity, IDocument
    {
        /// <summary>
        /// Internal is a plain bool, so it has no unset state. An implementation that never assigns
        /// it reports false.
        /// </summary>
        bool Internal { get; }
        Datasource Datasource { get; }
        /// <summary>
        /// Owner and Game are reference objects rather than embedded data, unlike the full
        /// BatterInfo, PitcherInfo and Pitch payloads further down.
        /// </summary>
        OwnerRef Owner { get; }
        GameRef Game { get; }

        /// <summary>
        /// session - PracticeSession
        /// </summary>
        PracticeSession Session { get; }
        /// <summary>
        /// trainingWorkoutGroupId - string
        /// </summary>
        string TrainingWorkoutGroupId { get; }
        /// <summary>
        /// sport - Sport
        /// </summary>
        DocumentRef Sport { get; }
        /// <summary>
        /// batter   - 
        /// </summary>
        LineupEntry Batter { get; }
        /// <summary>
        /// batter_info
        /// </summary>
        BatterInfo BatterInfo { get; }
        /// <summary>
        /// pitcher_info
        /// </summary>
        PitcherInfo PitcherInfo { get; }
        /// <summary>
        /// catcher_info
        /// </summary>
        CatcherInfo CatcherInfo { get; }
        /// <summary>
        /// pitch
        /// </summary>
        Pitch Pitch { get; }
        /// <summary>
        /// picoff_attempt
        /// </summary>
        PickoffAttempt PickoffAttempt { get; }
        /// <summary>
        /// touches
        /// </summary>
        List<Touch> Touches { get; }
        /// <summary>
        /// defense
        /// </summary>
        Defense Defense { get; }
        /// <summary>
        /// runners
        /// </summary>
        Runners Runners { get; }
        /// <summary>
        /// event_type
        /// </summary>
        EventType EventType { get; }
        /// <summary>
        /// challenge_result
        /// </summary>
        ChallengeResult ChallengeResult { get; }
        /// <summary>
        /// plate_appearance_result
        /// </summary>
        PlateAppearanceResult PlateAppearanceResult { get; }
        /// <summary>
        /// contact
        /// </summary>
        Contact Contact { get; }
        /// <summary>
        /// count
        /// </summary>
        Count Count { get; }
        /// <summary>
        /// video_group
        /// </summary>
        VideoGroup VideoGroup { get; }

        /// <summary>
        /// inning_top
        /// </summary>
        bool InningTop { get; }

        /// <summary>
        /// inning
        /// </summary>
        int Inning { get; }

        /// <summary>
        /// inning_plate_appearance_num
        /// </summary>
        int InningPlateAppearanceNumber { get; }

        /// <summary>
        /// This is a separate int from IndexInPlateAppearance. The contract does not tie the two
        /// together, so an implementation sets each one on its own.
        /// </summary>
        int PitchNumInPlateAppearance { get; }

        /// <summary>
        /// outs
        /// </summary>
        int Outs { get; }
        /// <summary>
        /// EventTypeIndex sits beside the EventType enum with no link enforced here. Code that
        /// reads both should not assume one can be derived from the other.
        /// </summary>
        int EventTypeIndex { get; }
        /// <summary>
        /// The home and away run totals are ints, unlike the bool Score below, which is only a flag
        /// and carries no count.
        /// </summary>
        int HomeTeamScore { get; }
        int AwayTeamScore { get; }
        /// <summary>
        /// EventId is a string, while EventIid is a uint. They are two distinct identifiers, and
        /// the uint one can never be negative.
        /// </summary>
        string EventId { get; }
        /// <summary>
        /// Challenge is the full object, while ChallengeResult above is only an enum. The two can
        /// be read independently.
        /// </summary>
        Challenge Challenge { get; }

        /// <summary>
        /// interruption - "data.interruption": { "$ref": "interruption.json#" }
        /// </summary>
        Interruption Interruption { get; }
        /// <summary>
        /// Here Score is a bool, whereas IPitchBase declares a member of the same name as an int.
        /// Mapping between the two needs an explicit conversion rule.
        /// </summary>
        bool Score { get; }
        /// <summary>
        /// This flag sits at event level. IPitchBase carries its own LastInPlateAppearance, and the
        /// interface does not keep the two in agreement.
        /// </summary>
        bool LastEventInAtbat { get; }
        int EventNumInGame { get; }
        int IndexInPlateAppearance { get; }
        /// <summary>
        /// HoldingRunner comes from the LanvaLix namespaces rather than the aliased Source types.
        /// It has a slot for first base only.
        /// </summary>
        HoldingRunner HoldingRunnerOn1B { get; }
        uint EventIid { get; }
        /// <summary>
        /// EventPrevOuts and PrevOuts are two separate ints next to Outs. Nothing here says which
        /// one a consumer should prefer.
        /// </summary>
        int EventPrevOuts { get; }
        int PrevOuts { get; }

        /// <summary>
        /// DateTime is a value type, so Utc is never null. An absent time has to be shown by
        /// whatever value the implementation picks.
        /// </summary>
        DateTime Utc { get; }
        /// <summary>
        /// The property is get-only, but List is mutable, so a caller can add or remove entries
        /// through the returned reference. The same holds for Touches.
        /// </summary>
        List<LineupEntry> EventLineup { get; }
        /// <summary>
        /// The teams are MonikerRef objects here. The flat members below carry team identity only
        /// as owner-team-id strings.
        /// </summary>
        MonikerRef DefenseTeam { get; }
        MonikerRef OffenseTeam { get; }
        string EventDescription { get; }
        /// <summary>
        /// The legacy numbering ints live alongside EventNumInGame. No rule in the interface
        /// relates the old numbers to the current ones.
        /// </summary>
        int LegacyEntityEventNumInGame { get; }

        /// <summary>
        /// legacy_entity_index_in_game - 
        /// </summary>
        int LegacyEntityIndexInGame { get; }
        /// <summary>
        /// This extra result uses the AtbatType2 enum, a type separate from the
        /// PlateAppearanceResult enum declared above.
        /// </summary>
        AtbatType2 PlateAppearanceExtraResult { get; }
        LineupEntry Catcher { get; }
        int Rbi { get; }
        /// <summary>
        /// Flag is a nullable bool with three states: true, false, and null for not set. FlagReason
        /// beside it is not nullable.
        /// </summary>
        bool? Flag { get; }
        FlagReason FlagReason { get; }
        string Notes { get; }
        int InningHalfPlateAppearanceNumber { get; }
        /// <summary>
        /// ActionResult, ActionPlayer and ActionSubstitutedPlayer describe one action together. The
        /// substituted player is a second LineupEntry alongside the acting one.
        /// </summary>
        ActionType ActionResult { get; }
        LineupEntry ActionPlayer { get; }
        /// <summary>
        /// actionSubstitutedPlayer - "data.actionSubstitutedPlayer": { "$ref": "source/lineup-entry.json#" }
        /// </summary>
        LineupEntry ActionSubstitutedPlayer { get; }
        /// <summary>
        /// Alignment and depth are split into four separate enums for the infield and outfield.
        /// Each one can be set without the others.
        /// </summary>
        PitchInfieldAlignment PitchInfieldAlignment { get; }
        PitchOutfieldAlignment PitchOutfieldAlignment { get; }
        PitchInfieldDepth PitchInfieldDepth { get; }
        PitchOutfieldDepth PitchOutfieldDepth { get; }
        /// <summary>
        /// videoAnalysis - "data.videoAnalysis": { "$ref": "video-analysis-info.json#" }
        /// </summary>
        VideoAnalysisInfo VideoAnalysis { get; }
        /// <summary>
        /// These two bools have no unset state. An implementation that never assigns them reports
        /// false.
        /// </summary>
        bool IsAutomaticallyCreated { get; }
        bool ActionIsHidden { get; }
        SourceInfo SourceInfo { get; }
        string ExternalIdMlbam { get; }

        /// <summary>
        /// The flat projection members start here. EntityDate and EntityNumber are strings, not
        /// DateTime or int, so any parsing or ordering is up to the consumer.
        /// </summary>
        string EntityDate { get; }
        string EntityNumber { get; }
        string EntityOwnerTeamId { get; }
        string AwayTeamOwnerTeamId { get; }
        string HomeTeamOwnerTeamId { get; }
        /// <summary>
        /// These pitcher name and id strings are kept apart from the PitcherInfo object. Changing
        /// one does not update the other through this contract.
        /// </summary>
        string PitcherNameFirst { get; }
        string PitcherNameLast { get; }
        string PitcherId { get; }
        string PitcherIdOwnerTeamId { get; }
        string CatcherIdOwnerTeamId { get; }
        string BatterIdOwnerTeamId { get; }
        string BatterPosition { get; }
        string PitchPitchResult { get; }
        string ContactContactType { get; }
        string ContactContactImpact { get; }
        string ContactFieldZone { get; }
        /// <summary>
        /// There are exactly four touch-order slots of five strings each. Touches is an unbounded
        /// List, so a fifth or later touch has no flat slot.
        /// </summary>
        string FielderTouchOrder1NameFirst { get; }
        string FielderTouchOrder1NameLast { get; }
        string FielderTouchOrder1FielderId { get; }
        string FielderTouchOrder1FielderIdOwnerTeamId { get; }
        string FielderTouchOrder1Position { get; }
        string FielderTouchOrder2NameFirst { get; }
        string FielderTouchOrder2NameLast { get; }
        string FielderTouchOrder2FielderId { get; }
        string FielderTouchOrder2FielderIdOwnerTeamId { get; }
        string FielderTouchOrder2Position { get; }
        string FielderTouchOrder3NameFirst { get; }
        string FielderTouchOrder3NameLast { get; }
        string FielderTouchOrder3FielderId { get; }
        string FielderTouchOrder3FielderIdOwnerTeamId { get; }
        string FielderTouchOrder3Position { get; }
        string FielderTouchOrder4NameFirst { get; }
        string FielderTouchOrder4NameLast { get; }
        string FielderTouchOrder4FielderId { get; }
        string FielderTouchOrder4FielderIdOwnerTeamId { get; }
        string FielderTouchOrder4Position { get; }
        /// <summary>
        /// Nine defensive positions each expose only an owner-team-id string here. Full player
        /// details must come from the Defense object.
        /// </summary>
        string DefensePitcherPlayerIdOwnerTeamId { get; }
        string DefenseCatcherPlayerIdOwnerTeamId { get; }
        string DefenseFirstBasePlayerIdOwnerTeamId { get; }
        string DefenseSecondBasePlayerIdOwnerTeamId { get; }
        string DefenseThirdBasePlayerIdOwnerTeamId { get; }
        string DefenseShortStopPlayerIdOwnerTeamId { get; }
        string DefenseLeftFieldPlayerIdOwnerTeamId { get; }
        string DefenseCenterFieldPlayerIdOwnerTeamId { get; }
        string DefenseRightFieldPlayerIdOwnerTeamId { get; }
        /// <summary>
        /// Four runner slots (at bat, first, second, third) each have the same eight strings:
        /// names, player id, owner team id, start and end location, how, and run kind.
        /// </summary>
        string RunnerAtBatNameFirst { get; }
        string RunnerAtBatNameLast { get; }
        string RunnerAtBatPlayerId { get; }
        string RunnerAtBatPlayerIdOwnerTeamId { get; }
        string RunnerAtBatLocationStart { get; }
        string RunnerAtBatLocationEnd { get; }
        string RunnerAtBatHow { get; }
        string RunnerAtBatRunKind { get; }
        string RunnerOnFirstNameFirst { get; }
        string RunnerOnFirstNameLast { get; }
        string RunnerOnFirstPlayerId { get; }
        string RunnerOnFirstPlayerIdOwnerTeamId { get; }
        string RunnerOnFirstLocationStart { get; }
        string RunnerOnFirstLocationEnd { get; }
        string RunnerOnFirstHow { get; }
        string RunnerOnFirstRunKind { get; }
        string RunnerOnSecondNameFirst { get; }
        string RunnerOnSecondNameLast { get; }
        string RunnerOnSecondPlayerId { get; }
        string RunnerOnSecondPlayerIdOwnerTeamId { get; }
        string RunnerOnSecondLocationStart { get; }
        string RunnerOnSecondLocationEnd { get; }
        string RunnerOnSecondHow { get; }
        string RunnerOnSecondRunKind { get; }
        string RunnerOnThirdNameFirst { get; }
        string RunnerOnThirdNameLast { get; }
        string RunnerOnThirdPlayerId { get; }
        string RunnerOnThirdPlayerIdOwnerTeamId { get; }
        string RunnerOnThirdLocationStart { get; }
        string RunnerOnThirdLocationEnd { get; }
        string RunnerOnThirdHow { get; }
        string RunnerOnThirdRunKind { get; }
        /// <summary>
        /// These six members give only owner-team ids for the runners on each base at the start and
        /// end of the event, with no player ids or names.
        /// </summary>
        string StartRunnerOn1BPlayerIdOwnerTeamId { get; }
        string StartRunnerOn2BPlayerIdOwnerTeamId { get; }
        string StartRunnerOn3BPlayerIdOwnerTeamId { get; }
        string EndRunnerOn1BPlayerIdOwnerTeamId { get; }
        string EndRunnerOn2BPlayerIdOwnerTeamId { get; }
        string EndRunnerOn3BPlayerIdOwnerTeamId { get; }
        /// <summary>
        /// The pickoff from and to fielders each have five strings. The target location and the
        /// result that follow are strings too, while the PickoffAttempt object above is typed.
        /// </summary>
        string PickOffAttemptFromFielderNameFirst { get; }
        string PickOffAttemptFromFielderNameLast { get; }
        string PickOffAttemptFromFielderPlayerId { get; }
        string PickOffAttemptFromFielderPlayerIdOwnerTeamId { get; }
        string PickOffAttemptFromFielderPosition { get; }
        string PickOffAttemptToFielderNameFirst { get; }
        string PickOffAttemptToFielderNameLast { get; }
        string PickOffAttemptToFielderPlayerId { get; }
        string PickOffAttemptToFielderPlayerIdOwnerTeamId { get; }
        string PickOffAttemptToFielderPosition { get; }
        string PickoffAttemptToLocation { get; }
        string PickoffAttemptResult { get; }
        /// <summary>
        /// There are seventeen camera-angle blocks from here to the end of the video members, each
        /// with six members: start asset, start position, end asset, end position, standard and
        /// extended. The start and end can point at different assets.
        /// </summary>
        string VideoCameraAngleBroadcastStartAssetId { get; }
        /// <summary>
        /// The positions are nullable TimeSpans, so null means no position and is distinct from a
        /// zero offset at the start of the asset.
        /// </summary>
        TimeSpan? VideoCameraAngleBroadcastPositionStart { get; }
        string VideoCameraAngleBroadcastEndAssetId { get; }
        TimeSpan? VideoCameraAngleBroadcastPositionEnd { get; }
        string VideoCameraAngleBroadcastStandard { get; }
        string VideoCameraAngleBroadcastExtended { get; }
        string VideoCameraAngleOtherBroadcastStartAssetId { get; }
        TimeSpan? VideoCameraAngleOtherBroadcastPositionStart { get; }
        string VideoCameraAngleOtherBroadcastEndAssetId { get; }
        TimeSpan? VideoCameraAngleOtherBroadcastPositionEnd { get; }
        string VideoCameraAngleOtherBroadcastStandard { get; }
        string VideoCameraAngleOtherBroadcastExtended { get; }
        string VideoCameraAngleCFStartAssetId { get; }
        TimeSpan? VideoCameraAngleCFPositionStart { get; }
        string VideoCameraAngleCFEndAssetId { get; }
        TimeSpan? VideoCameraAngleCFPositionEnd { get; }
        string VideoCameraAngleCFStandard { get; }
        string VideoCameraAngleCFExtended { get; }
        string VideoCameraAngleLHPOpenStartAssetId { get; }
        TimeSpan? VideoCameraAngleLHPOpenPositionStart { get; }
        string VideoCameraAngleLHPOpenEndAssetId { get; }
        TimeSpan? VideoCameraAngleLHPOpenPositionEnd { get; }
        string VideoCameraAngleLHPOpenStandard { get; }
        string VideoCameraAngleLHPOpenExtended { get; }
        string VideoCameraAngleRHHOpenStartAssetId { get; }
        TimeSpan? VideoCameraAngleRHHOpenPositionStart { get; }
        string VideoCameraAngleRHHOpenEndAssetId { get; }
        TimeSpan? VideoCameraAngleRHHOpenPositionEnd { get; }
        string VideoCameraAngleRHHOpenStandard { get; }
        string VideoCameraAngleRHHOpenExtended { get; }
        string VideoCameraAngleRHPOpenStartAssetId { get; }
        TimeSpan? VideoCameraAngleRHPOpenPositionStart { get; }
        string VideoCameraAngleRHPOpenEndAssetId { get; }
        TimeSpan? VideoCameraAngleRHPOpenPositionEnd { get; }
        string VideoCameraAngleRHPOpenStandard { get; }
        string VideoCameraAngleRHPOpenExtended { get; }
        string VideoCameraAngleLHHOpenStartAssetId { get; }
        TimeSpan? VideoCameraAngleLHHOpenPositionStart { get; }
        string VideoCameraAngleLHHOpenEndAssetId { get; }
        TimeSpan? VideoCameraAngleLHHOpenPositionEnd { get; }
        string VideoCameraAngleLHHOpenStandard { get; }
        string VideoCameraAngleLHHOpenExtended { get; }
        string VideoCameraAngleHighHomeStartAssetId { get; }
        TimeSpan? VideoCameraAngleHighHomePositionStart { get; }
        string VideoCameraAngleHighHomeEndAssetId { get; }
        TimeSpan? VideoCameraAngleHighHomePositionEnd { get; }
        string VideoCameraAngleHighHomeStandard { get; }
        string VideoCameraAngleHighHomeExtended { get; }
        string VideoCameraAngleAboveHomePlateStartAssetId { get; }
        TimeSpan? VideoCameraAngleAboveHomePlatePositionStart { get; }
        string VideoCameraAngleAboveHomePlateEndAssetId { get; }
        TimeSpan? VideoCameraAngleAboveHomePlatePositionEnd { get; }
        string VideoCameraAngleAboveHomePlateStandard { get; }
        string VideoCameraAngleAboveHomePlateExtended { get; }
        string VideoCameraAngleLowHomeStartAssetId { get; }
        TimeSpan? VideoCameraAngleLowHomePositionStart { get; }
        string VideoCameraAngleLowHomeEndAssetId { get; }
        TimeSpan? VideoCameraAngleLowHomePositionEnd { get; }
        string VideoCameraAngleLowHomeStandard { get; }
        string VideoCameraAngleLowHomeExtended { get; }
        string VideoCameraAngleBaserunnersStartAssetId { get; }
        TimeSpan? VideoCameraAngleBaserunnersPositionStart { get; }
        string VideoCameraAngleBaserunnersEndAssetId { get; }
        TimeSpan? VideoCameraAngleBaserunnersPositionEnd { get; }
        string VideoCameraAngleBaserunnersStandard { get; }
        string VideoCameraAngleBaserunnersExtended { get; }
        string VideoCameraAngleDefenseStartAssetId { get; }
        TimeSpan? VideoCameraAngleDefensePositionStart { get; }
        string VideoCameraAngleDefenseEndAssetId { get; }
        TimeSpan? VideoCameraAngleDefensePositionEnd { get; }
        string VideoCameraAngleDefenseStandard { get; }
        string VideoCameraAngleDefenseExtended { get; }
        string VideoCameraAngleOther1BSideStartAssetId { get; }
        TimeSpan? VideoCameraAngleOther1BSidePositionStart { get; }
        string VideoCameraAngleOther1BSideEndAssetId { get; }
        TimeSpan? VideoCameraAngleOther1BSidePositionEnd { get; }
        string VideoCameraAngleOther1BSideStandard { get; }
        string VideoCameraAngleOther1BSideExtended { get; }
        string VideoCameraAngleOther3BSideStartAssetId { get; }
        TimeSpan? VideoCameraAngleOther3BSidePositionStart { get; }
        string VideoCameraAngleOther3BSideEndAssetId { get; }
        TimeSpan? VideoCameraAngleOther3BSidePositionEnd { get; }
        string VideoCameraAngleOther3BSideStandard { get; }
        string VideoCameraAngleOther3BSideExtended { get; }
        string VideoCameraAngleOther1StartAssetId { get; }
        TimeSpan? VideoCameraAngleOther1PositionStart { get; }
        string VideoCameraAngleOther1EndAssetId { get; }
        TimeSpan? VideoCameraAngleOther1PositionEnd { get; }
        string VideoCameraAngleOther1Standard { get; }
        string VideoCameraAngleOther1Extended { get; }
        string VideoCameraAngleOther2StartAssetId { get; }
        TimeSpan? VideoCameraAngleOther2PositionStart { get; }
        string VideoCameraAngleOther2EndAssetId { get; }
        TimeSpan? VideoCameraAngleOther2PositionEnd { get; }
        string VideoCameraAngleOther2Standard { get; }
        string VideoCameraAngleOther2Extended { get; }
        string VideoCameraAngleOther3StartAssetId { get; }
        TimeSpan? VideoCameraAngleOther3PositionStart { get; }
        string VideoCameraAngleOther3EndAssetId { get; }
        TimeSpan? VideoCameraAngleOther3PositionEnd { get; }
        string VideoCameraAngleOther3Standard { get; }
        string VideoCameraAngleOther3Extended { get; }
        /// <summary>
        /// The session away-team name and id are plain strings, separate from the Session object
        /// and from the team references above.
        /// </summary>
        string SessionAwayTeamName { get; }
        string SessionAwayTeamId { get; }
        /// <summary>
        /// These three strings flatten IPitchBase members that are typed there, an enum for swing
        /// result and execution and an int array for intended zone. How the array is packed into
        /// one string is not defined here.
        /// </summary>
        string PitchSwingResult { get; }
        string PitchPitchExecution { get; }
        string PitchIntendedPitchZone { get; }
    }
}
