/*
 * Picks up to a requested number of jobs, highest priority first, and within a priority prefers
 * jobs whose GroupId differs from the group last recorded by Take for that priority.
 */
namespace Pelberia.Client.Media.Services;

internal class MediaSyncJobPicker
{
    private readonly Dictionary<SyncJobPriority, string?> _lastPickedGroups = new();

    public MediaSyncJobPicker()
    {
        _lastPickedGroups.Add(SyncJobPriority.Critical, null);
        _lastPickedGroups.Add(SyncJobPriority.High, null);
        _lastPickedGroups.Add(SyncJobPriority.Normal, null);
        _lastPickedGroups.Add(SyncJobPriority.Low, null);
    }

    /// <summary>
    /// Records each job's GroupId under its priority; with several jobs of one priority, the last
    /// one wins.
    /// </summary>
    public void Take(IEnumerable<MediaSyncJob> jobs)
    {
        foreach (var job in jobs)
        {
            _lastPickedGroups[job.Priority] = job.Properties.Get<string>("GroupId");
        }
    }

    public IList<MediaSyncJob> TryTake(OrderedJobCollection jobs, int numberOfItems)
    {
        if (jobs.Count == 0)
        {
            return new List<MediaSyncJob>();
        }

        // Per priority, a list of not-yet-picked positions into that priority's job sequence.
        var indexes = jobs.GetJobsByPriority()
            .Select(x => new KeyValuePair<SyncJobPriority, List<int>>(x.Key, Enumerable.Range(0, x.Value.Count()).ToList()))
            .ToDictionary(x => x.Key, x => x.Value);

        var result = new List<MediaSyncJob>();

        // Example: last group A and jobs A, A, B, C give picks B, C, then the A jobs in order,
        // since the recorded group does not change during one call.
        MediaSyncJob Pick(SyncJobPriority priority)
        {
            var list = jobs.GetJobs(priority).ToList();
            var jobIndexes = indexes[priority];

            var firstIndex = -1;
            foreach (var t in jobIndexes)
            {
                if (list[t].Properties.Get<string>("GroupId") != _lastPickedGroups[priority])
                {
                    firstIndex = t;
                    break;
                }
            }

            if (firstIndex == -1)
            {
                firstIndex = jobIndexes[0];
            }

            jobIndexes.Remove(firstIndex);
            return list[firstIndex];
        }

        // Subtracts each group's size from the number already picked, highest priority first; with
        // Critical 2 and High 3, picks 0 and 1 come from Critical and pick 2 from High.
        SyncJobPriority? GetHighestPriority()
        {
            var priorities = jobs.GetJobsByPriority().Keys.OrderByDescending(pr => pr).ToArray();
            var totalJobsCount = result.Count;
            foreach (var pr in priorities)
            {
                var group = jobs.GetJobs(pr).ToArray();
                if (totalJobsCount < group.Length)
                {
                    return pr;
                }

                totalJobsCount -= group.Length;
            }

            return null;
        }

        while (result.Count < numberOfItems)
        {
            var highestPriority = GetHighestPriority();
            if (highestPriority == null)
            {
                //No jobs left to pick
                break;
            }

            var job = Pick(highestPriority.Value);
            result.Add(job);
        }

        return result;
    }
}
