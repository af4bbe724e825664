/*
 * Adds one count to either a shared long counter for system actions or one for user actions, each
 * fetched by name through the client's instrument cache.
 */
using System.Collections.Immutable;
using System.Diagnostics.Metrics;

namespace Pelberia.Client.Telemetry.Ext;

public static class MeterExtensions
{
    public static Counter<long>? TryGetSystemActivityCounter(IOpenTelemetryClient client) =>
        client.GetOrCreateInstrument("editor-client.app.system.activities.count",
            name => client.Meter?.CreateCounter<long>(name, "{-}", "Number of app system activities")) as Counter<long>;

    public static Counter<long>? TryGetUserActivityCounter(IOpenTelemetryClient client) =>
        client.GetOrCreateInstrument("editor-client.app.user.activities.count",
            name => client.Meter?.CreateCounter<long>(name, "{-}", "Number of app user activities")) as Counter<long>;

    public static void AddSystemAction(this Meter meter, KeyValuePair<string, object?>[] tags)
    {
        // The meter argument is only checked for null. The counter comes from
        // OpenTelemetryClient.Instance, so nothing is added when that client has no meter or the
        // instrument cached under that name is not a Counter<long>.
        if (meter is not { })
            return;

        TryGetSystemActivityCounter(OpenTelemetryClient.Instance)?
            .Add(1, tags);
    }
    
    public static void AddUserAction(this Meter meter, KeyValuePair<string, object?>[] tags)
    {
        if (meter is not { })
            return;

        TryGetUserActivityCounter(OpenTelemetryClient.Instance)?
            .Add(1, tags);
    }
}
