/*
 * Carries the outcome of a login attempt: the error constructor always marks it failed, while the
 * flag constructor leaves the offline flag, error, tokens and email for callers to set.
 */
namespace Pelberia.Data.Authentication
{
    public class AuthenticationResult : IAuthenticationResult
    {
        public AuthenticationResult(string error)
            : this(false)
        {
            Error = error;
        }

        public AuthenticationResult(bool isSuccess)
        {
            IsSuccess = isSuccess;
        }

		public bool IsSuccess { get; }
		public bool IsOffline { get; set; }
		public string? Error { get; set; }
		public ILoginTokenSet? Tokens { get; set; }
		public string? Email { get; set; }
	}
}
