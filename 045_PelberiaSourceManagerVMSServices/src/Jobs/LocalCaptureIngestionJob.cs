/*
 * Describes a capture job whose kind is fixed by the constructor used: no source gives RtmpServer,
 * a Uri gives NetworkClient with RemoteServerUrl, and a device pair gives LowFrictionVideo with
 * both devices. Properties that a constructor does not set stay null, so a maintainer reading
 * CaptureDevice or RemoteServerUrl must check LocalCaptureType first. Pause and Resume only set
 * IsPaused and raise PauseChanged; they start or stop nothing themselves.
 */
using System;
using Pelberia.Vid.Sdk.Model.Encode;
using Pelberia.Client.Media;
using Pelberia.Client.Media.Sync.TelemetryEvents;
using Pelberia.SourceManager.VMS.Services.Interfaces;

namespace Pelberia.SourceManager.VMS.Services.Jobs;

/// <summary>
/// Values start at 1, so a default-initialised value of 0 matches no member.
/// </summary>
public enum LocalCaptureType
{
    RtmpServer = 1,
    LowFrictionVideo = 2,
    NetworkClient = 3
}

public class LocalCaptureIngestionJob:AssetHyperMediaSyncJobBase
{
    public override string Description => "Capture media";
    public LocalCaptureType LocalCaptureType { get; }
    public Device? CaptureDevice { get; }
    public Device? AudioCaptureDevice { get; }
    public Uri? RemoteServerUrl { get; }
    public string AssetTitle { get; }
    public bool StartCapturePerformanceMode { get; }
    
    public bool IsPaused { get; private set; } = false;
    public event EventHandler<PauseEventArgs>? PauseChanged;

    public override bool CanUploadLive => true;
    protected override bool CanStartWhenOffline => true;
    /// <summary>
    /// Settable from outside and null until something assigns it.
    /// </summary>
    public IObservable<ulong>? MemoryUsage { get; set; }

    /// <summary>
    /// IsPaused is set before the event fires, so handlers that read the job see the new value.
    /// There is no change check, so calling Pause twice raises PauseChanged twice with IsPaused
    /// true.
    /// </summary>
    protected void OnPauseChanged(bool isPaused)
    {
        IsPaused = isPaused;
        PauseChanged?.Invoke(this, new PauseEventArgs
        {
            IsPaused = isPaused
        });
    }
    
    public LocalCaptureIngestionJob(string assetId, string assetTitle, bool startCapturePerformanceMode, Guid? id = null, 
        TelemetryVideoMetadata? telemetryVideoMetadata = null) : base(assetId, id, telemetryVideoMetadata)
    {
        LocalCaptureType = LocalCaptureType.RtmpServer;
        AssetTitle = assetTitle;
        StartCapturePerformanceMode = startCapturePerformanceMode;
    }

    public LocalCaptureIngestionJob(Uri remoteServerUrl, string assetId, string assetTitle, bool startCapturePerformanceMode, Guid? id = null, 
        TelemetryVideoMetadata? telemetryVideoMetadata = null) : base(assetId, id, telemetryVideoMetadata)
    {
        LocalCaptureType = LocalCaptureType.NetworkClient;
        RemoteServerUrl = remoteServerUrl;
        AssetTitle = assetTitle;
        StartCapturePerformanceMode = startCapturePerformanceMode;
    }

    public LocalCaptureIngestionJob(Device captureDevice, Device audioCaptureDevice, string assetId, string assetTitle, bool startCapturePerformanceMode, 
        Guid? id = null, TelemetryVideoMetadata? telemetryVideoMetadata = null) : base(assetId, id, telemetryVideoMetadata)
    {
        LocalCaptureType = LocalCaptureType.LowFrictionVideo;
        CaptureDevice = captureDevice;
        AudioCaptureDevice = audioCaptureDevice;
        AssetTitle = assetTitle;
        StartCapturePerformanceMode = startCapturePerformanceMode;
    }

    public void Pause()
    {
        OnPauseChanged(true);
    }

    public void Resume()
    {
        OnPauseChanged(false);
    }
}
