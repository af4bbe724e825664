/*
 * Softball counterpart of the non-D1 college pair in Competitions: a string id with an int iid,
 * both different from the baseball values.
 */
namespace Pelberia.Baseball.DataBuilders
{
    public static partial class DbConstants
    {
        public static class SoftballCompetitions
        {
            public const string NonD1CollegeId = "60182b8d0b40f48c26ea6fb1";

            public const int NonD1CollegeIid = 990;
        }
    }
}
