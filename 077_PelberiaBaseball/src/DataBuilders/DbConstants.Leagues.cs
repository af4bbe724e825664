/*
 * Holds league ids, most as a string id with a uint iid, and ready League objects for the leagues
 * the rest of DbConstants builds on. GetByAbbr turns an exact abbreviation into one of those
 * objects, and Seasons.Get calls it after resolving a season id. Conferences reads the League
 * fields to build its objects, which makes Leagues the root of the League, Conference, Division
 * and Team chain. Its own static fields read only constants, so initializing it never touches
 * other DbConstants classes.
 */
using System;
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.Games;

namespace Pelberia.Baseball.DataBuilders
{
    public static partial class DbConstants
    {
        public static partial class Leagues
        {
            /// <summary>
            /// Each league has an Id string and, where one is given, a uint Iid next to it. The
            /// League objects at the end combine the pair into an EntityId.
            /// </summary>
            public const string MlbId = "573d688d080cc2cbe8aecba2";

            public const uint MlbIid = 64;

            public const string MilbId = "5834a73335be47a927637a89";

            public const uint MilbIid = 92;

            public const string CollegeId = "58248a3d35be47a927412839";

            public const uint CollegeIid = 90;

            public const string NpbId = "581ce39b8e614e21fcc68fdc";

            public const uint NpbIid = 93;

            /// <summary>
            /// Same value as Leagues.Green.KboId, written as a separate literal.
            /// </summary>
            public const string KboId = "5a838e644b8b53af9450902b";

            public const uint KboIid = 105;

            /// <summary>
            /// There is no League object for this abbreviation, and GetByAbbr has no "KBO" case, so
            /// passing it there throws.
            /// </summary>
            public const string KboAbbr = "KBO";

            public const string CapeCodeId = "5acf0ee94b8b5360a8122560";

            public const uint CapeCodeIid = 112;

            public const string EastCoastProLeagueId = "5b60e8e54b8b598318c6da39";

            public const uint EastCoastProLeagueIid = 115;

            public const string JuniorCollegeId = "5c93e4d24b8b5729246d91b9";

            public const uint JuniorCollegeIid = 119;

            public const string CpblId = "5e8caeb7bdf1dd3f143b1006";

            public const uint CpblIid = 153;

            public const string TrainingId = "5dc0730f4b8b500ba0a9027d";

            public const uint TrainingIid = 141;

            public const string AllStarId = "5be8cdc74b8b54326ccdcffb";

            public const uint AllStarIid = 116;

            public const string CaribbeanId = "5c5722dd4b8b515a70fae5c8"; // Caribbean Series

            public const uint CaribbeanIid = 117;

            public const string CubsId = "5d3f7fc94b8b4d67585c35b5";

            public const uint CubsIid = 128;

            public const string DominicanId = "5da206544b8b505a608009ae";

            public const uint DominicanIid = 140;

            public const string RobertoClementeId = "5dd2cbcc4b8b50a3e8e46172";

            public const uint RobertoClementeIid = 144;

            public const string VenezuelaId = "5dc35aa54b8b4e491ca0879e";

            public const uint VenezuelaIid = 142;

            public const string MexPacId = "5d9e2a9b4b8b507b5489026b";

            public const uint MexPacIid = 137;

            public const string CollegeFallBallId = "5da0ed6f4b8b4e496cc4bd6b";

            public const uint CollegeFallBallIid = 139;

            public const string MlbPdpId = "5ce318be4b8b514fb807d62f";

            public const uint MlbPdpIid = 124;

            public const string MlbShowcaseId = "5dccd5f04b8b4f7bf0bd63d8";

            public const uint MlbShowcaseIid = 143;

            public const string UsaBaseballId = "5d4aec2f4b8b5034942c7121";

            public const uint UsaBaseballIid = 129;

            public const string WestCoastLeagueEventsId = "5d8513944b8b504f301c39d2";

            public const uint WestCoastLeagueEventsIid = 136;

            public const string PbrId = "5e3b3125d9072d97a8bc5d51";

            public const uint PbrIid = 148;

            public const string FloridaCollegiateSummerLeagueId = "5efb85965dd1c54278a54e70";

            public const uint FloridaCollegiateSummerLeagueIid = 160;

            public const string NorthwoodsLeagueId = "5edaae38dddedb38d84fa0bb";

            public const uint NorthwoodsLeagueIid = 156;

            public const string PBRCollegeSummerLeagueId = "5ede61b5d7133f347c7a718f";

            public const uint PBRCollegeSummerLeagueIid = 157;

            public const string TexasCollegiateLeagueId = "5eff9208bc460a421059c74a";

            public const uint TexasCollegiateLeagueIid = 162;

            public const string ConstellationEnergyLeagueId = "5f08fdfcf337400f48cb7d1a";

            public const uint ConstellationEnergyLeagueIid = 164;

            public const string AreaCodeId = "5f20e8236706909e341f87d3";

            public const uint AreaCodeIid = 173;

            public const string ArizonaJuniorCollegeFallBallId = "5f57f82ec6f85d0001cf25a0";

            public const uint ArizonaJuniorCollegeFallBallIid = 181;

            /// <summary>
            /// This id has no iid, unlike its neighbours.
            /// </summary>
            public const string ArizonaFallId = "6356d681eb15900bae63aa97";

            public const string PerfectGameId = "5f501918aa10a1260cc2f183";

            public const uint PerfectGameIid = 180;

