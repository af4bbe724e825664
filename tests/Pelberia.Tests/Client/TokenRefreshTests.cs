/*
 * Drives ExternalBrowserIdentityServerService against LocalIdentityServer with a stored refresh
 * token. Login with rememberMe redeems that token, saves the rotated one and takes a one-hour
 * access token. A later refresh whose access token lacks the "api" scope is refused, and the old
 * tokens stay. The stub configuration, silent notifications and a system service that never
 * suspends keep the service free of UI and suspend handling.
 */
using System.IdentityModel.Tokens.Jwt;
using System.Reactive;
using System.Reactive.Linq;
using System.Security.Claims;
using Pelberia.Common.Security;
using Pelberia.Security.IdentityServer;

namespace Pelberia.Tests.Client;

public class TokenRefreshTests
{
    private sealed class Configuration(string authority) : IIdentityServerConfiguration
    {
        public string AuthorityUrl => authority;
        public string RedirectUri => "http://127.0.0.1";
        public string ClientId => "client";
        public string ClientSecret => "secret";
        public string Scopes => "openid api";
        /// <summary>
        /// Port 0 leaves the choice of listener port to the OS.
        /// </summary>
        public int[] LoginListenerPorts => [0];
        public int[] LogoutListenerPorts => [0];
        public TimeSpan RefreshTokenThreshold => TimeSpan.FromMinutes(1);
    }

    internal sealed class StoredToken : ITokenProvider
    {
        public string RefreshToken { get; set; }
    }

    private sealed class NoNotifications : IIdentityServerNotifications
    {
        public string InvalidResponse => "";
        public string AccessDenied => "";
        public string InvalidStateInResponse => "";
        public string FailedToGetAccessToken => "";
        public string ReturnToApp => "";
        public string LogoutMessage => "";
        public string BuildHtml(bool isError, string message) => message;
    }

    internal sealed class AwakeSystem : ISystemService
    {
        /// <summary>
        /// Never-emitting observables mean no suspend or resume ever reaches the service.
        /// </summary>
        public IObservable<Unit> Suspended => Observable.Never<Unit>();
        public IObservable<Unit> Resumed => Observable.Never<Unit>();
    }

    /// <summary>
    /// The reply has no id token, and its access token carries only one "scope" claim per given
    /// scope.
    /// </summary>
    private static string Reply(string refreshToken, params string[] scopes)
    {
        var accessToken = new JwtSecurityTokenHandler().WriteToken(
            new JwtSecurityToken(claims: scopes.Select(s => new Claim("scope", s))));
        return LocalIdentityServer.Reply(accessToken, null, refreshToken);
    }

    [Fact]
    public async Task Stored_refresh_token_signs_in_and_is_rotated_but_a_token_missing_a_scope_is_refused()
    {
        // Because TokenReply is set, every token request gets this reply whatever its grant.
        using var server = new LocalIdentityServer { TokenReply = Reply("second", "openid", "api") };
        var stored = new StoredToken { RefreshToken = "first" };
        using var service = new ExternalBrowserIdentityServerService(
            new Configuration(server.Authority), new NoNotifications(), stored, new AwakeSystem());

        Assert.True(await service.Login(rememberMe: true));
        // The grant body shows that the stored token "first" was sent.
        Assert.Contains("refresh_token=first", server.LastGrant);
        Assert.Equal("second", stored.RefreshToken);
        var signedInToken = service.AccessToken;
        Assert.NotNull(signedInToken);
        // expires_in 3600 gives about an hour, well past the 50 minutes checked.
        Assert.True(service.AccessTokenExpiration > DateTimeOffset.Now.AddMinutes(50));

        server.TokenReply = Reply("third", "openid");
        // The cast reaches Refresh through IAuthenticationService. The reply now grants only
        // "openid", so it is refused.
        Assert.False(await ((IAuthenticationService)service).Refresh());
        Assert.Equal(signedInToken, service.AccessToken);
        // The refused reply leaves both the access token and the stored refresh token as they
        // were, although it carried "third".
        Assert.Equal("second", stored.RefreshToken);
    }
}
