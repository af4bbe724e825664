/*
 * Formats a TimeSpan as text for an editable field and parses edited text back. Both directions
 * use the same Format string, so text produced here follows the layout the parser is given.
 */
using System;
using System.Globalization;
using Avalonia.Data.Converters;
using Pelberia.Themes.Avalonia.Behaviors.Validation;

namespace Pelberia.Client.Controls.TextOverlay.Avalonia.Converters;

public class TimeSpanToStringConverter : IValueConverter
{
    /// <summary>
    /// The format is settable per converter instance. Convert and ConvertBack both read it, so
    /// changing it affects display and parsing together.
    /// </summary>
    public string Format { get; set; } = TimespanInputFormats.HourMinuteSecondMillisecondFormat;

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value == null)
        {
            return string.Empty;
        }

        var ts = (TimeSpan) value;
        // TimeSpan.MaxValue serves as a marker value and is shown as the shared not-available text
        // rather than as a formatted duration.
        if (ts == TimeSpan.MaxValue)
        {
            return Pelberia.Editor.Model.Constants.CommonTexts.NotAvailable;
        }

        // Formatting uses the invariant culture and ignores the culture argument.
        return ts.ToString(Format, CultureInfo.InvariantCulture);
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        string str = value as string;
        // Empty or whitespace-only input converts back to null rather than TimeSpan.Zero.
        if (string.IsNullOrWhiteSpace(str))
        {
            return null;
        }

        if (TimespanInputValidationRule.IsParsedSuccessfully(str, Format, out var ts))
        {
            return ts;
        }

        // Text that the validation rule cannot parse also yields null.
        return null;
    }
}
