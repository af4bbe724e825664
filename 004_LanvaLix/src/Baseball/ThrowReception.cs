/*
 * Lists throw reception results; ReceivedCleanly is zero, so it is the default.
 */
namespace LanvaLix.Baseball
{
    public enum ThrowReception
    {
        ReceivedCleanly = 0,
        MissedCatch = 1,
    }
}
