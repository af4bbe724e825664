/*
 * Raises Tick periodically from a System.Threading.Timer callback on the thread pool.
 */
namespace Pelberia.Editor.Infrastructure
{
    using System;
    using System.Threading;

    using Pelberia.Editor.Services.Interfaces;

    public sealed class Timer : IUniversalTimer
    {
        public TimeSpan Interval { get; set; }

        private System.Threading.Timer _timer;

        public bool IsEnabled => _timer != null;

        private bool _onStart;

        public event EventHandler Tick;

        public void Start(bool invokeOnStart = false)
        {
            // The due time is zero, so the first callback fires at once. _onStart makes that call
            // skip Tick unless invokeOnStart is set, so otherwise the first Tick comes one
            // Interval later.
            _onStart = true;
            _timer = new System.Threading.Timer(
                    (state) =>
                        {
                            if (!_onStart || invokeOnStart)
                            {
                                this.Tick?.Invoke(this, EventArgs.Empty);
                            }

                            _onStart = false;
                        },
                    null,
                    TimeSpan.Zero,
                    Interval);
        }

        public void Stop()
        {
            // Swapping in null atomically means only one caller gets the timer to dispose.
            var timer = Interlocked.Exchange(ref _timer, null);
            if (timer != null)
            {
                timer.Dispose();
            }
        }

        public void Dispose()
        {
            this.Stop();
        }
    }
}
