/*
 * Defines the CsvHelper column layout used to export IEventEntity records. A block of protected
 * header-name constants feeds one method, MapCommonFields, which binds each exported event member
 * to a header name and a column index. Each column's header text is a constant's value. Its index
 * comes from the virtual GetFieldIndex, called with that same string, so each constant is both the
 * header and the lookup key for the position. Nothing is mapped until MapCommonFields runs, and
 * its flag decides whether the trailing video-angle columns are added. In this class GetFieldIndex
 * returns 0 for every name, so every column gets index 0 unless a subclass overrides it.
 */
using System;
using System.Linq;
using CsvHelper.Configuration;
using Pelberia.Baseball.DataContracts;
using LanvaLix.Baseball.Consolidated;
using LanvaLix.Sport;

namespace Pelberia.Baseball.Data.DataExport;

/// <summary>
/// Derives from CsvHelper's ClassMap over the IEventEntity interface, so one map serves whatever
/// event implementation CsvHelper is given. The class has no constructor that registers members, so
/// a new instance holds no member maps until MapCommonFields has run. After that, CsvHelper uses
/// the registered maps to decide which members become columns and what they are called. The class
/// is public and not abstract, so it can be created directly, and every column index then comes
/// from the base GetFieldIndex.
/// </summary>
public class EventEntityExportMapBase : ClassMap<IEventEntity>
{
    /// <summary>
    /// Header names are camelCase strings. MapCommonFields uses each constant twice: once in Name
    /// for the header text, and once in GetFieldIndex as the key for the column position. Changing
    /// a value therefore renames the exported header and also changes the key that any override of
    /// GetFieldIndex matches on, so both have to be kept in step. The constants are protected, so
    /// subclasses can pass the same keys.
    /// </summary>
    protected const string EventType = "eventType";
    protected const string EventTypeIndex = "eventTypeIndex";
    /// <summary>
    /// These game, practice, league and team constants share the camelCase form of the rest.
    /// MapCommonFields below does not bind any of them, so a column with one of these headers
    /// appears only where some other Map call in a subclass uses the constant.
    /// </summary>
    protected const string GameDate = "gameDate";
    protected const string GameNumber = "gameNumber";
    protected const string GameId = "gameId";
    protected const string GameOwnerTeamId = "gameOwnerTeamId";
    protected const string PracticeDate = "practiceDate";
    protected const string PracticeId = "practiceId";
    protected const string PracticeOwnerTeamId = "practiceOwnerTeamId";
    protected const string PracticeType = "practiceType";
    protected const string PracticeGroupId = "practiceGroupId";
    protected const string LeagueName = "leagueName";
    protected const string AwayTeam = "awayTeam";
    protected const string AwayTeamId = "awayTeamId";
    protected const string AwayTeamOwnerTeamId = "awayTeamOwnerTeamId";
    protected const string HomeTeam = "homeTeam";
    protected const string HomeTeamId = "homeTeamId";
    protected const string HomeTeamOwnerTeamId = "homeTeamOwnerTeamId";
    /// <summary>
    /// The inning and count headers are flat names, but their values come from a mix of flat
    /// members such as Inning and nested ones such as Count.Balls. The CSV header alone does not
    /// show which values sit in sub-objects, so check the Map expression before renaming a member.
    /// </summary>
    protected const string Inning = "inning";
    protected const string InningTop = "inningTop";
    protected const string InningPlateAppearanceNumber = "inningPlateAppearanceNumber";
    protected const string PitchNumInPlateAppearance = "pitchNumInPlateAppearance";
    protected const string PlateAppearanceResult = "plateAppearanceResult";
    protected const string Balls = "balls";
    protected const string Strikes = "strikes";
    protected const string Outs = "outs";
    protected const string AwayTeamScore = "awayTeamScore";
    protected const string HomeTeamScore = "homeTeamScore";
    /// <summary>
    /// Score is its own header, distinct from awayTeamScore and homeTeamScore above, and it is
    /// bound to its own property rather than built from the two team scores.
    /// </summary>
    protected const string Score = "score";
    protected const string LastEventInAtBat = "lastEventInAtBat";
    /// <summary>
    /// Pitcher name, id and owner-team columns are bound to flat IEventEntity properties. The
    /// catcher and batter names and ids below are instead read through nested Catcher and Batter
    /// objects, although their owner-team ids are flat too.
    /// </summary>
    protected const string PitcherNameFirst = "pitcherNameFirst";
    protected const string PitcherNameLast = "pitcherNameLast";
    protected const string PitcherId = "pitcherId";
    protected const string PitcherIdOwnerTeamId = "pitcherIdOwnerTeamId";
    /// <summary>
    /// This header is bound to PitchingSide on the PitcherInfo object, not to a flat pitcher
    /// property, so a missing PitcherInfo affects this column alone among the pitcher columns.
    /// </summary>
    protected const string PitcherInfoPitchingSide = "pitcherInfoPitchingSide";
    protected const string CatcherNameFirst = "catcherNameFirst";
    protected const string CatcherNameLast = "catcherNameLast";
    /// <summary>
    /// Catcher and batter ids use the plain suffix Id, while the defensive-position and runner ids
    /// further down use PlayerId, so the exported headers differ even where both are read from an
    /// Id member.
    /// </summary>
    protected const string CatcherId = "catcherId";
    protected const string CatcherIdOwnerTeamId = "catcherIdOwnerTeamId";
    protected const string BatterNameFirst = "batterNameFirst";
    protected const string BatterNameLast = "batterNameLast";
    protected const string BatterId = "batterId";
    protected const string BatterIdOwnerTeamId = "batterIdOwnerTeamId";
    protected const string BatterInfoBattingSide = "batterInfoBattingSide";
    protected const string BatterBattingOrder = "batterBattingOrder";
    protected const string BatterPosition = "batterPosition";
    /// <summary>
    /// The pitch headers pitchSpeedMph, pitchKind, pitchZone and pitchZoneGroup map to members of
    /// the nested Pitch object. pitchResult maps to the flat property PitchPitchResult, so a header
    /// and its property name do not always correspond one for one.
    /// </summary>
    protected const string PitchSpeedMph = "pitchSpeedMph";
    protected const string PitchKind = "pitchKind";
    protected const string PitchResult = "pitchResult";
    protected const string PitchZone = "pitchZone";
    protected const string PitchZoneGroup = "pitchZoneGroup";
    protected const string PitchExecution = "pitchExecution";
    protected const string IntendedPitchZone = "intendedPitchZone";
    protected const string SwingResult = "swingResult";
    protected const string ContactType = "contactType";
    protected const string ContactImpact = "contactImpact";
    protected const string ContactFieldZone = "contactFieldZone";
    /// <summary>
    /// Four fixed fielder slots, each with the same five suffixes: first name, last name, fielder
    /// id, the id's owner team, and position. The slot number is part of the header text, so a
    /// fifth slot would need five new constants, five new Map calls and whatever index an override
    /// assigns them.
    /// </summary>
    protected const string FielderTouchOrder1NameFirst = "fielderTouchOrder1NameFirst";
    protected const string FielderTouchOrder1NameLast = "fielderTouchOrder1NameLast";
    protected const string FielderTouchOrder1FielderId = "fielderTouchOrder1FielderId";
    protected const string FielderTouchOrder1FielderIdOwnerTeamId = "fielderTouchOrder1FielderIdOwnerTeamId";
    protected const string FielderTouchOrder1Position = "fielderTouchOrder1Position";
    protected const string FielderTouchOrder2NameFirst = "fielderTouchOrder2NameFirst";
    protected const string FielderTouchOrder2NameLast = "fielderTouchOrder2NameLast";
    protected const string FielderTouchOrder2FielderId = "fielderTouchOrder2FielderId";
    protected const string FielderTouchOrder2FielderIdOwnerTeamId = "fielderTouchOrder2FielderIdOwnerTeamId";
    protected const string FielderTouchOrder2Position = "fielderTouchOrder2Position";
    protected const string FielderTouchOrder3NameFirst = "fielderTouchOrder3NameFirst";
    protected const string FielderTouchOrder3NameLast = "fielderTouchOrder3NameLast";
    protected const string FielderTouchOrder3FielderId = "fielderTouchOrder3FielderId";
    protected const string FielderTouchOrder3FielderIdOwnerTeamId = "fielderTouchOrder3FielderIdOwnerTeamId";
    protected const string FielderTouchOrder3Position = "fielderTouchOrder3Position";
    protected const string FielderTouchOrder4NameFirst = "fielderTouchOrder4NameFirst";
    protected const string FielderTouchOrder4NameLast = "fielderTouchOrder4NameLast";
    protected const string FielderTouchOrder4FielderId = "fielderTouchOrder4FielderId";
    protected const string FielderTouchOrder4FielderIdOwnerTeamId = "fielderTouchOrder4FielderIdOwnerTeamId";
    protected const string FielderTouchOrder4Position = "fielderTouchOrder4Position";
    /// <summary>
    /// Nine defensive positions, from pitcher to right field, each with four columns: first name,
    /// last name, player id and the id's owner team. The name and id values are read through
    /// Defense.Lineup, and the owner-team id from a flat property on the event.
    /// </summary>
    protected const string DefensePitcherNameFirst = "defensePitcherNameFirst";
    protected const string DefensePitcherNameLast = "defensePitcherNameLast";
    protected const string DefensePitcherPlayerId = "defensePitcherPlayerId";
    protected const string DefensePitcherPlayerIdOwnerTeamId = "defensePitcherPlayerIdOwnerTeamId";
    protected const string DefenseCatcherNameFirst = "defenseCatcherNameFirst";
    protected const string DefenseCatcherNameLast = "defenseCatcherNameLast";
    protected const string DefenseCatcherPlayerId = "defenseCatcherPlayerId";
    protected const string DefenseCatcherPlayerIdOwnerTeamId = "defenseCatcherPlayerIdOwnerTeamId";
    protected const string DefenseFirstBaseNameFirst = "defenseFirstBaseNameFirst";
    protected const string DefenseFirstBaseNameLast = "defenseFirstBaseNameLast";
    protected const string DefenseFirstBasePlayerId = "defenseFirstBasePlayerId";
    protected const string DefenseFirstBasePlayerIdOwnerTeamId = "defenseFirstBasePlayerIdOwnerTeamId";
    protected const string DefenseSecondBaseNameFirst = "defenseSecondBaseNameFirst";
    protected const string DefenseSecondBaseNameLast = "defenseSecondBaseNameLast";
    protected const string DefenseSecondBasePlayerId = "defenseSecondBasePlayerId";
    protected const string DefenseSecondBasePlayerIdOwnerTeamId = "defenseSecondBasePlayerIdOwnerTeamId";
    protected const string DefenseThirdBaseNameFirst = "defenseThirdBaseNameFirst";
    protected const string DefenseThirdBaseNameLast = "defenseThirdBaseNameLast";
    protected const string DefenseThirdBasePlayerId = "defenseThirdBasePlayerId";
    protected const string DefenseThirdBasePlayerIdOwnerTeamId = "defenseThirdBasePlayerIdOwnerTeamId";
    protected const string DefenseShortStopNameFirst = "defenseShortStopNameFirst";
    protected const string DefenseShortStopNameLast = "defenseShortStopNameLast";
    protected const string DefenseShortStopPlayerId = "defenseShortStopPlayerId";
    protected const string DefenseShortStopPlayerIdOwnerTeamId = "defenseShortStopPlayerIdOwnerTeamId";
    protected const string DefenseLeftFieldNameFirst = "defenseLeftFieldNameFirst";
    protected const string DefenseLeftFieldNameLast = "defenseLeftFieldNameLast";
    protected const string DefenseLeftFieldPlayerId = "defenseLeftFieldPlayerId";
    protected const string DefenseLeftFieldPlayerIdOwnerTeamId = "defenseLeftFieldPlayerIdOwnerTeamId";
    protected const string DefenseCenterFieldNameFirst = "defenseCenterFieldNameFirst";
    protected const string DefenseCenterFieldNameLast = "defenseCenterFieldNameLast";
    protected const string DefenseCenterFieldPlayerId = "defenseCenterFieldPlayerId";
    protected const string DefenseCenterFieldPlayerIdOwnerTeamId = "defenseCenterFieldPlayerIdOwnerTeamId";
    protected const string DefenseRightFieldNameFirst = "defenseRightFieldNameFirst";
    protected const string DefenseRightFieldNameLast = "defenseRightFieldNameLast";
    protected const string DefenseRightFieldPlayerId = "defenseRightFieldPlayerId";
    protected const string DefenseRightFieldPlayerIdOwnerTeamId = "defenseRightFieldPlayerIdOwnerTeamId";
    /// <summary>
    /// The runner at bat and the runners on first, second and third each carry eight columns: name
    /// pair, player id, owner team, start and end location, how and run kind. All thirty-two are
    /// bound to flat event properties, not to nested runner objects.
    /// </summary>
    protected const string RunnerAtBatNameFirst = "runnerAtBatNameFirst";
    protected const string RunnerAtBatNameLast = "runnerAtBatNameLast";
    protected const string RunnerAtBatPlayerId = "runnerAtBatPlayerId";
    protected const string RunnerAtBatPlayerIdOwnerTeamId = "runnerAtBatPlayerIdOwnerTeamId";
    protected const string RunnerAtBatLocationStart = "runnerAtBatLocationStart";
    protected const string RunnerAtBatLocationEnd = "runnerAtBatLocationEnd";
    protected const string RunnerAtBatHow = "runnerAtBatHow";
    protected const string RunnerAtBatRunKind = "runnerAtBatRunKind";
    protected const string RunnerOnFirstNameFirst = "runnerOnFirstNameFirst";
    protected const string RunnerOnFirstNameLast = "runnerOnFirstNameLast";
    protected const string RunnerOnFirstPlayerId = "runnerOnFirstPlayerId";
    protected const string RunnerOnFirstPlayerIdOwnerTeamId = "runnerOnFirstPlayerIdOwnerTeamId";
    protected const string RunnerOnFirstLocationStart = "runnerOnFirstLocationStart";
    protected const string RunnerOnFirstLocationEnd = "runnerOnFirstLocationEnd";
    protected const string RunnerOnFirstHow = "runnerOnFirstHow";
    protected const string RunnerOnFirstRunKind = "runnerOnFirstRunKind";
    protected const string RunnerOnSecondNameFirst = "runnerOnSecondNameFirst";
    protected const string RunnerOnSecondNameLast = "runnerOnSecondNameLast";
    protected const string RunnerOnSecondPlayerId = "runnerOnSecondPlayerId";
    protected const string RunnerOnSecondPlayerIdOwnerTeamId = "runnerOnSecondPlayerIdOwnerTeamId";
    protected const string RunnerOnSecondLocationStart = "runnerOnSecondLocationStart";
    protected const string RunnerOnSecondLocationEnd = "runnerOnSecondLocationEnd";
    protected const string RunnerOnSecondHow = "runnerOnSecondHow";
    protected const string RunnerOnSecondRunKind = "runnerOnSecondRunKind";
    protected const string RunnerOnThirdNameFirst = "runnerOnThirdNameFirst";
    protected const string RunnerOnThirdNameLast = "runnerOnThirdNameLast";
    protected const string RunnerOnThirdPlayerId = "runnerOnThirdPlayerId";
    protected const string RunnerOnThirdPlayerIdOwnerTeamId = "runnerOnThirdPlayerIdOwnerTeamId";
    protected const string RunnerOnThirdLocationStart = "runnerOnThirdLocationStart";
    protected const string RunnerOnThirdLocationEnd = "runnerOnThirdLocationEnd";
    protected const string RunnerOnThirdHow = "runnerOnThirdHow";
    protected const string RunnerOnThirdRunKind = "runnerOnThirdRunKind";
    /// <summary>
    /// The C# identifiers spell the base as 1B, but the strings use lowercase 1b, so the exported
    /// header reads startRunnerOn1bNameFirst. Because the header follows the string, renaming the
    /// identifier alone leaves the CSV unchanged.
    /// </summary>
    protected const string StartRunnerOn1BNameFirst = "startRunnerOn1bNameFirst";
    protected const string StartRunnerOn1BNameLast = "startRunnerOn1bNameLast";
    protected const string StartRunnerOn1BPlayerId = "startRunnerOn1bPlayerId";
    protected const string StartRunnerOn1BPlayerIdOwnerTeamId = "startRunnerOn1bPlayerIdOwnerTeamId";
    protected const string StartRunnerOn2BNameFirst = "startRunnerOn2bNameFirst";
    protected const string StartRunnerOn2BNameLast = "startRunnerOn2bNameLast";
    protected const string StartRunnerOn2BPlayerId = "startRunnerOn2bPlayerId";
    protected const string StartRunnerOn2BPlayerIdOwnerTeamId = "startRunnerOn2bPlayerIdOwnerTeamId";
    protected const string StartRunnerOn3BNameFirst = "startRunnerOn3bNameFirst";
    protected const string StartRunnerOn3BNameLast = "startRunnerOn3bNameLast";
    protected const string StartRunnerOn3BPlayerId = "startRunnerOn3bPlayerId";
    protected const string StartRunnerOn3BPlayerIdOwnerTeamId = "startRunnerOn3bPlayerIdOwnerTeamId";
    /// <summary>
    /// The end-of-event occupants mirror the start block: three bases with four columns each, read
    /// from a second runner configuration, and only the owner-team id taken from a flat property.
    /// </summary>
    protected const string EndRunnerOn1BNameFirst = "endRunnerOn1bNameFirst";
    protected const string EndRunnerOn1BNameLast = "endRunnerOn1bNameLast";
    protected const string EndRunnerOn1BPlayerId = "endRunnerOn1bPlayerId";
    protected const string EndRunnerOn1BPlayerIdOwnerTeamId = "endRunnerOn1bPlayerIdOwnerTeamId";
    protected const string EndRunnerOn2BNameFirst = "endRunnerOn2bNameFirst";
    protected const string EndRunnerOn2BNameLast = "endRunnerOn2bNameLast";
    protected const string EndRunnerOn2BPlayerId = "endRunnerOn2bPlayerId";
    protected const string EndRunnerOn2BPlayerIdOwnerTeamId = "endRunnerOn2bPlayerIdOwnerTeamId";
    protected const string EndRunnerOn3BNameFirst = "endRunnerOn3bNameFirst";
    protected const string EndRunnerOn3BNameLast = "endRunnerOn3bNameLast";
    protected const string EndRunnerOn3BPlayerId = "endRunnerOn3bPlayerId";
    protected const string EndRunnerOn3BPlayerIdOwnerTeamId = "endRunnerOn3bPlayerIdOwnerTeamId";
    /// <summary>
    /// The header strings spell Pickoff as one word, while the bound properties spell it PickOff.
    /// The constant name and string PickoffAttemptAttemptResult repeat Attempt and are bound to the
    /// property PickoffAttemptResult, so header, constant and property read differently.
    /// </summary>
    protected const string PickoffAttemptFromFielderNameFirst = "pickoffAttemptFromFielderNameFirst";
    protected const string PickoffAttemptFromFielderNameLast = "pickoffAttemptFromFielderNameLast";
    protected const string PickoffAttemptFromFielderPlayerId = "pickoffAttemptFromFielderPlayerId";
    protected const string PickoffAttemptFromFielderPlayerIdOwnerTeamId = "pickoffAttemptFromFielderPlayerIdOwnerTeamId";
    protected const string PickoffAttemptFromFielderPosition = "pickoffAttemptFromFielderPosition";
    protected const string PickoffAttemptToFielderNameFirst = "pickoffAttemptToFielderNameFirst";
    protected const string PickoffAttemptToFielderNameLast = "pickoffAttemptToFielderNameLast";
    protected const string PickoffAttemptToFielderPlayerId = "pickoffAttemptToFielderPlayerId";
    protected const string PickoffAttemptToFielderPlayerIdOwnerTeamId = "pickoffAttemptToFielderPlayerIdOwnerTeamId";
    protected const string PickoffAttemptToFielderPosition = "pickoffAttemptToFielderPosition";
    protected const string PickoffAttemptToLocation = "pickoffAttemptToLocation";
    protected const string PickoffAttemptAttemptResult = "pickoffAttemptAttemptResult";
    /// <summary>
    /// The video constants follow one pattern. Each camera angle has six headers: start asset id,
    /// start position, end asset id, end position, Standard and Extended. Seventeen angles give 102
    /// names, and MapCommonFields registers them only when includeVideoFields is true.
    /// </summary>
    protected const string VideoCameraAngleBroadcastStartAssetId = "videoCameraAngleBroadcastStartAssetId";
    protected const string VideoCameraAngleBroadcastPositionStart = "videoCameraAngleBroadcastPositionStart";
    protected const string VideoCameraAngleBroadcastEndAssetId = "videoCameraAngleBroadcastEndAssetId";
    protected const string VideoCameraAngleBroadcastPositionEnd = "videoCameraAngleBroadcastPositionEnd";
    protected const string VideoCameraAngleBroadcastStandard = "videoCameraAngleBroadcastStandard";
    protected const string VideoCameraAngleBroadcastExtended = "videoCameraAngleBroadcastExtended";
    protected const string VideoCameraAngleOtherBroadcastStartAssetId = "videoCameraAngleOtherBroadcastStartAssetId";
    protected const string VideoCameraAngleOtherBroadcastPositionStart = "videoCameraAngleOtherBroadcastPositionStart";
    protected const string VideoCameraAngleOtherBroadcastEndAssetId = "videoCameraAngleOtherBroadcastEndAssetId";
    protected const string VideoCameraAngleOtherBroadcastPositionEnd = "videoCameraAngleOtherBroadcastPositionEnd";
    protected const string VideoCameraAngleOtherBroadcastStandard = "videoCameraAngleOtherBroadcastStandard";
    protected const string VideoCameraAngleOtherBroadcastExtended = "videoCameraAngleOtherBroadcastExtended";
    /// <summary>
    /// These identifiers use Cf casing, but the strings keep uppercase CF, and the bound property
    /// names also use CF. The same split applies to the Lhp, Rhh, Rhp and Lhh groups below, and in
    /// every case the header follows the string.
    /// </summary>
    protected const string VideoCameraAngleCfStartAssetId = "videoCameraAngleCFStartAssetId";
    protected const string VideoCameraAngleCfPositionStart = "videoCameraAngleCFPositionStart";
    protected const string VideoCameraAngleCfEndAssetId = "videoCameraAngleCFEndAssetId";
    protected const string VideoCameraAngleCfPositionEnd = "videoCameraAngleCFPositionEnd";
    protected const string VideoCameraAngleCfStandard = "videoCameraAngleCFStandard";
    protected const string VideoCameraAngleCfExtended = "videoCameraAngleCFExtended";
    protected const string VideoCameraAngleLhpOpenStartAssetId = "videoCameraAngleLHPOpenStartAssetId";
    protected const string VideoCameraAngleLhpOpenPositionStart = "videoCameraAngleLHPOpenPositionStart";
    protected const string VideoCameraAngleLhpOpenEndAssetId = "videoCameraAngleLHPOpenEndAssetId";
    protected const string VideoCameraAngleLhpOpenPositionEnd = "videoCameraAngleLHPOpenPositionEnd";
    protected const string VideoCameraAngleLhpOpenStandard = "videoCameraAngleLHPOpenStandard";
    protected const string VideoCameraAngleLhpOpenExtended = "videoCameraAngleLHPOpenExtended";
    protected const string VideoCameraAngleRhhOpenStartAssetId = "videoCameraAngleRHHOpenStartAssetId";
    protected const string VideoCameraAngleRhhOpenPositionStart = "videoCameraAngleRHHOpenPositionStart";
    protected const string VideoCameraAngleRhhOpenEndAssetId = "videoCameraAngleRHHOpenEndAssetId";
    protected const string VideoCameraAngleRhhOpenPositionEnd = "videoCameraAngleRHHOpenPositionEnd";
    protected const string VideoCameraAngleRhhOpenStandard = "videoCameraAngleRHHOpenStandard";
    protected const string VideoCameraAngleRhhOpenExtended = "videoCameraAngleRHHOpenExtended";
    protected const string VideoCameraAngleRhpOpenStartAssetId = "videoCameraAngleRHPOpenStartAssetId";
    protected const string VideoCameraAngleRhpOpenPositionStart = "videoCameraAngleRHPOpenPositionStart";
    protected const string VideoCameraAngleRhpOpenEndAssetId = "videoCameraAngleRHPOpenEndAssetId";
    protected const string VideoCameraAngleRhpOpenPositionEnd = "videoCameraAngleRHPOpenPositionEnd";
    protected const string VideoCameraAngleRhpOpenStandard = "videoCameraAngleRHPOpenStandard";
    protected const string VideoCameraAngleRhpOpenExtended = "videoCameraAngleRHPOpenExtended";
    protected const string VideoCameraAngleLhhOpenStartAssetId = "videoCameraAngleLHHOpenStartAssetId";
    protected const string VideoCameraAngleLhhOpenPositionStart = "videoCameraAngleLHHOpenPositionStart";
    protected const string VideoCameraAngleLhhOpenEndAssetId = "videoCameraAngleLHHOpenEndAssetId";
    protected const string VideoCameraAngleLhhOpenPositionEnd = "videoCameraAngleLHHOpenPositionEnd";
    protected const string VideoCameraAngleLhhOpenStandard = "videoCameraAngleLHHOpenStandard";
    protected const string VideoCameraAngleLhhOpenExtended = "videoCameraAngleLHHOpenExtended";
    /// <summary>
    /// HighHome, AboveHomePlate and LowHome are three separate angles, each with its own six
    /// columns, so the header count grows by six for every angle added.
    /// </summary>
    protected const string VideoCameraAngleHighHomeStartAssetId = "videoCameraAngleHighHomeStartAssetId";
    protected const string VideoCameraAngleHighHomePositionStart = "videoCameraAngleHighHomePositionStart";
    protected const string VideoCameraAngleHighHomeEndAssetId = "videoCameraAngleHighHomeEndAssetId";
    protected const string VideoCameraAngleHighHomePositionEnd = "videoCameraAngleHighHomePositionEnd";
    protected const string VideoCameraAngleHighHomeStandard = "videoCameraAngleHighHomeStandard";
    protected const string VideoCameraAngleHighHomeExtended = "videoCameraAngleHighHomeExtended";
    protected const string VideoCameraAngleAboveHomePlateStartAssetId = "videoCameraAngleAboveHomePlateStartAssetId";
    protected const string VideoCameraAngleAboveHomePlatePositionStart = "videoCameraAngleAboveHomePlatePositionStart";
    protected const string VideoCameraAngleAboveHomePlateEndAssetId = "videoCameraAngleAboveHomePlateEndAssetId";
    protected const string VideoCameraAngleAboveHomePlatePositionEnd = "videoCameraAngleAboveHomePlatePositionEnd";
    protected const string VideoCameraAngleAboveHomePlateStandard = "videoCameraAngleAboveHomePlateStandard";
    protected const string VideoCameraAngleAboveHomePlateExtended = "videoCameraAngleAboveHomePlateExtended";
    protected const string VideoCameraAngleLowHomeStartAssetId = "videoCameraAngleLowHomeStartAssetId";
    protected const string VideoCameraAngleLowHomePositionStart = "videoCameraAngleLowHomePositionStart";
    protected const string VideoCameraAngleLowHomeEndAssetId = "videoCameraAngleLowHomeEndAssetId";
    protected const string VideoCameraAngleLowHomePositionEnd = "videoCameraAngleLowHomePositionEnd";
    protected const string VideoCameraAngleLowHomeStandard = "videoCameraAngleLowHomeStandard";
    protected const string VideoCameraAngleLowHomeExtended = "videoCameraAngleLowHomeExtended";
    protected const string VideoCameraAngleBaserunnersStartAssetId = "videoCameraAngleBaserunnersStartAssetId";
    protected const string VideoCameraAngleBaserunnersPositionStart = "videoCameraAngleBaserunnersPositionStart";
    protected const string VideoCameraAngleBaserunnersEndAssetId = "videoCameraAngleBaserunnersEndAssetId";
    protected const string VideoCameraAngleBaserunnersPositionEnd = "videoCameraAngleBaserunnersPositionEnd";
    protected const string VideoCameraAngleBaserunnersStandard = "videoCameraAngleBaserunnersStandard";
    protected const string VideoCameraAngleBaserunnersExtended = "videoCameraAngleBaserunnersExtended";
    protected const string VideoCameraAngleDefenseStartAssetId = "videoCameraAngleDefenseStartAssetId";
    protected const string VideoCameraAngleDefensePositionStart = "videoCameraAngleDefensePositionStart";
    protected const string VideoCameraAngleDefenseEndAssetId = "videoCameraAngleDefenseEndAssetId";
    protected const string VideoCameraAngleDefensePositionEnd = "videoCameraAngleDefensePositionEnd";
    protected const string VideoCameraAngleDefenseStandard = "videoCameraAngleDefenseStandard";
    protected const string VideoCameraAngleDefenseExtended = "videoCameraAngleDefenseExtended";
    /// <summary>
    /// The 1BSide and 3BSide angles are separate from the numbered Other1 to Other3 angles further
    /// down. Other1BSide and Other1 share the same leading text, so a rename by text search has to
    /// match whole names to avoid touching both groups.
    /// </summary>
    protected const string VideoCameraAngleOther1BSideStartAssetId = "videoCameraAngleOther1BSideStartAssetId";
    protected const string VideoCameraAngleOther1BSidePositionStart = "videoCameraAngleOther1BSidePositionStart";
    protected const string VideoCameraAngleOther1BSideEndAssetId = "videoCameraAngleOther1BSideEndAssetId";
    protected const string VideoCameraAngleOther1BSidePositionEnd = "videoCameraAngleOther1BSidePositionEnd";
    protected const string VideoCameraAngleOther1BSideStandard = "videoCameraAngleOther1BSideStandard";
    protected const string VideoCameraAngleOther1BSideExtended = "videoCameraAngleOther1BSideExtended";
    protected const string VideoCameraAngleOther3BSideStartAssetId = "videoCameraAngleOther3BSideStartAssetId";
    protected const string VideoCameraAngleOther3BSidePositionStart = "videoCameraAngleOther3BSidePositionStart";
    protected const string VideoCameraAngleOther3BSideEndAssetId = "videoCameraAngleOther3BSideEndAssetId";
    protected const string VideoCameraAngleOther3BSidePositionEnd = "videoCameraAngleOther3BSidePositionEnd";
    protected const string VideoCameraAngleOther3BSideStandard = "videoCameraAngleOther3BSideStandard";
    protected const string VideoCameraAngleOther3BSideExtended = "videoCameraAngleOther3BSideExtended";
    protected const string VideoCameraAngleOther1StartAssetId = "videoCameraAngleOther1StartAssetId";
    protected const string VideoCameraAngleOther1PositionStart = "videoCameraAngleOther1PositionStart";
    protected const string VideoCameraAngleOther1EndAssetId = "videoCameraAngleOther1EndAssetId";
    protected const string VideoCameraAngleOther1PositionEnd = "videoCameraAngleOther1PositionEnd";
    protected const string VideoCameraAngleOther1Standard = "videoCameraAngleOther1Standard";
    protected const string VideoCameraAngleOther1Extended = "videoCameraAngleOther1Extended";
    protected const string VideoCameraAngleOther2StartAssetId = "videoCameraAngleOther2StartAssetId";
    protected const string VideoCameraAngleOther2PositionStart = "videoCameraAngleOther2PositionStart";
    protected const string VideoCameraAngleOther2EndAssetId = "videoCameraAngleOther2EndAssetId";
    protected const string VideoCameraAngleOther2PositionEnd = "videoCameraAngleOther2PositionEnd";
    protected const string VideoCameraAngleOther2Standard = "videoCameraAngleOther2Standard";
    protected const string VideoCameraAngleOther2Extended = "videoCameraAngleOther2Extended";
    protected const string VideoCameraAngleOther3StartAssetId = "videoCameraAngleOther3StartAssetId";
    protected const string VideoCameraAngleOther3PositionStart = "videoCameraAngleOther3PositionStart";
    protected const string VideoCameraAngleOther3EndAssetId = "videoCameraAngleOther3EndAssetId";
    protected const string VideoCameraAngleOther3PositionEnd = "videoCameraAngleOther3PositionEnd";
    protected const string VideoCameraAngleOther3Standard = "videoCameraAngleOther3Standard";
    protected const string VideoCameraAngleOther3Extended = "videoCameraAngleOther3Extended";

