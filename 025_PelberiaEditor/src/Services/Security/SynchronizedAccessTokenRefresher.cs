using System;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Editor.Services.Interfaces;

namespace Pelberia.Editor.Services.Security
{
	/// <summary>
	/// Lets one refresh run at a time: callers that come while a refresh runs share its result. The
	/// refresh's own calls (its sign-in loads the user's session over the data client) go on at once
	/// while it runs; work it started that outlives it waits for later refreshes as any other call.
	/// </summary>
	public class SynchronizedAccessTokenRefresher : IAccessTokenRefresher
	{
		private readonly IAccessTokenRefresher _inner;
		private readonly object _gate = new();
		private Task<bool>? _running;
		private static readonly AsyncLocal<StrongBox<bool>?> InsideRefresh = new();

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
			if (InsideRefresh.Value is { Value: true })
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
			var inside = new StrongBox<bool>(true);
			InsideRefresh.Value = inside;
			try
			{
				return await _inner.RefreshAsync(CancellationToken.None);
			}
			finally
			{
				inside.Value = false;
			}
		}

		public Task<bool> TryRefresh() => RefreshAsync(CancellationToken.None);
	}
}
