/*
 * Wraps a timeline marker whose Text may hold an original time in milliseconds, next to the
 * applied Time.
 */
namespace Pelberia.Editor.Model.Playback;

public class OffsetTimelineMarker
{
    TimelineMarker _marker;

    public TimelineMarker Marker => _marker;
    public TimeSpan AppliedTime => _marker.Time;

    /// <summary>
    /// Parses Text as milliseconds. Text that does not parse or is near zero falls back to the
    /// applied time. For example, Text "1500" gives 1500, while Text "0" with a Time of 2 s gives
    /// 2000.
    /// </summary>
    public double OriginalTime
    {
        get
        {
            if (double.TryParse(_marker.Text, out var msTime) &&
                !msTime.NearEqualTo(0))
            {
                return msTime;
            }

            return _marker.Time.TotalMilliseconds;
        }
    }
    public string? Type => _marker.Type;
    public OffsetTimelineMarker(TimelineMarker marker)
    {
        _marker = marker;
    }

    /// <summary>
    /// With the default originalTimeMs of 0, OriginalTime falls back to the applied time.
    /// </summary>
    public OffsetTimelineMarker(TimeSpan time, string? type, double originalTimeMs = 0)
    {
        _marker = new TimelineMarker
        {
            Time = time,
            Type = type,
            Text = originalTimeMs.ToString()
        };
    }
}
