using Pelberia;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace TelvaRia.Model.Utilities
{
    /// <summary>
    /// Not thread-safe: the dictionary is read and written without a lock, so calls are expected to
    /// come from one context.
    /// </summary>
    public class LockingCollection : IDisposable
    {
        // Store a pair of semaphore for the type of consumer and an associated cancellation token
        private readonly Dictionary<string, LockingPair> _lockingCollection = new Dictionary<string, LockingPair>();

        private const int SemaphoreMaxCount = 1;


        public void Release() 
        {
            // Releases every semaphore that is currently held, so the waiter next in line for each
            // consumer can proceed.
            foreach (var lockingPair in _lockingCollection.Where(i => i.Value.Semaphore.CurrentCount < SemaphoreMaxCount))
            {
                lockingPair.Value.Semaphore.Release();
            }
        }

        /// <summary>
        /// Waits to execute search tasks in sequence by type of consuming ViewModel.
        /// </summary>
        public Task WaitLocalAsync(Type consumerType, CancellationToken cancellationToken)
        {
            return WaitLocalAsyncInternal(consumerType, cancellationToken);
        }

        /// <summary>
        /// Waits to execute search tasks in sequence by type of consuming ViewModel.
        /// </summary>
        public Task WaitLocalAsync(Type consumerType)
        {
            return WaitLocalAsyncInternal(consumerType, CancellationToken.None);
        }

        private async Task WaitLocalAsyncInternal(Type consumerType, CancellationToken externalCancellationToken)
        {

            // Keys come from Type.ToString(), so two types with the same full name share one
            // entry.
            if (!_lockingCollection.ContainsKey(consumerType.ToString()))
            {
                // Create and register locking pair
                var semaphoreSlim = new SemaphoreSlim(SemaphoreMaxCount - 1, SemaphoreMaxCount);
                var cts = CancellationTokenSource.CreateLinkedTokenSource(externalCancellationToken);

                _lockingCollection.Add(consumerType.ToString(), new LockingPair(semaphoreSlim, cts));

                // Wait to process from the start
                await semaphoreSlim.WaitAsync(cts.Token);
                return;
            }

            // get reference to the existing consumer's pair
            var existingLockingPair = _lockingCollection[consumerType.ToString()];

            // Cancel any awaiting searches that had been enqueued by the consumer
            existingLockingPair.CancellationTokenSource.Cancel();
            // Cancelling here fails every pending wait for this consumer, so only the newest
            // caller stays queued.
            existingLockingPair.CancellationTokenSource.Dispose();

            // Create a new cancellation token for subsequent awaits
            existingLockingPair.CancellationTokenSource = CancellationTokenSource.CreateLinkedTokenSource(externalCancellationToken);

            // Wait for the currently executed search to complete
            await existingLockingPair.Semaphore.WaitAsync(existingLockingPair.CancellationTokenSource.Token);
        }


        /// <summary>
        /// Cancels the search wait, but does not release a semaphore. This method is intended to be called when search has been replaced and there is no need to wait for its completion.
        /// </summary>
        public void CancelResultsWait(Type consumerType)
        {
            var key = consumerType.ToString();
            if (_lockingCollection.ContainsKey(key))
            {
                var cts = _lockingCollection[key].CancellationTokenSource;
                cts.Cancel();
                cts.Dispose();

                // The entry's semaphore is disposed, and the next wait for this consumer
                // builds a fresh entry.
                _lockingCollection[key].Semaphore.Dispose();
                _lockingCollection.Remove(key); 
            }
        }

        private sealed class LockingPair : IDisposable
        {
            public LockingPair(SemaphoreSlim semaphore, CancellationTokenSource cancellationTokenSource)
            {
                Semaphore = semaphore;
                CancellationTokenSource = cancellationTokenSource;
            }

            // This is used to control when awaits are released
            public SemaphoreSlim Semaphore { get; }

            // Updated by the consumer of search when Enqueued new search has been issued
            public CancellationTokenSource CancellationTokenSource { get; set; }

            public void Dispose()
            {
                Semaphore?.Dispose();
                CancellationTokenSource?.Dispose();
            }
        }

        /// <summary>
        /// Semaphores are disposed without first being released, so anything still waiting is not
        /// woken.
        /// </summary>
        public void Dispose()
        {
            _lockingCollection.DoNow(lockingPair =>
            {
                lockingPair.Value.Dispose();
            });
        }
    }
}
