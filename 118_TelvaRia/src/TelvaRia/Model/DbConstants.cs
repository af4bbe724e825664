
namespace TelvaRia.Model
{
    public static class DbConstants
    {
        /// <summary>
        /// Competition ids compared against stored data, so the values must not change.
        /// </summary>
        public static class Competitions
        {
            /// <summary>
            /// Gets the id for the category NBA, value: 2.
            /// </summary>
            public const uint NbaRegularSeasons = 2;
            /// <summary>
            /// Gets the id for the category NBA playoffs, value: 5.
            /// </summary>
            public const uint NbaPlayoffs = 5;
            /// <summary>
            /// Gets the id for the category WNBA, value: 154.
            /// </summary>
            public const uint WnbaRegularSeasons = 154;
            /// <summary>
            /// Gets the id for the category WNBA playoffs, valeu: 155.
            /// </summary>
            public const uint WnbaPlayoffs = 155;
            /// <summary>
            /// Special Iid that allows to select all ReguralSeasons and Playoffs competitions.
            /// </summary>
            public static EntityId RegularAndPlayoffs { get; } = new EntityId("12F332665A174E6B80A21EF751769DB6", uint.MaxValue);
        }

        /// <summary>
        /// League ids are not contiguous, and the list includes leagues for other sports.
        /// </summary>
        public static class Leagues
        {
            /// <summary>
            /// Gets the id for the category NBA, value: 1.
            /// </summary>
            public const uint Nba = 1;
            /// <summary>
            /// Gets the id for the category WNBA, value: 2.
            /// </summary>
            public const uint Wnba = 2;
            /// <summary>
            /// Gets the id for the category College Men's, value: 5.
            /// </summary>
            public const uint CollegeMen = 5;
            /// <summary>
            /// Gets the id for the category College Women's, value: 6.
            /// </summary>
            public const uint CollegeWomen = 6;
            /// <summary>
            /// Gets the id for the category College Women's volleyball, value: 63.
            /// </summary>
            public const uint CollegeWomenVolleyball = 63;
            /// <summary>
            /// Gets the id for the category College Men's soccer, value: 66.
            /// </summary>
            public const uint CollegeMenSoccer = 66;
            /// <summary>
            /// Gets the id for the category College Women's soccer, value: 67.
            /// </summary>
            public const uint CollegeWomenSoccer = 67;
            /// <summary>
            /// Gets the id for the category International Women's basketball, value: 70.
            /// </summary>
            public const uint InternationalWomen = 70;
            /// <summary>
            /// Gets the id for the category International (FiBA), value: 28.
            /// </summary>
            public const uint International = 28;
        }

        /// <summary>
        /// The sport id is a hex string, not a number.
        /// </summary>
        public static class Sports
        {
            /// <summary>
            /// Gets the id for the sports Basketball, value: 570aaedc46c5d11de0f8c0bc.
            /// </summary>
            public const string Basketball = "570aaedc46c5d11de0f8c0bc";
        }

        public static class Plays
        {
            /// <summary>
            /// Play ids for each kind of made shot; each array lists several ids for the same
            /// result.
            /// </summary>
            public static readonly uint[] Make2Pts      = { 110, 296, 397, 548 };
            /// <summary>
            /// Made two-point shots with a foul are kept apart from Make2Pts.
            /// </summary>
            public static readonly uint[] Make2PtsFoul  = { 109, 547, 295 };
            public static readonly uint[] Make3Pts      = { 299, 112 };
            /// <summary>
            /// The arrays are readonly fields, but their elements can still be changed at run time.
            /// </summary>
            public static readonly uint[] Make3PtsFoul  = { 111 };
        }
    }
}
