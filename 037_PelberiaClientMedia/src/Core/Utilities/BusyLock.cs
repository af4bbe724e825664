/*
 * Guards a section with a one-slot SemaphoreSlim: TryLock waits asynchronously up to the
 * constructor's timeout and yields false if the slot stays taken, and each true result needs
 * exactly one Unlock.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Pelberia.Client.Media.Core.Utilities
{
	public class BusyLock
	{
	    private readonly TimeSpan _timeout;
		private readonly SemaphoreSlim _lock = new SemaphoreSlim(1, 1);
		public BusyLock(TimeSpan timeout)
		{
            _timeout = timeout;
		}

        public Task<bool> TryLock(CancellationToken cancellationToken = default)
		{
            return _lock.WaitAsync(_timeout, cancellationToken);
        }

        public void Unlock()
		{
            _lock.Release();
        }
    }
}
