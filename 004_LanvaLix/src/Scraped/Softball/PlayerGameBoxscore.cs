/*
 * Records one player's scraped softball game statistics, with batting and pitching counts kept
 * separately where the two differ, such as runs, hits, walks, strikeouts and home runs. Every
 * count is nullable, so a stat the source did not report stays null instead of becoming 0.
 */
namespace LanvaLix.Scraped.Softball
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
    /// Innings pitched is kept as text, as scraped, not as a number.
    /// </summary>
    public string InningsPitched { get; set; }
    /// <summary>
    /// The winning and losing pitcher flags are nullable, so an unknown decision is kept apart from
    /// false.
    /// </summary>
    public bool? WinningPitcher { get; set; }
    public bool? LosingPitcher { get; set; }
    public int? PitcherSave { get; set; }
    public int? EarnedRuns { get; set; }
    public int? BatterHitByPitch { get; set; }
    public int? PitcherHitBatters { get; set; }
    public int? BattersFaced { get; set; }
    public int? WildPitches { get; set; }
    public int? PitchesThrown { get; set; }
  }
}
