/*
 * Lists why a runner advance was attempted, with CannotIdentify at zero.
 */
namespace LanvaLix.Baseball
{
    public enum ReasonForAttempt
    {
        CannotIdentify = 0,
        StolenBase = 1,
        PassedBall = 2,
        WildPitch = 3,
        Error = 4,
        Other = 5,
    }
}
