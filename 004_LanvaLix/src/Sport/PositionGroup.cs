/*
 * Lets a position group act as a moniker reference while also carrying the league, sport, owner,
 * update time and internal flag that an API document needs.
 */
using System;
using LanvaLix.Sport;

namespace LanvaLix.Sport
{
  public class PositionGroup : MonikerRef, IApiEntity, IDocument
  {
    public MonikerRef League { get; set; }
    public DocumentRef Sport { get; set; }
    public DateTime Updated { get; set; }
    public OwnerRef Owner { get; set; }
    public bool Internal { get; set; }
  }

}
