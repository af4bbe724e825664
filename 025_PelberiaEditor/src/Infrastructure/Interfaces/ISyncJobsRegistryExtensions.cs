/*
 * Convenience overloads that turn single items, content lists or sync IDs into the registry's
 * batch scheduling and cancellation calls. Content is wrapped in a MediaSyncRequest with one
 * shared priority, which defaults to Normal. Cancellation maps content to its sync IDs. The revert
 * and reason values are passed to the registry unchanged.
 */
using Pelberia.Client.Media;
using Pelberia.Editor.Model.Content.Interfaces;

namespace Pelberia.Editor.Infrastructure.Interfaces;

public static class ISyncJobsRegistryExtensions
{
    //Overload for single sync request to provide more readable syntax in calling code
    public static void ScheduleSyncJob(this ISyncJobsRegistry syncJobsRegistry, MediaSyncRequest sync)
    {
        syncJobsRegistry.ScheduleSyncJobs([sync]);
    }

    public static void ScheduleSyncJob(this ISyncJobsRegistry syncJobsRegistry, ISyncableContent content, SyncJobPriority priority = SyncJobPriority.Normal)
    {
        syncJobsRegistry.ScheduleSyncJobs([new MediaSyncRequest(content, priority)]);
    }

    public static void ScheduleSyncJobs(this ISyncJobsRegistry syncJobsRegistry, IEnumerable<ISyncableContent> contents, SyncJobPriority priority = SyncJobPriority.Normal)
    {
        // Select is lazy, so the requests are created when the registry enumerates the sequence,
        // and each enumeration creates new request objects.
        syncJobsRegistry.ScheduleSyncJobs(contents.Select(c=>new MediaSyncRequest(c, priority)));
    }

    public static void CancelSyncJob(this ISyncJobsRegistry syncJobsRegistry, ISyncableContent item, bool revert = false, string? reason = null)
    {
        syncJobsRegistry.CancelSyncJobs([item], revert, reason);
    }

    //Overload for single syncId request to provide more readable syntax in calling code
    public static void CancelSyncJob(this ISyncJobsRegistry syncJobsRegistry, string syncId, bool revert = false, string? reason = null)
    {
        syncJobsRegistry.CancelSyncJobs([syncId], revert, reason);
    }

    public static void CancelSyncJobs(this ISyncJobsRegistry syncJobsRegistry, IEnumerable<ISyncableContent> items, bool revert = false, string? reason = null)
    {
        // A null sequence and null entries are dropped, so null input cancels an empty ID array
        // instead of throwing. ToArray fixes the IDs at the time of the call.
        items = items?.Where(x => x != null) ?? Enumerable.Empty<ISyncableContent>();
        var syncIds = items.Select(i => i.SyncId).ToArray();

        syncJobsRegistry.CancelSyncJobs(syncIds, revert, reason);
    }
}
