/*
 * Lists game and sport ids for a valid-games lookup, plus team ids to exclude.
 */
using System.Collections.Generic;

namespace LanvaLix.Sport.Request
{
  public class GetValidGames
  {
    public List<string> Ids { get; set; }
    public List<string> SportIds { get; set; }
    public List<string> ExcludeTeamIds { get; set; }
  }
}
