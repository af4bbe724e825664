/*
 * Generic report row pairing a ReportId with one item derived from BatballEventEntity.
 */
using LanvaLix.Sport;

namespace LanvaLix.Baseball.Consolidated.Reports
{
    public class PitchReportResult<T> where T : BatballEventEntity
    {
        public ReportId Id { get; set; }
        public T Item { get; set; }
    }
}
