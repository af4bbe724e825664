/*
 * Holds per-inning line score entries and game totals. Each entry is a LineScoreItem that splits
 * the value into away and home counts.
 */
using System.Collections.Generic;

namespace LanvaLix.Sport.Baseball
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
