/*
 * Caches each original URL's resolved URL together with the time it was stored, in a thread-safe
 * dictionary, and treats an entry as gone once its age reaches the maximum age. Reads drop an
 * expired entry they hit, and each write first sweeps out every expired entry. Invalidation
 * removes an entry only while it still holds the given resolved URL. All removals match on key and
 * entry together, so an entry that a concurrent Set has just replaced is not removed by mistake.
 */
using System;
using System.Collections.Concurrent;

namespace Pelberia.VideoExpress.Services
{
    public class ResolvedUrlCache
    {
        private readonly TimeSpan _maxAge;
        private readonly Func<DateTime> _utcNow;
        private readonly ConcurrentDictionary<string, Entry> _entries = new ConcurrentDictionary<string, Entry>();

        public ResolvedUrlCache(TimeSpan maxAge, Func<DateTime> utcNow = null)
        {
            _maxAge = maxAge;
            // The clock can be injected; without one, the real UTC time is used.
            _utcNow = utcNow ?? (() => DateTime.UtcNow);
        }

        public bool TryGet(string originalUrl, out string resolvedUrl)
        {
            resolvedUrl = null;
            if (!_entries.TryGetValue(originalUrl, out Entry entry))
                return false;

            if (IsExpired(entry))
            {
                Remove(originalUrl, entry);
                return false;
            }

            resolvedUrl = entry.ResolvedUrl;
            return true;
        }

        public void Set(string originalUrl, string resolvedUrl)
        {
            RemoveExpired();
            _entries[originalUrl] = new Entry(resolvedUrl, _utcNow());
        }

        public void Invalidate(string originalUrl, string resolvedUrl)
        {
            if (_entries.TryGetValue(originalUrl, out Entry entry) && entry.ResolvedUrl == resolvedUrl)
                Remove(originalUrl, entry);
        }

        private bool IsExpired(Entry entry)
        {
            // An age equal to the maximum already counts as expired: with a five-minute max age,
            // an entry stored at 10:00 is expired at 10:05, and a zero max age expires every entry
            // at once.
            return _utcNow() - entry.ResolvedAt >= _maxAge;
        }

        private void RemoveExpired()
        {
            foreach (var pair in _entries)
            {
                if (IsExpired(pair.Value))
                    Remove(pair.Key, pair.Value);
            }
        }

        private void Remove(string originalUrl, Entry entry)
        {
            ((System.Collections.Generic.ICollection<System.Collections.Generic.KeyValuePair<string, Entry>>)_entries)
                .Remove(new System.Collections.Generic.KeyValuePair<string, Entry>(originalUrl, entry));
        }

        private sealed class Entry
        {
            public Entry(string resolvedUrl, DateTime resolvedAt)
            {
                ResolvedUrl = resolvedUrl;
                ResolvedAt = resolvedAt;
            }

            public string ResolvedUrl { get; }
            public DateTime ResolvedAt { get; }
        }
    }
}
