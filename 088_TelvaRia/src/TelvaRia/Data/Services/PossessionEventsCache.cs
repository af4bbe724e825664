/*
 * Keeps possession events fetched through the data provider in a dictionary by id, so an id
 * already held is not requested again until ClearCache. A one-slot semaphore lets only one fetch
 * run at a time.
 */
using TelvaRia.Model.Games;
using TelvaRia.Model.Services;

namespace TelvaRia.Data.Services
{
    /// <summary>
    /// Possession events by id: EnsureEventsCached fetches the ids not yet held (one request at a
    /// time), GetEvents returns the held events of the ids asked for, fetching any missing first.
    /// </summary>
    public class PossessionEventsCache : IPossessionEventsCache
    {
        private readonly IDataProvider _dataProvider;
        private readonly Dictionary<uint, PossessionEvent> _events = new();
        /// <summary>
        /// Overlapping callers wait their turn here, so they do not request the same missing ids
        /// twice.
        /// </summary>
        private readonly SemaphoreSlim _semaphore = new(1, 1);

        public PossessionEventsCache(IDataProvider dataProvider)
        {
            _dataProvider = dataProvider;
        }

        public async Task EnsureEventsCached(IReadOnlyCollection<uint> eventIds, CancellationToken cancellationToken = default)
        {
            await _semaphore.WaitAsync(cancellationToken);
            try
            {
                // Distinct turns a repeated id into a single entry of the request.
                var missing = eventIds.Where(id => !_events.ContainsKey(id)).Distinct().ToArray();
                if (missing.Length == 0)
                {
                    return;
                }

                // ignoreCache is true, so the provider always goes to the server; the events are
                // stored by their Iid.
                foreach (var possessionEvent in await _dataProvider.GetPossessionEvents(missing, true, cancellationToken))
                {
                    _events[possessionEvent.Id.Iid] = possessionEvent;
                }
            }
            finally
            {
                _semaphore.Release();
            }
        }

        public async Task<IReadOnlyCollection<PossessionEvent>> GetEvents(IReadOnlyCollection<uint> eventIds, CancellationToken cancellationToken = default)
        {
            await EnsureEventsCached(eventIds, cancellationToken);
            // Keeps the order of eventIds and repeats duplicates. Ids the server did not return
            // are skipped here and asked for again on the next call.
            return eventIds.Where(_events.ContainsKey).Select(id => _events[id]).ToArray();
        }

        public void ClearCache() => _events.Clear();
    }
}
