/*
 * Signs a user in and out of the identity server through OidcClient, using an in-app login dialog
 * as the browser. Redirect URIs are built from the configured base URI and the first configured
 * login and logout ports. Before each login, DoLogin stores a culture cookie in the dialog, runs
 * the library login and copies the resulting tokens into the base class fields. LogoutRemotely
 * lets OidcClient drive logout. If that fails, it expires the server's session cookies through
 * WinINet and then rethrows. Error text from a failed login is mapped to an AuthenticationError by
 * looking for known exception names.
 */
using System;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using IdentityModel.Client;
using IdentityModel.OidcClient;
using Pelberia.Common.Security;
using ResultError = IdentityModel.OidcClient.Result;

namespace Pelberia.Security.IdentityServer
{
    public class BrowserLoginDialogIdentityServerService : IdentityServerServiceBase, IAuthenticationService
    {
        /// <summary>
        /// The same helper is OidcClient's browser and also receives the culture cookie before
        /// every login.
        /// </summary>
        private LoginModalBrowserHelper _loginDialog;

        /// <summary>
        /// The error text is searched for these names as substrings; they are not matched against
        /// exception types.
        /// </summary>
        private const string SecurityTokenNotYetValidException = "SecurityTokenNotYetValidException";
        private const string SecurityTokenExpiredException = "SecurityTokenExpiredException";

        public BrowserLoginDialogIdentityServerService(IIdentityServerConfiguration configuration, Func<ILoginModalBrowserDialog> factory, ITokenProvider tokenProvider, ISystemService systemService) : base(configuration, tokenProvider, systemService)
        {
            _loginDialog = new LoginModalBrowserHelper(factory);
        }

        protected override OidcClient CreateOidcClient()
        {            
            var options = new OidcClientOptions
            {
                Authority = _configuration.AuthorityUrl,
                Browser = _loginDialog,
                ClientId = _configuration.ClientId,
                ClientSecret = _configuration.ClientSecret,
                FilterClaims = false,
                LoadProfile = true,
                PostLogoutRedirectUri = _configuration.RedirectUri + string.Format(":{0}", _configuration.LogoutListenerPorts[0]),
                RedirectUri = _configuration.RedirectUri + string.Format(":{0}", _configuration.LoginListenerPorts[0]),
                Scope = _configuration.Scopes,
            };

            return new OidcClient(options);
        }

        protected override async Task LogoutRemotely(bool forceLogout)
        {
            // A hint and a browser timeout are sent only when an identity token is held; otherwise
            // a null request is passed.
            var request = _identityToken == null ? null : new LogoutRequest {IdTokenHint = _identityToken, BrowserTimeout = 3};

            try
            {
                await OidcClient.LogoutAsync(request);
            }
            catch (Exception)
            {
                try
                {
                    var cookies = new InternetCookies();

                    // Setting each cookie with an expiry in the past makes WinINet drop it. The
                    // second cookie is written with the HttpOnly flag. Neither call's result is
                    // checked.
                    cookies.Set(OidcClient.Options.Authority, "idsrv.session", ";expires=Sat,01-Jan-2000 00:00:00 GMT");
                    cookies.Set(OidcClient.Options.Authority, "idsrv", ";expires=Sat,01-Jan-2000 00:00:00 GMT", true);
                }
                catch (Exception e)
                {
                    this.LogDebug("Authentication", e, "Failed to clear cookies after failed logout.");
                }

                // The original logout failure always propagates after the cleanup attempt, even
                // when clearing the cookies succeeded.
                throw;
            }
        }

        protected override async Task<bool> DoLogin(bool rememberMe, CancellationToken cancellationToken)
        {
            TrySetLoginDialogCulture(OidcClient.Options.Authority, "/Account", Thread.CurrentThread.CurrentCulture, Thread.CurrentThread.CurrentUICulture);

            var loginResult = await OidcClient.LoginAsync(new LoginRequest(), CancellationToken.None);            
            // On failure, Error is set from the result's text and false is returned without
            // touching the stored tokens.
            var result = !loginResult.IsError;

            if (!result)
            {
                Error = GetErrorFromResult(loginResult);
                return false;
            }

            // A token whose expiry is already before local now is rejected without storing
            // anything and without setting Error.
            if (loginResult.AccessTokenExpiration < DateTime.Now)
                return false;

            _accessToken = loginResult.AccessToken;
            _refreshToken = loginResult.RefreshToken;
            _identityToken = loginResult.IdentityToken;
            _accessTokenExpiration = loginResult.AccessTokenExpiration;
            // The refresh token goes to the token provider only when rememberMe is set; otherwise
            // the provider's copy is cleared to null.
            _tokenProvider.RefreshToken = rememberMe ? _refreshToken : null;

            return true;
        }

        private void TrySetLoginDialogCulture(string url, string path, CultureInfo culture, CultureInfo uiCulture)
        {
            try
            {
                // The value uses the c=…|uic=… form read by ASP.NET Core's cookie culture
                // provider. For example, en-US with a de-DE UI culture gives c=en-US|uic=de-DE.
                // The expiry is three years ahead, in RFC 1123 format.
                _loginDialog.SetCookie(new HTTPCookie(url, path, ".AspNetCore.Culture", $"c={culture.Name}|uic={uiCulture.Name};expires={DateTime.UtcNow.AddYears(3):R}"));
            }
            catch (Exception e)
            {
                // Culture is optional, so any failure is logged at debug level and the login goes
                // on.
                this.LogDebug("Authentication", e, "Failed to set culture cookies {@Exception}");
            }
        }

        private static AuthenticationError GetErrorFromResult(ResultError result)
        {
            // Checks run in order: not-yet-valid first, then expired. A failing result whose text
            // matches neither also maps to None.
            if (!result.IsError)
                return AuthenticationError.None;

            if (result.Error.Contains(SecurityTokenNotYetValidException))
                return AuthenticationError.TokenNotYetValid;

            if (result.Error.Contains(SecurityTokenExpiredException))
                return AuthenticationError.TokenExpired;

            return AuthenticationError.None;
        }

        private class InternetCookies
        {
            /// <summary>
            /// The flag named HttpOnly is passed in dwFlags only when Set is called with httpOnly
            /// true.
            /// </summary>
            private const uint InternetCookieHttponly = 8192;
            [DllImport("wininet.dll", EntryPoint = "InternetSetCookieExW", ExactSpelling = true, SetLastError = true, CharSet = CharSet.Unicode)]
            private static extern bool InternetSetCookieEx([In]string lpszUrl, [In]string lpszCookieName, [In]string lpszCookieData, uint dwFlags, [In]IntPtr dwReserved);

            public bool Set(string url, string key, string data, bool httpOnly = false)
            {
                // The native BOOL result is passed back unchanged. SetLastError allows the Win32
                // error to be read after a false result.
                return InternetSetCookieEx(url, key, data, httpOnly ? InternetCookieHttponly : 0, IntPtr.Zero);
            }
        }
    }
}
