/*
 * Formatting helpers: a double that can fall back to a given string for NaN, and a culture short
 * date with its trailing year removed.
 */
using System;

namespace TelvaRia.Model.Extensions
{
    public static class ValueTypesExtensions
    {
        public static string ToString(this double value, string format, string nanString)
        {
            if (double.IsNaN(value))
                return nanString;
            else
                return value.ToString(format);
        }

        /// <summary>
        /// A default DateTime gives an empty string. Otherwise the short date in the current
        /// culture is used, and a trailing year is cut together with the one separator character
        /// before it. A culture whose short date does not end with the year is returned unchanged.
        /// </summary>
        public static string ToStringWithoutYear(this DateTime value)
        {
            var dateString = value == default(DateTime) ? string.Empty : value.ToString("d");
            var lastYearString = value.Year.ToString();

            if (dateString.EndsWith(lastYearString) == false)
                return dateString;
            else
                return dateString.Substring(0, dateString.Length - lastYearString.Length - 1);
        }
    }
}
