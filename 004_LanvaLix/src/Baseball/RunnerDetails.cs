/*
 * Lists what a runner did on a play, with CannotIdentify as zero.
 */
namespace LanvaLix.Baseball
{
    public enum RunnerDetails
    {
        CannotIdentify = 0,
        MoveBackToBase = 1,
        Freeze = 2,
        AdvanceAttempt = 3,
        SlideOrDiveBack = 4,
        StandingBack = 5,
    }
}
