/*
 * One player's batting and pitching line for a game, with batter and pitcher versions of shared
 * stats kept as separate fields. Every count is a nullable int, so null marks a figure that was
 * not supplied and stays distinct from a real 0.
 */
namespace LanvaLix.Scraped.Baseball
{
    public class PlayerGameBoxscore
    {
        public int? AtBats { get; set; }
        
        public int? BatterRunsScored { get; set; }
        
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
        
        public int? Errors { get; set; }
        
        public int? SacrificeHits { get; set; }
        
        /// <summary>
        /// Held as a string rather than a number, so any arithmetic needs parsing first.
        /// </summary>
        public string InningsPitched { get; set; }
        
        /// <summary>
        /// These nullable bools give three states: true, false, or null for a value that was not
        /// supplied.
        /// </summary>
        public bool? WinningPitcher { get; set; }
        
        public bool? LosingPitcher { get; set; }
        
        /// <summary>
        /// Typed as int?, unlike the two bool? pitcher decision flags above.
        /// </summary>
        public int? PitcherSave { get; set; }
        
        public int? EarnedRuns { get; set; }

        public int? BatterHitByPitch { get; set; }
        
        public int? PitcherHitBatters { get; set; }
        
        public int? BattersFaced { get; set; }
        
        public int? WildPitches { get; set; }

        public int? PitchesThrown { get; set; }
    }
}
