/*
 * Supplies the machine's time zones minus a fixed exclusion set, maps zones to string keys and
 * back, and converts DateTime values to and from UTC. The zone list is built once on first access
 * and shared by all instances, and key lookup accepts a few abbreviations and returns null instead
 * of throwing for an unknown key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace Pelberia.Common
{
    public sealed class TimeZonesProvider : ITimeZonesProvider
    {
        /// <summary>
        /// Ids listed here are removed from TimeZones only; GetTimeZoneByKey does not consult this
        /// set.
        /// </summary>
        private static IReadOnlyCollection<string> _timeZoneIdsNotSupportedOnServer = new HashSet<string>
        {
            "Qyzylorda Standard Time",
            "South Sudan Standard Time",
            "Volgograd Standard Time",
            "Yukon Standard Time"
        };

        /// <summary>
        /// ToArray materialises the filtered list once, so later enumerations reuse the same
        /// snapshot.
        /// </summary>
        private static Lazy<IEnumerable<TimeZoneInfo>> _timeZones =
            new Lazy<IEnumerable<TimeZoneInfo>>(() => TimeZoneInfo.GetSystemTimeZones()
                .Where(zone => !_timeZoneIdsNotSupportedOnServer.Contains(zone.Id))
                .ToArray());

        public IEnumerable<TimeZoneInfo> TimeZones => _timeZones.Value;

        public string GetTimeZoneKey(TimeZoneInfo timeZoneInfo)
        {
            if (timeZoneInfo == null) return null;
            // On macOS the key is the zone's standard name; on other platforms it is the id.
            if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX)) return timeZoneInfo.StandardName;
            return timeZoneInfo.Id;
        }

        public TimeZoneInfo GetTimeZoneByKey(string key)
        {
            // Server, UI, and Email notifications may send us a time zone name that is a 3 letter string
            // Time zone names: https://en.wikipedia.org/wiki/List_of_3-letter_time_zone_abbreviations
            if (string.IsNullOrEmpty(key)) return null;
            // Three abbreviations are rewritten to full ids before the lookup, e.g. "JST" becomes
            // "Tokyo Standard Time", while "UTC" returns TimeZoneInfo.Utc at once.
            switch (key)
            {
                case "EST": key = "Eastern Standard Time"; break;
                case "GMT": key = "GMT Standard Time"; break;
                case "JST": key = "Tokyo Standard Time"; break;
                case "UTC": return TimeZoneInfo.Utc;
            }

            // An unknown or invalid zone ends in null rather than an exception.
            try
            {
                return TimeZoneInfo.FindSystemTimeZoneById(key);
            }
            catch (TimeZoneNotFoundException) { }
            catch (InvalidTimeZoneException) { }
            return null;
        }

        public DateTime ConvertFromUtc(DateTime utc, TimeZoneInfo timeZone)
        {
            if (timeZone == null)
            {
                throw new ArgumentNullException("timeZone");
            }
            // TimeZoneInfo rejects a DateTime whose Kind is Local here.
            return TimeZoneInfo.ConvertTimeFromUtc(utc, timeZone);
        }

        public DateTime ConvertToUtc(DateTime local, TimeZoneInfo timeZone)
        {
            if (timeZone == null)
            {
                throw new ArgumentNullException("timeZone");
            }
            return TimeZoneInfo.ConvertTimeToUtc(local, timeZone);
        }
    }
}
