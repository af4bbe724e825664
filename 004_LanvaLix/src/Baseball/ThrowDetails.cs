/*
 * Lists throw outcomes; NotOnTarget is 3 here but 7 in ThrowAccuracy.
 */
namespace LanvaLix.Baseball
{
    public enum ThrowDetails
    {
        CannotIdentify = 0,
        NoThrow = 1,
        OnTarget = 2,
        NotOnTarget = 3,
    }
}
