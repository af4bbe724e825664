using System;

namespace Pelberia.Baseball.Model.Games
{
    /// <summary>
    /// Flags, so one throw can carry several traits, for example OnTheRun | AcrossBody = 6. Unknown
    /// is 0, the empty set, so HasFlag(Unknown) is true for every value. Sixteen bits are used.
    /// </summary>
    [Flags]
    public enum ThrowType
    {
        Unknown = 0,
        Set = 1 << 0,
        OnTheRun = 1 << 1,
        AcrossBody = 1 << 2,
        FromOneKnee = 1 << 3,      
        UnderhandToss = 1 << 4,
        DpPivot = 1 << 5,
        TakeOut = 1 << 6,
        OverhandToss = 1 << 7,
        CrowHop = 1 << 8,
        Other = 1 << 9,
        Toss = 1 << 10,
        JumpOrOffBalance = 1 << 11,
        FromTheGround = 1 << 12,
        Bluff = 1 << 13,
        Lob = 1 << 14,
        Snap = 1 << 15,
    }
}
