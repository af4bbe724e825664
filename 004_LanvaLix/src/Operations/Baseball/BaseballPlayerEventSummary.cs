/*
 * Summarizes a baseball player's events, grouped by game, with counts of logged and unlogged
 * games.
 */
using System.Collections.Generic;
using LanvaLix.Sport;

namespace LanvaLix.Operations.Baseball;

public class BaseballPlayerEventSummary : PlayerEventSummary<BaseballPlayer>
{
    public IList<PlayerEventGameGroup> Games { get; set; }

    public int LoggedGames { get; set; }

    public int UnloggedGames { get; set; }
}
