/*
 * Formats a report cell value according to the view option bound beside it: totals, per game, or
 * per 100 possessions.
 */
using Avalonia.Data.Converters;
using TelvaRia.Core.ViewModels.ReportGrid;
using TelvaRia.Model.Extensions;
using System.Collections.Generic;
using System.Globalization;

namespace TelvaRia.App.Converters
{
    public class ReportValueConverter : IMultiValueConverter
    {
        /// <summary>
        /// Shared by the per-game and per-100-possessions branches; totals always use N0.
        /// </summary>
        public string DecimalFormat { get; set; } = "N1";
        public string NanString { get; } = "-";

        public object Convert(IList<object?> values, System.Type targetType, object? parameter, CultureInfo culture)
        {
            // Expects exactly two values, the value and then the option; anything else yields
            // null.
            if (values is not { Count: 2 } ||
                values[0] is not ReportValue reportValue ||
                values[1] is not ReportsViewOption reportsViewOption)
            {
                return null;
            }
            switch(reportsViewOption)
            {
                case ReportsViewOption.Totals:
                    return reportValue.Total.ToString("N0", NanString);
                case ReportsViewOption.PerGame:
                    return reportValue.PerGame.ToString(DecimalFormat, NanString);
                case ReportsViewOption.PerPossessions100:
                    return reportValue.PerPossessions100.ToString(DecimalFormat, NanString);
            }
            // Reached only for an option not handled above.
            return null;
        }

        
    }
}
