/*
 * Describes a job that converts an imported package into an asset, holding the title, package
 * path, optional raw package bytes and master video path. Its processing status lives in a
 * BehaviorSubject seeded from the constructor argument, which is Queued by default. SetStatus
 * pushes new values, and ProcessingStatus reads the latest one synchronously.
 */
using System;
using System.Reactive.Subjects;
using Pelberia.Client.Media;
using Pelberia.Client.Media.Sync.TelemetryEvents;

namespace Pelberia.SourceManager.VMS.Services.Jobs;

public enum ImportProcessingStatus
{
    Queued,
    Transcoding,
    EditCreation
}

public class ImportConversionJob(
    string packageId,
    string assetId,
    string assetTitle,
    string packageFilePath,
    string masterVideoPath,
    byte[]? packageData,
    ImportProcessingStatus processStatus = ImportProcessingStatus.Queued,
    Guid? id = null,
    TelemetryVideoMetadata? telemetryVideoMetadata = null)
    : AssetHyperMediaSyncJobBase(assetId, id, telemetryVideoMetadata)
{
    /// <summary>
    /// A BehaviorSubject is used so a subscriber to ProcessingStatusStream receives the current
    /// status at once, then every later change.
    /// </summary>
    private readonly BehaviorSubject<ImportProcessingStatus> _processingStatus = new(processStatus);
    
    internal void SetStatus(ImportProcessingStatus status) => _processingStatus.OnNext(status);

    public IObservable<ImportProcessingStatus> ProcessingStatusStream => _processingStatus;
    public ImportProcessingStatus ProcessingStatus => _processingStatus.Value;
    public override string Description => "Convert package";
    
    protected override bool CanStartWhenOffline => true;
    
    public string AssetTitle { get; } = assetTitle;
    public string PackageFilePath { get; } = packageFilePath;
    public string MasterVideoPath { get; } = masterVideoPath;
    public byte[]? PackageData { get; } = packageData;
}
