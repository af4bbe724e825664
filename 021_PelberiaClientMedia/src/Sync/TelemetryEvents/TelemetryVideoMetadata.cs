/*
 * Plain settable properties carrying three fields for video telemetry events.
 */
namespace Pelberia.Client.Media.Sync.TelemetryEvents;

public class TelemetryVideoMetadata
{
    public bool ShouldOpenEdit { get; set; }

    public string GameType { get; set; }

    public bool PushToCloud { get; set; }
}
