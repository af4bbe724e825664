using System;
using System.Threading;
using System.Threading.Tasks;

namespace Pelberia.Editor.Services.Interfaces
{
	/// <summary>
	/// Renews the signed-in user's access token before it runs out.
	/// </summary>
	public interface IAccessTokenRefresher
	{
		/// <summary>Raised when the tokens could not be renewed and the user has to sign in again.</summary>
		event EventHandler? UserUnauthorized;

		/// <summary>Renews the tokens if they expire soon; true when a valid access token is held afterwards.</summary>
		Task<bool> RefreshAsync(CancellationToken cancellationToken);

		/// <summary>Starts <see cref="RefreshAsync"/> without waiting for it.</summary>
		Task<bool> TryRefresh();
	}
}
