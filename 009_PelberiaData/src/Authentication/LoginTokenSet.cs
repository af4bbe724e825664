/*
 * Mutable holder for the tokens a login returns, with their expiry times and the authentication
 * time; every member is nullable and starts unset.
 */
using System;

namespace Pelberia.Data.Authentication
{
    public class LoginTokenSet : ILoginTokenSet
    {
        public string? AccessToken { get; set; }
		public string? IdToken { get; set; }
		public string? RefreshToken { get; set; }
		public DateTimeOffset? AccessTokenExpiresAt { get; set; }
		public DateTimeOffset? RefreshTokenExpiresAt { get; set; }
		public DateTimeOffset? AuthenticationTime { get; set; }
	}
}
