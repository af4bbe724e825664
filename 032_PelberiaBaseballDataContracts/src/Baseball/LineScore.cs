/*
 * Line score of a game: per-inning away/home pairs in Innings, plus game totals for runs, hits,
 * errors, home runs, stolen bases and strikeouts.
 */
using System.Collections.Generic;

namespace Pelberia.Baseball.DataContracts.Baseball
{
    public class LineScore
    {
        public List<LineScoreItem> Innings { get; set; }
        public LineScoreItem Runs { get; set; }
        public LineScoreItem Hits { get; set; }
        public LineScoreItem Errors { get; set; }
        public LineScoreItem HomeRuns { get; set; }
        public LineScoreItem StolenBases { get; set; }
        public LineScoreItem Strikeouts { get; set; }

    }
}
