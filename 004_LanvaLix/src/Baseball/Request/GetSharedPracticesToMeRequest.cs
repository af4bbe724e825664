using System.Collections.Generic;
using System.Threading;

namespace LanvaLix.Baseball
{
    /// <summary>
    /// Asks for one page of the practice sessions shared with the current user's team, filtered by
    /// sport and optionally by league, season, player and sharing teams.
    /// </summary>
    public class GetSharedPracticesToMeRequest
    {
        public string SportId { get; set; }
        public string LeagueId { get; set; }
        public string SeasonId { get; set; }
        public string PlayerId { get; set; }
        public IEnumerable<string> TeamIds { get; set; }
        public int? Skip { get; set; }
        public int? Take { get; set; }
        public CancellationToken CancellationToken { get; set; }
    }
}
