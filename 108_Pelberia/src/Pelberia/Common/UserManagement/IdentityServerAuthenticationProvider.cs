/*
 * Signs users in against a token server over HTTP and maps each outcome to a LoginError. Password
 * logins and refresh-token logins each build a form body and go through one retry wrapper that
 * posts to the token endpoint. A successful response is stored in _loginResponse, and its refresh
 * token is kept in LoginHolder only when auto-login is on. GetAccessTokenAsync returns the stored
 * access token until it expires, then refreshes it through a single shared task. The HTTP client
 * is created by a callback registered with SynergyStateManager, so every request first waits for
 * it to exist, and logout, forgot-password and account deletion use the same client.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Synergy.SynergyAppState;
using Synergy.StateManager;
using UnityEngine;
using BelvoTo.Utilities;
using BackendEnvironmentSetup = BelvoTo.InternalBackend.BackendEnvironmentSetup;
using LoginHolder = BelvoTo.Utilities.LoginHolder;
using SXRHTTP = BelvoTo.InternalBackend.SXRHTTP;
using USBackendTools = BelvoTo.InternalBackend.USBackendTools;

namespace Pelberia.Common.UserManagement
{
    public class IdentityServerAuthenticationProvider : BaseAuthenticationProvider, IDisposable
    {
        /// <summary>
        /// Its Scope is sent with every password and refresh-token request and is also recorded in
        /// LoginHolder at login.
        /// </summary>
        public readonly BelvoTo.Synergy.IdentityClient.AuthenticationData AuthenticationData;

        /// <summary>
        /// Stays null until SetupHttpClient runs with the backend initialized, and each request
        /// path waits for it to become non-null. Each setup disposes the previous client and
        /// replaces it.
        /// </summary>
        private HttpClient _httpClient;
        private readonly Authentication _authentication;
        private readonly SynergyUserState _userUserState;
        
        /// <summary>
        /// Last successful token response, holding the access token, its expiry and the refresh
        /// token. It is null before login and after logout, and it is cleared at the start of each
        /// password login.
        /// </summary>
        private Authentication.LoginResponse _loginResponse;
        /// <summary>
        /// Lets concurrent GetAccessTokenAsync callers await one refresh request instead of each
        /// posting its own.
        /// </summary>
        private Task<SynergyUserState.LoginError> _activeRefreshTask;
        
        private const string GetTokenEndpoint = "/connect/token";
        private const string LogoutEndpoint = "/connect/revocation";
        private const string DeleteCurrentLoggedInUserEndpoint = "api/AccountDeletion/delete";
        private const string ForgotPasswordEndpoint = "/api/User/ForgotPassword";
        
        // retry settings
        private const int RetryCount = 3;
        /// <summary>
        /// With 3 attempts and a 2000 ms wait after each retryable failure, including the last, a
        /// request that keeps failing spends about 6 seconds waiting before its error is returned.
        /// </summary>
        private const int RetryTimeMs = 2000;

        /// <summary>
        /// Created for each password login and disposed by the using block when that login
        /// finishes.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;

        /// <summary>
        /// Makes Dispose idempotent, so the finalizer and an explicit Dispose call do not clear
        /// subscriptions twice.
        /// </summary>
        private bool _hasBeenDisposed;

        /// <summary>
        /// The HTTP client is not created here. It is built only when the state manager invokes
        /// SetupHttpClient through the subscription registered against userState.VersionResponse.
        /// </summary>
        public IdentityServerAuthenticationProvider(Authentication authentication,
                                                    SynergyUserState userState,
                                                    BelvoTo.Synergy.IdentityClient.AuthenticationData authenticationData)
        {
            _userUserState = userState;
            _authentication = authentication;
            AuthenticationData = authenticationData;
            
            //This is disposed and unsubscribed from the static version of the SynergyStateManager on the Dispose function
            SynergyStateManager.Subscribe(this, SetupHttpClient, userState.VersionResponse);
        }

        /// <summary>
        /// Subscriptions are cleared on both the explicit and the finalizer paths, so
        /// SetupHttpClient cannot build a new client afterwards. The HttpClient is disposed only
        /// when disposing is true, because managed objects should not be touched from a finalizer.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (_hasBeenDisposed)
            {
                return;
            }

            SynergyStateManager.ClearAllSubscriptions(this);

            if (disposing)
            {
                _httpClient?.Dispose();
            }

            _hasBeenDisposed = true;
        }

        ~IdentityServerAuthenticationProvider()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            // Cleanup has already run, so the finalizer is not needed.
            GC.SuppressFinalize(this);
        }

        private void SetupHttpClient()
        {
            // If the backend is not ready, no client is built, and any caller waiting on
            // _httpClient keeps waiting until a later call of this method succeeds.
            if (!BackendEnvironmentSetup.IsInitialized())
            {
                return;
            }

            Debug.Log("[HTTP] Setting up Identity Server HTTP client" + (SXRHTTP.IsUsingProxy ? " using proxy" : ""));

            // The old client is disposed before it is replaced, so a repeated setup does not leave
            // it open.
            _httpClient?.Dispose();
            _httpClient = SXRHTTP.NewHttpClient(ClientCertificateOption.Automatic, true);

            string identityServerEndpoint = BackendEnvironmentSetup.GetIdentityServerUrl();
            _httpClient.BaseAddress = new Uri(identityServerEndpoint);
        }

        public bool CanResetPassword()
        {
            return true;
        }

        public async Task<HttpStatusCode> SendForgotPassword(string email)
        {
            // Waits until SetupHttpClient has produced a client before posting.
            await TaskUtil.WaitForCondition(() => _httpClient != null);
            var dictionaryContent = new Dictionary<string, string>
            {
                {"Email", email}
            };
            var formUrlEncodedContent = new FormUrlEncodedContent(dictionaryContent);
            var response = await _httpClient.PostAsync(ForgotPasswordEndpoint, formUrlEncodedContent);

            // Only the status code is reported, and the response body is ignored.
            return response.StatusCode;
        }

        // Login with Code is not supported for Identity Server
        public Task<SynergyUserState.LoginError> TryLogin(SynergyUserState.EntraIdLoginInfo loginInfo)
        {
            throw new NotImplementedException("Logging in with code not enabled for Identity Server provider");
        }

        public async Task<SynergyUserState.LoginError> TryLogin(SynergyUserState.UsernamePasswordLoginInfo loginInfo)
        {
            // The login type and scope are recorded before any request is sent.
            LoginHolder.SetLoginType(SynergyUserState.UserLoginType.IdentityServer);
            LoginHolder.SetScope(AuthenticationData.Scope);

            using (_cancellationTokenSource = new CancellationTokenSource())
            {
                Debug.Log("Awaiting login async");
                return await LoginAsync(loginInfo, _cancellationTokenSource.Token);
            }
        }

        private async Task<SynergyUserState.LoginError> LoginAsync(SynergyUserState.UsernamePasswordLoginInfo usernamePasswordLoginInfo,
                                                                   CancellationToken cancellationToken)
        {
            // UserWillAutoLogin must be set before the token response is handled, because
            // PostGetTokenRequestAsync reads it to decide whether to save the refresh token.
            SynergyStateManager.CallbackAsOne(() =>
            {
                _userUserState.UserLoginState.Set(SynergyUserState.LoginState.LoggingIn);
                _userUserState.UserWillAutoLogin.Set(usernamePasswordLoginInfo.StayLoggedIn);
            });

            // Clearing the old response means a failed login leaves no earlier session for
            // GetAccessTokenAsync to reuse.
            _loginResponse = null;

            // Form body for the OAuth password grant, carrying the client credentials from the
            // backend setup.
            var bodyContent = new Dictionary<string, string>
            {
                { "Username", usernamePasswordLoginInfo.Username },
                { "Password", usernamePasswordLoginInfo.Password},
                { "grant_type", "password" },
                { "scope", AuthenticationData.Scope },
                { "client_id", BackendEnvironmentSetup.GetClientId() },
                { "client_secret",  BackendEnvironmentSetup.GetClientSecret() }
            };

            var error = await PostGetTokenRequestWithRetryAsync(bodyContent, cancellationToken);

            // Only failures are recorded on the Authentication object, with the enum name as the
            // message.
            if (error != SynergyUserState.LoginError.NoError)
            {
                _authentication.SetError(error, error.ToString());
            }

            return error;
        }

        public async Task<SynergyUserState.LoginError> TryLoginWithRefreshToken(CancellationToken cancellationToken)
        {
            // The error state is cleared and the login state set before the token check. With no
            // stored token, the state stays LoggingInWithRefreshToken while UnauthenticatedError
            // is returned.
            _authentication.ClearErrorState();

            var refreshToken = LoginHolder.GetRefreshToken();
            _userUserState.UserLoginState.Set(SynergyUserState.LoginState.LoggingInWithRefreshToken);

            if (string.IsNullOrEmpty(refreshToken))
            {
                return SynergyUserState.LoginError.UnauthenticatedError;
            }

            SynergyStateManager.CallbackAsOne(() =>
            {
                // set UserWillAutoLogin exactly to true because if user has logged in 
                // using refresh token, then we save new refresh token in the vault
                _userUserState.UserWillAutoLogin.Set(true);
            });

            // On success PostGetTokenRequestAsync stores the new refresh token again, because
            // UserWillAutoLogin is now true.
            return await RefreshAccessTokenAsync(refreshToken, cancellationToken);
        }

        public async Task<string> GetAccessTokenAsync(CancellationToken cancellationToken)
        {
            // Expiry is compared with local DateTime.Now, and a still-valid token is returned
            // without any network call.
            if (_loginResponse != null && _loginResponse.Expires > DateTime.Now)
                return _loginResponse.AccessToken;

            // In this case, we refresh
            _activeRefreshTask ??= RefreshAccessTokenAsync(_loginResponse?.RefreshToken, cancellationToken);

            // If _loginResponse was null, the refresh receives a null token and resolves to
            // UnauthenticatedError without a request.
            var error = await _activeRefreshTask;
            // Cleared after completion so the next expiry starts a fresh refresh instead of
            // reusing a finished task.
            _activeRefreshTask = null;

            // Only UnauthenticatedError marks the session as expired. RequestCancelled, TlsError,
            // GenericError and other errors just return null and leave the error state unchanged.
            switch (error)
            {
                case SynergyUserState.LoginError.NoError:
                    // doesn't matter what's returned inside because it's force updated
                    // just need to know if there's something
                    return _loginResponse?.AccessToken;

                case SynergyUserState.LoginError.UnauthenticatedError:
                    // let's just log out the user, need to log in again
                    _authentication.SetError(SynergyUserState.LoginError.UnauthenticatedError, "Session expired.");
                    return null;


                default:
                    return null;
            }
        }

        public bool IsReLoginRequired()
        {
            return false;
        }
        
        private async Task<SynergyUserState.LoginError> RefreshAccessTokenAsync(string refreshToken, CancellationToken cancellationToken)
        {
            // A missing token fails at once with UnauthenticatedError, and no request is sent.
            if (string.IsNullOrEmpty(refreshToken))
            {
                return SynergyUserState.LoginError.UnauthenticatedError;
            }

            // Form body for the refresh_token grant, using the same scope and client credentials
            // as the password login.
            var bodyContent = new Dictionary<string, string>
            {
                { "refresh_token", refreshToken },
                { "grant_type", "refresh_token" },
                { "scope", AuthenticationData.Scope },
                { "client_id", BackendEnvironmentSetup.GetClientId() },
                { "client_secret", BackendEnvironmentSetup.GetClientSecret() }
            };

            // Success overwrites _loginResponse and the LoginHolder refresh token, exactly as a
            // password login does.
            return await PostGetTokenRequestWithRetryAsync(bodyContent, cancellationToken);
        }

        public async Task Logout()
        {
            // Without a session there is no refresh token to revoke.
            if (_loginResponse == null)
            {
                return;
            }

            await TaskUtil.WaitForCondition(() => _httpClient != null);
            var bodyContent = new Dictionary<string, string>
            {
                {"client_id", BackendEnvironmentSetup.GetClientId()},
                {"client_secret", BackendEnvironmentSetup.GetClientSecret()},
                {"token_type_hint", "refresh_token"},
                {"token", _loginResponse.RefreshToken}
            };

            // The local session is dropped before the revocation is posted, and the response is
            // not inspected, so the user is logged out locally whatever the server answers.
            _loginResponse = null;

            var content = new FormUrlEncodedContent(bodyContent);
            await _httpClient.PostAsync(LogoutEndpoint, content);
        }

        public bool CanDeleteCurrentLoggedInUser()
        {
            return true;
        }

        public async Task DeleteCurrentLoggedInUser()
        {
            // Deletion needs an existing session, because its bearer token comes from
            // _loginResponse.
            if (_loginResponse == null)
            {
                throw new Exception("Error deleting user");
            }

            await TaskUtil.WaitForCondition(() => _httpClient != null);
            
            using var requestMessage = new HttpRequestMessage(HttpMethod.Post, DeleteCurrentLoggedInUserEndpoint);

            // This may trigger a token refresh if the stored access token has expired.
            var token = await GetAccessTokenAsync(new CancellationTokenSource().Token);
            requestMessage.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);

            var response = await _httpClient.SendAsync(requestMessage);

            // Only status 200 counts as success, so any other code, including other 2xx codes,
            // ends in an exception.
            if (response.StatusCode == HttpStatusCode.OK)
            {
                return;
            }
            
            Debug.Log("Error deleting user. Got status code: " + response.StatusCode);

            throw new Exception("Error deleting user");
        }

        /// <summary>
        /// This is just to avoid errors when the connection is not currently available.
        /// As it will retry the call a fix amount of times.
        /// </summary>
        /// <param name="bodyContent"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        private async Task<SynergyUserState.LoginError> PostGetTokenRequestWithRetryAsync(
            Dictionary<string, string> bodyContent,
            CancellationToken cancellationToken)
        {
            // Starts as GenericError, so this value is returned if every attempt fails with
            // GenericError.
            SynergyUserState.LoginError result = SynergyUserState.LoginError.GenericError;

            for (int i = 0; i < RetryCount; i++)
            {
                // If the request was cancelled just return
                if (cancellationToken.IsCancellationRequested)
                {
                    // Cancellation ends the loop, and the return below turns the outcome into
                    // RequestCancelled.
                    break;
                }

                result = await PostGetTokenRequestAsync(bodyContent, cancellationToken);
                
                // Only UnknownError and GenericError are retried. NoError, TlsError, wrong
                // credentials and the other outcomes return at once. For example, a network
                // exception gives UnknownError, then a 2000 ms wait, then another attempt.
                if (result != SynergyUserState.LoginError.UnknownError &&
                    result != SynergyUserState.LoginError.GenericError)
                {
                    return result;
                }

                try
                {
                    // A cancelled delay is swallowed, and the loop's cancellation check ends the
                    // retries.
                    await Task.Delay(RetryTimeMs, cancellationToken);
                }
                catch (TaskCanceledException)
                {
                    // there's no need to check for the cancellation token because the cancellation token is checked in the for loop
                }
            }
            
            // If the request was cancelled we set the cancel error
            return cancellationToken.IsCancellationRequested ? SynergyUserState.LoginError.RequestCancelled : result;
        }

        private async Task<SynergyUserState.LoginError> PostGetTokenRequestAsync(
            Dictionary<string, string> bodyContent,
            CancellationToken cancellationToken)
        {
            // Every token request waits for the HTTP client first, so a login can start before
            // SetupHttpClient has run.
            await TaskUtil.WaitForCondition(() => _httpClient != null);
            var formUrlEncodedContent = new FormUrlEncodedContent(bodyContent);
            
            HttpResponseMessage response;
            try
            {
                response = await _httpClient.PostAsync(GetTokenEndpoint, formUrlEncodedContent, cancellationToken);
            }
            catch (OperationCanceledException e) when (cancellationToken.IsCancellationRequested)
            {
                Debug.LogError("Cancelled");
                return SynergyUserState.LoginError.RequestCancelled;
            }
            catch (Exception e)
            {
                Debug.Log("Exception caught");
                Debug.LogException(e);
                // A certificate trust failure is recognized when the inner exception message
                // contains TRUSTFAILURE in any case, and it is returned as TlsError so it is not
                // retried.
                if (e.InnerException != null && e.InnerException.Message.ToUpperInvariant().Contains("TRUSTFAILURE"))
                {
                    Debug.Log("TlsException caught");
                    
                    return SynergyUserState.LoginError.TlsError;
                }

                return SynergyUserState.LoginError.UnknownError;
            }
                
            // The body is read before the status check because both the success branch and the
            // BadRequest branch parse it.
            var contentString = await USBackendTools.UnpackResponseString(response);

            if (response.IsSuccessStatusCode)
            {
                try
                {
                    // TypeNameHandling.None prevents the JSON from choosing which .NET type gets
                    // created.
                    var loginResponse = JsonConvert.DeserializeObject<Authentication.LoginResponse>(contentString,
                        new JsonSerializerSettings
                        {
                            TypeNameHandling = TypeNameHandling.None
                        });
                    // The refresh token is kept only when auto-login is on, and an empty string is
                    // stored otherwise. A later TryLoginWithRefreshToken then returns
                    // UnauthenticatedError without a request.
                    LoginHolder.SetRefreshToken(_userUserState.UserWillAutoLogin.Value ? loginResponse.RefreshToken : "");
                    LoginHolder.SetRefreshTokenExpirationDate(null);
                    
                    // The new response is stored only after LoginHolder is updated. From then on
                    // GetAccessTokenAsync serves its access token.
                    _loginResponse = loginResponse;
                            
                    return SynergyUserState.LoginError.NoError;
                }
                catch (JsonException e)
                {
                    Debug.LogError(string.Format("Failed to parse login JSON response: {0}", e));
                    return SynergyUserState.LoginError.GenericError;
                }
            }

            // Only BadRequest bodies are parsed. Other failing codes, such as 401 or 500, fall
            // through to GenericError, which the retry wrapper retries.
            switch (response.StatusCode)
            {
                case HttpStatusCode.BadRequest:
                {                    
                    Authentication.BadRequestResponse deserializedErrorResponse;
                    try
                    {
                        deserializedErrorResponse = JsonConvert.DeserializeObject<Authentication.BadRequestResponse>(
                            contentString,
                            new JsonSerializerSettings
                            {
                                TypeNameHandling = TypeNameHandling.None
                            });
                    }
                    catch (JsonException e)
                    {
                        Debug.LogError(string.Format("Failed to parse login error response: {0}", e));
                        return SynergyUserState.LoginError.GenericError;
                    }

                    // A body such as "null" deserializes to null without throwing, so it is
                    // checked here separately.
                    if (deserializedErrorResponse == null)
                    {
                        Debug.LogError("Login failed with an empty error response");
                        return SynergyUserState.LoginError.GenericError;
                    }

                    // ErrorDescription is matched before Error. A too_many_attempts or
                    // invalid_username_or_password description therefore decides the result even
                    // when Error is invalid_grant.
                    Debug.LogError("Login failed: " + deserializedErrorResponse.Error + " - " +
                                   deserializedErrorResponse.ErrorDescription);

                    // This is so we differentiate between when the email doesn't exist and when the password is wrong for the account
                    if (deserializedErrorResponse.ErrorDescription == "too_many_attempts")
                        return SynergyUserState.LoginError.TooManyAttemptsError;
                    if (deserializedErrorResponse.ErrorDescription == "invalid_username_or_password")
                        return SynergyUserState.LoginError.WrongPasswordOrEmailError;

                    // The OAuth error code selects the outcome only when the description matched
                    // neither known value.
                    switch (deserializedErrorResponse.Error)
                    {
                        case "invalid_grant":
                            // invalid refresh token, need to log in again
                            return SynergyUserState.LoginError.UnauthenticatedError;
                        case "invalid_client":
                            // the issue will more than likely be user related error with the client secret configured
                            return SynergyUserState.LoginError.InvalidClient;
                        // Unrecognized codes become GenericError, so the same request is sent
                        // again up to the retry limit.
                        default:
                            Debug.LogError($"Unknown login error: {deserializedErrorResponse.Error} {deserializedErrorResponse.ErrorDescription}");
                            return SynergyUserState.LoginError.GenericError;
                    }
                }
            }
            // Reached for every non-success status other than BadRequest. The status code is
            // logged as an exception before GenericError is returned.
            Debug.LogException(new Exception("Unknown Authentication error: " + response.StatusCode));
            return SynergyUserState.LoginError.GenericError;
        }
    }
}
