/*
 * A named time window within a quarter, with optional bounds, that is read from and written as
 * text like "Q1(12:00-06:00)", where the first time is MaxTime and the second is MinTime. Equality
 * compares the fields, but hashing and ordering go through the ToString text, so sorting is by
 * string rather than by time.
 */
using System;

namespace Pelberia.HeatMap.PivotEx;

public class HeatMapShotQuarterTimeRange:IComparable
{
    public override bool Equals(object obj)
    {
        HeatMapShotQuarterTimeRange other = obj as HeatMapShotQuarterTimeRange;
        if (other != null && other.Name == Name && other.MinTime == MinTime)
        {
            TimeSpan? otherMaxTime = other.MaxTime;
            TimeSpan? maxTime = MaxTime;
            // Two missing MaxTimes count as equal; a missing and a present one never do.
            if ((otherMaxTime.HasValue == maxTime.HasValue) ? (!otherMaxTime.HasValue || otherMaxTime.GetValueOrDefault() == maxTime.GetValueOrDefault()) : false)
            {
                return true;
            }
        }

        return false;
    }

    public override int GetHashCode()
    {
        return ToString().GetHashCode();
    }

    public string Name { get; set; }

    public TimeSpan? MinTime { get; set; }

    public TimeSpan? MaxTime { get; set; }

    public static HeatMapShotQuarterTimeRange Parse(string value)
    {
        // A '(' at index 0, or no '(' at all, leaves no time part, and the whole string becomes
        // Name.
        int openIndex = value.IndexOf('(');
        HeatMapShotQuarterTimeRange heatMapShotQuarterTimeRange = new HeatMapShotQuarterTimeRange
        {
            Name = ((openIndex <= 0) ? value : value.Substring(0, openIndex))
        };
        if (openIndex > 0)
        {
            // For "Q1(12:00-06:00)", the text "12:00-06:00)" splits into "12:00", "06:00" and a
            // trailing empty entry, which is ignored.
            string[] times = value.Substring(openIndex + 1, value.Length - openIndex - 1).Split(new char[2] { '-', ')' });
            heatMapShotQuarterTimeRange.MaxTime = ParseTimeSpan(times[0]);
            if (times.Length > 1)
            {
                heatMapShotQuarterTimeRange.MinTime = ParseTimeSpan(times[1]);
            }
        }

        return heatMapShotQuarterTimeRange;
    }

    private static TimeSpan? ParseTimeSpan(string value)
    {
        if (string.IsNullOrEmpty(value))
        {
            return null;
        }

        // A failed parse still returns TimeSpan.Zero, not null.
        TimeSpan.TryParseExact(value, "mm\\:ss", null, out var result);
        return result;
    }

    public override string ToString()
    {
        return string.Format("{0}({1:mm\\:ss}-{2:mm\\:ss})", Name, MaxTime, MinTime);
    }

    public int CompareTo(object obj)
    {
        // A null obj compares as smaller, so the result is positive.
        return ToString().CompareTo(obj?.ToString());
    }

    public HeatMapShotQuarterTimeRange Clone()
    {
        return (HeatMapShotQuarterTimeRange)MemberwiseClone();
    }
}
