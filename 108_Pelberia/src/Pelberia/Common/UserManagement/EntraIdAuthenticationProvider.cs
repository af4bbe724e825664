/*
 * Signs a user in through Entra ID with an authorization code and PKCE verifier, then keeps an
 * access token valid by exchanging the stored refresh token at the same token endpoint. LoginAsync
 * and RefreshAccessTokenAsync both post form fields through the SsoAuthBrowser singleton, parse
 * access_token, refresh_token and expires_in, and replace the shared _loginResponse. They also
 * save the refresh token and its expiry in LoginHolder, which IsReLoginRequired and
 * TryLoginWithRefreshToken later read. GetAccessTokenAsync serves the cached token and shares one
 * refresh task among concurrent callers. The nested Pkce class makes the verifier and challenge
 * pair for the authorization request.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Common.UI;
using Synergy.Shared.Helpers;
using Synergy.StateManager;
using Synergy.SynergyAppState;
using Newtonsoft.Json.Linq;
using UnityEngine;
using BelvoTo.InternalBackend;
using BelvoTo.InternalBackend.Analytics;
using BelvoTo.Synergy.IdentityClient;
using BelvoTo.Utilities;

namespace Pelberia.Common.UserManagement
{
    public class EntraIdAuthenticationProvider : BaseAuthenticationProvider, IDisposable
    {
        /// <summary>
        /// Sent as client_id in every token request and substituted for the {clientId} placeholder
        /// by GetScope.
        /// </summary>
        public static readonly string EntraIdClientId = "00000000-0000-0000-0000-000000000000";
        /// <summary>
        /// Holds the scope template that GetScope expands for the login scope and for each refresh
        /// request.
        /// </summary>
        public readonly AuthenticationData AuthenticationData;
        private HttpClient _httpClient;
        private readonly Authentication _authentication;
        private readonly SynergyUserState _userState;
        /// <summary>
        /// Current tokens in memory; null before the first successful exchange and after Logout.
        /// </summary>
        private Authentication.LoginResponse _loginResponse;
        /// <summary>
        /// Set while a refresh started by GetAccessTokenAsync is pending, so that callers arriving
        /// meanwhile await the same exchange instead of posting another one.
        /// </summary>
        private Task<SynergyUserState.LoginError> _activeRefreshTask;
        private CancellationTokenSource _cancellationTokenSource;
        private bool _hasBeenDisposed;
        /// <summary>
        /// Lifetime assumed for a refresh token, counted from the time of the sign-in that stored
        /// it.
        /// </summary>
        private const double RefreshTokenExpirationDurationHours = 24;
        /// <summary>
        /// Lead time before that expiry after which IsReLoginRequired reports true.
        /// </summary>
        private const double RefreshTokenReLoginBeforeExpirationHours = 10;

        public EntraIdAuthenticationProvider(Authentication authentication, SynergyUserState userState,
            AuthenticationData authenticationData)
        {
            this._userState = userState;
            _authentication = authentication;
            AuthenticationData = authenticationData;
            // Rebuilds the HTTP client whenever the version response state changes; Dispose
            // removes the subscription.
            SynergyStateManager.Subscribe(this, SetupHttpClient, userState.VersionResponse);
        }

        /// <summary>
        /// Standard dispose pattern: the subscriptions are cleared on both paths, but the managed
        /// HttpClient is touched only when called from Dispose(), not from the finalizer. The
        /// _hasBeenDisposed flag makes repeat calls do nothing.
        /// </summary>
        private void Dispose(bool disposing)
        {
            //If had been disposed already, return. nothing to do
            if (_hasBeenDisposed)
            {
                return;
            }

            SynergyStateManager.ClearAllSubscriptions(this);

            if (disposing)
            {
                _httpClient?.Dispose();
                _httpClient = null;
            }

            _hasBeenDisposed = true;
        }

        ~EntraIdAuthenticationProvider()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void SetupHttpClient()
        {
            Debug.Log("[HTTP] Setting up Entra ID HTTP client"
                      + (SXRHTTP.IsUsingProxy ? " using proxy" : ""));
            // Any previous client is disposed first so that each rebuild leaves only one live
            // instance.
            _httpClient?.Dispose();
            _httpClient = SXRHTTP.NewHttpClient();
        }

        public async Task<SynergyUserState.LoginError> TryLogin(SynergyUserState.EntraIdLoginInfo loginInfo)
        {
            // Login type and scope are recorded before the exchange, so they are set even when the
            // exchange fails.
            LoginHolder.SetLoginType(SynergyUserState.UserLoginType.Email);
            LoginHolder.SetScope(GetScope(AuthenticationData));
            using CancellationTokenSource cancellationTokenSource = _cancellationTokenSource = new CancellationTokenSource();

            Debug.Log("Awaiting login async");
            return await LoginAsync(loginInfo, _cancellationTokenSource.Token);
        }

        async Task<SynergyUserState.LoginError> LoginAsync(SynergyUserState.EntraIdLoginInfo loginInfo,
            CancellationToken cancellationToken)
        {
            Debug.Log("Retrieving refresh token from code");
            // Both flags are set in one batch: the user is marked not logged in until the caller
            // acts on a NoError result.
            SynergyStateManager.CallbackAsOne(() =>
            {
                _userState.UserLoginState.Set(SynergyUserState.LoginState.LoggedIn, false);
                _userState.UserWillAutoLogin.Set(loginInfo.StayLoggedIn, false);
            });
            try
            {
                // Authorization code grant; code_verifier must be the verifier whose challenge was
                // sent when the code was requested, as produced by Pkce.Generate.
                Dictionary<string, string> tokenRequestBody = new Dictionary<string, string>
                {
                    { "client_id", EntraIdClientId },
                    { "grant_type", "authorization_code" },
                    { "code", loginInfo.Code },
                    { "code_verifier", loginInfo.Verifier },
                    { "redirect_uri", BackendEnvironmentSetup.GetEntraIdTokenUrl() },
                };
                var ssoResult = await MonoSingleton<SsoAuthBrowser>.Instance.PostAsync("token", tokenRequestBody, cancellationToken);
                if (!ssoResult.Success)
                {
                    Debug.LogError($"Token request unsuccessful. Status code: {ssoResult.StatusCode}. Result: {ssoResult.Result}");
                    _authentication.SetError(SynergyUserState.LoginError.UnknownError, "Unknown error occured. Please try again later.");
                    new CustomAnalyticsEvent("SsoLoginTokenRequestUnsuccessful", new Dictionary<string, object>
                    {
                        { "statusCode", ssoResult.StatusCode },
                        { "result", ssoResult.Result },
                    });
                    return SynergyUserState.LoginError.UnknownError;
                }
                // A body that is not JSON makes Parse throw, which the catch below turns into
                // UnknownError.
                JObject jsonResult = JObject.Parse(ssoResult.Result);
                string accessToken = jsonResult["access_token"]?.Value<string>();
                string refreshToken = jsonResult["refresh_token"]?.Value<string>();
                int? expiresIn = jsonResult["expires_in"]?.Value<int>();

                if (string.IsNullOrEmpty(accessToken) || string.IsNullOrEmpty(refreshToken))
                {
                    Debug.LogError("Could not parse access or refresh token.");
                    _authentication.SetError(SynergyUserState.LoginError.UnknownError, "Unknown error occured. Please try again later.");
                    new CustomAnalyticsEvent("SsoLoginParseTokenError", new Dictionary<string, object>
                    {
                        { "statusCode", ssoResult.StatusCode },
                    });
                    return SynergyUserState.LoginError.UnknownError;
                }
                // expires_in is read as seconds; when the response omits it, 3600 is used instead.
                _loginResponse = new Authentication.LoginResponse { AccessToken = accessToken, RefreshToken = refreshToken, ExpiresIn = expiresIn ?? 3600 };
                // The refresh token is persisted only when the user chose to stay logged in;
                // otherwise an empty value overwrites any earlier one.
                LoginHolder.SetRefreshToken(loginInfo.StayLoggedIn ? refreshToken : "");
                // A fresh sign-in always sets the expiry, while later renewals never push it
                // forward. For a sign-in at 08:00 UTC the stored expiry is 08:00 UTC the next day.
                LoginHolder.SetRefreshTokenExpirationDate(DateTime.UtcNow.AddHours(RefreshTokenExpirationDurationHours));
                return SynergyUserState.LoginError.NoError;
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
                _authentication.SetError(SynergyUserState.LoginError.UnknownError, ex.Message);
                new CustomAnalyticsEvent("SsoLoginUnknownError", new Dictionary<string, object>
                {
                    { "statusCode", ex.Message },
                });
                return SynergyUserState.LoginError.UnknownError;
            }
        }

        public async Task<SynergyUserState.LoginError> TryLoginWithRefreshToken(
            CancellationToken cancellationToken)
        {
            // Clears earlier errors and sets the PingLogin state before the stored token is
            // checked, so a missing token still leaves the state at PingLogin.
            _authentication.ClearErrorState();
            string currentRefreshToken = LoginHolder.GetRefreshToken();
            _userState.UserLoginState.Set(SynergyUserState.LoginState.PingLogin, false);
            if (string.IsNullOrEmpty(currentRefreshToken))
            {
                // With no stored token nothing is posted; the caller gets RefreshTokenError at
                // once.
                return SynergyUserState.LoginError.RefreshTokenError;
            }
            SynergyStateManager.CallbackAsOne(() =>
            {
                _userState.UserWillAutoLogin.Set(true, false);
            });
            return await RefreshAccessTokenAsync(currentRefreshToken, cancellationToken);
        }

        public async Task<string> GetAccessTokenAsync(CancellationToken cancellationToken)
        {
            // A cached token is reused while its Expires time is later than the local clock.
            if (_loginResponse != null && _loginResponse.Expires > DateTime.Now)
            {
                return _loginResponse.AccessToken;
            }
            // Reuse active refresh task if there is one
            _activeRefreshTask ??= RefreshAccessTokenAsync(_loginResponse?.RefreshToken, cancellationToken);
            SynergyUserState.LoginError error = await _activeRefreshTask;
            // Cleared after completion so that the next expiry starts a new refresh instead of
            // reusing a finished task.
            _activeRefreshTask = null;
            if (error == SynergyUserState.LoginError.NoError)
            {
                return _loginResponse?.AccessToken;
            }

            // Only a rejected refresh token is reported to the user as an expired session; any
            // other failure returns null without setting an error.
            if (error == SynergyUserState.LoginError.RefreshTokenError)
            {
                _authentication.SetError(SynergyUserState.LoginError.RefreshTokenError, "Session expired.");
                return null;
            }
            return null;
        }

        /// <summary>
        /// Example: a sign-in at 08:00 UTC stores an expiry of 08:00 UTC the next day, so this
        /// returns true from 22:00 UTC on the sign-in day, 14 hours after sign-in. It returns false
        /// when no expiry is stored.
        /// </summary>
        public bool IsReLoginRequired()
        {
            DateTime? refreshTokenExpirationTime = LoginHolder.GetRefreshTokenExpirationDate();
            if (!refreshTokenExpirationTime.HasValue)
            {
                return false;
            }
            //10 hours before we required a new login to the Refresh token
            return DateTime.UtcNow > refreshTokenExpirationTime.Value.AddHours(-RefreshTokenReLoginBeforeExpirationHours);
        }

        /// <summary>
        /// Unlike LoginAsync, failures here are logged and sent to analytics but never passed to
        /// _authentication.SetError; GetAccessTokenAsync does that for RefreshTokenError.
        /// </summary>
        private async Task<SynergyUserState.LoginError> RefreshAccessTokenAsync(string currentRefreshToken,
            CancellationToken cancellationToken)
        {
            Debug.Log("Refreshing access token");
            try
            {
                Dictionary<string, string> tokenRequestBody = new Dictionary<string, string>
                {
                    { "client_id", EntraIdClientId },
                    { "grant_type", "refresh_token" },
                    { "refresh_token", currentRefreshToken },
                    { "scope", GetScope(AuthenticationData) },
                    { "redirect_uri", BackendEnvironmentSetup.GetEntraIdTokenUrl() },
                };
                var ssoResult = await MonoSingleton<SsoAuthBrowser>.Instance.PostAsync("token", tokenRequestBody, cancellationToken);
                // A null body is handled before parsing, because the failure branch below reads
                // the error field from the parsed body.
                if (ssoResult.Result == null)
                {
                    Debug.LogError($"Refresh token renewal unsuccessful. Status code: {ssoResult.StatusCode}");
                    new CustomAnalyticsEvent("SsoLoginRefreshTokenUnsuccessful", new Dictionary<string, object>
                    {
                        { "statusCode", ssoResult.StatusCode },
                    });
                    return SynergyUserState.LoginError.UnknownError;
                }

                JObject jsonResult = JObject.Parse(ssoResult.Result);
                if (!ssoResult.Success)
                {
                    Debug.LogError($"Refresh token renewal unsuccessful. Status code: {ssoResult.StatusCode}. Result: {ssoResult.Result}");
                    string error = jsonResult["error"]?.Value<string>();
                    new CustomAnalyticsEvent("SsoLoginRefreshTokenUnsuccessful", new Dictionary<string, object>
                    {
                        { "statusCode", ssoResult.StatusCode },
                        { "result", ssoResult.Result },
                        { "error", error },
                    });
                    // invalid_grant means the refresh token itself was refused and maps to
                    // RefreshTokenError, which callers treat as an expired session; any other
                    // error code maps to UnknownError.
                    return error == "invalid_grant" ? SynergyUserState.LoginError.RefreshTokenError : SynergyUserState.LoginError.UnknownError;
                }
                string accessToken = jsonResult["access_token"]?.Value<string>();
                string refreshToken = jsonResult["refresh_token"]?.Value<string>();
                int? expiresIn = jsonResult["expires_in"]?.Value<int>();

                if (string.IsNullOrEmpty(accessToken) || string.IsNullOrEmpty(refreshToken))
                {
                    Debug.LogError("Could not parse access or refresh token.");
                    new CustomAnalyticsEvent("SsoLoginParseTokenError", new Dictionary<string, object>
                    {
                        { "statusCode", ssoResult.StatusCode },
                    });
                    return SynergyUserState.LoginError.UnknownError;
                }
                _loginResponse = new Authentication.LoginResponse { AccessToken = accessToken, RefreshToken = refreshToken, ExpiresIn = expiresIn ?? 3600 };
                // The token returned by this exchange replaces the stored one whether or not the
                // user chose to stay logged in.
                LoginHolder.SetRefreshToken(refreshToken);
                // An expiry is written only when none is stored, so a chain of renewals keeps the
                // expiry of the original sign-in and IsReLoginRequired still forces a new login.
                if (LoginHolder.GetRefreshTokenExpirationDate() == null)
                {
                    LoginHolder.SetRefreshTokenExpirationDate(DateTime.UtcNow.AddHours(RefreshTokenExpirationDurationHours));
                }
                return SynergyUserState.LoginError.NoError;
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                new CustomAnalyticsEvent("SsoLoginUnknownError", new Dictionary<string, object>
                {
                    { "statusCode", e.Message },
                });
                return SynergyUserState.LoginError.UnknownError;
            }
        }

        public async Task Logout()
        {
            //NOTE: For now, we don't invalidate refresh token and/or log out from MS account
            //Since we're using MS account as a login source more user friendly UX would be less insistent confirmation and being able to log in using the same MS account into different Apps
            //There is still just one MS account per domain (<domain>.microsoftonline.com)
            _loginResponse = null;
            await Task.CompletedTask;
        }

        /// <summary>
        /// Paired with DeleteCurrentLoggedInUser, which always fails for this provider.
        /// </summary>
        public bool CanDeleteCurrentLoggedInUser() => false;

        public async Task DeleteCurrentLoggedInUser()
        {
            // Because the method is async, the exception is stored in the returned task and is
            // raised when that task is awaited.
            throw new NotImplementedException("Deleting user not enabled for Entra ID provider");
        }

        /// <summary>
        /// Since we cannot embed the exact Client Id into the scope value in LaunchVersionResponse - we will use a custom placeholder ({clientId}) that will be
        /// replaced by the client once the scope is requested
        /// </summary>
        /// <param name="authenticationData"></param>
        /// <returns>A string which should be used to retrieve a Scope value for initiating a log in request</returns>
        public static string GetScope(AuthenticationData authenticationData) =>
            authenticationData.Scope.Replace("{clientId}", EntraIdClientId);

        public static class Pkce
        {
            /// <summary>
            /// With the default size of 32, the 32 random bytes encode to a 43-character verifier.
            /// The challenge is the SHA-256 digest of that verifier, also 32 bytes, so it is also
            /// 43 characters.
            /// </summary>
            public static (string challenge, string verifier) Generate(int size = 32)
            {
                using var generator = RandomNumberGenerator.Create();
                var rawBytes = new byte[size];
                generator.GetBytes(rawBytes);

                var verifier = Base64UrlEncode(rawBytes);
                // Base64url output holds only ASCII characters, so UTF-8 yields exactly one byte
                // per character.
                var verifierBytesLatin1 = Encoding.UTF8.GetBytes(verifier);

                using var encoder = SHA256.Create();
                var challengeBytes = encoder.ComputeHash(verifierBytesLatin1);
                var challenge = Base64UrlEncode(challengeBytes);

                return (challenge, verifier);
            }

            /// <summary>
            /// Turns standard Base64 into the URL-safe form with padding removed; for example
            /// "ab+/cw==" becomes "ab-_cw".
            /// </summary>
            static string Base64UrlEncode(byte[] data)
            {
                return Convert.ToBase64String(data)
                    .Replace("+", "-")
                    .Replace("/", "_")
                    .TrimEnd('=');
            }
        }
    }
}
