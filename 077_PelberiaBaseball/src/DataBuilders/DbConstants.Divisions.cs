/*
 * Holds ready Division objects, each wrapping an inline EntityId, a name, an abbreviation and its
 * parent Conference. Teams passes these as each team's division, so a Team reaches its conference
 * and league through the Division's Conference. The first read of any field here initializes
 * Conferences, which in turn initializes Leagues.
 */
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.Games;

namespace Pelberia.Baseball.DataBuilders
{
    public static partial class DbConstants
    {
        public static class Divisions
        {
            /// <summary>
            /// The six MLB divisions are split between Conferences.AmericanLeague and
            /// Conferences.NationalLeague, and each abbreviation is made of the initials of its
            /// name.
            /// </summary>
            public static readonly Division AmericanLeagueEast = new Division(new EntityId("573d688d080cc2cbe8aecba9", 472), "American League East", "ALE", Conferences.AmericanLeague);

            public static readonly Division AmericanLeagueCentral = new Division(new EntityId("573d688d080cc2cbe8aecbaa", 473), "American League Central", "ALC", Conferences.AmericanLeague);

            public static readonly Division AmericanLeagueWest = new Division(new EntityId("573d688d080cc2cbe8aecba8", 474), "American League West", "ALW", Conferences.AmericanLeague);

            public static readonly Division NationalLeagueEast = new Division(new EntityId("573d688d080cc2cbe8aecba6", 475), "National League East", "NLE", Conferences.NationalLeague);

            public static readonly Division NationalLeagueCentral = new Division(new EntityId("573d688d080cc2cbe8aecba7", 476), "National League Central", "NLC", Conferences.NationalLeague);

            public static readonly Division NationalLeagueWest = new Division(new EntityId("573d688d080cc2cbe8aecba5", 477), "National League West", "NLW", Conferences.NationalLeague);

            /// <summary>
            /// Both Cape Cod divisions are tied to Conferences.CapeCodConference, but they sit
            /// apart: CCBLWest is here and ECCBL is further down.
            /// </summary>
            public static readonly Division CCBLWest = new Division(new EntityId("5acf13b44b8b5360a812297d", 1309), "West", "WCCBL", Conferences.CapeCodConference);

            /// <summary>
            /// Both NPB divisions hang off the single Conferences.Japan conference.
            /// </summary>
            public static readonly Division NpbCentral = new Division(new EntityId("59db73ca4b8b5429b05b4559", 1275), "Central League", "CNT", Conferences.Japan);

            public static readonly Division NpbPacific = new Division(new EntityId("581ce7ec8e614e21fcc68fe4", 1243), "Pacific League", "PAC", Conferences.Japan);

            /// <summary>
            /// These three college divisions all point at Conferences.CollegeD1.
            /// </summary>
            public static readonly Division BigWest = new Division(new EntityId("582adb8c35be47a9274b6f63", 1151), "Big West Conference", "BWC", Conferences.CollegeD1);

            public static readonly Division SouthEastern = new Division(new EntityId("582adb8c35be47a9274b6f50", 1129), "Southeastern Conference", "SC", Conferences.CollegeD1);

            public static readonly Division Big12 = new Division(new EntityId("582adb8c35be47a9274b6f43", 1173), "Big 12 Conference", "B1C", Conferences.CollegeD1);

            public static readonly Division ECCBL = new Division(new EntityId("5acf13da4b8b5360a812299d", 1308), "East", "ECCBL", Conferences.CapeCodConference);

            public static readonly Division TripleAEast = new Division(new EntityId("5834a9e735be47a927637aa2", 1308), "Triple-A East", "TAE", Conferences.TripleA);

            public static readonly Division DoubleACentral = new Division(new EntityId("5834a9e735be47a927637aad", 1242), "Double-A Central", "DAC", Conferences.DoubleA);

            public static readonly Division LMP = new Division(new EntityId("5d9e2c544b8b507b54890281", 1382), "LMP", "LMP", Conferences.LMP);

            /// <summary>
            /// Attached to Conferences.TripleA, the same conference as TripleAEast, so both lead to
            /// Leagues.Milb.
            /// </summary>
            public static readonly Division MexicanLeague = new Division(new EntityId("5834a9e735be47a927637aa9", 1234), "Mexican League", "MEX", Conferences.TripleA);

            /// <summary>
            /// Built with iid 0 and the shared Pelberia string id, written here as its own literal.
            /// </summary>
            public static readonly Division Pelberia = new Division(new EntityId("54457deb300969b132fd0c07", 0), "Pelberia", "DALTATO", Conferences.Pelberia);

            /// <summary>
            /// Also built with iid 0, while its parent conference has a non-zero iid.
            /// </summary>
            public static readonly Division InternationalShowcase = new Division(new EntityId("6657433c7171b20770669879", 0), "International Showcase", "IS", Conferences.InternationalShowcase);
        }
    }
}
