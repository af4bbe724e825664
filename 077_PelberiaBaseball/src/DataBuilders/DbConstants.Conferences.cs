/*
 * Holds baseball conference ids, most as a string id with a uint iid, and ready Conference objects
 * that each carry an EntityId, a name, an abbreviation and a League from Leagues. Divisions builds
 * its Division objects on these, and Teams builds on Divisions, so each Team reaches its
 * conference and league through them. Reading any Conference field first initializes Leagues,
 * because the constructors read Leagues fields. Leagues reads nothing back, so the chain has no
 * cycle.
 */
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.Games;

namespace Pelberia.Baseball.DataBuilders
{
    public static partial class DbConstants
    {
        public static class Conferences
        {
            /// <summary>
            /// This exhibition id has no iid constant.
            /// </summary>
            public const string MlbExhibitionId = "65f6201103620e9daabacf93";

            public const string CollegeD2Id = "582adb7c35be47a9274b6f20";

            /// <summary>
            /// The iids here are uint, while Competitions declares its iids as int.
            /// </summary>
            public const uint CollegeD2Iid = 206;

            public const string CollegeD3Id = "582adb7b35be47a9274b6f1f";

            public const uint CollegeD3Iid = 205;

            public const string CollegeNAIAId = "58e53bb84b8b545c04e1ddcb";

            public const uint CollegeNAIAIid = 343;

            public const string CollegeNCCAAId = "5c53400b4b8b536e0c726c05";

            public const uint CollegeNCCAAIid = 375;

            public const string CollegeUSCAAId = "5c53331c4b8b536e0c726bf4";

            public const uint CollegeUSCAAIid = 374;

            public const string JuniorCollegeNJCAAId = "5c93e6504b8b5729246d91c1";

            public const uint JuniorCollegeNJCAAIid = 379;

            public const string JuniorCollegeCCCAAId = "5c93e70b4b8b5729246d91c4";

            public const uint JuniorCollegeCCCAAIid = 378;

            public const string JuniorVarsityId = "5e13bd62a94009cf74a5b0e2";

            public const uint JuniorVarsityIid = 413;

            public const string NorthwestAthleticConferenceId = "5e1f1a4fb57e1521c892ac97";

            public const uint NorthwestAthleticConferenceIid = 414;

            public const string CanadianCollegeBaseballConferenceId = "5e4b4e3e8f280312ecc21420";

            public const uint CanadianCollegeBaseballConferenceIid = 420;

            public const string UnaffiliatedId = "6004809af84f85ba47affe3f";

            public const uint UnaffiliatedIid = 534;

            /// <summary>
            /// The EntityId values for these objects are written inline rather than as Id/Iid
            /// constants, so they can only be read back through the objects.
            /// </summary>
            public static readonly Conference AmericanLeague = new Conference(new EntityId("573d688d080cc2cbe8aecba4", 51), "American League", "AL", Leagues.Mlb);

            public static readonly Conference NationalLeague = new Conference(new EntityId("573d688d080cc2cbe8aecba3", 52), "National League", "NL", Leagues.Mlb);

            public static readonly Conference CapeCodConference = new Conference(new EntityId("5acf13984b8b5360a812295d", 365), "Cape Cod Conference", "CCBL", Leagues.CapeCode);

            public static readonly Conference Japan = new Conference(new EntityId("581ce7b68e614e21fcc68fe0", 333), "Japan", "JPN", Leagues.Npb);

            public static readonly Conference CollegeD1 = new Conference(new EntityId("582adb7b35be47a9274b6f1e", 204), "Div I", "D1", Leagues.College);

            public static readonly Conference TripleA = new Conference(new EntityId("5834a9e435be47a927637a98", 332), "Triple-A", "AAA", Leagues.Milb);

            public static readonly Conference DoubleA = new Conference(new EntityId("5834a9e435be47a927637a9c", 330), "Double-A", "AAX", Leagues.Milb);

            public static readonly Conference LMP = new Conference(new EntityId("5d9e2be24b8b507b5489027a", 404), "LMP", "LMP", Leagues.MexPac);

            /// <summary>
            /// Built with iid 0 and the same string id literal as the Pelberia league, division and
            /// team. The literal is repeated rather than shared, so an edit must touch each copy.
            /// </summary>
            public static readonly Conference Pelberia = new Conference(new EntityId("54457deb300969b132fd0c07", 0), "Pelberia", "DALTATO", Leagues.Pelberia);

            public static readonly Conference InternationalShowcase = new Conference(new EntityId("61b3bb433a3106a20543a89d", 629), "International Showcase", "IS", Leagues.InternationalShowcase);
        }
    }
}
