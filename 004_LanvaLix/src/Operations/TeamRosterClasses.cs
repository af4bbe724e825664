/*
 * Roster entry types: OpsTeamRoster records team, position, optional number, sport, league, season
 * and class year; the generic form adds the player, and the sport-specific subclasses fix the
 * player type.
 */
using LanvaLix.Sport;

namespace LanvaLix.Operations
{
    public class OpsTeamRoster : ApiEntity
    {
        public LanvaLix.Sport.TeamRef Team { get; set; }

        public MonikerRef Position { get; set; }

        public int? Number { get; set; }

        public DocumentRef Sport { get; set; }

        public MonikerRef League { get; set; }

        public BasicMonikerRef Season { get; set; }

        public string ClassYear { get; set; }
    }

    public class OpsTeamRoster<T> : OpsTeamRoster where T : Player
    {
        public T Player { get; set; }
    }

    public class OpsBatballTeamRoster<TPlayer> : OpsTeamRoster<TPlayer> where TPlayer : BatballPlayer
    {
    }

    public class OpsBaseballTeamRoster : OpsBatballTeamRoster<BaseballPlayer>
    {

    }

    /// <summary>
    /// Uses BaseballPlayer as its player type, the same as the baseball roster.
    /// </summary>
    public class OpsSoftballTeamRoster : OpsBatballTeamRoster<BaseballPlayer>
    {

    }

    public class OpsBasketballTeamRoster : OpsTeamRoster<Basketball.BasketballPlayer>
    {

    }
}
