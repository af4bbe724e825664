/*
 * Holds test game identifiers and ready Game objects. Most games appear as a short abbreviation, a
 * string id and an int iid. Only some also have a Game object, which pairs those constants with a
 * date, two Teams entries, a Season from Seasons and Competitions.MlbRegularSeason. Reading any
 * Game field first initializes Teams, Seasons and Competitions, and through them Divisions,
 * Conferences and Leagues; none of these reads Games back, so static initialization has no cycle.
 * The constants are compile-time values and can be used before any object here exists.
 */
using System;
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.Games;

namespace Pelberia.Baseball.DataBuilders
{
    public static partial class DbConstants
    {
        public static class Games
        {
            /// <summary>
            /// Each Abbr constant labels the Id and Iid that follow it. Nothing here maps an
            /// abbreviation to its id, so callers pair them by name.
            /// </summary>
            public const string ReferenceGame1Abbr = "REF 1";

            public const string ReferenceGame1Id = "573d75ad080cc2cbe8c2cc53";

            public const int ReferenceGame1Iid = 281272;

            public const string ReferenceGame2Abbr = "REF 2";

            public const string ReferenceGame2Id = "573d75ad080cc2cbe8c2cc1b";

            public const int ReferenceGame2Iid = 281216;

            /// <summary>
            /// The DemoGame constants hold string ids even though they lack the Id suffix, and each
            /// is followed by its iid.
            /// </summary>
            public const string DemoGame1 = "573d75ad080cc2cbe8c2cf8c";

            public const int DemoGame1Iid = 282097;

            public const string DemoGame2 = "573d75ad080cc2cbe8c2cf98";

            public const int DemoGame2Iid = 282109;

            public const string DemoGame3 = "573d75ad080cc2cbe8c2cf8a";

            public const int DemoGame3Iid = 282095;

            public const string DemoGame4 = "573d75ad080cc2cbe8c2cf96";

            public const int DemoGame4Iid = 282107;

            /// <summary>
            /// DesiGame1 to DesiGame6 have only string ids; DesiGame7 is the one with an iid.
            /// </summary>
            public const string DesiGame1Id = "5817816035be47a92733ea87";

            public const string DesiGame2Id = "5817816035be47a92733ea88";

            public const string DesiGame3Id = "5817816035be47a92733ea89";

            public const string DesiGame4Id = "5817816035be47a92733ea8a";

            public const string DesiGame5Id = "5817816035be47a92733ea8b";

            public const string DesiGame6Id = " 58218b8435be47a9273e8156";

            public const string DesiGame7Id = "58248a3f35be47a927412840";

            public const int DesiGame7Iid = 362000;

            public const string ReferenceGame3Abbr = "REF 3";

            public const string ReferenceGame3Id = "573d75ae080cc2cbe8c2d1bb";

            public const int ReferenceGame3Iid = 282656;

            public const string ReferenceGame4Abbr = "REF 4";

            public const string ReferenceGame4Id = "573d70df080cc2cbe8bf3849";

            public const int ReferenceGame4Iid = 214842;

            // For PO 1-4
            public const string PickOffGame1Abbr = "PO 1";

            public const string PickOffGame1Id = "573d75ae080cc2cbe8c2d31e";

            public const int PickOffGame1Iid = 283011;

            public const string PickOffGame2Abbr = "PO 2";

            public const string PickOffGame2Id = "573d75ad080cc2cbe8c2cced";

            public const int PickOffGame2Iid = 281426;

            public const string PickOffGame3Abbr = "PO 3";

            public const string PickOffGame3Id = "573d75ae080cc2cbe8c2d085";

            public const int PickOffGame3Iid = 282347;

            public const string PickOffGame4Abbr = "PO 4";

            public const string PickOffGame4Id = "573d75ae080cc2cbe8c2d2ac";

            public const int PickOffGame4Iid = 282897;

            // For DH 1
            public const string DesignatedHitterGame1Abbr = "DH 1";

            public const string DesignatedHitterGame1Id = "573d75ae080cc2cbe8c2d2ce";

            public const int DesignatedHitterGame1Iid = 282931;

            // For PR 1
            public const string PinchRunnerGame1Abbr = "PR 1";

