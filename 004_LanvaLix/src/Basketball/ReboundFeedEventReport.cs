/*
 * Raw rebound counts for a feed event report. Every field is an unsigned count except
 * DistanceCovered, which is a double. The counts cover the subject's own rebounds, team and
 * opponent totals, and per-behavior counts.
 */
namespace LanvaLix.Basketball
{
    public class ReboundFeedEventReport : FeedEventReport
    {
        public uint Rebounds { get; set; }

        public uint FgRebounds { get; set; }

        public uint FtRebounds { get; set; }

        public double DistanceCovered { get; set; }

        public uint TeamReboundsOpportunities { get; set; }

        public uint TeamRebounds { get; set; }

        public uint TeamOpponentRebounds { get; set; }

        public uint TeamAllPlayerRebounds { get;set; }    

        public uint TeamOpponentAllPlayerRebounds { get; set; }

        public uint TeamFgRebounds { get; set; }

        public uint TeamFtRebounds { get; set; }

        /// <summary>
        /// These Total counts match by name the Average rankings in ReboundRankings. Because they
        /// are uint, subtracting a larger count from a smaller one wraps around in an unchecked
        /// context.
        /// </summary>
        public uint TotalDefPlayerContestedCount { get; set; }

        public uint TotalOffPlayerContestedCount { get; set; }
        
        public uint TotalPlayerBoxingOutCount { get; set; }

        public uint TotalPlayerLeakingOutCount { get; set; }        

        public uint TotalPlayerWentForOrebCount { get; set; }

        public uint TotalPlayerGettingBackCount { get; set; }

        public uint TotalPlayerCrashingCount { get; set; }
    }                           
}
