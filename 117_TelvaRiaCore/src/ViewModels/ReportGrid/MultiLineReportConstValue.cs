using System;
using TelvaRia.Core.ViewModels.DataPanel;

namespace TelvaRia.Core.ViewModels.ReportGrid
{
    /// <summary>
    /// Used when main value is by same constant,
    /// Example: NbrPoss will always be the same for several rows
    /// </summary>
    public class MultiLineReportConstValue : MultiLineReportValue
    {
        public MultiLineReportConstValue(ReportValue mainValue, ReportValue subValue)
        : base(mainValue)
        {
            // The value is the same on every scale, so the total comparison is reused for per-game
            // and per-100-possession instead of being computed three times.
            TotalComparisonValue = GetComparisonValue(mainValue.Total, subValue.Total);
            PerGameComparisonValue = TotalComparisonValue;
            PerPoss100ComparisonValue = TotalComparisonValue;
        }

        public static MultiLineReportConstValue CreateForConstValue(Func<IReportRow, ReportValue> valueGetter, IReportRow mainRow, IReportRow subRow)
        {
            ReportValue mainValue = valueGetter.Invoke(mainRow);
            ReportValue subValue = valueGetter.Invoke(subRow);
            return new MultiLineReportConstValue(mainValue, subValue);
        }
    }
}
