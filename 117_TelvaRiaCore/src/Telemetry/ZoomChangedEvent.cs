/*
 * Two shared record instances describe a zoom change: a level change only, or an offset change
 * only.
 */
namespace TelvaRia.Core.Telemetry;

public record ZoomChangedParams(bool ZoomLevelChanged, bool OffsetChanged);

public static class ZoomChangedEvent
{
    public static readonly ZoomChangedParams ZoomLevelChanged = new(true, false);
    public static readonly ZoomChangedParams OffsetChanged = new(false, true);
}
