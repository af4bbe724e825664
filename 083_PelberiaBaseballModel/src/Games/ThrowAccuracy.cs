/*
 * Flag set for where a throw went; Unknown is 0 and NoThrow is bit 0.
 */
using System;

namespace Pelberia.Baseball.Model.Games
{
    [Flags]
    public enum ThrowAccuracy
    {
        Unknown = 0,
        NoThrow = 1,
        /// <summary>
        /// Members combine, so a throw that is both High and WideLeft is 16 | 4 = 20.
        /// </summary>
        OnTarget = 1 << 1,
        WideLeft = 1 << 2,
        WideRight = 1 << 3,
        High = 1 << 4,
        Low = 1 << 5,
        NotOnTarget = 1 << 6,

        // Named by the data builders of 077.
        Inside = 1 << 7,
        Outside = 1 << 8,
        Wide = 1 << 9,
        Backhand = 1 << 10,
        Forehand = 1 << 11,
    }
}
