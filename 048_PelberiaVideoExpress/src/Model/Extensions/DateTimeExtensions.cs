/*
 * Formats a DateTime in the given time zone after relabelling its value as UTC, whatever its Kind,
 * and throws on a null zone.
 */
using System;

namespace Pelberia.VideoExpress.Model.Extensions
{
    internal static class DateTimeExtensions
    {
        public static string ToString(this DateTime value, string format, TimeZoneInfo timeZone)
        {
            if (timeZone is null)
                throw new ArgumentNullException(nameof(timeZone));

            var val = DateTime.SpecifyKind(value, DateTimeKind.Utc);
            return TimeZoneInfo.ConvertTimeFromUtc(val, timeZone).ToString(format);
        }
    }
}
