/*
 * Upload job that follows an encoding job: it mirrors the encoder's state into a BehaviorSubject,
 * may start once encoding allows, and cancels itself with revert when the encoder fails.
 */
using System.Reactive.Subjects;
using Serilog;
using Pelberia.Client.Media.Sync.TelemetryEvents;

namespace Pelberia.Client.Media;

public class UploadLiveAssetJob : UploadHyperMediaSyncJob
{
    private readonly MediaSyncJob _encodingJob;
    private readonly BehaviorSubject<MediaSyncJobState> _encodingStatus;

    public override string Description => "Live upload to Synergy Cloud";

    public UploadLiveAssetJob(string assetId, string assetTitle, MediaSyncJob encodingJob,
        TelemetryVideoMetadata? telemetryVideoMetadata = null) : base(assetId, assetTitle, null, telemetryVideoMetadata)
    {
        _encodingJob = encodingJob;
        _encodingStatus = new BehaviorSubject<MediaSyncJobState>(encodingJob.State);
        _encodingJob.OnStateChanged += OnEncodingJobStateChanged;
        // Both handlers run in subscription order, so the terminal state is mirrored before
        // OnEncodingJobStopped detaches the mirroring handler.
        _encodingJob.OnStateChanged += OnEncodingJobStopped;
    }

    /// <summary>
    /// True when the encoder supports live upload and is InProgress or Done, or when it is Done
    /// whatever its type.
    /// </summary>
    protected override bool CanStartWithDependencies => _encodingJob is AssetHyperMediaSyncJobBase
        {
            CanUploadLive: true
        } && _encodingStatus.Value is MediaSyncJobState.InProgress or MediaSyncJobState.Done ||
        _encodingStatus.Value == MediaSyncJobState.Done;

    public IObservable<MediaSyncJobState> EncodingStatus => _encodingStatus;

    public bool IsEncodingDone => _encodingStatus.Value == MediaSyncJobState.Done;

    protected override bool CanStartWhenOffline => true;

    private void OnEncodingJobStateChanged(MediaSyncJobState state)
    {
        Log.Debug("Set encoding job status tracking to {State}", state);
        _encodingStatus.OnNext(state);
        if (state.IsJobFailed())
        {
            // Error counts as failed here, so even a retryable encoder error cancels this job and
            // marks it for revert.
            Cancel(true, "Parent job has failed");
        }
    }

    private void OnEncodingJobStopped(MediaSyncJobState state)
    {
        if (state is MediaSyncJobState.Done or MediaSyncJobState.Failed or MediaSyncJobState.Canceled)
        {
            _encodingJob.OnStateChanged -= OnEncodingJobStateChanged;
        }
    }
}
