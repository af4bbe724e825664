/*
 * Enums classifying web call errors and result statuses; unnumbered members take implicit values
 * starting at zero.
 */
namespace Pelberia.Session.WebResult
{
	public enum PelberiaWebErrorType
	{
		NetworkError,
		NoSessionError,
		AuthenticationError,
		AuthenticationCodeRequired,
		ServiceError,
		FilmExchangeAccountExpired,
		FilmExpressError,
		/// <summary>
		/// Each alias shares the value of the member it names, so AuthenticationFailed compares
		/// equal to AuthenticationError.
		/// </summary>
		AuthenticationFailed = AuthenticationError,
		NoSession = NoSessionError,
		CodeRequired = AuthenticationCodeRequired,
		FilmExpressAccountExpired = FilmExchangeAccountExpired,
	}

	public enum PelberiaWebResultStatus
	{
		Success,
		ServerError,
		AuthenticationFailed,
		AuthenticationCodeRequired,
		NoSession,
		Failed,
		NoLicense,
		FilmExchangeAccountExpired,
	}
}
