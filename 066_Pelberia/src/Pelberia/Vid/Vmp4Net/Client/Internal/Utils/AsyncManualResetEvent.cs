/*
 * Keeps the event's state in one task completion source. Completing it sets the event and releases
 * every awaiter. Reset swaps in a fresh, incomplete source, so later WaitAsync calls wait on the
 * new task.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Pelberia.Vid.Vmp4Net.Client.Internal.Utils
{
    /// <summary>A manual reset event that can be awaited: WaitAsync completes while the event is set.</summary>
    internal class AsyncManualResetEvent
    {
        /// <summary>
        /// Continuations run asynchronously, so Set does not run awaiting code inline on its
        /// caller's thread. Volatile lets each reader see the latest source that was swapped in.
        /// </summary>
        private volatile TaskCompletionSource<bool> _tcs = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);

        public AsyncManualResetEvent(bool initialState)
        {
            if (initialState)
            {
                _tcs.TrySetResult(true);
            }
        }

        public bool IsSet => _tcs.Task.IsCompleted;

        public Task WaitAsync(CancellationToken cancellationToken = default)
        {
            return _tcs.Task.WaitAsync(cancellationToken);
        }

        public void Set()
        {
            _tcs.TrySetResult(true);
        }

        public void Reset()
        {
            while (true)
            {
                var tcs = _tcs;
                // An unset event needs nothing. Otherwise the source is swapped only if no other
                // thread replaced it meanwhile; if one did, the loop checks again.
                if (!tcs.Task.IsCompleted ||
                    Interlocked.CompareExchange(ref _tcs, new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously), tcs) == tcs)
                {
                    return;
                }
            }
        }
    }
}
