
/*
 * Names the field practice sessions are sorted by; None, value 0, means no sort field.
 */
namespace Pelberia.Baseball.Model.Practice
{
    public enum PracticeSessionSortField
    {
        None,
        Date,
        AwayTeam,
        HomeTeam,
        Teams,
        Player,
        PracticeType,
        DoubleHeader,
        Score,
        Labels,
        Video
    }
}
