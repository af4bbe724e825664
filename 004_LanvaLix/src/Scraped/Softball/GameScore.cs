/*
 * Holds the runs, hits and errors for each side of a softball game. Each value is nullable and can
 * stay unset.
 */
namespace LanvaLix.Scraped.Softball
{
  public class GameScore
  {
    public int? AwayTeamRuns { get; set; }
    public int? AwayTeamHits { get; set; }
    public int? AwayTeamErrors { get; set; }
    public int? HomeTeamRuns { get; set; }
    public int? HomeTeamHits { get; set; }
    public int? HomeTeamErrors { get; set; }
  }
}
