/*
 * Caches customer tags per team, loaded from the data provider, and uses one global semaphore so
 * only one load runs at a time. Callers identify themselves by consumer type. GetCustomerTags
 * loads a team only when it is missing. GetLatestCustomerTags always reloads, and while it runs it
 * marks its consumer type as refreshing. For a marked type, EnsureCustomerTagsCached skips its
 * quick cached return and queues on the semaphore instead. Readers receive copies of the cached
 * arrays.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using TelvaRia.Model;
using TelvaRia.Model.Services;
using TelvaRia.Model.Utilities;
using Games = TelvaRia.Model.Games;

namespace TelvaRia.Data.Services
{
    public class TagsCache : ITagsCache
    {
        private readonly IDataProvider _dataProvider;
        private readonly LockingCollection _lockingCollection;

        /// <summary>
        /// Capacity one, so every tag load and refresh runs one at a time across all teams and
        /// consumers.
        /// </summary>
        private readonly SemaphoreSlim _globalSemaphore = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Holds the names of consumer types that have a refresh in progress. The count dictionary
        /// below tracks how many refreshes each type has running, and both are guarded by locking
        /// this set.
        /// </summary>
        private readonly HashSet<string> _refreshingConsumersCollection = new HashSet<string>();
        private readonly Dictionary<string, int> _refreshingConsumersCounts = new Dictionary<string, int>();
        private readonly Dictionary<EntityId, Games.CustomerTag[]> _teamTags = new Dictionary<EntityId, Games.CustomerTag[]>();

        public TagsCache(IDataProvider dataProvider)
        {
            _dataProvider = dataProvider;
            _lockingCollection = new LockingCollection();
        }
        
        
        public async Task EnsureCustomerTagsCached(Type consumerType, EntityId teamId, CancellationToken cancellationToken = default)
        {
            bool isRefreshing;
            lock (_refreshingConsumersCollection)
            {
                isRefreshing = _refreshingConsumersCollection.Contains(consumerType.ToString());
            }
            // Fast path that skips the semaphore: the team is cached and no refresh for this
            // consumer type is running.
            if (_teamTags.ContainsKey(teamId) && !isRefreshing)
            {
                return;
            }
            
            var releaseGlobalSemaphore = false;
            try
            {
                //if global semaphore is locked, lock localy and wait, so when we lock global anyaway next time, waiting dependants are processed first (because they lock earlier)
                if (_globalSemaphore.CurrentCount==0)
                {
                    await _lockingCollection.WaitLocalAsync(consumerType, cancellationToken);
                }
                
                await _globalSemaphore.WaitAsync(cancellationToken);
                // Set only after the wait succeeds, so a cancelled wait never releases a semaphore
                // it does not hold; that release would exceed the maximum count of one and throw.
                releaseGlobalSemaphore = true;


                // Checked again after acquiring, because another caller may have loaded this team
                // during the wait.
                if (_teamTags.ContainsKey(teamId))
                {
                    return;
                }
                
                var tags = await _dataProvider.GetCustomerTags(teamId, true, cancellationToken);
                _teamTags[teamId] = tags.ToArray();
            }
            finally
            {
                if (releaseGlobalSemaphore)
                {
                    _globalSemaphore.Release();
                }
                _lockingCollection.Release();
            }
        }
        
        public async Task<IReadOnlyCollection<Games.CustomerTag>> GetLatestCustomerTags(Type consumerType, EntityId teamId, CancellationToken cancellationToken = default)
        {
            var releaseGlobalSemaphore = false;
            try
            {
                lock (_refreshingConsumersCollection)
                {
                    var key = consumerType.ToString();
                    _refreshingConsumersCounts.TryGetValue(key, out var count);
                    // Counts concurrent refreshes per consumer type. Two overlapping calls leave
                    // the count at 2, and the type stays marked until both finish.
                    _refreshingConsumersCounts[key] = count + 1;
                    _refreshingConsumersCollection.Add(key);
                }
                await _globalSemaphore.WaitAsync(cancellationToken);
                releaseGlobalSemaphore = true;
                
                var tags = await _dataProvider.GetCustomerTags(teamId, true, cancellationToken);
                // Always reloads and overwrites the cached tags, even when the team was already
                // cached.
                _teamTags[teamId] = tags.ToArray();
            }
            finally
            {
                if (releaseGlobalSemaphore)
                {
                    _globalSemaphore.Release();
                }
                lock (_refreshingConsumersCollection)
                {
                    var key = consumerType.ToString();
                    // Decrements while other refreshes remain. The last refresh to finish, with a
                    // count of 1 or no entry, removes the key and clears the mark.
                    if (_refreshingConsumersCounts.TryGetValue(key, out var count) && count > 1)
                    {
                        _refreshingConsumersCounts[key] = count - 1;
                    }
                    else
                    {
                        _refreshingConsumersCounts.Remove(key);
                        _refreshingConsumersCollection.Remove(key);
                    }
                }
            }

            return GetTags(teamId);
        }

        public async Task<IReadOnlyCollection<Games.CustomerTag>> GetCustomerTags(Type consumerType, EntityId teamId, CancellationToken cancellationToken = default)
        {
            await EnsureCustomerTagsCached(consumerType, teamId, cancellationToken);

            return GetTags(teamId);
        }

        public void CancelResultsWait(Type consumerType)
        {
            _lockingCollection.CancelResultsWait(consumerType);
        }
        
        public void ClearCache()
        {
            // Only the tags are dropped, so the next request for any team loads it again.
            _teamTags.Clear();
        }

        public void Dispose()
        {
            _globalSemaphore.Dispose();
            _lockingCollection.Dispose();
        }

        private IReadOnlyCollection<Games.CustomerTag> GetTags(EntityId teamId)
        {
            if (!_teamTags.ContainsKey(teamId))
            {
                return Array.Empty<Games.CustomerTag>();
            }

            // A copy is returned, so callers cannot change the cached array.
            return _teamTags[teamId].ToArray();
        }
    }
}
