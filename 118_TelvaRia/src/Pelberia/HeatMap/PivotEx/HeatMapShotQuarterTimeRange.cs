using System;

namespace Pelberia.HeatMap.PivotEx;

public class HeatMapShotQuarterTimeRange:IComparable
{
    public override bool Equals(object obj)
    {
        HeatMapShotQuarterTimeRange obj2 = obj as HeatMapShotQuarterTimeRange;
        if (obj2 != null && obj2.Name == Name && obj2.MinTime == MinTime)
        {
            TimeSpan? maxTime = obj2.MaxTime;
            TimeSpan? maxTime2 = MaxTime;
            if ((maxTime.HasValue == maxTime2.HasValue) ? (!maxTime.HasValue || maxTime.GetValueOrDefault() == maxTime2.GetValueOrDefault()) : false)
            {
                return true;
            }
        }

        return false;
    }

    public override int GetHashCode()
    {
        // Hashes the text form, so ranges that Equals matches hash alike.
        return ToString().GetHashCode();
    }

    public string Name { get; set; }

    public TimeSpan? MinTime { get; set; }

    public TimeSpan? MaxTime { get; set; }

    public static HeatMapShotQuarterTimeRange Parse(string value)
    {
        // With no '(', or one at index 0, the whole text becomes Name and both times stay null.
        int num = value.IndexOf('(');
        HeatMapShotQuarterTimeRange heatMapShotQuarterTimeRange = new HeatMapShotQuarterTimeRange
        {
            Name = ((num <= 0) ? value : value.Substring(0, num))
        };
        if (num > 0)
        {
            // The text lists the later clock time first: "Q1(12:00-06:00)" gives MaxTime 12:00 and
            // MinTime 06:00.
            string[] array = value.Substring(num + 1, value.Length - num - 1).Split(new char[2] { '-', ')' });
            heatMapShotQuarterTimeRange.MaxTime = ParseTimeSpan(array[0]);
            if (array.Length > 1)
            {
                heatMapShotQuarterTimeRange.MinTime = ParseTimeSpan(array[1]);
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

        // Text that doesn't match mm:ss yields zero, not null.
        TimeSpan.TryParseExact(value, "mm\\:ss", null, out var result);
        return result;
    }

    public override string ToString()
    {
        return string.Format("{0}({1:mm\\:ss}-{2:mm\\:ss})", Name, MaxTime, MinTime);
    }

    public int CompareTo(object obj)
    {
        // Orders by the text form: Name first, then MaxTime.
        return ToString().CompareTo(obj?.ToString());
    }

    public HeatMapShotQuarterTimeRange Clone()
    {
        return (HeatMapShotQuarterTimeRange)MemberwiseClone();
    }
}
