/*
 * Caps concurrent downloads with a semaphore sized by the constructor's thread count. Wait takes a
 * slot, observing the job's cancellation token, and returns a lock whose Dispose gives the slot
 * back.
 */
namespace Pelberia.VideoExpress.Services
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;
    using Pelberia.VideoExpress.Model.Interfaces;

    public class DownloadPool : IDownloadPool
    {
        private readonly SemaphoreSlim threadLock;

        public async Task<IDownloadLock> Wait(IDownloadRange file)
        {

            // An already-cancelled job gets a failed lock at once without touching the semaphore.
            if (file.Job.CancellationToken.IsCancellationRequested)
            {
                return new Lock();
            }

            try
            {
                await this.threadLock.WaitAsync(file.Job.CancellationToken);
                return new Lock(() => this.threadLock.Release());
            }
            catch(OperationCanceledException)
            {
                // Cancelled while waiting: no slot was taken, so the failed lock's Dispose
                // releases nothing.
                return new Lock();
            }
        }

        public DownloadPool(int threads)
        {
            this.threadLock = new SemaphoreSlim(threads);
        }

        private class Lock : IDownloadLock
        {
            public bool Failed => action == null;

            public Action action { get; set; }

            public Lock(Action action = null)
            {
                this.action = action;
            }

            public void Dispose()
            {
                this.action?.Invoke();
            }
        }
    }
}
