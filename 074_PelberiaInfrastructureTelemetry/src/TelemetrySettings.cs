/*
 * Process-wide telemetry switch; it starts false, so gated event methods do nothing until it is
 * set.
 */
namespace Pelberia.Infrastructure.Telemetry;

public static class TelemetrySettings
{
    public static bool IsTelemetryEnabled { get; set; }
}