            /// <summary>
            /// These aliases of the DesiGame7 constants are resolved at compile time.
            /// PinchRunnerGame1 and DesiGame7 therefore always carry the same id and iid, and an
            /// edit to DesiGame7 moves both.
            /// </summary>
            public const string PinchRunnerGame1Id = DesiGame7Id;

            public const int PinchRunnerGame1Iid = DesiGame7Iid;

            // For Balk 1-3
            public const string BalkGame1Abbr = "BALK 1";

            public const string BalkGame1Id = "573d75ae080cc2cbe8c2d068";

            public const int BalkGame1Iid = 282317;

            public const string BalkGame2Abbr = "BALK 2";

            public const string BalkGame2Id = "573d75ae080cc2cbe8c2d393";

            public const int BalkGame2Iid = 283128;

            public const string BalkGame3Abbr = "BALK 3";

            public const string BalkGame3Id = "573d70df080cc2cbe8bf321f";

            public const int BalkGame3Iid = 213264;

            // For Wild Pitch
            public const string WildPitchGameId = "573d70df080cc2cbe8bf36d4";

            // For Passed Ball
            public const string PassedBallGameId = "573d70df080cc2cbe8bf36d4";

            /// <summary>
            /// This id and KibanaGameAbbr have no iid and no Game object.
            /// </summary>
            public const string KibanaGameId = "5abe41274945cf6a4142938c";

            public const string KibanaGameAbbr = "KIBANA";

            /// <summary>
            /// The TrackMan, Npb and Cv constants each have an abbreviation, an id and an iid, and
            /// each backs a Game object below.
            /// </summary>
            public const string TrackManGameAbbr = "TRACK";

            public const string TrackManGameId = "5ae86873da5c2a58a857a504";

            public const int TrackManGameIid = 527793;

            public const string NpbGameAbbr = "NPB";

            public const string NpbGameId = "5aaa669fda5c2a228c26aff1";

            public const int NpbGameIid = 518223;

            public const string CvGameAbbr = "CV 1";

            public const string CvGameId = "5c4764ae11e744a3e870009d";

            public const int CvGameIid = 601215;

            /// <summary>
            /// ReferenceGame5 has an id and an iid only, with no abbreviation and no Game object.
            /// </summary>
            public const string ReferenceGame5Id = "5f18909ee0962f87adcfaa23";

            public const int ReferenceGame5Iid = 734302;

            /// <summary>
            /// A plain name string rather than a game id.
            /// </summary>
            public const string EntityCustomTags = "EntityCustomTags";

            /// <summary>
            /// Built from the ReferenceGame1 constants, so the object and the raw Id/Iid always
            /// agree. The teams, season and competition are read from the static fields of Teams,
            /// Seasons and Competitions.
            /// </summary>
            public static readonly Game ReferenceGame1 = new Game(
                new EntityId(ReferenceGame1Id, ReferenceGame1Iid),
                new DateTime(2016, 4, 8),
                Teams.LosAngelesDodgers,
                Teams.SanFranciscoGiants,
                Seasons.MLB.Season2016,
                Competitions.MlbRegularSeason);

            public static readonly Game ReferenceGame2 = new Game(
                new EntityId(ReferenceGame2Id, ReferenceGame2Iid),
                new DateTime(2016, 4, 4),
                Teams.MilwaukeeBrewers,
                Teams.SanFranciscoGiants,
                Seasons.MLB.Season2016,
                Competitions.MlbRegularSeason);

            public static readonly Game ReferenceGame3 = new Game(
                    new EntityId(ReferenceGame3Id, ReferenceGame3Iid),
                    new DateTime(2016, 7, 22),
                    Teams.AtlantaBraves,
                    Teams.ColoradoRockies,
                    Seasons.MLB.Season2016,
                    Competitions.MlbRegularSeason);

            public static readonly Game ReferenceGame4 = new Game(
                new EntityId(ReferenceGame4Id, ReferenceGame4Iid),
                new DateTime(2015, 8, 4),
                Teams.BostonRedSox,
                Teams.NewYorkYankees,
                Seasons.MLB.Season2015,
                Competitions.MlbRegularSeason);

