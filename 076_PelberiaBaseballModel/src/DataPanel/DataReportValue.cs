/*
 * Holds a report cell's count and percentage, starts as a regular cell, and prints as text like "5
 * (12.5%)".
 */
namespace Pelberia.Baseball.Model.DataPanel
{
    public sealed class DataReportValue
    {
        internal DataReportValue()
        {
            ReportCellType = ReportCellType.Regular;
        }

        public ReportCellType ReportCellType { get; set; }

        public int Count { get; set; }
        public double Percentage { get; set; }

        public override int GetHashCode()
        {
            // Only Count feeds the hash, so cells that differ only in percentage or type share it.
            return Count.GetHashCode();
        }

        public override string ToString()
        {
            return $"{Count} ({Percentage}%)";
        }
    }
}
