/*
 * Holds the refresh token that is kept between sessions for automatic login.
 */
namespace Pelberia.Security.IdentityServer;

public interface ITokenProvider
{
    string RefreshToken { get; set; }
}
