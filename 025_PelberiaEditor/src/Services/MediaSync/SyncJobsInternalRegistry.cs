/*
 * Tracks which syncable content items wait on which media sync jobs, under a lock that the caller
 * supplies and that is exposed for sharing. One map counts registrations per content SyncId and
 * points at the job stored for that ID. The other map groups content items by job identifier.
 * Every removal of a registration calls DecreasePriority on its job. Dropping a SyncId's last
 * registration deletes it and reports its job.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Pelberia.Editor.Services.MediaSync;

internal class SyncJobsInternalRegistry(object synchronizationLock)
{
    private readonly Dictionary<string, SyncJobRegistration> _syncJobRegistrations = new();
    private readonly Dictionary<int, ContentRegistration> _contentRegistrations = new();

    public object SynchronizationLock { get; } = synchronizationLock;

    public Client.Media.MediaSyncJob GetJobById(Guid id)
    {
        lock (SynchronizationLock)
        {
            return _contentRegistrations.Values.FirstOrDefault(x => x.Job.Id == id)?.Job;
        }
    }

    public bool Add(Model.Content.Interfaces.ISyncableContent content, Client.Media.MediaSyncJob job)
    {
        lock (SynchronizationLock)
        {
            bool wasRegistered;
            // A SyncId that is already registered only gains a count, and its stored job stays the
            // first one even if a different job is passed now.
            if (_syncJobRegistrations.TryGetValue(content.SyncId, out SyncJobRegistration registration))
            {
                registration.RegistrationsCount += 1;
                wasRegistered = true;
            }
            else
            {
                _syncJobRegistrations.Add(content.SyncId, new SyncJobRegistration { Job = job });
                wasRegistered = false;
            }

            // The content is still appended to this job's list, so adding the same content twice
            // for one job lists it twice.
            if (_contentRegistrations.TryGetValue(job.GetJobIdentifier(), out ContentRegistration contentRegistration))
            {
                contentRegistration.Items.Add(content);
            }
            else
            {
                _contentRegistrations.Add(job.GetJobIdentifier(), new ContentRegistration(job, content));
            }

            return wasRegistered;
        }
    }

    public void Remove(Client.Media.MediaSyncJob job)
    {
        lock (SynchronizationLock)
        {
            if (_contentRegistrations.TryGetValue(job.GetJobIdentifier(), out ContentRegistration registration))
            {
                // Each listed item removes one count from its SyncId, so content listed twice
                // under this job loses two counts.
                foreach (Model.Content.Interfaces.ISyncableContent item in registration.Items)
                {
                    RemoveJobRegistration(item.SyncId);
                }

                _contentRegistrations.Remove(job.GetJobIdentifier());
            }
        }
    }

    public bool HasRegisteredJob(Guid jobId)
    {
        lock (SynchronizationLock)
        {
            return _syncJobRegistrations.Values.Any(id => id.Job.Id == jobId);
        }
    }

    public bool Remove(string syncId, out Guid removedJobId)
    {
        lock (SynchronizationLock)
        {
            if (_syncJobRegistrations.ContainsKey(syncId))
            {
                // Only the first list that holds this SyncId loses an item, and it loses only its
                // first matching entry.
                ContentRegistration owner = _contentRegistrations.Values.FirstOrDefault(x => x.Items.Any(i => i.SyncId == syncId));
                owner?.Items.RemoveAt(owner.Items.FindIndex(i => i.SyncId == syncId));
            }

            SyncJobRegistration registration = RemoveJobRegistration(syncId);
            // For example, with a SyncId added twice, the first Remove returns false with
            // Guid.Empty, and the second returns true with the job's Id.
            removedJobId = registration?.Job?.Id ?? Guid.Empty;
            return registration != null;
        }
    }

    private SyncJobRegistration RemoveJobRegistration(string syncId)
    {
        if (_syncJobRegistrations.TryGetValue(syncId, out SyncJobRegistration registration))
        {
            registration.Job.DecreasePriority(Client.Media.SyncJobPriority.VeryHigh);
            registration.RegistrationsCount -= 1;
            if (registration.RegistrationsCount <= 0)
            {
                _syncJobRegistrations.Remove(syncId);
                return registration;
            }
        }

        return null;
    }

    private class SyncJobRegistration
    {
        public Client.Media.MediaSyncJob Job { get; set; }
        /// <summary>
        /// The count starts at 1 because an entry is created by the first Add for its SyncId.
        /// </summary>
        public int RegistrationsCount { get; set; } = 1;
    }

    private class ContentRegistration(Client.Media.MediaSyncJob job, Model.Content.Interfaces.ISyncableContent content)
    {
        public Client.Media.MediaSyncJob Job { get; } = job;
        public List<Model.Content.Interfaces.ISyncableContent> Items { get; } = [content];
    }
}
