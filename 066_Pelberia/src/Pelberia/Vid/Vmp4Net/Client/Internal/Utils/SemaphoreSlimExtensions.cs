/*
 * Lets a SemaphoreSlim be awaited in a using statement: EnterAsync waits for a slot and returns an
 * entry whose Dispose releases it.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Pelberia.Vid.Vmp4Net.Client.Internal.Utils
{
    internal static class SemaphoreSlimExtensions
    {
        public static async ValueTask<SemaphoreEntry> EnterAsync(this SemaphoreSlim semaphore, CancellationToken cancellationToken = default)
        {
            // If cancellation throws here, no entry is returned, so nothing is released later.
            await semaphore.WaitAsync(cancellationToken);
            return new SemaphoreEntry(semaphore);
        }

        public readonly struct SemaphoreEntry : IDisposable
        {
            private readonly SemaphoreSlim _semaphore;

            public SemaphoreEntry(SemaphoreSlim semaphore)
            {
                _semaphore = semaphore;
            }

            public void Dispose()
            {
                // Each Dispose call releases the semaphore exactly once.
                _semaphore.Release();
            }
        }
    }
}
