using System;
using System.Collections.Generic;
using System.Linq;

namespace Pelberia.Baseball.Model.MultiGame
{
    /// <summary>
    /// Exposes the first two PlayersLayout values in Enum.GetValues order, captured once into an
    /// array.
    /// </summary>
    public static class PlayersLayouts
    {
        public static IEnumerable<PlayersLayout> AvailableValues { get; } =
            Enum.GetValues(typeof(PlayersLayout)).Cast<PlayersLayout>().Take(5).Take(2).ToArray();
    }
}
