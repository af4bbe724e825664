/*
 * Schedules sync jobs from requests and returns the created jobs as an array. Cancels jobs by sync
 * id, with optional revert and reason.
 */
using Pelberia.Client.Media;

namespace Pelberia.Editor.Infrastructure.Interfaces
{
    public interface ISyncJobsRegistry
    {
        MediaSyncJob[] ScheduleSyncJobs(IEnumerable<MediaSyncRequest> syncRequests);

        void CancelSyncJobs(string[] syncIds, bool revert = false, string reason = null);
    }
}
