using Serilog.Core;
using Serilog.Events;

namespace Pelberia.Infrastructure.Editor.Utilities;

/// <summary>
/// Adds the operating system and machine id, set once at logging setup, to every log event.
/// </summary>
public class ApplicationInfoLogEnricher : ILogEventEnricher
{
    public static string OperatingSystem { get; set; }

    public static string MachineId { get; set; }

    public void Enrich(LogEvent logEvent, ILogEventPropertyFactory propertyFactory)
    {
        logEvent.AddPropertyIfAbsent(propertyFactory.CreateProperty("OperatingSystem", OperatingSystem));
        logEvent.AddPropertyIfAbsent(propertyFactory.CreateProperty("MachineId", MachineId));
    }
}
