using System;
using System.Globalization;
using Avalonia.Data.Converters;

namespace TelvaRia.App.Converters
{
    /// <summary>
    /// Shows a time stored in UTC (a saved state's dates) in the user's local time; other values
    /// pass through.
    /// </summary>
    public class FromUtcDateTimeConverter : IValueConverter
    {
        public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) =>
            value is DateTime dateTime
                ? DateTime.SpecifyKind(dateTime, DateTimeKind.Utc).ToLocalTime()
                : value;

        public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) =>
            value is DateTime dateTime ? dateTime.ToUniversalTime() : value;
    }
}
