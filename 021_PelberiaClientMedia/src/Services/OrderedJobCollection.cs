/*
 * Keeps media sync jobs in two indexes that must stay in step: lists grouped by priority, and a
 * map from job identifier to job. Add writes to both and creates a priority's list the first time
 * that priority appears. Remove deletes from both and drops a priority once its list is empty, so
 * no empty groups remain. Count comes from the identifier map, and enumeration walks the priority
 * groups in the dictionary's own order and each list in insertion order.
 */
using System.Collections.Generic;
using System.Linq;
using Pelberia.Client.Media.Services;

namespace  Pelberia.Client.Media.Services
{
    public class OrderedJobCollection
    {
        private readonly Dictionary<SyncJobPriority, List<MediaSyncJob>> _jobs = new Dictionary<SyncJobPriority, List<MediaSyncJob>>();
        private readonly Dictionary<int, MediaSyncJob> _jobsByIdentifier = new Dictionary<int, MediaSyncJob>();
        
        public OrderedJobCollection()
        {
            
        }
        
        internal OrderedJobCollection(IEnumerable<MediaSyncJob> jobs):this()
        {
            foreach (var job in jobs)
            {
                Add(job);
            }
        }
        
        public int Count
        {
            get { return _jobsByIdentifier.Count; }
        }
        
        public IDictionary<SyncJobPriority, IEnumerable<MediaSyncJob>> GetJobsByPriority()
        {
            // Builds a new dictionary, but its values are the live lists, because LINQ
            // AsEnumerable returns the same reference. Later Add or Remove calls therefore show
            // through.
            return _jobs.ToDictionary(x => x.Key, x => x.Value.AsEnumerable());
        }
        
        public IEnumerable<MediaSyncJob> GetJobs(SyncJobPriority priority)
        {
            // Throws KeyNotFoundException for a priority that has no jobs, since empty priorities
            // are removed and new ones are only created by Add. Returns the live list.
            return _jobs[priority];
        }

        public bool TryGetJob(int jobIdentifier, out MediaSyncJob job)
        {
            return _jobsByIdentifier.TryGetValue(jobIdentifier, out job);
        }

        public void Add(MediaSyncJob job)
        {
            if (!_jobs.ContainsKey(job.Priority))
            {
                var jobs = new List<MediaSyncJob> {job};
                _jobs.Add(job.Priority, jobs);
            }
            else
            {
                _jobs[job.Priority].Add(job);
            }
            // Dictionary.Add throws ArgumentException when a job with the same identifier is
            // already present; the job has been appended to its priority list by then.
            _jobsByIdentifier.Add(job.GetJobIdentifier(), job);
        }
        
        public void Remove(MediaSyncJob job)
        {
            // Searches every priority list rather than looking up job.Priority. A job that is not
            // held is ignored, and the break stops the search after the first list that contained
            // it.
            var priorities = _jobs.Keys.ToArray();
            foreach (var priority in priorities)
            {
                var jobs = _jobs[priority];
                var jobToRemove = jobs.FirstOrDefault(j => j == job);
                if (jobToRemove != null)
                {
                    jobs.Remove(jobToRemove);
                    _jobsByIdentifier.Remove(job.GetJobIdentifier());
                    if (jobs.Count == 0)
                    {
                        _jobs.Remove(priority);
                    }
                    break;
                }
            }
        }
        
        /// <summary>
        /// Lazy iterator: calling Add or Remove while it is enumerated makes the underlying
        /// Dictionary or List enumerator throw InvalidOperationException.
        /// </summary>
        private IEnumerable<T> AsEnumerable<T>(System.Func<MediaSyncJob, T> itemSelector)
        {
            foreach (var priority in _jobs.Values)
            {
                foreach (var item in priority)
                {
                    yield return itemSelector(item);
                }
            }
        }
        
        public IEnumerable<MediaSyncJob> AsEnumerable()
        {
            return AsEnumerable(x => x);
        }
        
    }

    internal static class OrderedJobCollectionExtensions
    {
        /// <summary>
        /// Feeds the jobs through Add in sequence, so duplicate identifiers throw here as well.
        /// </summary>
        public static OrderedJobCollection ToOrderedJobs(this IEnumerable<MediaSyncJob> jobs)
        {
            return new OrderedJobCollection(jobs);
        }
    }
}
