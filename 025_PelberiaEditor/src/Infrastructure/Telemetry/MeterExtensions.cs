/*
 * Extension helpers that get or create the editor's open-edit up-down counter and spent-time
 * counter on the shared telemetry client and add values tagged with edit type or view type.
 */
using System.Collections.Generic;
using Pelberia.Client.Telemetry;
using Pelberia.Editor.Model.Events;
using LanvaLix.Editor;

namespace Pelberia.Editor.Infrastructure.Telemetry;

public static class MeterExtensions
{
    /// <summary>
    /// The cast yields null when the client has no meter or the stored instrument under this name
    /// has another type, and callers then skip recording.
    /// </summary>
    public static System.Diagnostics.Metrics.UpDownCounter<long>? TryGetOpenEditCounter(IOpenTelemetryClient client)
        => client.GetOrCreateInstrument("editor-client.edits.open.count",
            name => client.Meter?.CreateUpDownCounter<long>(name, "{edit}", "Number of currently open edits"))
                as System.Diagnostics.Metrics.UpDownCounter<long>;

    public static System.Diagnostics.Metrics.Counter<long>? TryGetSpendTimeInViewCounter(IOpenTelemetryClient client)
        => client.GetOrCreateInstrument("editor-client.edits.spend_time_in_view.count",
            name => client.Meter?.CreateCounter<long>(name, "{second}", "Number of spend seconds in view"))
                as System.Diagnostics.Metrics.Counter<long>;

    /// <summary>
    /// The meter argument only gates the call; the counter itself comes from
    /// OpenTelemetryClient.Instance.
    /// </summary>
    public static void AddOpenEditCount(this System.Diagnostics.Metrics.Meter meter, int delta, EditType? editType)
    {
        if (meter is null)
        {
            return;
        }

        // A null edit type is tagged as "unknown", so these counts are still recorded.
        TryGetOpenEditCounter(OpenTelemetryClient.Instance)?.Add(delta, new KeyValuePair<string, object?>(Keys.Properties.EditType, editType.HasValue ? editType.Value : "unknown"));
    }
    
    public static void AddSpentTimeForActiveEditInViewType(this System.Diagnostics.Metrics.Meter meter, long spendSeconds, PresentationViewType viewType)
    {
        if (meter is null)
        {
            return;
        }
        
        // The spent seconds are added once per call, tagged with the view type.
        TryGetSpendTimeInViewCounter(OpenTelemetryClient.Instance)?.Add(spendSeconds, new KeyValuePair<string, object?>(Keys.Properties.EditViewType, viewType));
    }
}
