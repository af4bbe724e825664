/*
 * Turns a stream of connectivity flags into a task that completes once the service is connected. A
 * true value completes the current TaskCompletionSource. A false value arriving after completion
 * swaps in a fresh source under the lock, so later callers wait for the next connection. Errors
 * and completion of the stream are ignored.
 */
using System;
using System.Threading.Tasks;

namespace Pelberia.Data.Composition.OfflineSupport.Synchronization
{
    public class ServiceConnectivityAwaiter : IObserver<bool>, IDisposable
    {
        private TaskCompletionSource<bool> _onlineAwaiter = new();
        private readonly object _lock = new();
        private readonly IDisposable _subscription;

        public ServiceConnectivityAwaiter(IObservable<bool> serviceWatcher)
        {
            _subscription = serviceWatcher.Subscribe(this);
        }

        public void Dispose() => _subscription.Dispose();

        public void OnNext(bool isConnected)
        {
            if (isConnected)
            {
                _onlineAwaiter.TrySetResult(true);
            }
            else if (_onlineAwaiter.Task.IsCompleted)
            {
                // _onlineAwaiter might not have been reset after last connection
                // In such case, we need to reset it
                lock (_lock)
                {
                    if (_onlineAwaiter.Task.IsCompleted)
                    {
                        _onlineAwaiter = new TaskCompletionSource<bool>();
                    }
                }
            }
        }

        public void OnError(Exception error)
        {
        }

        public void OnCompleted()
        {
        }

        /// <summary>
        /// Callers get whichever task is current at the moment of the call, so a task obtained
        /// before a disconnect stays completed.
        /// </summary>
        public Task<bool> GetAwaiter() => _onlineAwaiter.Task;
    }
}
