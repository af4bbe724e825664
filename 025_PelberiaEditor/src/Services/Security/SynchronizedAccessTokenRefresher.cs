using System;
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Editor.Services.Interfaces;

namespace Pelberia.Editor.Services.Security
{
	/// <summary>
	/// Lets one refresh run at a time: callers that come while a refresh runs share its result.
	/// </summary>
	public class SynchronizedAccessTokenRefresher : IAccessTokenRefresher
	{
		private readonly IAccessTokenRefresher _inner;
		private readonly object _gate = new();
		private Task<bool>? _running;

		public SynchronizedAccessTokenRefresher(IAccessTokenRefresher inner)
		{
			_inner = inner;
		}

		public event EventHandler? UserUnauthorized
		{
			add => _inner.UserUnauthorized += value;
			remove => _inner.UserUnauthorized -= value;
		}

		public Task<bool> RefreshAsync(CancellationToken cancellationToken)
		{
			lock (_gate)
			{
				if (_running is { IsCompleted: false })
				{
					return _running.WaitAsync(cancellationToken);
				}

				_running = _inner.RefreshAsync(CancellationToken.None);
				return _running.WaitAsync(cancellationToken);
			}
		}

		public Task<bool> TryRefresh() => RefreshAsync(CancellationToken.None);
	}
}
