/*
 * Records each finished media sync job on one of three OpenTelemetry counters, chosen by job type
 * and tagged with the job's final state. Each TryGet method asks the client to get or create an
 * instrument by name. It yields null when the client has no Meter, because the ?. call then
 * creates nothing, or when the instrument is not a Counter<long>. AddFinishedMediaSyncJob uses the
 * meter argument only for its null check and records through OpenTelemetryClient.Instance.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.Metrics;
using Pelberia.Client.Media.Sync.Telemetry;
using Pelberia.Client.Telemetry;

namespace Pelberia.Client.Media.Sync.Telemetry;

public static class MeterExtensions
{
    
    public static Counter<long>? TryGetMediaSyncUnknownCounter(IOpenTelemetryClient client)
    {
        return client.GetOrCreateInstrument(
            name: "editor-client.media_sync_job.unknown.count", 
            createInstrument: name => client.Meter?.CreateCounter<long>(name, "{job}", "Number of finished media sync unknown jobs")) as Counter<long>;
    }
    
    public static Counter<long>? TryGetMediaSyncImageCounter(IOpenTelemetryClient client)
    {
        return client.GetOrCreateInstrument(
            name: "editor-client.media_sync_job.image.count", 
            createInstrument: name => client.Meter?.CreateCounter<long>(name, "{job}", "Number of finished media sync image jobs")) as Counter<long>;
    }
    
    public static Counter<long>? TryGetMediaSyncVideoCounter(IOpenTelemetryClient client)
    {
        return client.GetOrCreateInstrument(
            name: "editor-client.media_sync_job.video.count", 
            createInstrument: name => client.Meter?.CreateCounter<long>(name, "{job}", "Number of finished media sync video jobs")) as Counter<long>;
    }
    
    public static void AddFinishedMediaSyncJob(this Meter meter, MediaSyncJobType jobType, MediaSyncJobState state)
    {
        // A null meter records nothing, even though the counters come from the shared client.
        if (meter == null)
        {
            return;
        }

        switch (jobType)
        {
            case MediaSyncJobType.Unknown:
                // Adds one, tagging the state under Keys.Properties.Job; ?. skips recording when
                // no counter is available.
                TryGetMediaSyncUnknownCounter(OpenTelemetryClient.Instance)?.Add(1, new KeyValuePair<string, object>(Keys.Properties.Job, state));
                break;
            case MediaSyncJobType.Image:
                TryGetMediaSyncImageCounter(OpenTelemetryClient.Instance)?.Add(1, new KeyValuePair<string, object>(Keys.Properties.Job, state));
                break;
            case MediaSyncJobType.Video:
                TryGetMediaSyncVideoCounter(OpenTelemetryClient.Instance)?.Add(1, new KeyValuePair<string, object>(Keys.Properties.Job, state));
                break;
            default:
                // Values outside the three handled job types throw.
                throw new ArgumentOutOfRangeException(nameof(jobType), jobType, null);
        }
    }
}
