/*
 * Holds the latest video cache and free disk sizes as invariant two-decimal strings, so 12.3456
 * becomes "12.35". Clear sets both back to null.
 */
using System.Globalization;

namespace Pelberia.Infrastructure.Telemetry;

public static class TelemetrySystemDiskContext
{
    public static string? VideoCacheGb { get; private set; }
    public static string? FreeDiskGb { get; private set; }

    public static void Update(double videoCacheGb, double freeDiskGb)
    {
        VideoCacheGb = videoCacheGb.ToString("F2", CultureInfo.InvariantCulture);
        FreeDiskGb = freeDiskGb.ToString("F2", CultureInfo.InvariantCulture);
    }

    public static void Clear()
    {
        VideoCacheGb = null;
        FreeDiskGb = null;
    }
}
