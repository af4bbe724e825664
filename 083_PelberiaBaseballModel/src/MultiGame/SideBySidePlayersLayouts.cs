using System;
using System.Collections.Generic;
using System.Linq;

namespace Pelberia.Baseball.Model.MultiGame
{
    /// <summary>
    /// Filters every PlayersLayout value down to Two, so the array holds only that value; it is
    /// built once, when the type is first used.
    /// </summary>
    public static class SideBySidePlayersLayouts
    {
        public static IEnumerable<PlayersLayout> AvailableValues { get; } =
            Enum.GetValues(typeof(PlayersLayout)).Cast<PlayersLayout>().Where<PlayersLayout>(
                l => l == PlayersLayout.Two).ToArray();
    }
}
