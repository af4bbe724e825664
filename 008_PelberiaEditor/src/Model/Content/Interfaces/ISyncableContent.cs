/*
 * Per-item media sync state: download progress, job state, error text and cancel reason, all
 * settable by the sync process.
 */
using Pelberia.Client.Media;

namespace Pelberia.Editor.Model.Content.Interfaces;

public interface ISyncableContent
{
    IPlaybackContent Content { get; }
    string SyncId { get; }
    int DownloadProgress { get; set; }
    MediaSyncJobState MediaSyncState { get; set; }
    string MediaSyncError { get; set; }
    string MediaSyncCancelReasoning { get; set; }
}
