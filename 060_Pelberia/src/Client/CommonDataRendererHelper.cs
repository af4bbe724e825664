/*
 * Turns loosely typed values into display text for a given culture. The date, time and clock
 * renderers return null for null input and run their conversion through TryConvertSafe, so a value
 * that cannot be converted also becomes null instead of throwing. TimeSpanRenderer takes a
 * TimeSpan, or any value whose text parses as milliseconds, and passes the total to
 * RoundedDurationRenderer, which rounds it and builds a minutes and seconds string with hours and
 * a leading minus sign when needed.
 */
using System;
using System.Globalization;

namespace Pelberia.Client;

public static class CommonDataRendererHelper
{
    public static object LongDateRenderer(object value, CultureInfo culture)
    {
        if (value == null)
        {
            return null;
        }

        // Format "D" is the culture's long date pattern; a value Convert.ToDateTime cannot handle
        // throws and ends as null.
        return TryConvertSafe(() => Convert.ToDateTime(value).ToString("D", culture));
    }

    public static object DateRenderer(object value, CultureInfo culture)
    {
        if (value == null)
        {
            return null;
        }

        return TryConvertSafe(() => Convert.ToDateTime(value).ToString("d", culture));
    }

    public static object DateTimeShortRenderer(object value, CultureInfo culture)
    {
        if (value == null)
        {
            return null;
        }

        return TryConvertSafe(() =>
                              {
                                  var date = Convert.ToDateTime(value);
                                  // Short date and short time are joined by a single space, so
                                  // seconds never appear.
                                  return date.ToString("d", culture) + " " + date.ToString("t", culture);
                              });
    }

    public static object DateTimeRenderer(object value, CultureInfo culture)
    {
        if (value == null)
        {
            return null;
        }

        // With no format string the culture's general "G" pattern is used, which includes seconds.
        return TryConvertSafe(() => Convert.ToDateTime(value).ToString(culture));
    }

    public static object ClockRenderer(object value, CultureInfo culture)
    {
        if (value == null)
        {
            return null;
        }

        return TryConvertSafe(() =>
                              {
                                  // A double of 74.5 becomes 74, since Convert.ToInt32 rounds
                                  // halves to even; non-numeric text throws and ends as null.
                                  var intValue = Convert.ToInt32(value);

                                  // Zero and negative seconds render as nothing. Example: 75 gives
                                  // "1:15"; minutes are not wrapped at an hour, so 3725 gives
                                  // "62:05".
                                  if (intValue <= 0)
                                  {
                                      return null;
                                  }

                                  return (intValue / 60).ToString(culture) + ":" + (intValue % 60).ToString("00", culture);
                              });
    }

    /// <summary>
    /// Swallows every exception from the conversion and returns null instead, so each renderer
    /// turns bad input into a null result.
    /// </summary>
    private static object TryConvertSafe(Func<string> action)
    {
        try
        {
            return action();
        }
        catch
        {
        }

        return null;
    }

    public static object TimeSpanRenderer(object value,
                                          CultureInfo culture,
                                          bool treatZeroAsNull = true,
                                          string preferredFormat = null,
                                          DurationDecimalPlaces decimalPlaces = DurationDecimalPlaces.One)
    {
        if (value == null)
        {
            return null;
        }
        else
        {
            // A TimeSpan skips the parse and the zero check, so a zero TimeSpan still renders as
            // "0:00.0" with the default one decimal place.
            if (value is TimeSpan timeSpanValue)
            {
                return RoundedDurationRenderer(timeSpanValue.TotalMilliseconds, culture, decimalPlaces, preferredFormat);
            }
            else
            {
                // Other values are parsed from their text as milliseconds under the current
                // culture; text that does not parse falls through to an empty string rather than
                // null.
                if (double.TryParse(value.ToString(), out double durationMilliSeconds))
                {
                    if (durationMilliSeconds.NearEqualTo(0.0, double.Epsilon) && treatZeroAsNull)
                    {
                        return null;
                    }

                    // Magnitudes at or past TimeSpan's range are clamped to TimeSpan.MaxValue so
                    // TimeSpan.FromMilliseconds does not throw.
                    var timeSpan = Math.Abs(durationMilliSeconds) < TimeSpan.MaxValue.TotalMilliseconds
                                       ?
                                       TimeSpan.FromMilliseconds(durationMilliSeconds)
                                       : TimeSpan.MaxValue;

                    return RoundedDurationRenderer(timeSpan.TotalMilliseconds, culture, decimalPlaces, preferredFormat);
                }
            }
        }

        return string.Empty;
    }


