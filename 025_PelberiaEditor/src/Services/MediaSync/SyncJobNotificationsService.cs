/*
 * Turns completed media sync jobs into system notifications. Start subscribes to the sync
 * service's JobCompleted event and shows a notification that depends on the job type. MP4 and
 * local capture ingestion jobs notify only when they failed, and uploads notify when they
 * completed or failed. Any other job type or state shows nothing. The subscription lasts until the
 * service base's Disposables are disposed, and each call to Start adds another subscription.
 */
using System;
using ReactiveUI;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Pelberia.Client.Media.Interfaces;
using Pelberia.Client.Media;
using Pelberia.SourceManager.VMS.Services.Jobs;
using Pelberia.Editor.Infrastructure.Interfaces;

namespace Pelberia.Editor.Services.MediaSync;

public class SyncJobNotificationsService : ServiceBase
{
  private IMediaSyncService _mediaJobCoordinator;
  private ISystemNotificationService _systemNotificationService;
  private const string ActivityName = "assets";
  /// <summary>
  /// This is the label of the action button, shared by every notification shown here; ActivityName
  /// is passed alongside it.
  /// </summary>
  private const string ButtonName = "View Details";

  public SyncJobNotificationsService(IMediaSyncService mediaSyncService, ISystemNotificationService notificationService)
  {
    _mediaJobCoordinator = mediaSyncService;
    _systemNotificationService = notificationService;
  }

  public void Start()
  {
    Observable
      .FromEvent<MediaSyncJob>(h => _mediaJobCoordinator.JobCompleted += h, h => _mediaJobCoordinator.JobCompleted -= h)
      .Subscribe(job =>
      {
        switch (job)
        {
          case Mp4IngestionJob mp4IngestionJob:
            // Any state other than Failure leaves this case without a notification.
            if (job.State != MediaSyncJobState.Failure)
              break;
            var mp4VideoTitle = mp4IngestionJob.AssetTitle;
            var mp4NotificationTitle = "Import failed";
            var mp4NotificationContent = $"The video '{mp4VideoTitle}' failed to import.";
            // The key embeds the asset id, so an asset id abc gives "mp4-ingestion-abc" and each
            // asset's failure has its own key.
            var mp4NotificationKey = $"mp4-ingestion-{mp4IngestionJob.AssetId}";
            _systemNotificationService.Show(mp4NotificationTitle,
                                            mp4NotificationContent,
                                            ButtonName,
                                            ActivityName,
                                            mp4IngestionJob.AssetId,
                                            mp4NotificationKey,
                                            true,
                                            false);
            break;
          
          case LocalCaptureIngestionJob localCaptureIngestionJob:
            if (job.State != MediaSyncJobState.Failure)
              break;
            var localCaptureTitle = localCaptureIngestionJob.AssetTitle;
            var localCaptureNotificationTitle = "Live capture failed";
            var localCaptureNotificationContent = $"The live capture '{localCaptureTitle}' failed.";
            // Each job kind uses its own key prefix, so an import failure and a capture failure
            // for the same asset id get distinct keys.
            var localCaptureNotificationKey = $"live-capture-{localCaptureIngestionJob.AssetId}";
            _systemNotificationService.Show(localCaptureNotificationTitle,
                                            localCaptureNotificationContent,
                                            ButtonName,
                                            ActivityName,
                                            localCaptureIngestionJob.AssetId,
                                            localCaptureNotificationKey,
                                            true,
                                            false);
            break;
          
          // The when guard lets only Completed and Failure uploads match. An upload in any other
          // state matches no case and is ignored.
          case UploadHyperMediaSyncJob uploadHyperMediaSyncJob when job.State is MediaSyncJobState.Completed or MediaSyncJobState.Failure:
            var uploadVideoTitle = uploadHyperMediaSyncJob.AssetTitle;
            // The state picks both the title and the content text: Completed yields the success
            // wording and Failure the failure wording.
            var uploadNotificationTitle = job.State == MediaSyncJobState.Completed ? $"Upload completed" : $"Upload failed";
            var uploadNotificationContent = job.State == MediaSyncJobState.Completed
              ? $"The video '{uploadVideoTitle}' has been uploaded successfully."
              : $"The video '{uploadVideoTitle}' failed to upload.";
            var uploadNotificationKey = $"upload-{uploadHyperMediaSyncJob.AssetId}";
            _systemNotificationService.Show(uploadNotificationTitle,
                                            uploadNotificationContent,
                                            ButtonName,
                                            ActivityName,
                                            uploadHyperMediaSyncJob.AssetId,
                                            uploadNotificationKey,
                                            true,
                                            false);
            break;
        }
      })
      .DisposeWith(Disposables);
  }
}
