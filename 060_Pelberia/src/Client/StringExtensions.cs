using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System;
using System.Globalization;

namespace Pelberia.Client;

public static class StringExtensions
{


    public static bool ContainsSubstring(this IEnumerable<string> source, string substring, StringComparison stringComparison = StringComparison.InvariantCultureIgnoreCase)
    {
        return source.Any(s => s.Contains(substring, stringComparison));
    }

    public static string ToSingleQuotedString(this object? value) => value != null ? $"'{value}'" : "<null>";

    public static string? AppendIfNotNullOrEmpty(this string? s, string suffix) =>
        string.IsNullOrEmpty(s) ? s : s + suffix;

    public static string OrDefaultIfNullOrEmpty(this string? s, string defaultValue) =>
        !string.IsNullOrEmpty(s) ? s : defaultValue;

    /// <summary>
    /// Removes the prefix once, by ordinal comparison: "abab" with "ab" gives "ab". Null stays
    /// null.
    /// </summary>
    public static string? TrimStartString(this string? s, string prefix) =>
        s?.StartsWith(prefix, StringComparison.Ordinal) == true ? s.Substring(prefix.Length) : s;


    /// <summary>
    /// Determines whether a value can be interpreted as TimeSpan based on the valid TimeSpan Regex patterns.
    /// </summary>
    /// <param name="value">The value to validate.</param>
    /// <param name="result">The TimeSpan value if successful.</param>
    /// <returns>true if value is a valid TimeSpan, false otherwise.</returns>
    public static bool TryParseTimeSpan(this object value, CultureInfo culture, out TimeSpan result)
    {
        // Non-string values always return false. The assignment yields TimeSpan.Zero, which makes
        // the comparison false.
        return value is string strValue
                   ? strValue.TryParseTimeSpan(culture, out result)
                   : (result = TimeSpan.Zero) != TimeSpan.Zero;
    }

    /// <summary>
    /// Determines whether a value can be interpreted as TimeSpan based on the valid TimeSpan Regex patterns.
    /// </summary>
    /// <param name="value">The value to validate.</param>
    /// <param name="result">The TimeSpan value if successful.</param>
    /// <returns>true if value is a valid TimeSpan, false otherwise.</returns>
    public static bool TryParseTimeSpan(this string value, CultureInfo culture, out TimeSpan result)
    {
        var decimalSeparator = culture.NumberFormat.NumberDecimalSeparator; // Handle culture-specific formats


        // try to interpret as number
        if (value != null)
        {
            // A whole number, or one with a single fractional digit, is read as seconds when under
            // 86400 (one day): "90" gives 1:30. Other inputs fall through to the exact formats.
            var regex      = $@"^(\d+|\d+{decimalSeparator}\d)$";
            var matchValue = Regex.IsMatch(value, regex, RegexOptions.None, TimeSpan.FromSeconds(30));

            if (matchValue && double.TryParse(value, NumberStyles.Number, culture, out var seconds) &&
                seconds < 60 * 60 * 24)
            {
                result = TimeSpan.FromSeconds(seconds);
                return true;
            }
        }

        var onlySeconds = "ss";
        // "f" accepts one fractional digit. For example, "5:07" parses as m:ss and "1:02:03" as
        // h:mm:ss.
        var onlyDot     = $"ss\\{decimalSeparator}f"; // Used for files which has the sheet duration included like Sound FIle (chart duration) ex:345.767333 Seconds.

        var ss            = "m\\:ss";
        var ssWithDecimal = $"m\\:ss\\{decimalSeparator}f";

        var hhmmss            = "h\\:mm\\:ss";
        var hhmmssWithDecimal = $"h\\:mm\\:ss\\{decimalSeparator}f";
        if (!TimeSpan.TryParseExact(value,
                [
                    onlySeconds,
                    onlyDot,
                    ss,
                    ssWithDecimal,
                    hhmmss,
                    hhmmssWithDecimal
                ],
                culture,
                TimeSpanStyles.None,
                out var timeSpan))
        {
            result = TimeSpan.Zero;
            return false;
        }

        result = timeSpan;
        return true;
    }

    public static bool AnyWordStartsWith(this string text, string searchText)
    {
        ArgumentNullException.ThrowIfNull(text);

        // An empty search matches any text.
        if (string.IsNullOrEmpty(searchText))
        {
            return true;
        }

        // Matches searchText at the start or right after a non-word character or underscore,
        // ignoring case. Regex metacharacters are escaped. "my_clip" matches "clip"; "myclip" does
        // not.
        var regex = @"(^|[\W_])" + Regex.Escape(searchText);
        return Regex.IsMatch(text, regex, RegexOptions.IgnoreCase, TimeSpan.FromSeconds(30));
    }

    /// <summary>
    /// Splits only on Environment.NewLine, so other line endings leave the text whole. Null text
    /// gives null.
    /// </summary>
    public static string? TakeFirstLine(this string text) => text?.Split([Environment.NewLine], 2, StringSplitOptions.None)[0];
}
