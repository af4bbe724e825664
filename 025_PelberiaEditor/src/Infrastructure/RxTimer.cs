/*
 * Raises Tick periodically from an Rx timer subscription. Start replaces any running subscription
 * under a lock, Stop disposes it, and IsEnabled reports whether one exists.
 */
namespace Pelberia.Editor.Infrastructure
{
    using System;

    using Pelberia.Editor.Services.Interfaces;

    public sealed class RxTimer : IUniversalTimer, IDisposable
    {
        private readonly object _lock = new object();

        public TimeSpan Interval { get; set; }

        private IDisposable _timer;

        public bool IsEnabled => _timer != null;

        public event EventHandler Tick;

        private bool _isDisposed;

        public void Start(bool invokeOnStart = false)
        {
            lock (_lock)
            {
                _timer?.Dispose();
                // Interval is read once here, so a change takes effect on the next Start. With
                // invokeOnStart the first tick fires at once; otherwise it fires after one
                // Interval.
                _timer = System.Reactive.Linq.Observable.Timer(invokeOnStart ? TimeSpan.Zero : Interval, Interval).Subscribe(_ =>
                {
                    // Covers ticks already in flight when Dispose sets the flag before stopping.
                    if (_isDisposed)
                    {
                        return; // General protection
                    }

                    this.Tick?.Invoke(this, EventArgs.Empty);
                });
            }
        }

        public void Stop()
        {
            lock (_lock)
            {
                _timer?.Dispose();
                _timer = null;
            }
        }

        public void Dispose()
        {
            if (_isDisposed)
            {
                return;
            }

            _isDisposed = true;
            this.Stop();
        }
    }
}
