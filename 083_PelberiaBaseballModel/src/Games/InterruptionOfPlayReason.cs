/*
 * Flag set of reasons play was interrupted. Each member is its own bit, so several reasons can be
 * held in one value with bitwise OR.
 */
using System;

namespace Pelberia.Baseball.Model.Games
{
    [Flags]
    public enum InterruptionOfPlayReason
    {
        None = 0,
        /// <summary>
        /// Bits 0 to 13 are used; for example, BatterStepOut | Manager is 1 + 8 = 9.
        /// </summary>
        BatterStepOut = 1 << 0,
        PitcherStepOff = 1 << 1,
        GameTimeout = 1 << 2,
        Manager = 1 << 3,
        Catcher = 1 << 4,
        OtherPlayer = 1 << 5,
        Trainer = 1 << 6,

        // Named by the data builders of 077.
        EquipmentTimeout = 1 << 7,
        InjuryTimeout = 1 << 8,
        OtherTimeout = 1 << 9,
        EquipmentMoundVisit = 1 << 10,
        InjuryMoundVisit = 1 << 11,
        SubstitutionMoundVisit = 1 << 12,
        OtherMoundVisit = 1 << 13,
    }
}
