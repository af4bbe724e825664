/*
 * Lists where a first baseman holds a runner; it has no member at zero.
 */
namespace LanvaLix.Baseball.Consolidated.Source;

public enum DefensiveFirstBasemanRunnerHoldType
{
    BehindRunner = 1,
    HomePlateSide = 2
}
