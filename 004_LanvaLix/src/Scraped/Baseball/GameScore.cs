/*
 * Runs, hits and errors for each side; each is nullable, so a missing figure reads as null rather
 * than 0.
 */
namespace LanvaLix.Scraped.Baseball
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
