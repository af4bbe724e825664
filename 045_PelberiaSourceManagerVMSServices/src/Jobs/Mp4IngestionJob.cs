/*
 * Describes a job that imports a local file into an asset, carrying its title, path, an optional
 * video-only flag and a transmux flag that defaults to false. It can start while offline, and the
 * id and telemetry metadata go to the base job.
 */
using System;
using Pelberia.Client.Media;
using Pelberia.Client.Media.Sync.TelemetryEvents;

namespace Pelberia.SourceManager.VMS.Services.Jobs;

public class Mp4IngestionJob(
    string assetId,
    string assetTitle,
    string localFilePath,
    Guid? id = null,
    TelemetryVideoMetadata? telemetryVideoMetadata = null,
    bool? videoOnly = null,
    bool isTransmux = false)
    : AssetHyperMediaSyncJobBase(assetId, id, telemetryVideoMetadata)
{
    public override string Description => "Import media";

    protected override bool CanStartWhenOffline => true;

    public string AssetTitle { get; } = assetTitle;
    public string LocalFilePath { get; } = localFilePath;
    public bool? VideoOnly { get; } = videoOnly;
    public bool IsTransmux { get; } = isTransmux;
}
