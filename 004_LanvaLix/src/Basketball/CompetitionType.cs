/*
 * Lists competition filters; no member has value 3, and AllExcludingExhibitions is 4.
 */
namespace LanvaLix.Basketball
{
    public enum CompetitionType
    {
        Unknown = 0,

        All = 1,

        Single = 2,

        AllExcludingExhibitions = 4
    }
}
