/*
 * A player's history row with one team: sport, league, team, position, optional number, a count of
 * games, and start and end dates; the generic subclass adds the player, typed as any Player
 * subclass.
 */
using LanvaLix.Sport;
using System;

namespace LanvaLix.Operations
{
    public class PlayerGameHistory : ApiEntity
    {
        public DocumentRef Sport { get; set; }

        public MonikerRef League { get; set; }

        public LanvaLix.Sport.TeamRef Team { get; set; }

        public MonikerRef Position { get; set; }

        public int? Number { get; set; }

        public long GamesCount { get; set; }

        public DateTime StartDate { get; set; }

        public DateTime EndDate { get; set; }
    }

    public class PlayerGameHistory<T> : PlayerGameHistory where T : Player
    {
        public T Player { get; set; }
    }
}
