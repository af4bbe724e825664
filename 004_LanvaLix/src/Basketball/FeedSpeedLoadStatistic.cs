/*
 * Enumerates speed load statistics, from None at 0 through Transition at 4.
 */
namespace LanvaLix.Basketball
{
    public enum FeedSpeedLoadStatistic
    {
        None,
        All,
        MaxSpeed,
        MaxSpeedOnBall,
        Transition
    }
}
