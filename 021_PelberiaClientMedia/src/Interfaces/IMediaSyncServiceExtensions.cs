/*
 * Adds shortcut registration calls that drop the out parameter reporting an already existing job.
 */
using System.Collections.Generic;

namespace Pelberia.Client.Media.Interfaces;

public static class IMediaSyncServiceExtensions
{
    public static bool RegisterJob(this IMediaSyncService mediaSyncService, MediaSyncJob job, string? groupId = null)
        => mediaSyncService.RegisterJob(job, out _, groupId);

    public static bool RegisterJobs(this IMediaSyncService mediaSyncService, IEnumerable<MediaSyncJob> jobs, string? groupId = null)
    {
        var res = true;

        foreach (var mediaSyncJob in jobs)
        {
            // The non-short-circuit &= still registers every job after a failure, and the result
            // is true only if all calls returned true; an empty sequence gives true.
            res &= mediaSyncService.RegisterJob(mediaSyncJob, groupId);
        }

        return res;
    }
}
