/*
 * Keeps a retired inning-number helper; its Obsolete error flag makes any call a compile error.
 */
using System;

namespace Pelberia.Baseball.Model.Games
{
    public static class IAtBatEventExtensions
    {
        [Obsolete("Use AtBat.InningHalf.Inning.DisplayIndex instead.", true)]
        public static Int32 GetInningNumber(this IReadOnlyAtBatEvent @event) {
            return @event.AtBat.InningHalf.Inning.DisplayIndex;
        }
    }
}
