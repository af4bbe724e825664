/*
 * Shot chart statistics for a single court grid cell.
 */
namespace LanvaLix.Basketball.Courts
{
    public class ShotChartCellStats : ShotChartStats
    {
        public CourtCell Cell { get; set; }
    }
}
