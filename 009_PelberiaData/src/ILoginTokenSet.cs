/*
 * Token set whose three token strings are settable, while the authentication and expiry times are
 * read-only and nullable.
 */
namespace Pelberia.Data;

public interface ILoginTokenSet
{
	string? AccessToken { get; set; }

	string? IdToken { get; set; }

    string? RefreshToken { get; set; }

    DateTimeOffset? AuthenticationTime { get; }

    DateTimeOffset? AccessTokenExpiresAt { get; }

    DateTimeOffset? RefreshTokenExpiresAt { get; }
}