            public const string JuCoFallBallId = "5f4d4d103dc08d7c5060eee7";

            public const uint JuCoFallBallIid = 179;

            public const string CoastalPlainLeagueId = "5fb29e012115940001dd09b3";

            public const uint CoastalPlainLeagueIid = 188;

            public const string SanDiegoLeagueId = "5fb29f172115940001dd09b4";

            public const uint SanDiegoLeagueIid = 189;

            public const string CubanNationalSeriesId = "5f970da62650d70001a4c666";

            public const uint CubanNationalSeriesIid = 187;

            public const string NicaraguanProLeagueId = "5fdad699243e95ca6a016d29";

            public const uint NicaraguanProLeagueIid = 193;

            public const string ColombianProLeagueId = "5fdad404243e95ca6a016d27";

            public const uint ColombianProLeagueIid = 192;

            public const string AustralianBaseballLeagueId = "5f6b9ce66ad51c00017e0be8";

            public const uint AustralianBaseballLeagueIid = 183;

            public const string HighSchoolId = "5e4198229bd5a8a78c010f48";

            public const uint HighSchoolIid = 149;

            public const string JapanBaseballChallengeLeagueId = "605f4738667c69ead5d71716";

            public const uint JapanBaseballChallengeLeagueIid = 204;

            public const string BaseballBundesligaId = "605f47827e2bdddc3d2bf622";

            public const uint BaseballBundesligaIid = 203;

            /// <summary>
            /// From here down, the ids stand alone, with no iid constant and no League object.
            /// </summary>
            public const string ClubTeamsSummerId = "63d0184b9d1b294467579fb5";

            public const string CollegeSoftballId = "5e262cf54ac2d01cac2531ff";

            public const string FutureStarsSeriesId = "6601bafc5c2832d4ccc15653";

            public const string MediaId = "60d3975ab87fd6dd5313672e";

            public const string MlbInstructsId = "5f7746cacfdd5600011f47d7";

            public const string MlbTaxiSquadId = "5f24773c3178aece2ca8214c";

            public const string NoLeagueId = "580d63f31b427fb40b992b2e";

            public const string TestLeagueId = "58c249bb4b8b536ce07f76e9";

            public const string WorldBaseballClassicId = "5e6920b1228255a6402e5f29";

            /// <summary>
            /// Matches the abbreviation exactly and case-sensitively, with no trimming, unlike the
            /// environment GetByName lookups. Each case returns the League whose own abbreviation
            /// equals the case label; for example, GetByAbbr("NCAA") returns College, which was
            /// built with "NCAA". A null abbr matches no case label and takes the default branch.
            /// </summary>
            public static League GetByAbbr(string abbr)
            {
                switch (abbr)
                {
                    case "MLB":
                        return Mlb;

                    case "MILB":
                        return Milb;

                    // The label is "NCAA" while the field is College. Seasons.Get uses the same
                    // "NCAA" label to pick the NCAA season ids.
                    case "NCAA":
                        return College;

                    case "CCBL":
                        return CapeCode;

                    case "NPB":
                        return Npb;

                    case "JUCO":
                        return JuniorCollege;

                    // "SBT" resolves to the baseball Training league. The softball TrainingId in
                    // SoftballLeagues has no League object and cannot be reached here.
                    case "SBT":
                        return Training;

                    // MexPac, Pelberia and InternationalShowcase have League objects but no case
                    // here, so their abbreviations also throw, with the abbreviation in the
                    // message.
                    default:
                        throw new NotSupportedException($"League {abbr} is not supported.");
                }
            }

            /// <summary>
            /// These fields are declared after GetByAbbr, but the runtime initializes static fields
            /// no later than their first read, so GetByAbbr never returns an unset field. The
            /// initializers read only constants of this class.
            /// </summary>
            public static readonly League Mlb = new League(new EntityId(MlbId, MlbIid), "Major League Baseball", "MLB");

            public static readonly League Milb = new League(new EntityId(MilbId, MilbIid), "Minor League Baseball", "MILB");

            public static readonly League College = new League(new EntityId(CollegeId, CollegeIid), "College", "NCAA");

            public static readonly League Npb = new League(new EntityId(NpbId, NpbIid), "NPB", "NPB");

            public static readonly League CapeCode = new League(new EntityId(CapeCodeId, CapeCodeIid), "Cape Cod Baseball League", "CCBL");

            public static readonly League JuniorCollege = new League(new EntityId(JuniorCollegeId, JuniorCollegeIid), "Junior College", "JUCO");

            public static readonly League Training = new League(new EntityId(TrainingId, TrainingIid), "Baseball Training", "SBT");

            /// <summary>
            /// Reachable only by name, not through GetByAbbr; Conferences.LMP builds on it.
            /// </summary>
            public static readonly League MexPac = new League(new EntityId(MexPacId, MexPacIid), "Mexican Pacific League", "LMP");

            /// <summary>
            /// Built without an iid, and shares its string id with the Pelberia conference,
            /// division and team.
            /// </summary>
            public static readonly League Pelberia = new League(new EntityId("54457deb300969b132fd0c07"), "Pelberia", "DALTATO");

            /// <summary>
            /// Backs Conferences.InternationalShowcase, and through it
            /// Divisions.InternationalShowcase and Teams.HoustonInternal.
            /// </summary>
            public static readonly League InternationalShowcase = new League(new EntityId("61b3b96ccf0ad18fc8ec0127", 244), "International Showcase", "IS");
        }
    }
}
