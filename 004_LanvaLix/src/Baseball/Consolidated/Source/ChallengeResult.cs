/*
 * Lists challenge outcomes, numbered from one with no member at zero.
 */
namespace LanvaLix.Baseball.Consolidated.Source
{
    public enum ChallengeResult
    {
        CallReversed = 1,
        CallStands = 2,
        CallUpheld = 3,
    }
}
