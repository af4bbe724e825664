/*
 * Adapts a WaitHandle to an awaitable task. A thread-pool wait registration completes a
 * TaskCompletionSource with true on signal or false on timeout, and the token cancels it, which
 * makes the await throw. The finally block unregisters the wait and disposes the token
 * registration however the task ends.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Pelberia.Threading.Extensions
{
	public static class WaitHandleExtensions
	{
		public static async Task<bool> WaitOneAsync(this WaitHandle handle, int millisecondsTimeout, CancellationToken cancellationToken = default)
		{
			RegisteredWaitHandle registeredHandle = null;
			CancellationTokenRegistration tokenRegistration = default;
			try
			{
				var tcs = new TaskCompletionSource<bool>();
				registeredHandle = ThreadPool.RegisterWaitForSingleObject(
					handle,
					(state, timedOut) => ((TaskCompletionSource<bool>)state).TrySetResult(!timedOut),
					tcs,
					millisecondsTimeout,
					true);
				tokenRegistration = cancellationToken.Register(
					state => ((TaskCompletionSource<bool>)state).TrySetCanceled(),
					tcs);
				return await tcs.Task;
			}
			finally
			{
				registeredHandle?.Unregister(null);
				tokenRegistration.Dispose();
			}
		}

		public static Task<bool> WaitOneAsync(this WaitHandle handle, TimeSpan timeout, CancellationToken cancellationToken = default)
		{
			// The cast truncates fractions, so 1.9 ms waits 1 ms, and a TimeSpan of -1 ms maps to
			// Timeout.Infinite.
			return handle.WaitOneAsync((int) timeout.TotalMilliseconds, cancellationToken);
		}

		public static Task<bool> WaitOneAsync(this WaitHandle handle, CancellationToken cancellationToken = default)
		{
			return handle.WaitOneAsync(Timeout.Infinite, cancellationToken);
		}
	}
}
