/*
 * Lists throw accuracy outcomes. Values 1 to 7 cover no throw, on target and miss directions, and
 * 8 to 15 add descriptors such as Accurate and Wide.
 */
namespace LanvaLix.Baseball
{
    public enum ThrowAccuracy
    {
        Unknown = 0,
        NoThrow = 1,
        OnTarget = 2,
        WideLeft = 3,
        WideRight = 4,
        High = 5,
        Low = 6,
        NotOnTarget = 7,

        // Named by the data builders and converters of 077.
        Accurate = 8,
        Backhand = 9,
        Forehand = 10,
        Inside = 11,
        Offline = 12,
        Outside = 13,
        Perfect = 14,
        Wide = 15
    }
}
