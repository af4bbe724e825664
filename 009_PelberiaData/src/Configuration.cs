namespace Pelberia.Data;

/// <summary>
/// Process-wide settings of the data layer that the client executable sets: the logger, the
/// user's forced offline mode and whether offline operations are written to the audit log.
/// </summary>
public static class Configuration
{
    /// <summary>
    /// While true the data layer treats the service as unreachable.
    /// </summary>
    public static bool ForcedOffline { get; set; }

    public static bool AuditLogEnabled { get; set; }

    public static void SetupLogger(ILogger logger)
    {
        LoggerConfiguration.SetupLogger(logger);
    }
}
