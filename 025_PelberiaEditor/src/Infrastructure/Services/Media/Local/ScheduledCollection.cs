/*
 * Runs an async action for each item once its scheduled time arrives, using one background loop
 * that Start launches. Scheduling records an item with a due time of now, or now plus the delay.
 * The loop takes the earliest entry out of the set, waits until it is due, and runs the action
 * unless the item was scheduled again meanwhile. A semaphore wakes the loop when new items arrive,
 * all set access goes through one lock, and action errors are logged while the loop continues.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Serilog;

namespace Pelberia.Editor.Infrastructure.Services.Media.Local;

public sealed class ScheduledCollection<T> : IScheduledCollection<T>, IDisposable
{
    private readonly HashSet<ScheduledItem> _items;
    private readonly SemaphoreSlim _signal;
    private readonly object _lock;
    private readonly CancellationTokenSource _cancellation;
    private readonly Func<T, Task> _action;
    private readonly TimeSpan _delay;
    private readonly TimeProvider _timeProvider;
    
    public ScheduledCollection(Func<T, Task> action, TimeSpan delay, TimeProvider timeProvider) {
        _action = action;
        _delay = delay;
        _timeProvider = timeProvider;
        _items = new HashSet<ScheduledItem>();
        // Starts at zero so the loop sleeps until the first ScheduleItems call. Counts can pile
        // up, which only causes extra empty passes.
        _signal = new SemaphoreSlim(0);
        _lock = new object();
        _cancellation = new CancellationTokenSource();
    }

    public void Start() {
        Task.Run(RunLoop);
    }

    public IEnumerable<T> GetScheduledItems() {
        lock (_lock) {
            return _items.Select(i => i.Data).ToArray();
        }
    }

    public void ScheduleItems(bool immediately, params T[] items)
    {
        if (items.Length == 0)
            return;

        lock (_lock) {
            items.ForEach(e => {
                var scheduledAt = immediately ? _timeProvider.GetUtcNow() : _timeProvider.GetUtcNow().Add(_delay);
                var item = new ScheduledItem(e, scheduledAt);
                // Items compare by data only, and HashSet.Add keeps an existing equal entry, so
                // removing first is what replaces the due time. Scheduled at 10:00:00 with a 5 s
                // delay, an item is due at 10:00:05; scheduled again at 10:00:03, it becomes due
                // at 10:00:08.
                _items.Remove(item);
                _items.Add(item);
            });
              
            _signal.Release();
        }
    }

    public void UnscheduleItems(params T[] items) {
        if (items.Length == 0)
            return;
        lock (_lock) {
            // The time does not matter because equality uses only the data.
            items.ForEach(e=> _items.Remove(new ScheduledItem(e, DateTimeOffset.MinValue)));
        }
    }

    private async Task RunLoop() {
        while (!_cancellation.IsCancellationRequested) {
            var item = TryGetNextItem();

            if (item is null) {
                await _signal.WaitAsync(_cancellation.Token).ConfigureAwait(false);
                continue;
            }

            // Negative for overdue items, which then run without a delay.
            var wait = item.ScheduledAt - _timeProvider.GetUtcNow();

            if (wait > TimeSpan.Zero)
                await Task.Delay(wait, _timeProvider, _cancellation.Token);

            // Skip the item if it was rescheduled meanwhile; the newer entry runs later.
            lock (_lock) {
                if (_items.Contains(item)) {
                    continue;
                }
            }

            if (_cancellation.IsCancellationRequested)
                break;

            try {
                await _action(item.Data).ConfigureAwait(false);
            }
            catch (Exception ex) {
                Log.Warning(ex, "Task execution failed");
            }
        }
    }

    private ScheduledItem TryGetNextItem() {
        lock (_lock) {
            if (_items.Count > 0) {
                var next = _items.OrderBy(x => x.ScheduledAt).First();
                _items.Remove(next);
                return next;
            }

            return null;
        }
    }

    public void Dispose()
    {
        _items.Clear();
        _cancellation.Cancel();
        _signal.Release();
        _signal.Dispose();
        _cancellation.Dispose();
    }
    
    private sealed class ScheduledItem
    {
        public T Data { get; }
        public DateTimeOffset ScheduledAt { get; }

        public ScheduledItem(T data, DateTimeOffset scheduleAt) {
            Data = data;
            ScheduledAt = scheduleAt;
        }

        public override bool Equals(object obj) {
            if (obj is ScheduledItem item) {
                return Data.Equals(item.Data);
            }

            return false;
        }

        public override int GetHashCode() {
            return Data.GetHashCode();
        }
    }
}
