/*
 * Lists tag techniques; Unknown is zero, and NoneApplied is a separate value.
 */
namespace LanvaLix.Baseball
{
    public enum TagAttempt
    {
        Unknown = 0,
        NoneApplied = 1,
        StandardTag = 2,
        SweepTag = 3,
        QuickTag = 4,
        ContinuousTag = 5,
    }
}
