/*
 * Per-player baseball stat line for one game, adding batting, pitching, baserunning and fielding
 * counts to the shared PlayerGameBoxscore base.
 */
using Pelberia.Baseball.DataContracts.Sport;

namespace Pelberia.Baseball.DataContracts.Baseball
{
    public class BaseballPlayerGameBoxscore : PlayerGameBoxscore
    {
        /// <summary>
        /// Counts are int?, so a stat can be left unset, which stays distinguishable from a
        /// recorded zero.
        /// </summary>
        public int? AtBats { get; set; }
        public int? BatterRunsScored { get; set; }
        /// <summary>
        /// Runs, hits, walks, strikeouts, home runs and hit-by-pitch have separate batter and
        /// pitcher fields, so one record can hold both roles without mixing them.
        /// </summary>
        public int? PitcherRunsScored { get; set; }
        public int? BatterHits { get; set; }
        public int? PitcherHitsAllowed { get; set; }
        public int? RunsBattedIn { get; set; }
        public int? BatterWalks { get; set; }
        public int? PitcherWalksAllowed { get; set; }
        public int? BatterStrikeouts { get; set; }
        public int? PitcherStrikeouts { get; set; }
        public int? Doubles { get; set; }
        public int? Triples { get; set; }
        public int? TotalBases { get; set; }
        public int? BatterHomeRuns { get; set; }
        public int? PitcherHomeRuns { get; set; }
        public int? StolenBases { get; set; }
        public int? CaughtStealing { get; set; }
        public int? PickOffs { get; set; }
        public int? Putouts { get; set; }
        public int? Errors { get; set; }
        public int? SacrificeHits { get; set; }
        /// <summary>
        /// Unlike the other fields this is a string, so summing innings across players needs
        /// parsing first.
        /// </summary>
        public string InningsPitched { get; set; }
        public int? BatterHitByPitch { get; set; }
        public int? PitcherHitBatters { get; set; }
        public int? BattersFaced { get; set; }
        public int? WildPitches { get; set; }
        public int? PitchesThrown { get; set; }
    }
}
