/*
 * Holds competition ids as string constants, most paired with an int iid, plus a few display-name
 * strings and three ready Competition objects. Each object wraps an Id/Iid pair in an EntityId, so
 * it follows any edit to those constants.
 */
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.Games;

namespace Pelberia.Baseball.DataBuilders
{
    public static partial class DbConstants
    {
        public static class Competitions
        {
            public const string MlbSpringTrainingId = "573d688d080cc2cbe8aecbab";

            public const string MlbRegularSeasonId = "573d688d080cc2cbe8aecbac"; // RegularSeason
            /// <summary>
            /// Of the five Mlb and Milb ids in this class, only MlbRegularSeasonId has an iid
            /// constant.
            /// </summary>
            public const int MLBRegularSeasonIid = 359;

            public const string MilbSpringTrainingId = "5834a73335be47a927637a8b";

            public const string MilbExtendedSpringTrainingId = "5834a73335be47a927637a8c";

            public const string MilbRegularSeasonId = "5834a73335be47a927637a8a"; // Regular Season

            /// <summary>
            /// These names are plain strings with no id attached; nothing in this class links them
            /// to the ids above.
            /// </summary>
            public const string SpringTraining = "Spring Training";

            public const string WildCardPlayoff = "Wild Card Playoff";

            public const string DivisionSeries = "Division Series";

            public const string LeagueChampionshipSeries = "League Championship Series";

            public const string SuperRegionals = "Super Regionals";

            public const string WorldSeries = "World Series";

            public const string ProfessionalId = "5dc075094b8b500ba0a902b5";

            public const int ProfessionalIid = 807;

            public const string D1CollegeId = "5dc0751f4b8b500ba0a902b6";

            public const int D1CollegeIid = 808;

            public const string NonD1CollegeId = "5dc0753d4b8b500ba0a902bd";

            public const int NonD1CollegeIid = 809;

            public const string NonD1LoggedAsD1Id = "6009ff050b40f48c26ea6d49";

            public const int NonD1LoggedAsD1Iid = 978;

            /// <summary>
            /// Every Game object built in Games takes this field as its competition.
            /// </summary>
            public static readonly Competition MlbRegularSeason =
                new Competition(new EntityId(MlbRegularSeasonId, MLBRegularSeasonIid), "Regular Season");

            public static readonly Competition D1College =
                new Competition(new EntityId(D1CollegeId, D1CollegeIid), "D1 College");

            public static readonly Competition NonD1College =
                new Competition(new EntityId(NonD1CollegeId, NonD1CollegeIid), "Non-D1 College");
        }
    }
}
