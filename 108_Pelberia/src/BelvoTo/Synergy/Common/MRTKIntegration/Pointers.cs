/*
 * Bit flags for pointer kinds; each member has its own bit, so values combine with bitwise OR.
 */
using System;

namespace BelvoTo.Synergy.Common.MRTKIntegration
{
    [Flags]
    public enum Pointers
    {
        None            = 0b_0000,
        MousePointer    = 0b_0001,
        RayPointer      = 0b_0010,
        GrabPointer     = 0b_0100,
        PokePointer     = 0b_1000,
        TouchPointer    = 0b_10000,
    }
}
