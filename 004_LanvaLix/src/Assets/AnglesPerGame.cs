/*
 * Groups a list of angle items under a single game id string.
 */
using System.Collections.Generic;

namespace LanvaLix.Assets
{
    public class AnglesPerGame
    {
        public string GameId { get; set; }
        public List<AngleItem> Angles { get; set; }
    }
}
