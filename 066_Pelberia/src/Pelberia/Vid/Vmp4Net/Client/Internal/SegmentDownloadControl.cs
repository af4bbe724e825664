/*
 * Bundles limits shared by all of a manager's downloads: a semaphore sized to the parallel limit,
 * a read timeout, a retry policy and a network-availability probe. The probe shares one pending
 * task among concurrent callers, and WaitForNetwork polls it every five seconds until the network
 * is reported up.
 */
using System.Net.NetworkInformation;
using System.Threading;
using System.Threading.Tasks;
using Polly;

namespace Pelberia.Vid.Vmp4Net.Client.Internal
{
    internal sealed class SegmentDownloadControl
    {
        private readonly object _networkStatusLock = new object();
        private const int NetworkCheckInterval = 5000;

        private TaskCompletionSource<bool> _networkStatus;

        public SegmentDownloadControl(int maxParallelSegmentDownloads, int readTimeout, AsyncPolicy retryPolicy)
        {
            MaxParallelSegmentDownloads = maxParallelSegmentDownloads;
            ReadTimeout = readTimeout;
            Semaphore = new SemaphoreSlim(maxParallelSegmentDownloads);
            RetryPolicy = retryPolicy;
        }

        public int MaxParallelSegmentDownloads { get; }
        public SemaphoreSlim Semaphore { get; }
        public AsyncPolicy RetryPolicy { get; }
        public int ReadTimeout { get; }

        public Task<bool> GetIsNetworkAvailable()
        {
            lock (_networkStatusLock)
            {
                // complete tasks should be re-created, the rest could be re-used
                // *it's acceptable that connectivity has changed between completion and awaiting*
                if (_networkStatus != null && !_networkStatus.Task.IsCompleted)
                    return _networkStatus.Task;

                var tcs = new TaskCompletionSource<bool>();
                _networkStatus = tcs;

                // The synchronous network query runs on the thread pool, so callers and the lock
                // never block on it.
                Task.Run(() => { tcs.SetResult(NetworkInterface.GetIsNetworkAvailable()); });

                return tcs.Task;
            }
        }

        public async Task WaitForNetwork(CancellationToken cancellationToken)
        {
            // The token only interrupts the delay, which then throws TaskCanceledException; a
            // probe already in flight is not cancelled.
            while (!await GetIsNetworkAvailable())
                await Task.Delay(NetworkCheckInterval, cancellationToken);
        }
    }
}