            /// <summary>
            /// Uses the single-argument EntityId, so unlike the other games it has no iid and no id
            /// constant.
            /// </summary>
            public static readonly Game FakeModelGame = new Game(
                new EntityId("123"),
                new DateTime(2024, 8, 4),
                Teams.AtlantaBraves,
                Teams.NewYorkYankees,
                Seasons.MLB.Season2016,
                Competitions.MlbRegularSeason);

            /// <summary>
            /// The four pick-off games read the PickOffGame constants above, in the same order as
            /// the PO 1 to PO 4 abbreviations.
            /// </summary>
            public static readonly Game PickOffGame1 = new Game(
                new EntityId(PickOffGame1Id, PickOffGame1Iid),
                new DateTime(2016, 8, 18),
                Teams.MilwaukeeBrewers,
                Teams.ChicagoCubs,
                Seasons.MLB.Season2016,
                Competitions.MlbRegularSeason);

            public static readonly Game PickOffGame2 = new Game(
                new EntityId(PickOffGame2Id, PickOffGame2Iid),
                new DateTime(2016, 4, 20),
                Teams.OaklandAthletics,
                Teams.NewYorkYankees,
                Seasons.MLB.Season2016,
                Competitions.MlbRegularSeason);

            public static readonly Game PickOffGame3 = new Game(
                new EntityId(PickOffGame3Id, PickOffGame3Iid),
                new DateTime(2016, 6, 26),
                Teams.OaklandAthletics,
                Teams.LosAngelesAngels,
                Seasons.MLB.Season2016,
                Competitions.MlbRegularSeason);

            public static readonly Game PickOffGame4 = new Game(
                new EntityId(PickOffGame4Id, PickOffGame4Iid),
                new DateTime(2016, 8, 9),
                Teams.CincinnatiReds,
                Teams.StLouisCardinals,
                Seasons.MLB.Season2016,
                Competitions.MlbRegularSeason);

            public static readonly Game DesignatedHitterGame1 = new Game(
                new EntityId(DesignatedHitterGame1Id, DesignatedHitterGame1Iid),
                new DateTime(2016, 8, 12),
                Teams.ArizonaDiamondbacks,
                Teams.BostonRedSox,
                Seasons.MLB.Season2016,
                Competitions.MlbRegularSeason);

            /// <summary>
            /// Takes its id and iid through the PinchRunnerGame1 aliases, which makes it the Game
            /// object for DesiGame7 as well.
            /// </summary>
            public static readonly Game PinchRunnerGame1 = new Game(
                new EntityId(PinchRunnerGame1Id, PinchRunnerGame1Iid),
                new DateTime(2016, 11, 2),
                Teams.ChicagoCubs,
                Teams.ClevelandIndians,
                Seasons.MLB.Season2016,
                Competitions.MlbRegularSeason);

            /// <summary>
            /// This game and the two after it take their seasons from the ready Season objects in
            /// Seasons.CCBL, Seasons.NPB and Seasons.NCAA, while the games above all use MLB
            /// seasons.
            /// </summary>
            public static readonly Game TrackManGame = new Game(
                new EntityId(TrackManGameId, TrackManGameIid),
                new DateTime(2018, 6, 30),
                Teams.FalmouthCommodores,
                Teams.BourneBraves,
                Seasons.CCBL.Season2018,
                Competitions.MlbRegularSeason);

            public static readonly Game NpbGame = new Game(
                new EntityId(NpbGameId, NpbGameIid),
                new DateTime(2018, 9, 11),
                Teams.ChunichiDragons,
                Teams.HanshinTigers,
                Seasons.NPB.Season2018,
                Competitions.MlbRegularSeason);

            /// <summary>
            /// Seasons.NCAA.YellowSeason2019 is the only ready NCAA Season object; the other NCAA
            /// season ids can be reached only as strings or through Seasons.Get.
            /// </summary>
            public static readonly Game CvGame = new Game(
                new EntityId(CvGameId, CvGameIid),
                new DateTime(2019, 2, 16),
                Teams.CalStateFullerton,
                Teams.VanderbiltUniversity,
                Seasons.NCAA.YellowSeason2019,
                Competitions.MlbRegularSeason);
        }
    }
}
