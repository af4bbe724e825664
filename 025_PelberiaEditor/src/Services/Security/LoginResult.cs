/*
 * Carries the outcome of a login to callers, either as an error message alone or as a copy of an
 * authentication result plus the authorization and configuration flags.
 */
using Pelberia.Client.Security.Authentication;
using Pelberia.Data;

namespace Pelberia.Editor.Services.Security
{
	internal class LoginResult : ILoginResult, IAuthenticationResult
	{
		/// <summary>
		/// IsSuccess stays false, and Tokens and Email stay null.
		/// </summary>
		public LoginResult(string? error)
		{
			Error = error;
		}

		/// <summary>
		/// ConfigLoadedSuccessfull and IsAuthorized stay false until the caller sets them.
		/// </summary>
		public LoginResult(IAuthenticationResult authResult)
		{
			IsSuccess = authResult.IsSuccess;
			IsOffline = authResult.IsOffline;
			Tokens = authResult.Tokens;
			Error = authResult.Error;
			Email = authResult.Email;
		}

		public bool ConfigLoadedSuccessfull { get; set; }

		public bool IsAuthorized { get; set; }

		public bool IsOffline { get; set; }

		public bool IsSuccess { get; }

		public ILoginTokenSet? Tokens { get; }

		public string? Error { get; set; }

		public string? Email { get; set; }
	}
}
