/*
 * Holds a main row's total, per-game and per-100-possessions values. It rates each one against the
 * same measure of a second row, placing the percentage difference into one of five ColorRadarValue
 * bands.
 */
using System;
using TelvaRia.Core.ViewModels.DataPanel;

namespace TelvaRia.Core.ViewModels.ReportGrid
{
    public class MultiLineReportValue : ReportValue
    {
        /// <summary>
        /// Copies only the main values and leaves the three comparison properties for a derived
        /// constructor to set.
        /// </summary>
        protected MultiLineReportValue(ReportValue mainValue) :
            base(mainValue.Total, mainValue.PerGame, mainValue.PerPossessions100)
        {
        }


        public MultiLineReportValue(ReportValue mainValue, ReportValue subValue) :
            base(mainValue.Total, mainValue.PerGame, mainValue.PerPossessions100)
        {
            TotalComparisonValue = GetComparisonValue(mainValue.Total, subValue.Total);
            PerGameComparisonValue = GetComparisonValue(mainValue.PerGame, subValue.PerGame);
            PerPoss100ComparisonValue = GetComparisonValue(mainValue.PerPossessions100, subValue.PerPossessions100);
        }

        public ColorRadarValue PerGameComparisonValue { get; protected set; }

        public ColorRadarValue TotalComparisonValue { get; protected set; }

        public ColorRadarValue PerPoss100ComparisonValue { get; protected set; }

        protected ColorRadarValue GetComparisonValue(double mainValue, double subValue)
        {
            mainValue = double.IsNaN(mainValue) ? 0 : mainValue;
            subValue = double.IsNaN(subValue) ? 0 : subValue;

            // NaN inputs count as zero. Against a zero sub value, a zero main value is Comparable
            // and any other main value, negative included, is MuchHigher.
            if (subValue == 0)
            {
                return mainValue == 0 ? ColorRadarValue.Comparable : ColorRadarValue.MuchHigher;
            }

            double percentValue = (mainValue - subValue) / subValue * 100;

            // Example: main 12 and sub 10 give (12 - 10) / 10 * 100 = 20, which is Higher. Each
            // band includes its upper edge: exactly -25 is MuchLower, -9 Lower, 9 Comparable and
            // 25 Higher.
            if (percentValue <= -25)
            {
                return ColorRadarValue.MuchLower;
            }

            if (IsBetween(percentValue, -25, -9))
            {
                return ColorRadarValue.Lower;
            }

            if (IsBetween(percentValue, -9, 9))
            {
                return ColorRadarValue.Comparable;
            }

            if (IsBetween(percentValue, 9, 25))
            {
                return ColorRadarValue.Higher;
            }

            if (percentValue > 25)
            {
                return ColorRadarValue.MuchHigher;
            }

            // Reached only when the percentage is NaN, for example when both values are infinite.
            return ColorRadarValue.Unknown;

            static bool IsBetween(double value, int min, int max) => value > min && value <= max;
        }

        /// <summary>
        /// Applies the same getter to both rows, so each comparison is between the same measure.
        /// </summary>
        public static MultiLineReportValue CreateForValue(Func<IReportRow, ReportValue> valueGetter, IReportRow mainRow, IReportRow subRow)
        {
            ReportValue mainValue = valueGetter.Invoke(mainRow);
            ReportValue subValue = valueGetter.Invoke(subRow);
            return new MultiLineReportValue(mainValue, subValue);
        }
    }
}
