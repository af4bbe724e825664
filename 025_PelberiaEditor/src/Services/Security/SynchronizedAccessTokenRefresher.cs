using System;
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Editor.Services.Interfaces;

namespace Pelberia.Editor.Services.Security
{
	/// <summary>
	/// Lets one refresh run at a time: callers that come while a refresh runs share its result. The
	/// refresh's own calls (its sign-in loads the user's session over the data client) go on at once.
	/// </summary>
	public class SynchronizedAccessTokenRefresher : IAccessTokenRefresher
	{
		private readonly IAccessTokenRefresher _inner;
		private readonly object _gate = new();
		private Task<bool>? _running;
		private static readonly AsyncLocal<bool> InsideRefresh = new();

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
			if (InsideRefresh.Value)
			{
				return Task.FromResult(true);
			}

			lock (_gate)
			{
				if (_running is { IsCompleted: false })
				{
					return _running.WaitAsync(cancellationToken);
				}

				_running = Run();
				return _running.WaitAsync(cancellationToken);
			}
		}

		private async Task<bool> Run()
		{
			InsideRefresh.Value = true;
			return await _inner.RefreshAsync(CancellationToken.None);
		}

		public Task<bool> TryRefresh() => RefreshAsync(CancellationToken.None);
	}
}
