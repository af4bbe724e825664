/*
 * Softball league ids. The first three pair a string id with a uint iid, and none is wrapped in a
 * League object, so Leagues.GetByAbbr cannot return them.
 */
namespace Pelberia.Baseball.DataBuilders
{
    public static partial class DbConstants
    {
        public static class SoftballLeagues
        {
            public const string CollegeId = "5ef20fa9525f4edad14ff652";

            public const uint CollegeIid = 158;

            public const string JuniorCollegeId = "6000a772c2793f6174962088";

            public const uint JuniorCollegeIid = 197;

            public const string TrainingId = "5fc4e7d1712aa600013c993a";

            public const uint TrainingIid = 191;

            /// <summary>
            /// These three ids have no iid constant.
            /// </summary>
            public const string CollegeFallBallId = "613b7ca7442323130257726f";

            public const string JuCoFallBallId = "6181881102189e057254ba05";

            public const string NationalFastpitchCoachesAssociationId = "623a3602725e712024f59700";
        }
    }
}
