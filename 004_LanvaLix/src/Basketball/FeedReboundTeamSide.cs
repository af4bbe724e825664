/*
 * Unknown is 0, so an unset ReboundTeamSide property holds Unknown.
 */
namespace LanvaLix.Basketball
{
    public enum FeedReboundTeamSide
    {
        Unknown,
        Offense,
        Defense,
        Both
    }
}
