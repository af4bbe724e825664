using System.Threading.Tasks;
using CalsaNix.VideoExpress;
using Pelberia.VideoExpress.Model;
using Pelberia.VideoExpress.Model.Models;

namespace Pelberia.VideoExpress.Model.Interfaces
{
	/// <summary>
	/// Service responsible for managing a user's login.
	/// </summary>
	public interface IUserService
	{
		/// <summary>
		/// Attempts to get a legacy client credentials.
		/// </summary>
		/// <param name="username">Username to use for the get auth code request.</param>
		/// <param name="password">Password related to the username</param>
		Task<LoginResult> Login(string username, string password);
		/// <summary>
		/// Triggers this class's login procedures using the stored username and password.
		/// </summary>
		Task<LoginResult> LoginWithSavedCredentials();
		/// <summary>
		/// Triggers this class's login procedures using the stored username and password.
		/// </summary>
		Task<LoginResult> Login();

		/// <summary>
		/// Logs out the current user.
		/// </summary>
		/// <param name="forceLogout">If there are uploads or downloads in progress this prevents logout until they finish (if false).</param>
		/// <returns>True if there were uploaded/downloads in progress and forceLogout is false.  False if forceLogout is false.</returns>
		Task<bool> Logout(bool forceLogout);

		/// <summary>
		/// Gets the auth token for the session.
		/// </summary>
		string Token { get; }
		/// <summary>
		/// Gets the username for the session.
		/// </summary>
		string Username { get; }
		/// <summary>
		/// True if we should use the legacy Services.
		/// </summary>
		bool UseLegacyAPI { get; }
		/// <summary>
		/// True if we should use the legacy uploader.
		/// </summary>
		bool UseLegacyUploads { get; }
		/// <summary>
		/// User's credentials.
		/// </summary>
		PelberiaVideoExpressCredential Credential { get; }
		/// <summary>
		/// Camera angles.
		/// </summary>
		System.Collections.Generic.IReadOnlyList<AngleModel> Angles { get; }
	}
}
