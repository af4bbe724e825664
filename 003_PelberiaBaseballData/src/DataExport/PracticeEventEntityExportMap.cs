/*
 * Configures how practice event entities are written as CSV columns with CsvHelper, giving each
 * column a header name and a fixed position. The constructor maps the practice-specific members
 * itself, then passes the caller's flag on to the inherited MapCommonFields. GetFieldIndex
 * overrides the base lookup and turns a column name into its position, so any mapping that asks
 * this class for a position gets it from one switch table. The column name constants serve both as
 * headers and as switch cases. They are inherited string constants, which is why they can appear
 * as case labels.
 */
using System;
using CsvHelper.Configuration;
using Pelberia.Baseball.DataContracts;
using LanvaLix.Baseball.Practice;

namespace Pelberia.Baseball.Data.DataExport
{
    /// <summary>
    /// Derived from the shared event map base, which supplies the Map helper used below and the
    /// column name constants.
    /// </summary>
    public sealed class PracticeEventEntityExportMap : EventEntityExportMapBase
    {
        /// <summary>
        /// Each Map call binds one member path of the entity to a column: Name sets the header text
        /// and Index sets the position taken from GetFieldIndex. The order of these calls does not
        /// decide column order. PracticeOwnerTeamId is mapped third, yet its index 7 places it
        /// after PracticeType (5) and PracticeGroupId (6). includeVideoFields is not read in this
        /// constructor; it is only handed on to MapCommonFields.
        /// </summary>
        public PracticeEventEntityExportMap(bool includeVideoFields)
        {
            // The entity's generic date member is written under the PracticeDate header, so the
            // same value gets a practice-specific column name.
            Map(m => m.EntityDate).Name(PracticeDate).Index(GetFieldIndex(PracticeDate));
            // Session members are reached through a navigation chain, so the practice id and type
            // columns come from the related session rather than from flat properties on the
            // entity.
            Map(m => m.Session.Id).Name(PracticeId).Index(GetFieldIndex(PracticeId));
            Map(m => m.EntityOwnerTeamId).Name(PracticeOwnerTeamId).Index(GetFieldIndex(PracticeOwnerTeamId));
            Map(m => m.Session.Type).Name(PracticeType).Index(GetFieldIndex(PracticeType));
            Map(m => m.TrainingWorkoutGroupId).Name(PracticeGroupId).Index(GetFieldIndex(PracticeGroupId));
            // League name goes two levels deep, through the session to its league.
            Map(m => m.Session.League.Name).Name(LeagueName).Index(GetFieldIndex(LeagueName));
            // The away team is read from flattened properties on the entity, while the home team
            // below is read through Session.HomeTeam. The two sides reach the same kind of data by
            // different routes.
            Map(m => m.SessionAwayTeamName).Name(AwayTeam).Index(GetFieldIndex(AwayTeam));
            Map(m => m.SessionAwayTeamId).Name(AwayTeamId).Index(GetFieldIndex(AwayTeamId));
            Map(m => m.Session.HomeTeam.Name).Name(HomeTeam).Index(GetFieldIndex(HomeTeam));
            Map(m => m.Session.HomeTeam.Id).Name(HomeTeamId).Index(GetFieldIndex(HomeTeamId));
            // These three pitch columns sit together at indices 48 to 50, between PitchZoneGroup
            // (47) and ContactType (51).
            Map(m => m.PitchPitchExecution).Name(PitchExecution).Index(GetFieldIndex(PitchExecution));
            Map(m => m.PitchIntendedPitchZone).Name(IntendedPitchZone).Index(GetFieldIndex(IntendedPitchZone));
            Map(m => m.PitchSwingResult).Name(SwingResult).Index(GetFieldIndex(SwingResult));
            // Called after every practice-specific mapping above, with the caller's flag passed on
            // unchanged. What it maps is defined in the base.
            MapCommonFields(includeVideoFields);
        }
        /// <summary>
        /// Maps a column name to its position, counting from 1, so no name yields 0. C# compares
        /// string switch cases exactly and case-sensitively, so a name must equal its constant
        /// character for character; anything else, null included, falls to the default. Because
        /// this is an override, calls to GetFieldIndex made through the base type resolve here too.
        /// Each number is used once and the runs have no gaps, so adding a column in the middle
        /// means shifting every later case by one to keep positions unique.
        /// </summary>
        protected override int GetFieldIndex(string fieldName)
        {
            switch (fieldName)
            {
                // The event type pair leads the row at 1 and 2, ahead of the practice identity
                // columns at 3 to 7.
                case EventType: return 1;
                case EventTypeIndex: return 2;
                case PracticeDate: return 3;
                case PracticeId: return 4;
                case PracticeType: return 5;
                case PracticeGroupId: return 6;
                case PracticeOwnerTeamId: return 7;
                case LeagueName: return 8;
                case AwayTeam: return 9;
                case AwayTeamId: return 10;
                // The owner team id columns for both teams get positions here (11 and 14), next to
                // their team name and id pairs. The constructor above maps neither of them
                // directly.
                case AwayTeamOwnerTeamId: return 11;
                case HomeTeam: return 12;
                case HomeTeamId: return 13;
                case HomeTeamOwnerTeamId: return 14;
                // Game state comes next, from 15 to 26: inning, plate appearance and pitch
                // counters, the count, outs and scores.
                case Inning: return 15;
                case InningTop: return 16;
                case InningPlateAppearanceNumber: return 17;
                case PitchNumInPlateAppearance: return 18;
                case PlateAppearanceResult: return 19;
                case Balls: return 20;
                case Strikes: return 21;
                case Outs: return 22;
                case AwayTeamScore: return 23;
                case HomeTeamScore: return 24;
                case Score: return 25;
                case LastEventInAtBat: return 26;
                // Pitcher, catcher and batter share a pattern of first name, last name, id and
                // owner team id. The pitcher adds pitching side (27 to 31), the catcher adds
                // nothing (32 to 35), and the batter adds batting side, order and position (36 to
                // 42).
                case PitcherNameFirst: return 27;
                case PitcherNameLast: return 28;
                case PitcherId: return 29;
                case PitcherIdOwnerTeamId: return 30;
                case PitcherInfoPitchingSide: return 31;
                case CatcherNameFirst: return 32;
                case CatcherNameLast: return 33;
                case CatcherId: return 34;
                case CatcherIdOwnerTeamId: return 35;
                case BatterNameFirst: return 36;
                case BatterNameLast: return 37;
                case BatterId: return 38;
                case BatterIdOwnerTeamId: return 39;
                case BatterInfoBattingSide: return 40;
                case BatterBattingOrder: return 41;
                case BatterPosition: return 42;
                // Pitch and contact details occupy 43 to 53. The three practice-only pitch columns
                // mapped in the constructor fall inside this run.
                case PitchSpeedMph: return 43;
                case PitchKind: return 44;
                case PitchResult: return 45;
                case PitchZone: return 46;
                case PitchZoneGroup: return 47;
                case PitchExecution: return 48;
                case IntendedPitchZone: return 49;
                case SwingResult: return 50;
                case ContactType: return 51;
                case ContactImpact: return 52;
                case ContactFieldZone: return 53;
                // Fielder touches come in four blocks of five: name first, name last, id, owner
                // team id and position. Order n starts at 54 + 5 × (n − 1), so order 3 starts at
                // 64 and order 4 ends at 73.
                case FielderTouchOrder1NameFirst: return 54;
                case FielderTouchOrder1NameLast: return 55;
                case FielderTouchOrder1FielderId: return 56;
                case FielderTouchOrder1FielderIdOwnerTeamId: return 57;
                case FielderTouchOrder1Position: return 58;
                case FielderTouchOrder2NameFirst: return 59;
                case FielderTouchOrder2NameLast: return 60;
                case FielderTouchOrder2FielderId: return 61;
                case FielderTouchOrder2FielderIdOwnerTeamId: return 62;
                case FielderTouchOrder2Position: return 63;
                case FielderTouchOrder3NameFirst: return 64;
                case FielderTouchOrder3NameLast: return 65;
                case FielderTouchOrder3FielderId: return 66;
                case FielderTouchOrder3FielderIdOwnerTeamId: return 67;
                case FielderTouchOrder3Position: return 68;
                case FielderTouchOrder4NameFirst: return 69;
                case FielderTouchOrder4NameLast: return 70;
                case FielderTouchOrder4FielderId: return 71;
                case FielderTouchOrder4FielderIdOwnerTeamId: return 72;
                case FielderTouchOrder4Position: return 73;
                // Nine defensive positions follow in blocks of four, from pitcher at 74 through
                // right field at 106, ending at 109 (74 + 9 × 4 − 1).
                case DefensePitcherNameFirst: return 74;
                case DefensePitcherNameLast: return 75;
                case DefensePitcherPlayerId: return 76;
                case DefensePitcherPlayerIdOwnerTeamId: return 77;
                case DefenseCatcherNameFirst: return 78;
                case DefenseCatcherNameLast: return 79;
                case DefenseCatcherPlayerId: return 80;
                case DefenseCatcherPlayerIdOwnerTeamId: return 81;
                case DefenseFirstBaseNameFirst: return 82;
                case DefenseFirstBaseNameLast: return 83;
                case DefenseFirstBasePlayerId: return 84;
                case DefenseFirstBasePlayerIdOwnerTeamId: return 85;
                case DefenseSecondBaseNameFirst: return 86;
                case DefenseSecondBaseNameLast: return 87;
                case DefenseSecondBasePlayerId: return 88;
                case DefenseSecondBasePlayerIdOwnerTeamId: return 89;
                case DefenseThirdBaseNameFirst: return 90;
                case DefenseThirdBaseNameLast: return 91;
                case DefenseThirdBasePlayerId: return 92;
                case DefenseThirdBasePlayerIdOwnerTeamId: return 93;
                case DefenseShortStopNameFirst: return 94;
                case DefenseShortStopNameLast: return 95;
                case DefenseShortStopPlayerId: return 96;
                case DefenseShortStopPlayerIdOwnerTeamId: return 97;
                case DefenseLeftFieldNameFirst: return 98;
                case DefenseLeftFieldNameLast: return 99;
                case DefenseLeftFieldPlayerId: return 100;
                case DefenseLeftFieldPlayerIdOwnerTeamId: return 101;
                case DefenseCenterFieldNameFirst: return 102;
                case DefenseCenterFieldNameLast: return 103;
                case DefenseCenterFieldPlayerId: return 104;
                case DefenseCenterFieldPlayerIdOwnerTeamId: return 105;
                case DefenseRightFieldNameFirst: return 106;
                case DefenseRightFieldNameLast: return 107;
                case DefenseRightFieldPlayerId: return 108;
                case DefenseRightFieldPlayerIdOwnerTeamId: return 109;
                // The runner at bat and the runners on first, second and third each take eight
                // columns: identity, start and end location, how, and run kind. At bat starts at
                // 110, and third runs from 134 to 141.
                case RunnerAtBatNameFirst: return 110;
                case RunnerAtBatNameLast: return 111;
                case RunnerAtBatPlayerId: return 112;
                case RunnerAtBatPlayerIdOwnerTeamId: return 113;
                case RunnerAtBatLocationStart: return 114;
                case RunnerAtBatLocationEnd: return 115;
                case RunnerAtBatHow: return 116;
                case RunnerAtBatRunKind: return 117;
                case RunnerOnFirstNameFirst: return 118;
                case RunnerOnFirstNameLast: return 119;
                case RunnerOnFirstPlayerId: return 120;
                case RunnerOnFirstPlayerIdOwnerTeamId: return 121;
                case RunnerOnFirstLocationStart: return 122;
                case RunnerOnFirstLocationEnd: return 123;
                case RunnerOnFirstHow: return 124;
                case RunnerOnFirstRunKind: return 125;
                case RunnerOnSecondNameFirst: return 126;
                case RunnerOnSecondNameLast: return 127;
                case RunnerOnSecondPlayerId: return 128;
                case RunnerOnSecondPlayerIdOwnerTeamId: return 129;
                case RunnerOnSecondLocationStart: return 130;
                case RunnerOnSecondLocationEnd: return 131;
                case RunnerOnSecondHow: return 132;
                case RunnerOnSecondRunKind: return 133;
                case RunnerOnThirdNameFirst: return 134;
                case RunnerOnThirdNameLast: return 135;
                case RunnerOnThirdPlayerId: return 136;
                case RunnerOnThirdPlayerIdOwnerTeamId: return 137;
                case RunnerOnThirdLocationStart: return 138;
                case RunnerOnThirdLocationEnd: return 139;
                case RunnerOnThirdHow: return 140;
                case RunnerOnThirdRunKind: return 141;
                // Start and end base occupants take four identity columns per base, with starts at
                // 142 to 153 and ends at 154 to 165.
                case StartRunnerOn1BNameFirst: return 142;
                case StartRunnerOn1BNameLast: return 143;
                case StartRunnerOn1BPlayerId: return 144;
                case StartRunnerOn1BPlayerIdOwnerTeamId: return 145;
                case StartRunnerOn2BNameFirst: return 146;
                case StartRunnerOn2BNameLast: return 147;
                case StartRunnerOn2BPlayerId: return 148;
                case StartRunnerOn2BPlayerIdOwnerTeamId: return 149;
                case StartRunnerOn3BNameFirst: return 150;
                case StartRunnerOn3BNameLast: return 151;
                case StartRunnerOn3BPlayerId: return 152;
                case StartRunnerOn3BPlayerIdOwnerTeamId: return 153;
                case EndRunnerOn1BNameFirst: return 154;
                case EndRunnerOn1BNameLast: return 155;
                case EndRunnerOn1BPlayerId: return 156;
                case EndRunnerOn1BPlayerIdOwnerTeamId: return 157;
                case EndRunnerOn2BNameFirst: return 158;
                case EndRunnerOn2BNameLast: return 159;
                case EndRunnerOn2BPlayerId: return 160;
                case EndRunnerOn2BPlayerIdOwnerTeamId: return 161;
                case EndRunnerOn3BNameFirst: return 162;
                case EndRunnerOn3BNameLast: return 163;
                case EndRunnerOn3BPlayerId: return 164;
                case EndRunnerOn3BPlayerIdOwnerTeamId: return 165;
                // Pickoff attempts use 166 to 177: five columns for the throwing fielder, five for
                // the receiving one, then the target location and the result.
                case PickoffAttemptFromFielderNameFirst: return 166;
                case PickoffAttemptFromFielderNameLast: return 167;
                case PickoffAttemptFromFielderPlayerId: return 168;
                case PickoffAttemptFromFielderPlayerIdOwnerTeamId: return 169;
                case PickoffAttemptFromFielderPosition: return 170;
                case PickoffAttemptToFielderNameFirst: return 171;
                case PickoffAttemptToFielderNameLast: return 172;
                case PickoffAttemptToFielderPlayerId: return 173;
                case PickoffAttemptToFielderPlayerIdOwnerTeamId: return 174;
                case PickoffAttemptToFielderPosition: return 175;
                case PickoffAttemptToLocation: return 176;
                case PickoffAttemptAttemptResult: return 177;
                // Video camera angles fill 178 to 279 in seventeen blocks of six: start asset id,
                // start position, end asset id, end position, standard and extended. The k-th
                // angle in this list starts at 178 + 6 × (k − 1), so the seventeenth, Other3,
                // starts at 274 and ends at 279, the highest real position.
                case VideoCameraAngleBroadcastStartAssetId: return 178;
                case VideoCameraAngleBroadcastPositionStart: return 179;
                case VideoCameraAngleBroadcastEndAssetId: return 180;
                case VideoCameraAngleBroadcastPositionEnd: return 181;
                case VideoCameraAngleBroadcastStandard: return 182;
                case VideoCameraAngleBroadcastExtended: return 183;
                case VideoCameraAngleOtherBroadcastStartAssetId: return 184;
                case VideoCameraAngleOtherBroadcastPositionStart: return 185;
                case VideoCameraAngleOtherBroadcastEndAssetId: return 186;
                case VideoCameraAngleOtherBroadcastPositionEnd: return 187;
                case VideoCameraAngleOtherBroadcastStandard: return 188;
                case VideoCameraAngleOtherBroadcastExtended: return 189;
                case VideoCameraAngleCfStartAssetId: return 190;
                case VideoCameraAngleCfPositionStart: return 191;
                case VideoCameraAngleCfEndAssetId: return 192;
                case VideoCameraAngleCfPositionEnd: return 193;
                case VideoCameraAngleCfStandard: return 194;
                case VideoCameraAngleCfExtended: return 195;
                case VideoCameraAngleLhpOpenStartAssetId: return 196;
                case VideoCameraAngleLhpOpenPositionStart: return 197;
                case VideoCameraAngleLhpOpenEndAssetId: return 198;
                case VideoCameraAngleLhpOpenPositionEnd: return 199;
                case VideoCameraAngleLhpOpenStandard: return 200;
                case VideoCameraAngleLhpOpenExtended: return 201;
                case VideoCameraAngleRhhOpenStartAssetId: return 202;
                case VideoCameraAngleRhhOpenPositionStart: return 203;
                case VideoCameraAngleRhhOpenEndAssetId: return 204;
                case VideoCameraAngleRhhOpenPositionEnd: return 205;
                case VideoCameraAngleRhhOpenStandard: return 206;
                case VideoCameraAngleRhhOpenExtended: return 207;
                case VideoCameraAngleRhpOpenStartAssetId: return 208;
                case VideoCameraAngleRhpOpenPositionStart: return 209;
                case VideoCameraAngleRhpOpenEndAssetId: return 210;
                case VideoCameraAngleRhpOpenPositionEnd: return 211;
                case VideoCameraAngleRhpOpenStandard: return 212;
                case VideoCameraAngleRhpOpenExtended: return 213;
                case VideoCameraAngleLhhOpenStartAssetId: return 214;
                case VideoCameraAngleLhhOpenPositionStart: return 215;
                case VideoCameraAngleLhhOpenEndAssetId: return 216;
                case VideoCameraAngleLhhOpenPositionEnd: return 217;
                case VideoCameraAngleLhhOpenStandard: return 218;
                case VideoCameraAngleLhhOpenExtended: return 219;
                case VideoCameraAngleHighHomeStartAssetId: return 220;
                case VideoCameraAngleHighHomePositionStart: return 221;
                case VideoCameraAngleHighHomeEndAssetId: return 222;
                case VideoCameraAngleHighHomePositionEnd: return 223;
                case VideoCameraAngleHighHomeStandard: return 224;
                case VideoCameraAngleHighHomeExtended: return 225;
                case VideoCameraAngleAboveHomePlateStartAssetId: return 226;
                case VideoCameraAngleAboveHomePlatePositionStart: return 227;
                case VideoCameraAngleAboveHomePlateEndAssetId: return 228;
                case VideoCameraAngleAboveHomePlatePositionEnd: return 229;
                case VideoCameraAngleAboveHomePlateStandard: return 230;
                case VideoCameraAngleAboveHomePlateExtended: return 231;
                case VideoCameraAngleLowHomeStartAssetId: return 232;
                case VideoCameraAngleLowHomePositionStart: return 233;
                case VideoCameraAngleLowHomeEndAssetId: return 234;
                case VideoCameraAngleLowHomePositionEnd: return 235;
                case VideoCameraAngleLowHomeStandard: return 236;
                case VideoCameraAngleLowHomeExtended: return 237;
                case VideoCameraAngleBaserunnersStartAssetId: return 238;
                case VideoCameraAngleBaserunnersPositionStart: return 239;
                case VideoCameraAngleBaserunnersEndAssetId: return 240;
                case VideoCameraAngleBaserunnersPositionEnd: return 241;
                case VideoCameraAngleBaserunnersStandard: return 242;
                case VideoCameraAngleBaserunnersExtended: return 243;
                case VideoCameraAngleDefenseStartAssetId: return 244;
                case VideoCameraAngleDefensePositionStart: return 245;
                case VideoCameraAngleDefenseEndAssetId: return 246;
                case VideoCameraAngleDefensePositionEnd: return 247;
                case VideoCameraAngleDefenseStandard: return 248;
                case VideoCameraAngleDefenseExtended: return 249;
                case VideoCameraAngleOther1BSideStartAssetId: return 250;
                case VideoCameraAngleOther1BSidePositionStart: return 251;
                case VideoCameraAngleOther1BSideEndAssetId: return 252;
                case VideoCameraAngleOther1BSidePositionEnd: return 253;
                case VideoCameraAngleOther1BSideStandard: return 254;
                case VideoCameraAngleOther1BSideExtended: return 255;
                case VideoCameraAngleOther3BSideStartAssetId: return 256;
                case VideoCameraAngleOther3BSidePositionStart: return 257;
                case VideoCameraAngleOther3BSideEndAssetId: return 258;
                case VideoCameraAngleOther3BSidePositionEnd: return 259;
                case VideoCameraAngleOther3BSideStandard: return 260;
                case VideoCameraAngleOther3BSideExtended: return 261;
                case VideoCameraAngleOther1StartAssetId: return 262;
                case VideoCameraAngleOther1PositionStart: return 263;
                case VideoCameraAngleOther1EndAssetId: return 264;
                case VideoCameraAngleOther1PositionEnd: return 265;
                case VideoCameraAngleOther1Standard: return 266;
                case VideoCameraAngleOther1Extended: return 267;
                case VideoCameraAngleOther2StartAssetId: return 268;
                case VideoCameraAngleOther2PositionStart: return 269;
                case VideoCameraAngleOther2EndAssetId: return 270;
                case VideoCameraAngleOther2PositionEnd: return 271;
                case VideoCameraAngleOther2Standard: return 272;
                case VideoCameraAngleOther2Extended: return 273;
                case VideoCameraAngleOther3StartAssetId: return 274;
                case VideoCameraAngleOther3PositionStart: return 275;
                case VideoCameraAngleOther3EndAssetId: return 276;
                case VideoCameraAngleOther3PositionEnd: return 277;
                case VideoCameraAngleOther3Standard: return 278;
                case VideoCameraAngleOther3Extended: return 279;
                // Any name not listed returns 999, far above the last real index 279. A larger
                // index places such a column after every listed one instead of raising an error.
                // Several unlisted names would all share this same value.
                default: return 999;
            }
        }
    }
}
