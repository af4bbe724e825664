/*
 * Measures upload throughput in megabits per second. Callers Add chunk byte counts, which are
 * queued in arrival order and trimmed to the last TrackingInterval, while a running total feeds
 * the since-start average. A timer reports the interval speed to the update callback every
 * UpdateInterval until Finish sends one last report flagged final. Timer ticks, Add, Finish and
 * the getters all take the same lock, so their updates to the queue and totals happen one at a
 * time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelberia.VideoExpress.Model.Interfaces;

namespace Pelberia.VideoExpress.Services
{
    public class UploadSpeedTracker : IDisposable, IUploadSpeedTracker
    {
        public TimeSpan TrackingInterval { get; private set; }
        public TimeSpan UpdateInterval { get; private set; }

        private System.Threading.Timer _timer;
        private Action<double, bool> _updateAction;

        private Queue<UploadSpeedTrackerItem> _values = new Queue<UploadSpeedTrackerItem>();
        private bool _isFinalized;
        private object _lock = new object();
        private DateTime _startedTime;
        /// <summary>
        /// Counts successful bytes since construction, including entries that Clean has already
        /// dropped from the queue.
        /// </summary>
        public long _totalBytes;

        public UploadSpeedTracker(TimeSpan trackingInterval, TimeSpan updateInterval, Action<double, bool> updateAction)
        {
            TrackingInterval = trackingInterval;
            UpdateInterval = updateInterval;
            _updateAction = updateAction;
            _startedTime = DateTime.Now;

            // The due time and the period are both UpdateInterval, so the first report arrives one
            // interval after construction.
            _timer = new System.Threading.Timer(timer_Callback, null, (int)UpdateInterval.TotalMilliseconds, (int)UpdateInterval.TotalMilliseconds);
        }

        private void timer_Callback(object state)
        {
            lock (_lock)
            {
                // Once Finish has run, later ticks return without reporting, so the final=true
                // report is the last one the callback receives.
                if (_isFinalized)
                    return;
                Update(false);
            }
        }

        public void Finish()
        {
            lock (_lock)
            {
                _isFinalized = true;
                Update(true);
            }
        }

        private void Update(bool final)
        {
            var value = GetIntervalSpeed();

            // Callback exceptions are discarded so they do not escape the timer thread or Finish.
            try
            {
                _updateAction(value, final); // _updateAction should not do any heavy task. just stores the values.
            }
            catch
            { }
        }

        public void Add(long bytes, bool isError)
        {
            Add(bytes, isError, DateTime.Now);
        }

        public void Add(long bytes, bool isError, DateTime time)
        {
            lock (_lock)
            {
                Clean();

                // Failed chunks are still queued but are left out of both speed calculations.
                if (!isError)
                    _totalBytes += bytes;
                _values.Enqueue(new UploadSpeedTrackerItem { Bytes = bytes, Time = time, IsError = isError });
            }
        }

        /// <summary>
        /// Returns average speed since start in mbits per second.
        /// </summary>
        /// <returns>Megabits per second.</returns>
        public double GetOverallSpeed()
        {
            lock (_lock)
            {
                var totalTime = DateTime.Now - _startedTime;
                // Example: 25,000,000 bytes after 20 s gives 25 × 8 / 20 = 10 Mbit/s.
                var result = (((double)_totalBytes / 1000000) * 8d) / totalTime.TotalSeconds;
                return result;
            }
        }

        /// <summary>
        /// Returns average speed over the tracking interval in mbits per second.
        /// Errors are excluded.
        /// </summary>
        /// <returns>Megabits per second.</returns>
        public double GetIntervalSpeed()
        {
            lock (_lock)
            {
                Clean();
                var curTime = DateTime.Now;
                var totalValue = _values.Where(v => !v.IsError).Sum(v => v.Bytes);
                var totalTime = curTime - _startedTime;
                // Until a full TrackingInterval has passed, the elapsed time is the divisor, e.g.
                // 3,000,000 good bytes at 3 s with a 10 s interval gives 3 × 8 / 3 = 8 Mbit/s.
                TimeSpan intervalTime = TrackingInterval < totalTime ? TrackingInterval : totalTime;

                var result = (((double)totalValue / 1000000) * 8d) / intervalTime.TotalSeconds;
                return result;
            }
        }

        public IEnumerable<long> GetValues()
        {
            lock (_lock)
            {
                Clean();
                // The projection is copied into a list while the lock is held, so callers can
                // enumerate it without racing Add.
                return _values.Select(v => v.Bytes).ToList();
            }
        }

        private void Clean()
        {
            // Monitor locks are reentrant, so calling this from code that already holds _lock does
            // not block.
            lock (_lock)
            {
                var curTime = DateTime.Now;
                // Trimming stops at the first entry that is not older than TrackingInterval, so it
                // depends on older entries sitting at the front.
                while(_values.Count > 0 && curTime - _values.Peek().Time > TrackingInterval)
                {
                    // remove first element until the one is earlier than TrackingInterval.
                    _values.Dequeue();
                }
            }
        }

        private class UploadSpeedTrackerItem
        {
            public bool IsError { get; set; }
            public DateTime Time { get; set; }
            public long Bytes { get; set; }
        }

        public void Dispose()
        {
            // Stops further timer callbacks; Finish is a separate step that sends the final
            // report.
            if (_timer != null)
                _timer.Dispose();
        }
    }
}
