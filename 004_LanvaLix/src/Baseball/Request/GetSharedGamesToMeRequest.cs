using System.Collections.Generic;
using System.Threading;

namespace LanvaLix.Baseball
{
    /// <summary>
    /// Asks for one page of the games shared with the current user's team, filtered by sport and
    /// optionally by league, season, competition and sharing teams.
    /// </summary>
    public class GetSharedGamesToMeRequest
    {
        public string SportId { get; set; }
        public string LeagueId { get; set; }
        public string SeasonId { get; set; }
        public string CompetitionId { get; set; }
        public IEnumerable<string> TeamIds { get; set; }
        public int? Skip { get; set; }
        public int? Take { get; set; }
        public CancellationToken CancellationToken { get; set; }
    }
}