    /// <summary>
    /// Registers every common column with CsvHelper through Map, Name and Index, in a fixed order:
    /// event type, team owner ids, inning and count, pitcher, catcher, batter, pitch and contact,
    /// four fielder slots, nine defensive positions, four runner groups, start and end base
    /// occupants, the pickoff attempt, and finally the optional video angles. With
    /// includeVideoFields false it maps 164 columns; with true it maps 266. It is internal, so only
    /// code in this assembly, or one granted internal access, can call it.
    /// </summary>
    internal void MapCommonFields(bool includeVideoFields)
    {
        // Every line uses the same chain. Map selects the member by expression, Name sets the
        // header text from the constant, and Index sets the position from GetFieldIndex called
        // with the same constant. GetFieldIndex runs once per column at mapping time, not once per
        // record. With the base implementation, GetFieldIndex("eventType") returns 0, so this line
        // becomes Map(EventType).Name("eventType").Index(0).
        Map(m => m.EventType).Name(EventType).Index(GetFieldIndex(EventType));
        Map(m => m.EventTypeIndex).Name(EventTypeIndex).Index(GetFieldIndex(EventTypeIndex));

        // Only the owner-team ids of the away and home teams are mapped in this group, both from
        // flat properties. No team name or team id column is registered by this method.
        Map(m => m.AwayTeamOwnerTeamId).Name(AwayTeamOwnerTeamId).Index(GetFieldIndex(AwayTeamOwnerTeamId));
        Map(m => m.HomeTeamOwnerTeamId).Name(HomeTeamOwnerTeamId).Index(GetFieldIndex(HomeTeamOwnerTeamId));
        
        // Inning through LastEventInAtbat form twelve columns of game state for the event. Two of
        // them, balls and strikes, reach into a nested object, and the rest read flat properties.
        Map(m => m.Inning).Name(Inning).Index(GetFieldIndex(Inning));
        Map(m => m.InningTop).Name(InningTop).Index(GetFieldIndex(InningTop));
        Map(m => m.InningPlateAppearanceNumber).Name(InningPlateAppearanceNumber).Index(GetFieldIndex(InningPlateAppearanceNumber));
        Map(m => m.PitchNumInPlateAppearance).Name(PitchNumInPlateAppearance).Index(GetFieldIndex(PitchNumInPlateAppearance));
        Map(m => m.PlateAppearanceResult).Name(PlateAppearanceResult).Index(GetFieldIndex(PlateAppearanceResult));
        // Balls and Strikes are read through the nested Count object. CsvHelper handles a chained
        // expression like m.Count.Balls as a member of a referenced object rather than a member
        // declared on IEventEntity, so the value depends on what Count holds for each record.
        Map(m => m.Count.Balls).Name(Balls).Index(GetFieldIndex(Balls));
        Map(m => m.Count.Strikes).Name(Strikes).Index(GetFieldIndex(Strikes));
        Map(m => m.Outs).Name(Outs).Index(GetFieldIndex(Outs));
        Map(m => m.AwayTeamScore).Name(AwayTeamScore).Index(GetFieldIndex(AwayTeamScore));
        Map(m => m.HomeTeamScore).Name(HomeTeamScore).Index(GetFieldIndex(HomeTeamScore));
        Map(m => m.Score).Name(Score).Index(GetFieldIndex(Score));
        // The property is LastEventInAtbat with a lowercase b, and the header comes from the
        // LastEventInAtBat constant. Renaming either one alone does not change the other, because
        // the expression and the string are independent.
        Map(m => m.LastEventInAtbat).Name(LastEventInAtBat).Index(GetFieldIndex(LastEventInAtBat));
        
        // The pitcher's name, id and owner-team id come from four flat properties. This differs
        // from the catcher and batter below, whose names and ids are read through nested objects.
        Map(m => m.PitcherNameFirst).Name(PitcherNameFirst).Index(GetFieldIndex(PitcherNameFirst));
        Map(m => m.PitcherNameLast).Name(PitcherNameLast).Index(GetFieldIndex(PitcherNameLast));
        Map(m => m.PitcherId).Name(PitcherId).Index(GetFieldIndex(PitcherId));
        Map(m => m.PitcherIdOwnerTeamId).Name(PitcherIdOwnerTeamId).Index(GetFieldIndex(PitcherIdOwnerTeamId));
        // PitchingSide comes from the PitcherInfo object, which is separate from the flat pitcher
        // properties just above. The batter's side is read the same way, from BatterInfo.
        Map(m => m.PitcherInfo.PitchingSide).Name(PitcherInfoPitchingSide).Index(GetFieldIndex(PitcherInfoPitchingSide));
        // Catcher name and id are read from the nested Catcher object, and the exported headers
        // are catcherNameFirst, catcherNameLast and catcherId.
        Map(m => m.Catcher.NameFirst).Name(CatcherNameFirst).Index(GetFieldIndex(CatcherNameFirst));
        Map(m => m.Catcher.NameLast).Name(CatcherNameLast).Index(GetFieldIndex(CatcherNameLast));
        Map(m => m.Catcher.Id).Name(CatcherId).Index(GetFieldIndex(CatcherId));
        // The catcher's owner-team id is read from a flat event property rather than from Catcher.
        // The same split, with name and id nested and owner team flat, repeats for the batter,
        // every defensive position and every start and end runner below.
        Map(m => m.CatcherIdOwnerTeamId).Name(CatcherIdOwnerTeamId).Index(GetFieldIndex(CatcherIdOwnerTeamId));
        Map(m => m.Batter.NameFirst).Name(BatterNameFirst).Index(GetFieldIndex(BatterNameFirst));
        Map(m => m.Batter.NameLast).Name(BatterNameLast).Index(GetFieldIndex(BatterNameLast));
        Map(m => m.Batter.Id).Name(BatterId).Index(GetFieldIndex(BatterId));
        Map(m => m.BatterIdOwnerTeamId).Name(BatterIdOwnerTeamId).Index(GetFieldIndex(BatterIdOwnerTeamId));
        Map(m => m.BatterInfo.BattingSide).Name(BatterInfoBattingSide).Index(GetFieldIndex(BatterInfoBattingSide));
        // BattingOrder is read from the Batter object, while BatterPosition on the next line is a
        // flat event property. Both are exported as batter columns regardless of where the value
        // lives.
        Map(m => m.Batter.BattingOrder).Name(BatterBattingOrder).Index(GetFieldIndex(BatterBattingOrder));
        Map(m => m.BatterPosition).Name(BatterPosition).Index(GetFieldIndex(BatterPosition));
        // Speed, kind, zone and zone group are read through the nested Pitch object, but the pitch
        // result two lines down is not.
        Map(m => m.Pitch.PitchSpeedMph).Name(PitchSpeedMph).Index(GetFieldIndex(PitchSpeedMph));
        Map(m => m.Pitch.PitchKind).Name(PitchKind).Index(GetFieldIndex(PitchKind));
        // The property PitchPitchResult is exported under the shorter header pitchResult. The
        // header comes from the constant, so the doubled word never appears in the CSV.
        Map(m => m.PitchPitchResult).Name(PitchResult).Index(GetFieldIndex(PitchResult));
        Map(m => m.Pitch.PitchZone).Name(PitchZone).Index(GetFieldIndex(PitchZone));
        Map(m => m.Pitch.PitchZoneGroup).Name(PitchZoneGroup).Index(GetFieldIndex(PitchZoneGroup));
        // ContactContactType and ContactContactImpact export as contactType and contactImpact, and
        // ContactFieldZone keeps its own name. All three are flat event properties.
        Map(m => m.ContactContactType).Name(ContactType).Index(GetFieldIndex(ContactType));
        Map(m => m.ContactContactImpact).Name(ContactImpact).Index(GetFieldIndex(ContactImpact));
        Map(m => m.ContactFieldZone).Name(ContactFieldZone).Index(GetFieldIndex(ContactFieldZone));
        
        // The four fielder slots give twenty columns, all bound to flat properties, in slot order
        // 1 to 4 and within each slot in the order name first, name last, fielder id, owner team,
        // position.
        Map(m => m.FielderTouchOrder1NameFirst).Name(FielderTouchOrder1NameFirst).Index(GetFieldIndex(FielderTouchOrder1NameFirst));
        Map(m => m.FielderTouchOrder1NameLast).Name(FielderTouchOrder1NameLast).Index(GetFieldIndex(FielderTouchOrder1NameLast));
        Map(m => m.FielderTouchOrder1FielderId).Name(FielderTouchOrder1FielderId).Index(GetFieldIndex(FielderTouchOrder1FielderId));
        Map(m => m.FielderTouchOrder1FielderIdOwnerTeamId).Name(FielderTouchOrder1FielderIdOwnerTeamId).Index(GetFieldIndex(FielderTouchOrder1FielderIdOwnerTeamId));
        Map(m => m.FielderTouchOrder1Position).Name(FielderTouchOrder1Position).Index(GetFieldIndex(FielderTouchOrder1Position));
        Map(m => m.FielderTouchOrder2NameFirst).Name(FielderTouchOrder2NameFirst).Index(GetFieldIndex(FielderTouchOrder2NameFirst));
        Map(m => m.FielderTouchOrder2NameLast).Name(FielderTouchOrder2NameLast).Index(GetFieldIndex(FielderTouchOrder2NameLast));
        Map(m => m.FielderTouchOrder2FielderId).Name(FielderTouchOrder2FielderId).Index(GetFieldIndex(FielderTouchOrder2FielderId));
        Map(m => m.FielderTouchOrder2FielderIdOwnerTeamId).Name(FielderTouchOrder2FielderIdOwnerTeamId).Index(GetFieldIndex(FielderTouchOrder2FielderIdOwnerTeamId));
        Map(m => m.FielderTouchOrder2Position).Name(FielderTouchOrder2Position).Index(GetFieldIndex(FielderTouchOrder2Position));
        Map(m => m.FielderTouchOrder3NameFirst).Name(FielderTouchOrder3NameFirst).Index(GetFieldIndex(FielderTouchOrder3NameFirst));
        Map(m => m.FielderTouchOrder3NameLast).Name(FielderTouchOrder3NameLast).Index(GetFieldIndex(FielderTouchOrder3NameLast));
        Map(m => m.FielderTouchOrder3FielderId).Name(FielderTouchOrder3FielderId).Index(GetFieldIndex(FielderTouchOrder3FielderId));
        Map(m => m.FielderTouchOrder3FielderIdOwnerTeamId).Name(FielderTouchOrder3FielderIdOwnerTeamId).Index(GetFieldIndex(FielderTouchOrder3FielderIdOwnerTeamId));
        Map(m => m.FielderTouchOrder3Position).Name(FielderTouchOrder3Position).Index(GetFieldIndex(FielderTouchOrder3Position));
        Map(m => m.FielderTouchOrder4NameFirst).Name(FielderTouchOrder4NameFirst).Index(GetFieldIndex(FielderTouchOrder4NameFirst));
        Map(m => m.FielderTouchOrder4NameLast).Name(FielderTouchOrder4NameLast).Index(GetFieldIndex(FielderTouchOrder4NameLast));
        Map(m => m.FielderTouchOrder4FielderId).Name(FielderTouchOrder4FielderId).Index(GetFieldIndex(FielderTouchOrder4FielderId));
        Map(m => m.FielderTouchOrder4FielderIdOwnerTeamId).Name(FielderTouchOrder4FielderIdOwnerTeamId).Index(GetFieldIndex(FielderTouchOrder4FielderIdOwnerTeamId));
        Map(m => m.FielderTouchOrder4Position).Name(FielderTouchOrder4Position).Index(GetFieldIndex(FielderTouchOrder4Position));
        
        // Each defensive position reads its first name, last name and id through Defense.Lineup,
        // then its owner team from a flat property. This group maps thirty-six columns, from
        // pitcher through right field.
        Map(m => m.Defense.Lineup.Pitcher.NameFirst).Name(DefensePitcherNameFirst).Index(GetFieldIndex(DefensePitcherNameFirst));
        Map(m => m.Defense.Lineup.Pitcher.NameLast).Name(DefensePitcherNameLast).Index(GetFieldIndex(DefensePitcherNameLast));
        Map(m => m.Defense.Lineup.Pitcher.Id).Name(DefensePitcherPlayerId).Index(GetFieldIndex(DefensePitcherPlayerId));
        // The owner-team id for the defensive pitcher is a flat property, separate from the
        // Defense.Lineup.Pitcher values just above. The same holds for each of the eight positions
        // that follow.
        Map(m => m.DefensePitcherPlayerIdOwnerTeamId).Name(DefensePitcherPlayerIdOwnerTeamId).Index(GetFieldIndex(DefensePitcherPlayerIdOwnerTeamId));
        Map(m => m.Defense.Lineup.Catcher.NameFirst).Name(DefenseCatcherNameFirst).Index(GetFieldIndex(DefenseCatcherNameFirst));
        Map(m => m.Defense.Lineup.Catcher.NameLast).Name(DefenseCatcherNameLast).Index(GetFieldIndex(DefenseCatcherNameLast));
        Map(m => m.Defense.Lineup.Catcher.Id).Name(DefenseCatcherPlayerId).Index(GetFieldIndex(DefenseCatcherPlayerId));
        Map(m => m.DefenseCatcherPlayerIdOwnerTeamId).Name(DefenseCatcherPlayerIdOwnerTeamId).Index(GetFieldIndex(DefenseCatcherPlayerIdOwnerTeamId));
        Map(m => m.Defense.Lineup.FirstBase.NameFirst).Name(DefenseFirstBaseNameFirst).Index(GetFieldIndex(DefenseFirstBaseNameFirst));
        Map(m => m.Defense.Lineup.FirstBase.NameLast).Name(DefenseFirstBaseNameLast).Index(GetFieldIndex(DefenseFirstBaseNameLast));
        Map(m => m.Defense.Lineup.FirstBase.Id).Name(DefenseFirstBasePlayerId).Index(GetFieldIndex(DefenseFirstBasePlayerId));
        Map(m => m.DefenseFirstBasePlayerIdOwnerTeamId).Name(DefenseFirstBasePlayerIdOwnerTeamId).Index(GetFieldIndex(DefenseFirstBasePlayerIdOwnerTeamId));
        Map(m => m.Defense.Lineup.SecondBase.NameFirst).Name(DefenseSecondBaseNameFirst).Index(GetFieldIndex(DefenseSecondBaseNameFirst));
        Map(m => m.Defense.Lineup.SecondBase.NameLast).Name(DefenseSecondBaseNameLast).Index(GetFieldIndex(DefenseSecondBaseNameLast));
        Map(m => m.Defense.Lineup.SecondBase.Id).Name(DefenseSecondBasePlayerId).Index(GetFieldIndex(DefenseSecondBasePlayerId));
        Map(m => m.DefenseSecondBasePlayerIdOwnerTeamId).Name(DefenseSecondBasePlayerIdOwnerTeamId).Index(GetFieldIndex(DefenseSecondBasePlayerIdOwnerTeamId));
        Map(m => m.Defense.Lineup.ThirdBase.NameFirst).Name(DefenseThirdBaseNameFirst).Index(GetFieldIndex(DefenseThirdBaseNameFirst));
        Map(m => m.Defense.Lineup.ThirdBase.NameLast).Name(DefenseThirdBaseNameLast).Index(GetFieldIndex(DefenseThirdBaseNameLast));
        Map(m => m.Defense.Lineup.ThirdBase.Id).Name(DefenseThirdBasePlayerId).Index(GetFieldIndex(DefenseThirdBasePlayerId));
        Map(m => m.DefenseThirdBasePlayerIdOwnerTeamId).Name(DefenseThirdBasePlayerIdOwnerTeamId).Index(GetFieldIndex(DefenseThirdBasePlayerIdOwnerTeamId));
        Map(m => m.Defense.Lineup.ShortStop.NameFirst).Name(DefenseShortStopNameFirst).Index(GetFieldIndex(DefenseShortStopNameFirst));
        Map(m => m.Defense.Lineup.ShortStop.NameLast).Name(DefenseShortStopNameLast).Index(GetFieldIndex(DefenseShortStopNameLast));
        Map(m => m.Defense.Lineup.ShortStop.Id).Name(DefenseShortStopPlayerId).Index(GetFieldIndex(DefenseShortStopPlayerId));
        Map(m => m.DefenseShortStopPlayerIdOwnerTeamId).Name(DefenseShortStopPlayerIdOwnerTeamId).Index(GetFieldIndex(DefenseShortStopPlayerIdOwnerTeamId));
        Map(m => m.Defense.Lineup.LeftField.NameFirst).Name(DefenseLeftFieldNameFirst).Index(GetFieldIndex(DefenseLeftFieldNameFirst));
        Map(m => m.Defense.Lineup.LeftField.NameLast).Name(DefenseLeftFieldNameLast).Index(GetFieldIndex(DefenseLeftFieldNameLast));
        Map(m => m.Defense.Lineup.LeftField.Id).Name(DefenseLeftFieldPlayerId).Index(GetFieldIndex(DefenseLeftFieldPlayerId));
        Map(m => m.DefenseLeftFieldPlayerIdOwnerTeamId).Name(DefenseLeftFieldPlayerIdOwnerTeamId).Index(GetFieldIndex(DefenseLeftFieldPlayerIdOwnerTeamId));
        Map(m => m.Defense.Lineup.CenterField.NameFirst).Name(DefenseCenterFieldNameFirst).Index(GetFieldIndex(DefenseCenterFieldNameFirst));
        Map(m => m.Defense.Lineup.CenterField.NameLast).Name(DefenseCenterFieldNameLast).Index(GetFieldIndex(DefenseCenterFieldNameLast));
        Map(m => m.Defense.Lineup.CenterField.Id).Name(DefenseCenterFieldPlayerId).Index(GetFieldIndex(DefenseCenterFieldPlayerId));
        Map(m => m.DefenseCenterFieldPlayerIdOwnerTeamId).Name(DefenseCenterFieldPlayerIdOwnerTeamId).Index(GetFieldIndex(DefenseCenterFieldPlayerIdOwnerTeamId));
        Map(m => m.Defense.Lineup.RightField.NameFirst).Name(DefenseRightFieldNameFirst).Index(GetFieldIndex(DefenseRightFieldNameFirst));
        Map(m => m.Defense.Lineup.RightField.NameLast).Name(DefenseRightFieldNameLast).Index(GetFieldIndex(DefenseRightFieldNameLast));
        Map(m => m.Defense.Lineup.RightField.Id).Name(DefenseRightFieldPlayerId).Index(GetFieldIndex(DefenseRightFieldPlayerId));
        Map(m => m.DefenseRightFieldPlayerIdOwnerTeamId).Name(DefenseRightFieldPlayerIdOwnerTeamId).Index(GetFieldIndex(DefenseRightFieldPlayerIdOwnerTeamId));
        
        // The runner at bat and the runners on first, second and third give thirty-two
        // flat-property columns. Each runner has eight, ending with How and RunKind.
        Map(m => m.RunnerAtBatNameFirst).Name(RunnerAtBatNameFirst).Index(GetFieldIndex(RunnerAtBatNameFirst));
        Map(m => m.RunnerAtBatNameLast).Name(RunnerAtBatNameLast).Index(GetFieldIndex(RunnerAtBatNameLast));
        Map(m => m.RunnerAtBatPlayerId).Name(RunnerAtBatPlayerId).Index(GetFieldIndex(RunnerAtBatPlayerId));
        Map(m => m.RunnerAtBatPlayerIdOwnerTeamId).Name(RunnerAtBatPlayerIdOwnerTeamId).Index(GetFieldIndex(RunnerAtBatPlayerIdOwnerTeamId));
        Map(m => m.RunnerAtBatLocationStart).Name(RunnerAtBatLocationStart).Index(GetFieldIndex(RunnerAtBatLocationStart));
        Map(m => m.RunnerAtBatLocationEnd).Name(RunnerAtBatLocationEnd).Index(GetFieldIndex(RunnerAtBatLocationEnd));
        Map(m => m.RunnerAtBatHow).Name(RunnerAtBatHow).Index(GetFieldIndex(RunnerAtBatHow));
        Map(m => m.RunnerAtBatRunKind).Name(RunnerAtBatRunKind).Index(GetFieldIndex(RunnerAtBatRunKind));
        Map(m => m.RunnerOnFirstNameFirst).Name(RunnerOnFirstNameFirst).Index(GetFieldIndex(RunnerOnFirstNameFirst));
        Map(m => m.RunnerOnFirstNameLast).Name(RunnerOnFirstNameLast).Index(GetFieldIndex(RunnerOnFirstNameLast));
        Map(m => m.RunnerOnFirstPlayerId).Name(RunnerOnFirstPlayerId).Index(GetFieldIndex(RunnerOnFirstPlayerId));
        Map(m => m.RunnerOnFirstPlayerIdOwnerTeamId).Name(RunnerOnFirstPlayerIdOwnerTeamId).Index(GetFieldIndex(RunnerOnFirstPlayerIdOwnerTeamId));
        Map(m => m.RunnerOnFirstLocationStart).Name(RunnerOnFirstLocationStart).Index(GetFieldIndex(RunnerOnFirstLocationStart));
        Map(m => m.RunnerOnFirstLocationEnd).Name(RunnerOnFirstLocationEnd).Index(GetFieldIndex(RunnerOnFirstLocationEnd));
        Map(m => m.RunnerOnFirstHow).Name(RunnerOnFirstHow).Index(GetFieldIndex(RunnerOnFirstHow));
        Map(m => m.RunnerOnFirstRunKind).Name(RunnerOnFirstRunKind).Index(GetFieldIndex(RunnerOnFirstRunKind));
        Map(m => m.RunnerOnSecondNameFirst).Name(RunnerOnSecondNameFirst).Index(GetFieldIndex(RunnerOnSecondNameFirst));
        Map(m => m.RunnerOnSecondNameLast).Name(RunnerOnSecondNameLast).Index(GetFieldIndex(RunnerOnSecondNameLast));
        Map(m => m.RunnerOnSecondPlayerId).Name(RunnerOnSecondPlayerId).Index(GetFieldIndex(RunnerOnSecondPlayerId));
        Map(m => m.RunnerOnSecondPlayerIdOwnerTeamId).Name(RunnerOnSecondPlayerIdOwnerTeamId).Index(GetFieldIndex(RunnerOnSecondPlayerIdOwnerTeamId));
        Map(m => m.RunnerOnSecondLocationStart).Name(RunnerOnSecondLocationStart).Index(GetFieldIndex(RunnerOnSecondLocationStart));
        Map(m => m.RunnerOnSecondLocationEnd).Name(RunnerOnSecondLocationEnd).Index(GetFieldIndex(RunnerOnSecondLocationEnd));
        Map(m => m.RunnerOnSecondHow).Name(RunnerOnSecondHow).Index(GetFieldIndex(RunnerOnSecondHow));
        Map(m => m.RunnerOnSecondRunKind).Name(RunnerOnSecondRunKind).Index(GetFieldIndex(RunnerOnSecondRunKind));
        Map(m => m.RunnerOnThirdNameFirst).Name(RunnerOnThirdNameFirst).Index(GetFieldIndex(RunnerOnThirdNameFirst));
        Map(m => m.RunnerOnThirdNameLast).Name(RunnerOnThirdNameLast).Index(GetFieldIndex(RunnerOnThirdNameLast));
        Map(m => m.RunnerOnThirdPlayerId).Name(RunnerOnThirdPlayerId).Index(GetFieldIndex(RunnerOnThirdPlayerId));
        Map(m => m.RunnerOnThirdPlayerIdOwnerTeamId).Name(RunnerOnThirdPlayerIdOwnerTeamId).Index(GetFieldIndex(RunnerOnThirdPlayerIdOwnerTeamId));
        Map(m => m.RunnerOnThirdLocationStart).Name(RunnerOnThirdLocationStart).Index(GetFieldIndex(RunnerOnThirdLocationStart));
        Map(m => m.RunnerOnThirdLocationEnd).Name(RunnerOnThirdLocationEnd).Index(GetFieldIndex(RunnerOnThirdLocationEnd));
        Map(m => m.RunnerOnThirdHow).Name(RunnerOnThirdHow).Index(GetFieldIndex(RunnerOnThirdHow));
        Map(m => m.RunnerOnThirdRunKind).Name(RunnerOnThirdRunKind).Index(GetFieldIndex(RunnerOnThirdRunKind));
        
        // Starting occupants of first, second and third are read through
        // Runners.RunnerConfigurationStart, and each base's owner-team id comes from a flat
        // property. This gives twelve columns.
        Map(m => m.Runners.RunnerConfigurationStart.RunnerOn1b.NameFirst).Name(StartRunnerOn1BNameFirst).Index(GetFieldIndex(StartRunnerOn1BNameFirst));
        Map(m => m.Runners.RunnerConfigurationStart.RunnerOn1b.NameLast).Name(StartRunnerOn1BNameLast).Index(GetFieldIndex(StartRunnerOn1BNameLast));
        Map(m => m.Runners.RunnerConfigurationStart.RunnerOn1b.Id).Name(StartRunnerOn1BPlayerId).Index(GetFieldIndex(StartRunnerOn1BPlayerId));
        // The owner-team id is a flat property, not part of the RunnerOn1b object. Each of the
        // other five start and end runners follows the same pattern.
        Map(m => m.StartRunnerOn1BPlayerIdOwnerTeamId).Name(StartRunnerOn1BPlayerIdOwnerTeamId).Index(GetFieldIndex(StartRunnerOn1BPlayerIdOwnerTeamId));
        Map(m => m.Runners.RunnerConfigurationStart.RunnerOn2b.NameFirst).Name(StartRunnerOn2BNameFirst).Index(GetFieldIndex(StartRunnerOn2BNameFirst));
        Map(m => m.Runners.RunnerConfigurationStart.RunnerOn2b.NameLast).Name(StartRunnerOn2BNameLast).Index(GetFieldIndex(StartRunnerOn2BNameLast));
        Map(m => m.Runners.RunnerConfigurationStart.RunnerOn2b.Id).Name(StartRunnerOn2BPlayerId).Index(GetFieldIndex(StartRunnerOn2BPlayerId));
        Map(m => m.StartRunnerOn2BPlayerIdOwnerTeamId).Name(StartRunnerOn2BPlayerIdOwnerTeamId).Index(GetFieldIndex(StartRunnerOn2BPlayerIdOwnerTeamId));
        Map(m => m.Runners.RunnerConfigurationStart.RunnerOn3b.NameFirst).Name(StartRunnerOn3BNameFirst).Index(GetFieldIndex(StartRunnerOn3BNameFirst));
        Map(m => m.Runners.RunnerConfigurationStart.RunnerOn3b.NameLast).Name(StartRunnerOn3BNameLast).Index(GetFieldIndex(StartRunnerOn3BNameLast));
        Map(m => m.Runners.RunnerConfigurationStart.RunnerOn3b.Id).Name(StartRunnerOn3BPlayerId).Index(GetFieldIndex(StartRunnerOn3BPlayerId));
        Map(m => m.StartRunnerOn3BPlayerIdOwnerTeamId).Name(StartRunnerOn3BPlayerIdOwnerTeamId).Index(GetFieldIndex(StartRunnerOn3BPlayerIdOwnerTeamId));
        // Ending occupants use Runners.RunnerConfigurationEnd, with the same four columns per base
        // as the start block above. Together the start and end blocks add twenty-four columns.
        Map(m => m.Runners.RunnerConfigurationEnd.RunnerOn1b.NameFirst).Name(EndRunnerOn1BNameFirst).Index(GetFieldIndex(EndRunnerOn1BNameFirst));
        Map(m => m.Runners.RunnerConfigurationEnd.RunnerOn1b.NameLast).Name(EndRunnerOn1BNameLast).Index(GetFieldIndex(EndRunnerOn1BNameLast));
        Map(m => m.Runners.RunnerConfigurationEnd.RunnerOn1b.Id).Name(EndRunnerOn1BPlayerId).Index(GetFieldIndex(EndRunnerOn1BPlayerId));
        Map(m => m.EndRunnerOn1BPlayerIdOwnerTeamId).Name(EndRunnerOn1BPlayerIdOwnerTeamId).Index(GetFieldIndex(EndRunnerOn1BPlayerIdOwnerTeamId));
        Map(m => m.Runners.RunnerConfigurationEnd.RunnerOn2b.NameFirst).Name(EndRunnerOn2BNameFirst).Index(GetFieldIndex(EndRunnerOn2BNameFirst));
        Map(m => m.Runners.RunnerConfigurationEnd.RunnerOn2b.NameLast).Name(EndRunnerOn2BNameLast).Index(GetFieldIndex(EndRunnerOn2BNameLast));
        Map(m => m.Runners.RunnerConfigurationEnd.RunnerOn2b.Id).Name(EndRunnerOn2BPlayerId).Index(GetFieldIndex(EndRunnerOn2BPlayerId));
        Map(m => m.EndRunnerOn2BPlayerIdOwnerTeamId).Name(EndRunnerOn2BPlayerIdOwnerTeamId).Index(GetFieldIndex(EndRunnerOn2BPlayerIdOwnerTeamId));
        Map(m => m.Runners.RunnerConfigurationEnd.RunnerOn3b.NameFirst).Name(EndRunnerOn3BNameFirst).Index(GetFieldIndex(EndRunnerOn3BNameFirst));
        Map(m => m.Runners.RunnerConfigurationEnd.RunnerOn3b.NameLast).Name(EndRunnerOn3BNameLast).Index(GetFieldIndex(EndRunnerOn3BNameLast));
        Map(m => m.Runners.RunnerConfigurationEnd.RunnerOn3b.Id).Name(EndRunnerOn3BPlayerId).Index(GetFieldIndex(EndRunnerOn3BPlayerId));
        Map(m => m.EndRunnerOn3BPlayerIdOwnerTeamId).Name(EndRunnerOn3BPlayerIdOwnerTeamId).Index(GetFieldIndex(EndRunnerOn3BPlayerIdOwnerTeamId));

        // The from-fielder and to-fielder get five columns each, bound to flat PickOff-spelled
        // properties, under headers spelled pickoff. The two columns that follow complete the
        // twelve pickoff columns.
        Map(m => m.PickOffAttemptFromFielderNameFirst).Name(PickoffAttemptFromFielderNameFirst).Index(GetFieldIndex(PickoffAttemptFromFielderNameFirst));
        Map(m => m.PickOffAttemptFromFielderNameLast).Name(PickoffAttemptFromFielderNameLast).Index(GetFieldIndex(PickoffAttemptFromFielderNameLast));
        Map(m => m.PickOffAttemptFromFielderPlayerId).Name(PickoffAttemptFromFielderPlayerId).Index(GetFieldIndex(PickoffAttemptFromFielderPlayerId));
        Map(m => m.PickOffAttemptFromFielderPlayerIdOwnerTeamId).Name(PickoffAttemptFromFielderPlayerIdOwnerTeamId).Index(GetFieldIndex(PickoffAttemptFromFielderPlayerIdOwnerTeamId));
        Map(m => m.PickOffAttemptFromFielderPosition).Name(PickoffAttemptFromFielderPosition).Index(GetFieldIndex(PickoffAttemptFromFielderPosition));
        Map(m => m.PickOffAttemptToFielderNameFirst).Name(PickoffAttemptToFielderNameFirst).Index(GetFieldIndex(PickoffAttemptToFielderNameFirst));
        Map(m => m.PickOffAttemptToFielderNameLast).Name(PickoffAttemptToFielderNameLast).Index(GetFieldIndex(PickoffAttemptToFielderNameLast));
        Map(m => m.PickOffAttemptToFielderPlayerId).Name(PickoffAttemptToFielderPlayerId).Index(GetFieldIndex(PickoffAttemptToFielderPlayerId));
        Map(m => m.PickOffAttemptToFielderPlayerIdOwnerTeamId).Name(PickoffAttemptToFielderPlayerIdOwnerTeamId).Index(GetFieldIndex(PickoffAttemptToFielderPlayerIdOwnerTeamId));
        Map(m => m.PickOffAttemptToFielderPosition).Name(PickoffAttemptToFielderPosition).Index(GetFieldIndex(PickoffAttemptToFielderPosition));
        // The target location and the result are the only pickoff columns not tied to a fielder.
        // The result property PickoffAttemptResult is exported under the header
        // pickoffAttemptAttemptResult.
        Map(m => m.PickoffAttemptToLocation).Name(PickoffAttemptToLocation).Index(GetFieldIndex(PickoffAttemptToLocation));
        Map(m => m.PickoffAttemptResult).Name(PickoffAttemptAttemptResult).Index(GetFieldIndex(PickoffAttemptAttemptResult));
        
        // Returning here ends mapping before the video block. With includeVideoFields false, none
        // of the 102 video columns is registered, so those members are left out of the export. A
        // new common column has to be mapped above this line, or it will be skipped whenever the
        // flag is false.
        if (!includeVideoFields) return;
        
        // Each camera angle adds six columns in a fixed order: start asset id, start position, end
        // asset id, end position, Standard, Extended. This first group covers the Broadcast angle
        // and then OtherBroadcast.
        Map(m => m.VideoCameraAngleBroadcastStartAssetId).Name(VideoCameraAngleBroadcastStartAssetId).Index(GetFieldIndex(VideoCameraAngleBroadcastStartAssetId));
        Map(m => m.VideoCameraAngleBroadcastPositionStart).Name(VideoCameraAngleBroadcastPositionStart).Index(GetFieldIndex(VideoCameraAngleBroadcastPositionStart));
        Map(m => m.VideoCameraAngleBroadcastEndAssetId).Name(VideoCameraAngleBroadcastEndAssetId).Index(GetFieldIndex(VideoCameraAngleBroadcastEndAssetId));
        Map(m => m.VideoCameraAngleBroadcastPositionEnd).Name(VideoCameraAngleBroadcastPositionEnd).Index(GetFieldIndex(VideoCameraAngleBroadcastPositionEnd));
        Map(m => m.VideoCameraAngleBroadcastStandard).Name(VideoCameraAngleBroadcastStandard).Index(GetFieldIndex(VideoCameraAngleBroadcastStandard));
        Map(m => m.VideoCameraAngleBroadcastExtended).Name(VideoCameraAngleBroadcastExtended).Index(GetFieldIndex(VideoCameraAngleBroadcastExtended));
        Map(m => m.VideoCameraAngleOtherBroadcastStartAssetId).Name(VideoCameraAngleOtherBroadcastStartAssetId).Index(GetFieldIndex(VideoCameraAngleOtherBroadcastStartAssetId));
        Map(m => m.VideoCameraAngleOtherBroadcastPositionStart).Name(VideoCameraAngleOtherBroadcastPositionStart).Index(GetFieldIndex(VideoCameraAngleOtherBroadcastPositionStart));
        Map(m => m.VideoCameraAngleOtherBroadcastEndAssetId).Name(VideoCameraAngleOtherBroadcastEndAssetId).Index(GetFieldIndex(VideoCameraAngleOtherBroadcastEndAssetId));
        Map(m => m.VideoCameraAngleOtherBroadcastPositionEnd).Name(VideoCameraAngleOtherBroadcastPositionEnd).Index(GetFieldIndex(VideoCameraAngleOtherBroadcastPositionEnd));
        Map(m => m.VideoCameraAngleOtherBroadcastStandard).Name(VideoCameraAngleOtherBroadcastStandard).Index(GetFieldIndex(VideoCameraAngleOtherBroadcastStandard));
        Map(m => m.VideoCameraAngleOtherBroadcastExtended).Name(VideoCameraAngleOtherBroadcastExtended).Index(GetFieldIndex(VideoCameraAngleOtherBroadcastExtended));
        // The bound properties spell this angle CF in capitals, and the constants Cf. The header
        // text follows the string, so it reads videoCameraAngleCF.
        Map(m => m.VideoCameraAngleCFStartAssetId).Name(VideoCameraAngleCfStartAssetId).Index(GetFieldIndex(VideoCameraAngleCfStartAssetId));
        Map(m => m.VideoCameraAngleCFPositionStart).Name(VideoCameraAngleCfPositionStart).Index(GetFieldIndex(VideoCameraAngleCfPositionStart));
        Map(m => m.VideoCameraAngleCFEndAssetId).Name(VideoCameraAngleCfEndAssetId).Index(GetFieldIndex(VideoCameraAngleCfEndAssetId));
        Map(m => m.VideoCameraAngleCFPositionEnd).Name(VideoCameraAngleCfPositionEnd).Index(GetFieldIndex(VideoCameraAngleCfPositionEnd));
        Map(m => m.VideoCameraAngleCFStandard).Name(VideoCameraAngleCfStandard).Index(GetFieldIndex(VideoCameraAngleCfStandard));
        Map(m => m.VideoCameraAngleCFExtended).Name(VideoCameraAngleCfExtended).Index(GetFieldIndex(VideoCameraAngleCfExtended));
        // The LHPOpen, RHHOpen, RHPOpen and LHHOpen angles follow, with the properties and strings
        // in capitals and the identifiers in mixed case. Each angle still adds six columns.
        Map(m => m.VideoCameraAngleLHPOpenStartAssetId).Name(VideoCameraAngleLhpOpenStartAssetId).Index(GetFieldIndex(VideoCameraAngleLhpOpenStartAssetId));
        Map(m => m.VideoCameraAngleLHPOpenPositionStart).Name(VideoCameraAngleLhpOpenPositionStart).Index(GetFieldIndex(VideoCameraAngleLhpOpenPositionStart));
        Map(m => m.VideoCameraAngleLHPOpenEndAssetId).Name(VideoCameraAngleLhpOpenEndAssetId).Index(GetFieldIndex(VideoCameraAngleLhpOpenEndAssetId));
        Map(m => m.VideoCameraAngleLHPOpenPositionEnd).Name(VideoCameraAngleLhpOpenPositionEnd).Index(GetFieldIndex(VideoCameraAngleLhpOpenPositionEnd));
        Map(m => m.VideoCameraAngleLHPOpenStandard).Name(VideoCameraAngleLhpOpenStandard).Index(GetFieldIndex(VideoCameraAngleLhpOpenStandard));
        Map(m => m.VideoCameraAngleLHPOpenExtended).Name(VideoCameraAngleLhpOpenExtended).Index(GetFieldIndex(VideoCameraAngleLhpOpenExtended));
        Map(m => m.VideoCameraAngleRHHOpenStartAssetId).Name(VideoCameraAngleRhhOpenStartAssetId).Index(GetFieldIndex(VideoCameraAngleRhhOpenStartAssetId));
        Map(m => m.VideoCameraAngleRHHOpenPositionStart).Name(VideoCameraAngleRhhOpenPositionStart).Index(GetFieldIndex(VideoCameraAngleRhhOpenPositionStart));
        Map(m => m.VideoCameraAngleRHHOpenEndAssetId).Name(VideoCameraAngleRhhOpenEndAssetId).Index(GetFieldIndex(VideoCameraAngleRhhOpenEndAssetId));
        Map(m => m.VideoCameraAngleRHHOpenPositionEnd).Name(VideoCameraAngleRhhOpenPositionEnd).Index(GetFieldIndex(VideoCameraAngleRhhOpenPositionEnd));
        Map(m => m.VideoCameraAngleRHHOpenStandard).Name(VideoCameraAngleRhhOpenStandard).Index(GetFieldIndex(VideoCameraAngleRhhOpenStandard));
        Map(m => m.VideoCameraAngleRHHOpenExtended).Name(VideoCameraAngleRhhOpenExtended).Index(GetFieldIndex(VideoCameraAngleRhhOpenExtended));
        Map(m => m.VideoCameraAngleRHPOpenStartAssetId).Name(VideoCameraAngleRhpOpenStartAssetId).Index(GetFieldIndex(VideoCameraAngleRhpOpenStartAssetId));
        Map(m => m.VideoCameraAngleRHPOpenPositionStart).Name(VideoCameraAngleRhpOpenPositionStart).Index(GetFieldIndex(VideoCameraAngleRhpOpenPositionStart));
        Map(m => m.VideoCameraAngleRHPOpenEndAssetId).Name(VideoCameraAngleRhpOpenEndAssetId).Index(GetFieldIndex(VideoCameraAngleRhpOpenEndAssetId));
        Map(m => m.VideoCameraAngleRHPOpenPositionEnd).Name(VideoCameraAngleRhpOpenPositionEnd).Index(GetFieldIndex(VideoCameraAngleRhpOpenPositionEnd));
        Map(m => m.VideoCameraAngleRHPOpenStandard).Name(VideoCameraAngleRhpOpenStandard).Index(GetFieldIndex(VideoCameraAngleRhpOpenStandard));
        Map(m => m.VideoCameraAngleRHPOpenExtended).Name(VideoCameraAngleRhpOpenExtended).Index(GetFieldIndex(VideoCameraAngleRhpOpenExtended));
        Map(m => m.VideoCameraAngleLHHOpenStartAssetId).Name(VideoCameraAngleLhhOpenStartAssetId).Index(GetFieldIndex(VideoCameraAngleLhhOpenStartAssetId));
        Map(m => m.VideoCameraAngleLHHOpenPositionStart).Name(VideoCameraAngleLhhOpenPositionStart).Index(GetFieldIndex(VideoCameraAngleLhhOpenPositionStart));
        Map(m => m.VideoCameraAngleLHHOpenEndAssetId).Name(VideoCameraAngleLhhOpenEndAssetId).Index(GetFieldIndex(VideoCameraAngleLhhOpenEndAssetId));
        Map(m => m.VideoCameraAngleLHHOpenPositionEnd).Name(VideoCameraAngleLhhOpenPositionEnd).Index(GetFieldIndex(VideoCameraAngleLhhOpenPositionEnd));
        Map(m => m.VideoCameraAngleLHHOpenStandard).Name(VideoCameraAngleLhhOpenStandard).Index(GetFieldIndex(VideoCameraAngleLhhOpenStandard));
        Map(m => m.VideoCameraAngleLHHOpenExtended).Name(VideoCameraAngleLhhOpenExtended).Index(GetFieldIndex(VideoCameraAngleLhhOpenExtended));
        // HighHome, AboveHomePlate and LowHome each follow the same six-column pattern, bound to
        // properties named exactly like their constants.
        Map(m => m.VideoCameraAngleHighHomeStartAssetId).Name(VideoCameraAngleHighHomeStartAssetId).Index(GetFieldIndex(VideoCameraAngleHighHomeStartAssetId));
        Map(m => m.VideoCameraAngleHighHomePositionStart).Name(VideoCameraAngleHighHomePositionStart).Index(GetFieldIndex(VideoCameraAngleHighHomePositionStart));
        Map(m => m.VideoCameraAngleHighHomeEndAssetId).Name(VideoCameraAngleHighHomeEndAssetId).Index(GetFieldIndex(VideoCameraAngleHighHomeEndAssetId));
        Map(m => m.VideoCameraAngleHighHomePositionEnd).Name(VideoCameraAngleHighHomePositionEnd).Index(GetFieldIndex(VideoCameraAngleHighHomePositionEnd));
        Map(m => m.VideoCameraAngleHighHomeStandard).Name(VideoCameraAngleHighHomeStandard).Index(GetFieldIndex(VideoCameraAngleHighHomeStandard));
        Map(m => m.VideoCameraAngleHighHomeExtended).Name(VideoCameraAngleHighHomeExtended).Index(GetFieldIndex(VideoCameraAngleHighHomeExtended));
        Map(m => m.VideoCameraAngleAboveHomePlateStartAssetId).Name(VideoCameraAngleAboveHomePlateStartAssetId).Index(GetFieldIndex(VideoCameraAngleAboveHomePlateStartAssetId));
        Map(m => m.VideoCameraAngleAboveHomePlatePositionStart).Name(VideoCameraAngleAboveHomePlatePositionStart).Index(GetFieldIndex(VideoCameraAngleAboveHomePlatePositionStart));
        Map(m => m.VideoCameraAngleAboveHomePlateEndAssetId).Name(VideoCameraAngleAboveHomePlateEndAssetId).Index(GetFieldIndex(VideoCameraAngleAboveHomePlateEndAssetId));
        Map(m => m.VideoCameraAngleAboveHomePlatePositionEnd).Name(VideoCameraAngleAboveHomePlatePositionEnd).Index(GetFieldIndex(VideoCameraAngleAboveHomePlatePositionEnd));
        Map(m => m.VideoCameraAngleAboveHomePlateStandard).Name(VideoCameraAngleAboveHomePlateStandard).Index(GetFieldIndex(VideoCameraAngleAboveHomePlateStandard));
        Map(m => m.VideoCameraAngleAboveHomePlateExtended).Name(VideoCameraAngleAboveHomePlateExtended).Index(GetFieldIndex(VideoCameraAngleAboveHomePlateExtended));
        Map(m => m.VideoCameraAngleLowHomeStartAssetId).Name(VideoCameraAngleLowHomeStartAssetId).Index(GetFieldIndex(VideoCameraAngleLowHomeStartAssetId));
        Map(m => m.VideoCameraAngleLowHomePositionStart).Name(VideoCameraAngleLowHomePositionStart).Index(GetFieldIndex(VideoCameraAngleLowHomePositionStart));
        Map(m => m.VideoCameraAngleLowHomeEndAssetId).Name(VideoCameraAngleLowHomeEndAssetId).Index(GetFieldIndex(VideoCameraAngleLowHomeEndAssetId));
        Map(m => m.VideoCameraAngleLowHomePositionEnd).Name(VideoCameraAngleLowHomePositionEnd).Index(GetFieldIndex(VideoCameraAngleLowHomePositionEnd));
        Map(m => m.VideoCameraAngleLowHomeStandard).Name(VideoCameraAngleLowHomeStandard).Index(GetFieldIndex(VideoCameraAngleLowHomeStandard));
        Map(m => m.VideoCameraAngleLowHomeExtended).Name(VideoCameraAngleLowHomeExtended).Index(GetFieldIndex(VideoCameraAngleLowHomeExtended));
        // The Baserunners and Defense angles each add six columns. Their header text matches the
        // property names apart from the lowercase first letter.
        Map(m => m.VideoCameraAngleBaserunnersStartAssetId).Name(VideoCameraAngleBaserunnersStartAssetId).Index(GetFieldIndex(VideoCameraAngleBaserunnersStartAssetId));
        Map(m => m.VideoCameraAngleBaserunnersPositionStart).Name(VideoCameraAngleBaserunnersPositionStart).Index(GetFieldIndex(VideoCameraAngleBaserunnersPositionStart));
        Map(m => m.VideoCameraAngleBaserunnersEndAssetId).Name(VideoCameraAngleBaserunnersEndAssetId).Index(GetFieldIndex(VideoCameraAngleBaserunnersEndAssetId));
        Map(m => m.VideoCameraAngleBaserunnersPositionEnd).Name(VideoCameraAngleBaserunnersPositionEnd).Index(GetFieldIndex(VideoCameraAngleBaserunnersPositionEnd));
        Map(m => m.VideoCameraAngleBaserunnersStandard).Name(VideoCameraAngleBaserunnersStandard).Index(GetFieldIndex(VideoCameraAngleBaserunnersStandard));
        Map(m => m.VideoCameraAngleBaserunnersExtended).Name(VideoCameraAngleBaserunnersExtended).Index(GetFieldIndex(VideoCameraAngleBaserunnersExtended));
        Map(m => m.VideoCameraAngleDefenseStartAssetId).Name(VideoCameraAngleDefenseStartAssetId).Index(GetFieldIndex(VideoCameraAngleDefenseStartAssetId));
        Map(m => m.VideoCameraAngleDefensePositionStart).Name(VideoCameraAngleDefensePositionStart).Index(GetFieldIndex(VideoCameraAngleDefensePositionStart));
        Map(m => m.VideoCameraAngleDefenseEndAssetId).Name(VideoCameraAngleDefenseEndAssetId).Index(GetFieldIndex(VideoCameraAngleDefenseEndAssetId));
        Map(m => m.VideoCameraAngleDefensePositionEnd).Name(VideoCameraAngleDefensePositionEnd).Index(GetFieldIndex(VideoCameraAngleDefensePositionEnd));
        Map(m => m.VideoCameraAngleDefenseStandard).Name(VideoCameraAngleDefenseStandard).Index(GetFieldIndex(VideoCameraAngleDefenseStandard));
        Map(m => m.VideoCameraAngleDefenseExtended).Name(VideoCameraAngleDefenseExtended).Index(GetFieldIndex(VideoCameraAngleDefenseExtended));
        // Other1BSide and Other3BSide are separate angles from Other1, Other2 and Other3 below,
        // each with its own six columns.
        Map(m => m.VideoCameraAngleOther1BSideStartAssetId).Name(VideoCameraAngleOther1BSideStartAssetId).Index(GetFieldIndex(VideoCameraAngleOther1BSideStartAssetId));
        Map(m => m.VideoCameraAngleOther1BSidePositionStart).Name(VideoCameraAngleOther1BSidePositionStart).Index(GetFieldIndex(VideoCameraAngleOther1BSidePositionStart));
        Map(m => m.VideoCameraAngleOther1BSideEndAssetId).Name(VideoCameraAngleOther1BSideEndAssetId).Index(GetFieldIndex(VideoCameraAngleOther1BSideEndAssetId));
        Map(m => m.VideoCameraAngleOther1BSidePositionEnd).Name(VideoCameraAngleOther1BSidePositionEnd).Index(GetFieldIndex(VideoCameraAngleOther1BSidePositionEnd));
        Map(m => m.VideoCameraAngleOther1BSideStandard).Name(VideoCameraAngleOther1BSideStandard).Index(GetFieldIndex(VideoCameraAngleOther1BSideStandard));
        Map(m => m.VideoCameraAngleOther1BSideExtended).Name(VideoCameraAngleOther1BSideExtended).Index(GetFieldIndex(VideoCameraAngleOther1BSideExtended));
        Map(m => m.VideoCameraAngleOther3BSideStartAssetId).Name(VideoCameraAngleOther3BSideStartAssetId).Index(GetFieldIndex(VideoCameraAngleOther3BSideStartAssetId));
        Map(m => m.VideoCameraAngleOther3BSidePositionStart).Name(VideoCameraAngleOther3BSidePositionStart).Index(GetFieldIndex(VideoCameraAngleOther3BSidePositionStart));
        Map(m => m.VideoCameraAngleOther3BSideEndAssetId).Name(VideoCameraAngleOther3BSideEndAssetId).Index(GetFieldIndex(VideoCameraAngleOther3BSideEndAssetId));
        Map(m => m.VideoCameraAngleOther3BSidePositionEnd).Name(VideoCameraAngleOther3BSidePositionEnd).Index(GetFieldIndex(VideoCameraAngleOther3BSidePositionEnd));
        Map(m => m.VideoCameraAngleOther3BSideStandard).Name(VideoCameraAngleOther3BSideStandard).Index(GetFieldIndex(VideoCameraAngleOther3BSideStandard));
        Map(m => m.VideoCameraAngleOther3BSideExtended).Name(VideoCameraAngleOther3BSideExtended).Index(GetFieldIndex(VideoCameraAngleOther3BSideExtended));
        // The three numbered Other angles close the video block with eighteen columns. That brings
        // the block to 102 columns and the full map to 266.
        Map(m => m.VideoCameraAngleOther1StartAssetId).Name(VideoCameraAngleOther1StartAssetId).Index(GetFieldIndex(VideoCameraAngleOther1StartAssetId));
        Map(m => m.VideoCameraAngleOther1PositionStart).Name(VideoCameraAngleOther1PositionStart).Index(GetFieldIndex(VideoCameraAngleOther1PositionStart));
        Map(m => m.VideoCameraAngleOther1EndAssetId).Name(VideoCameraAngleOther1EndAssetId).Index(GetFieldIndex(VideoCameraAngleOther1EndAssetId));
        Map(m => m.VideoCameraAngleOther1PositionEnd).Name(VideoCameraAngleOther1PositionEnd).Index(GetFieldIndex(VideoCameraAngleOther1PositionEnd));
        Map(m => m.VideoCameraAngleOther1Standard).Name(VideoCameraAngleOther1Standard).Index(GetFieldIndex(VideoCameraAngleOther1Standard));
        Map(m => m.VideoCameraAngleOther1Extended).Name(VideoCameraAngleOther1Extended).Index(GetFieldIndex(VideoCameraAngleOther1Extended));
        Map(m => m.VideoCameraAngleOther2StartAssetId).Name(VideoCameraAngleOther2StartAssetId).Index(GetFieldIndex(VideoCameraAngleOther2StartAssetId));
        Map(m => m.VideoCameraAngleOther2PositionStart).Name(VideoCameraAngleOther2PositionStart).Index(GetFieldIndex(VideoCameraAngleOther2PositionStart));
        Map(m => m.VideoCameraAngleOther2EndAssetId).Name(VideoCameraAngleOther2EndAssetId).Index(GetFieldIndex(VideoCameraAngleOther2EndAssetId));
        Map(m => m.VideoCameraAngleOther2PositionEnd).Name(VideoCameraAngleOther2PositionEnd).Index(GetFieldIndex(VideoCameraAngleOther2PositionEnd));
        Map(m => m.VideoCameraAngleOther2Standard).Name(VideoCameraAngleOther2Standard).Index(GetFieldIndex(VideoCameraAngleOther2Standard));
        Map(m => m.VideoCameraAngleOther2Extended).Name(VideoCameraAngleOther2Extended).Index(GetFieldIndex(VideoCameraAngleOther2Extended));
        Map(m => m.VideoCameraAngleOther3StartAssetId).Name(VideoCameraAngleOther3StartAssetId).Index(GetFieldIndex(VideoCameraAngleOther3StartAssetId));
        Map(m => m.VideoCameraAngleOther3PositionStart).Name(VideoCameraAngleOther3PositionStart).Index(GetFieldIndex(VideoCameraAngleOther3PositionStart));
        Map(m => m.VideoCameraAngleOther3EndAssetId).Name(VideoCameraAngleOther3EndAssetId).Index(GetFieldIndex(VideoCameraAngleOther3EndAssetId));
        Map(m => m.VideoCameraAngleOther3PositionEnd).Name(VideoCameraAngleOther3PositionEnd).Index(GetFieldIndex(VideoCameraAngleOther3PositionEnd));
        Map(m => m.VideoCameraAngleOther3Standard).Name(VideoCameraAngleOther3Standard).Index(GetFieldIndex(VideoCameraAngleOther3Standard));
        // This is the last column registered. A new angle belongs after it and before the closing
        // brace, so that it stays inside the video-only block and is skipped when the flag is
        // false.
        Map(m => m.VideoCameraAngleOther3Extended).Name(VideoCameraAngleOther3Extended).Index(GetFieldIndex(VideoCameraAngleOther3Extended));
    }

    /// <summary>
    /// Supplies the column position for a header name. MapCommonFields calls it once per mapped
    /// column, each time with one of the constants above. Because it is virtual, a subclass
    /// override is used during that call. An override that reads state set in a subclass
    /// constructor body must have that state assigned before MapCommonFields runs, or it will see
    /// default values.
    /// </summary>
    protected virtual int GetFieldIndex(string fieldName) 
    {
        // The base returns 0 for every name, including names it does not recognise. Without an
        // override, all 164 or 266 columns therefore carry the same index, and any column order
        // then rests on how CsvHelper treats equal indexes rather than on distinct positions.
        return 0;
    } 
}
