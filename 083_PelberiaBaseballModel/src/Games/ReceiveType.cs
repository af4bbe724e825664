/*
 * Flag set describing how a fielder received a ball. None is 0 and each other member is one bit.
 */
using System;

namespace Pelberia.Baseball.Model.Games
{
    [Flags]
    public enum ReceiveType
    {
        None,
        Standard = 1 << 0,
        Stretch = 1 << 1,
        Scoop = 1 << 2,
        Pick = 1 << 3,
        Jump = 1 << 4,
        /// <summary>
        /// Members combine; for example, Standard | Scoop is 1 + 4 = 5.
        /// </summary>
        Missed = 1 << 5,

        // Named by the data builders of 077.
        Chest = 1 << 6,
        Face = 1 << 7,
        Head = 1 << 8,
        Left = 1 << 9,
        Right = 1 << 10,
    }
}
