using LanvaLix.Baseball.Consolidated;

namespace LanvaLix.Baseball
{
    /// <summary>
    /// One team found by a search, with the search score.
    /// </summary>
    public class TeamSearchResult
    {
        public LeagueRef LeagueRef { get; set; }
        public BasicMonikerRef LastPlayedSeasonRef { get; set; }
        public TeamRef TeamRef { get; set; }

        public double ResultScore { get; set; }
    }
}
