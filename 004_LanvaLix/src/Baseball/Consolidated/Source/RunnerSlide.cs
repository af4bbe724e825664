/*
 * Lists how a runner slid or returned to a base, with Unknown as the zero default.
 */
namespace LanvaLix.Baseball.Consolidated.Source
{
    public enum RunnerSlide
    {
        Unknown = 0,
        FeetFirst = 1,
        Freeze = 2,
        GiveUp = 3,
        HeadFirst = 4,
        Jump = 5,
        LungeBack = 6,
        RunBack = 7,
        WalkBack = 8,
    }
}
