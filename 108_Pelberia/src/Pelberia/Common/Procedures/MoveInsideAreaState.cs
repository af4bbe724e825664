/*
 * Holds per-player inside-area flags keyed by actor number, as stored state and as a partial
 * update merged into it.
 */
using System.Collections.Generic;

namespace Pelberia.Common.Procedures
{
    public class MoveInsideAreaState
    {
        public Dictionary<int, bool> PlayersInsideArea = new Dictionary<int, bool>();
    }

    public class MoveInsideAreaStateChangeRequest
    {
        public Dictionary<int, bool> PlayersInsideArea = new Dictionary<int, bool>();
    }
}
