/*
 * Groups a game with its chains; the constructor creates an empty list with capacity one.
 */
using System.Collections.Generic;
using LanvaLix.Sport;

namespace LanvaLix.Operations
{
    public class GameChainMetadata
    {
        public GameChainMetadata()
        {
            this.Chains = new List<GameChain>(1);
        }

        public Game Game { get; set; }
        public IList<GameChain> Chains { get; set; }
    }
}
