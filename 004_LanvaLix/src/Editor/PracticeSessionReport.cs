/*
 * Practice statistics for one session, event segment, player and team, stored as unsigned counts.
 */
namespace LanvaLix.Editor {

    public class PracticeSessionReport {
        
        public DocumentRef Session { get; set; }
        public PracticeSessionEventSegment EventSegment { get; set; }
        public BasicMonikerRef Player { get; set; }
        public BasicMonikerRef Team { get; set; }

        /// <summary>
        /// The counters share names with the boolean flags on PracticeSessionEvent. Being unsigned,
        /// they cannot go below zero, and filling them is left to whoever builds the report.
        /// </summary>
        public uint Shot2Attempt { get; set; }
        public uint Shot2Made { get; set; }
        public uint Shot3Attempt { get; set; }
        public uint Shot3Made { get; set; }
        public uint FreeThrowAttempt { get; set; }
        public uint FreeThrowMade { get; set; }
        public uint Turnover { get; set; }
        public uint Assist { get; set; }
        public uint Block { get; set; }
        public uint Steal { get; set; }
        public uint Foul { get; set; }
        public uint OffensiveRebound { get; set; }
        public uint DefensiveRebound { get; set; }
    }

}
