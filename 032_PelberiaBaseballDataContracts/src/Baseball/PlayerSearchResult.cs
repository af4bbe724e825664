using LanvaLix.Baseball.Consolidated.Source;
using LanvaLix.Sport;
using Position = LanvaLix.Baseball.Consolidated.Source.Position;

namespace Pelberia.Baseball.DataContracts.Baseball
{
    /// <summary>
    /// A player search hit: display fields plus a relevance score.
    /// </summary>
    public class PlayerSearchResult
    {
        //Display
        public string PlayerId { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }

        public Position Position { get; set; }
        public LeftRight Bats { get; set; }
        public LeftRight Throws { get; set; }

        /// <summary>
        /// Nullable, as in LineupEntry.
        /// </summary>
        public int? JerseyNumber { get; set; }

        /// <summary>
        /// ItemClassEnum may optionally be the league the player belongs to if it has a narrow scope.
        /// </summary>
        public LeagueRef LeagueRef { get; set; }

        /// <summary>
        /// Last season the player played in. Not necessarily the current season, e.g. after the season has ended.
        /// </summary>
        public BasicMonikerRef LastPlayedSeasonRef { get; set; }

        /// <summary>
        /// Last team the player played in. Not necessarily this season.
        /// </summary>
        public MonikerRef TeamRef { get; set; }

        //Search
        public double ResultScore { get; set; }
    }
}
