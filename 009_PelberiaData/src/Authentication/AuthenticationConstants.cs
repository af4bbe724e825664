/*
 * Authentication error strings, including the OAuth 2.0 invalid_grant error code.
 */
namespace Pelberia.Data.Authentication;

public static class AuthenticationConstants
{
	public const string InvalidGrant = "invalid_grant";
	public const string TokenScopesNotAllowed = "Token scopes different from allow list.";
}
