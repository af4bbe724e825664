namespace Pelberia.Infrastructure.Telemetry;

/// <summary>
/// Normalizes offline state for telemetry.
/// </summary>
public static class TelemetryOfflineStatus
{
    /// <summary>
    /// Gives the lower-case text form the telemetry attributes expect instead of bool.ToString's
    /// "True"/"False".
    /// </summary>
    public static string Map(bool offline) => offline ? "true" : "false";
}
