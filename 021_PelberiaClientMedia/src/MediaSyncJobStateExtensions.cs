/*
 * Groups job states: failed includes the retryable Error, and running is anything not Done, Failed
 * or Canceled, so Error and Reverted count as running.
 */
namespace Pelberia.Client.Media;

public static class MediaSyncJobStateExtensions
{
    public static bool IsJobFailed(this MediaSyncJobState state)
    {
        return state is MediaSyncJobState.Error or MediaSyncJobState.Failed or MediaSyncJobState.Canceled;
    }
    public static bool IsJobStopped(this MediaSyncJobState state)
    {
        return state is MediaSyncJobState.Done or MediaSyncJobState.Failed or MediaSyncJobState.Canceled;
    }
    public static bool IsJobRunning(this MediaSyncJobState state)
    {
        return !state.IsJobStopped();
    }
}
