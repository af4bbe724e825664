/*
 * Selects records by league, using string ids or integer ids, with optional skip and take paging.
 */
using System.Collections.Generic;

namespace LanvaLix.Sport.Request
{
  public class GetByLeaguesRequest
  {
    public IEnumerable<string> LeagueIds { get; set; }

    public IEnumerable<uint> LeagueIids { get; set; }
    public int? Skip { get; set; }
    public int? Take { get; set; }
  }
}
