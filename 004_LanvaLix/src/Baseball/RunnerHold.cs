/*
 * Lists runner hold positions; unlike DefensiveFirstBasemanRunnerHoldType, HomePlateSide is 1 and
 * BehindRunner is 3 here.
 */
namespace LanvaLix.Baseball
{
    public enum RunnerHold
    {
        Unknown = 0,
        HomePlateSide = 1,
        CornersIn = 2,
        BehindRunner = 3,
    }
}
