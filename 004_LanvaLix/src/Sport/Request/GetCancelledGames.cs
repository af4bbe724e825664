/*
 * Lists game ids and sport ids for a cancelled-games lookup.
 */
using System.Collections.Generic;

namespace LanvaLix.Sport.Request
{
  public class GetCancelledGames
  {
    public List<string> Ids { get; set; }
    public List<string> SportIds { get; set; }
  }
}
