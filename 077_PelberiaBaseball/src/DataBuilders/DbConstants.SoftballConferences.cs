/*
 * Softball conference ids, each a string id with a uint iid. Several names match those in
 * Conferences, such as CollegeD2Id and JuniorVarsityId, but the values differ, so the enclosing
 * class name decides the sport.
 */
namespace Pelberia.Baseball.DataBuilders
{
    public static partial class DbConstants
    {
        public static class SoftballConferences
        {
            public const string CollegeD2Id = "5ff4c97b243e95ca6a017016";

            public const uint CollegeD2Iid = 529;

            public const string CollegeD3Id = "6004e0c6c2793f617496211b";

            public const uint CollegeD3Iid = 536;

            public const string NAIAId = "6004e0d0f84f85ba47affe51";

            public const uint NAIAIid = 535;

            /// <summary>
            /// Two separate NJCAA entries, a college one and a junior college one, each with its
            /// own id and iid.
            /// </summary>
            public const string CollegeNJCAAId = "5fbd7d0642e8950001064dad";

            public const uint CollegeNJCAAIid = 523;

            public const string JuniorCollegeNJCAAId = "6000ac60c2793f617496208a";

            public const uint JuniorCollegeNJCAAIid = 532;

            public const string CaliforniaCommunityCollegeAthleticAssociationId = "6000ac74c2793f617496208b"; // California Community College Athletic Association (CCCAA)

            public const uint CaliforniaCommunityCollegeAthleticAssociationIid = 530;

            public const string NorthwestAthleticConferenceId = "6000ac8fc2793f617496208d";

            public const uint NorthwestAthleticConferenceIid = 533;

            public const string JuniorVarsityId = "6000ac82c2793f617496208c";

            public const uint JuniorVarsityIid = 531;
        }
    }
}
