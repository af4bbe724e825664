/*
 * Provides an async mutual-exclusion lock over a one-slot SemaphoreSlim: LockAsync yields a
 * Releaser whose Dispose frees the slot, so callers hold the lock for a using block. When the wait
 * finishes at once, a single cached completed task is returned instead of a new continuation.
 */
namespace Pelberia.Client;

public class AwaitableLock
{
    private readonly SemaphoreSlim _semaphore = new(1);

    private readonly Task<Releaser> _releaser;

    public AwaitableLock() => this._releaser = Task.FromResult(new Releaser(this));

    public Task<Releaser> LockAsync()
    {
        var wait = _semaphore.WaitAsync();
        return wait.IsCompleted
            ? _releaser
            : wait.ContinueWith(
                (_, state) => new Releaser((AwaitableLock)state!),
                this,
                CancellationToken.None,
                TaskContinuationOptions.ExecuteSynchronously,
                TaskScheduler.Default);
    }

    public readonly struct Releaser : IDisposable
    {
        private readonly AwaitableLock? _toRelease;

        internal Releaser(AwaitableLock toRelease) => this._toRelease = toRelease;

        public void Dispose() => this._toRelease?._semaphore.Release();
    }
}
