/*
 * Lists time zones, maps each to and from a string key, and converts DateTime values between UTC
 * and a given zone.
 */
using System;
using System.Collections.Generic;

namespace Pelberia.Common
{
    public interface ITimeZonesProvider
    {
        IEnumerable<TimeZoneInfo> TimeZones { get; }

        string GetTimeZoneKey(TimeZoneInfo timeZoneInfo);
        TimeZoneInfo GetTimeZoneByKey(string key);

        DateTime ConvertFromUtc(DateTime utc, TimeZoneInfo timeZone);
        DateTime ConvertToUtc(DateTime local, TimeZoneInfo timeZone);
    }
}
