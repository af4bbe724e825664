/*
 * Formats a timestamp relative to today's local date, adding more date detail the further back it
 * lies.
 */
using System;
using System.Globalization;

namespace Pelberia.Editor.ViewModel.Extensions
{
    public static class DateTimeExtensions
    {
        public static string ToHumanReadableDateTime(this DateTime dateTime, bool shortDayNames = true)
        {
            // Only UTC values are converted; Local and Unspecified kinds are treated as already
            // local.
            var localTime = dateTime.Kind == DateTimeKind.Utc ? dateTime.ToLocalTime() : dateTime;

            if (localTime.Date == DateTime.Now.Date)
            {
                return localTime.ToShortTimeString();
            }

            // Covers the seven calendar days before today, e.g. on a Friday the previous Friday
            // still shows as a day name.
            if (localTime.Date >= DateTime.Now.AddDays(-7).Date)
            {
                return localTime.ToString(shortDayNames ? "ddd" : "dddd") + " " +
                       localTime.ToShortTimeString();
            }

            if (localTime.Year == DateTime.Now.Year)
            {
                // Strips the year from the culture's short date pattern and trims leading and trailing
                // separators, so dates in the current year read like "3/14 14:05".
                return localTime.ToString(CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern
                                              .Replace("yyyy", "")
                                              .Replace("yy", "").Trim('/', '-', ' ') + " " +
                       CultureInfo.CurrentCulture.DateTimeFormat.ShortTimePattern);
            }

            // Dates before the current year get the full culture short date and time.
            return localTime.ToShortDateString() + " " +
                   localTime.ToShortTimeString();
        }
    }
}
