/*
 * Carries one player found by a search as flat display fields, plus references to the league, the
 * last season played and the team. Nothing here computes or checks a value.
 */
using LanvaLix.Baseball.Consolidated;
using LanvaLix.Baseball.Consolidated.Source;
using LanvaLix.Sport;

namespace LanvaLix.Baseball
{
    /// <summary>
    /// One player found by a search: what to show, and the search score.
    /// </summary>
    public class PlayerSearchResult
    {
        public string PlayerId { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }

        public Consolidated.Source.Position Position { get; set; }
        public LeftRight Bats { get; set; }
        public LeftRight Throws { get; set; }

        /// <summary>
        /// Nullable, so a player with no number on record stays null rather than showing zero.
        /// </summary>
        public int? JerseyNumber { get; set; }

        public LeagueRef LeagueRef { get; set; }

        public BasicMonikerRef LastPlayedSeasonRef { get; set; }

        public MonikerRef TeamRef { get; set; }

        public double ResultScore { get; set; }
    }
}
