/*
 * Drives the connect-read cycle until cancelled. While no device is connected, it waits the
 * reconnect delay between attempts. Once connected, it reads and processes reports, and a read
 * failure triggers the connection-lost callback.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Pelberia.Client.CowboyRemote.Managed
{
    internal sealed class CowboyRemoteMonitorLoop
    {
        private readonly Func<bool> _ensureConnected;
        private readonly Func<bool> _tryReadAndProcess;
        private readonly Action _onConnectionLost;
        private readonly TimeSpan _reconnectDelay;
        /// <summary>
        /// Task.Delay unless one is injected. Cancelling the token makes it throw, which ends
        /// RunAsync with a cancellation exception.
        /// </summary>
        private readonly Func<TimeSpan, CancellationToken, Task> _delayAsync;

        public CowboyRemoteMonitorLoop(
            Func<bool> ensureConnected,
            Func<bool> tryReadAndProcess,
            Action onConnectionLost,
            TimeSpan reconnectDelay,
            Func<TimeSpan, CancellationToken, Task> delayAsync = null)
        {
            _ensureConnected = ensureConnected;
            _tryReadAndProcess = tryReadAndProcess;
            _onConnectionLost = onConnectionLost;
            _reconnectDelay = reconnectDelay;
            _delayAsync = delayAsync ?? Task.Delay;
        }

        public async Task RunAsync(CancellationToken cancellationToken)
        {
            while (!cancellationToken.IsCancellationRequested)
            {
                if (!_ensureConnected())
                {
                    await _delayAsync(_reconnectDelay, cancellationToken).ConfigureAwait(false);
                    continue;
                }

                // A read timeout counts as success, so the loop goes straight back to reading.
                // After a failure, the next pass tries to reconnect at once, with no delay.
                if (!_tryReadAndProcess())
                {
                    _onConnectionLost();
                }
            }
        }
    }
}
