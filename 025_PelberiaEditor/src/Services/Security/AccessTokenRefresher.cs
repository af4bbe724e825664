using System;
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Data;
using Pelberia.Editor.Services.Interfaces;

namespace Pelberia.Editor.Services.Security
{
	/// <summary>
	/// Renews the access token through a silent login with the stored credentials when the
	/// current token expires within <see cref="RefreshMargin"/>.
	/// </summary>
	public class AccessTokenRefresher : IAccessTokenRefresher
	{
		internal static readonly TimeSpan RefreshMargin = TimeSpan.FromMinutes(1);

		private readonly IUserContext _userContext;
		private readonly AuthenticationService _authenticationService;

		public AccessTokenRefresher(IUserContext userContext, AuthenticationService authenticationService)
		{
			_userContext = userContext;
			_authenticationService = authenticationService;
		}

		public event EventHandler? UserUnauthorized;

		public async Task<bool> RefreshAsync(CancellationToken cancellationToken)
		{
			var tokens = _userContext.Current?.Tokens;
			if (!_userContext.IsAuthenticated || tokens == null)
			{
				return false;
			}

			if (tokens.AccessTokenExpiresAt is { } expiresAt && expiresAt - DateTimeOffset.UtcNow > RefreshMargin)
			{
				return true;
			}

			cancellationToken.ThrowIfCancellationRequested();
			var result = await _authenticationService.LogInLastUserAsync().ConfigureAwait(false);
			if (result.IsSuccess)
			{
				return true;
			}

			// An offline result keeps the user signed in; only a refused renewal signs them out.
			if (!result.IsOffline)
			{
				UserUnauthorized?.Invoke(this, EventArgs.Empty);
			}

			return false;
		}

		public Task<bool> TryRefresh() => RefreshAsync(CancellationToken.None);
	}
}
