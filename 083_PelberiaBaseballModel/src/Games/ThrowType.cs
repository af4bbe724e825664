/*
 * Flag set describing how a throw was made. Each named member is one bit, so several can be
 * recorded together, and Unknown is 0.
 */
using System;

namespace Pelberia.Baseball.Model.Games
{
    [Flags]
    public enum ThrowType
    {
        Unknown = 0,
        Set = 1 << 0,
        OnTheRun = 1 << 1,
        AcrossBody = 1 << 2,
        FromOneKnee = 1 << 3,      
        UnderhandToss = 1 << 4,
        /// <summary>
        /// For example, Set | DpPivot is 1 + 32 = 33.
        /// </summary>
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

        // Named by the data builders of 077.
        IGrabbed = 1 << 16,
        Bare = 1 << 17,
        Bounce = 1 << 18,
        Knuckle = 1 << 19,
        No = 1 << 20,
        Upper = 1 << 21,
        Low = 1 << 22,
        Medium = 1 << 23,
        Gloved = 1 << 24,
        Above = 1 << 25,
        Below = 1 << 26,
        Behind = 1 << 27,
        InFront = 1 << 28,
        /// <summary>
        /// Sidearm uses bit 29, value 536870912. With the int underlying type only bits 30 and 31
        /// are left, and bit 31 is the sign bit.
        /// </summary>
        Sidearm = 1 << 29,
    }
}