    /// <summary>
    /// Provides more useful way of displaying durations, but still controls the amount of decimal places.
    /// </summary>
    /// <param name="durationMilliSeconds">The value.</param>
    /// <param name="culture">The culture.</param>
    /// <param name="decimalPlaces">The decimal places.</param>
    /// <param name="preferredFormat">An optional, preferred format.</param>
    /// <returns>System.String.</returns>
    public static string RoundedDurationRenderer(double durationMilliSeconds,
                                                 CultureInfo culture,
                                                 DurationDecimalPlaces decimalPlaces = DurationDecimalPlaces.One,
                                                 string preferredFormat = null)
    {
        if (double.IsNaN(durationMilliSeconds))
        {
            return string.Empty;
        }

        // Rounds half away from zero to whole seconds, tenths or hundredths; Three keeps the input
        // as is. Example with One: 75250 ms gives 752.5, rounded to 753, so 75300 ms.
        var roundedMilliseconds = decimalPlaces switch
                                  {
                                      DurationDecimalPlaces.Zero => Math.Round(durationMilliSeconds / 1000.0,
                                                                               MidpointRounding.AwayFromZero) *
                                                                    1000.0,
                                      DurationDecimalPlaces.One => Math.Round(durationMilliSeconds / 100.0,
                                                                              MidpointRounding.AwayFromZero) *
                                                                   100.0,
                                      DurationDecimalPlaces.Two => Math.Round(durationMilliSeconds / 10.0,
                                                                              MidpointRounding.AwayFromZero) *
                                                                   10.0,
                                      DurationDecimalPlaces.Three => durationMilliSeconds, // Valid but no rounding.
                                      _ => throw new ArgumentOutOfRangeException(nameof(decimalPlaces), decimalPlaces, null)
                                  };

        // Only the magnitude goes into the TimeSpan and the sign is added back as text, so -1500
        // ms with Zero rounds to -2000 and renders as "-0:02".
        var valueTimeSpan = Math.Abs(roundedMilliseconds) < TimeSpan.MaxValue.TotalMilliseconds
                                ? TimeSpan.FromMilliseconds(Math.Abs(roundedMilliseconds))
                                : TimeSpan.MaxValue;


        var sign = roundedMilliseconds < 0 ? "-" : string.Empty;
        var decimalSeparator = culture.NumberFormat.NumberDecimalSeparator;

        string formattedTime;
        if (preferredFormat != null)
        {
            // Colons and dots are escaped as literals, and each dot becomes the culture's decimal
            // separator; this path returns before the hours logic below.
            var customFormat = preferredFormat
                              .Replace(":", @"\:")
                              .Replace(".", @"\" + decimalSeparator);
            return sign + valueTimeSpan.ToString(customFormat);
        }

        // Hours are TotalHours cut toward zero, so days fold into the count: 25 hours shows as
        // "25:00:00.0".
        var totalHours = Math.Round(valueTimeSpan.TotalHours, MidpointRounding.ToZero);

        var decimalsFormat = decimalPlaces switch
                             {
                                 DurationDecimalPlaces.Zero => string.Empty,
                                 DurationDecimalPlaces.One => @"\" + decimalSeparator + "f",
                                 DurationDecimalPlaces.Two => @"\" + decimalSeparator + "ff",
                                 DurationDecimalPlaces.Three => @"\" + decimalSeparator + "fff",
                                 _ => throw new ArgumentOutOfRangeException(nameof(decimalPlaces), decimalPlaces, null)
                             };

        // From one hour up the minutes get two digits after the hour. Example with One and "." as
        // separator: 3723500 ms gives "1:02:03.5", while 75300 ms gives "1:15.3".
        formattedTime = totalHours > 0
                            ? $"{totalHours}:{valueTimeSpan.ToString(@"mm\:ss" + decimalsFormat)}"
                            : valueTimeSpan.ToString(@"m\:ss" + decimalsFormat);


        return sign + formattedTime;
    }
}
