/*
 * Records one roster stint of a player on a team, with position, an optional number, start and end
 * dates, sport, league and an IsLatest flag.
 */
using System;
using System.Collections.Generic;

namespace LanvaLix.Sport
{
  public class TeamRoster : ApiEntity
  {
    public TeamRef Team { get; set; }
    public MonikerRef Position { get; set; }
    public Nullable<int> Number { get; set; }
    public DateTime StartDate { get; set; }
    public DateTime EndDate { get; set; }
    public DocumentRef Sport { get; set; }
    public MonikerRef League { get; set; }
    public Boolean IsLatest { get; set; }
  }

  /// <summary>
  /// Adds the player itself, typed as any Player subclass, to a roster entry.
  /// </summary>
  public class TeamRoster<T> : TeamRoster where T : Player
  {
    public T Player { get; set; }
  }

  /// <summary>
  /// Pairs matching player and roster lists. The constraint ties each roster type to the same
  /// bat-and-ball player type as the player list.
  /// </summary>
  public class TeamRosterAndPlayerSearchResult<TPlayer, TBaseTeamRoster>
    where TPlayer : BatballPlayer
    where TBaseTeamRoster : BatballTeamRoster<TPlayer>
  {
    public List<TPlayer> Players { get; set; }
    public List<TBaseTeamRoster> Rosters { get; set; }
  }
}
