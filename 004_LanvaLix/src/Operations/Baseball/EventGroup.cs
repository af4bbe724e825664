/*
 * Extends the general event group with baseball state: the pitcher, the batter, the current and
 * previous runner on each base, the on-deck batter and the fielders.
 */
using System.Collections.Generic;
using LanvaLix.Baseball;
using LanvaLix.Sport;

namespace LanvaLix.Operations.Baseball;

/// <summary>
/// The base class is the shared Operations.EventGroup, which has the same name as this class.
/// </summary>
public class EventGroup : Operations.EventGroup
{
    public BaseballEventPlayer Pitcher { get; set; }

    public BaseballEventPlayer Batter { get; set; }

    public BaseballEventPlayer On1B { get; set; }

    public BaseballEventPlayer On2B { get; set; }

    public BaseballEventPlayer On3B { get; set; }

    public BaseballEventPlayer PrevOn1B { get; set; }

    public BaseballEventPlayer PrevOn2B { get; set; }

    public BaseballEventPlayer PrevOn3B { get; set; }

    public BaseballEventPlayer OnDeck { get; set; }

    public IList<Fielder> Fielders { get; set; }

}
