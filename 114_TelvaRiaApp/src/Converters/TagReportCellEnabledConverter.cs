/*
 * Decides whether a tag report cell is enabled from four bound booleans, read by position.
 */
using Avalonia.Data.Converters;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace TelvaRia.App.Converters
{
    public class TagReportCellEnabledConverter : IMultiValueConverter
    {
        public object ? Convert(IList<object?> values, Type targetType, object? parameter, CultureInfo culture)
        {
            // Value 0 picks the branch. When it is true, the cell needs both values 1 and 2;
            // otherwise only value 3 counts. For example, true, true, false, true gives false,
            // because value 3 is ignored on that branch.
            return ShouldLinkToLeaderboards(values) 
                ? FilterSupportsLeaderboards(values) && HasLeaderboardsNavigationSupport(values)
                : HasVideoNavigationSupport(values);
        }

        private static bool ShouldLinkToLeaderboards(IList<object?> values)
        {
            return BoolValueOrFalse(values[0]);
        }

        private static bool FilterSupportsLeaderboards(IList<object?> values)
        {
            return BoolValueOrFalse(values[1]);
        }

        private static bool HasLeaderboardsNavigationSupport(IList<object?> values)
        {
            return BoolValueOrFalse(values[2]);
        }

        private static bool HasVideoNavigationSupport(IList<object?> values)
        {
            return BoolValueOrFalse(values[3]);
        }

        private static bool BoolValueOrFalse(object? objectValue)
        {
            // Anything that is not a bool, including null, counts as false.
            return objectValue is bool boolValue
                ? boolValue
                : false;
        }
    }
}
