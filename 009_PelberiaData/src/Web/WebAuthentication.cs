/*
 * Signs users in and out against an OpenID Connect identity server, producing AuthenticationResult
 * objects that carry a LoginTokenSet and the user's email. There are three ways in: an interactive
 * browser login, a refresh-token login that also loads user info and checks token scopes, and a
 * token exchange that posts the current access token to the server's token endpoint. The two
 * non-interactive paths wrap their network calls in Polly retry policies and turn most failures
 * into unsuccessful results. The refresh-token expiry is not read from the server. Each path sets
 * it to 30 days after the authentication time, or to null when the browser login reports no such
 * time.
 */
using Duende.IdentityModel.OidcClient;
using Duende.IdentityModel.OidcClient.Browser;
using Newtonsoft.Json.Linq;
using Polly;
using Serilog;
using LanvaLix;
using LanvaLix.Security;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Pelberia.Data.Web
{
    public class WebAuthentication : IAuthentication
    {
        private readonly IClientFactory _webClientFactory;
        private readonly IClientHttpClientFactory _httpClientFactory;
        private readonly IOidcClientFactory _oidcClientFactory;
        private Serilog.ILogger _logger;

        /// <summary>
        /// The logger is created on first use with the runtime type as its context, so a subclass
        /// logs under its own type.
        /// </summary>
        protected Serilog.ILogger Logger
        {
            get { return _logger ?? (_logger = Log.ForContext(GetType())); }
        }

        public WebAuthentication(IClientFactory webClientFactory, IClientHttpClientFactory httpClientFactory, IOidcClientFactory oidcClientFactory)
        {
            if (webClientFactory == null)
                throw new ArgumentNullException(nameof(webClientFactory));

            if (httpClientFactory == null)
                throw new ArgumentNullException(nameof(httpClientFactory));

            _webClientFactory = webClientFactory;
            _httpClientFactory = httpClientFactory;
            _oidcClientFactory = oidcClientFactory;
        }

        public async Task<IAuthenticationResult> Login(IBrowser browser, IIdentityServerConfiguration serverConfiguration, SynergySite? site)
        {
            var client = _oidcClientFactory.CreateClient(serverConfiguration, browser);

            // prompt=login is the standard OpenID Connect request that makes the server ask for
            // credentials again even when a session already exists.
            var parameters = new Duende.IdentityModel.Client.Parameters
            {
                { "prompt", "login", Duende.IdentityModel.Client.ParameterReplaceBehavior.None }
            };
            var result = await client.LoginAsync(new LoginRequest
            {
                FrontChannelExtraParameters = parameters
            });

            if (result.IsError)
            {
                return new Authentication.AuthenticationResult(result.Error);
            }

            {
                // RefreshTokenExpiresAt is null when the server reports no authentication time.
                // Otherwise an authentication at noon gives an expiry at noon 30 days later.
                // Single throws unless the user has exactly one email claim.
                return new Authentication.AuthenticationResult(true)
                {
                    Error = null,
                    Tokens = new Authentication.LoginTokenSet
                    {
                        AccessToken = result.AccessToken,
                        RefreshToken = result.RefreshToken,
                        IdToken = result.IdentityToken,
                        AuthenticationTime = result.AuthenticationTime,
                        AccessTokenExpiresAt = result.AccessTokenExpiration,
                        RefreshTokenExpiresAt = result.AuthenticationTime == null
                            ? null
                            : result.AuthenticationTime.GetValueOrDefault() + TimeSpan.FromDays(30.0)
                    },
                    IsOffline = false,
                    Email = result.User.Claims.Single(c => c.Type == "email").Value
                };
            }
        }

        public async Task<IAuthenticationResult> Login(IUserCredentials credentials, IIdentityServerConfiguration serverConfiguration, CancellationToken cancellationToken)
        {
            var client = _oidcClientFactory.CreateClient(serverConfiguration, null);

            // Retries when an HttpRequestException or WebException appears anywhere in the
            // exception chain, or when the refresh returns an error result. It waits one second
            // and then three seconds, so the refresh runs at most three times.
            var refreshPolicy = Polly.Policy.HandleInner<HttpRequestException>()
                .OrInner<WebException>()
                .OrResult<Duende.IdentityModel.OidcClient.Results.RefreshTokenResult>(result => result != null && result.IsError)
                .WaitAndRetryAsync(new[]
                {
                    TimeSpan.FromSeconds(1),
                    TimeSpan.FromSeconds(3)
                });

            // ExecuteAndCaptureAsync records the final exception or handled result instead of
            // throwing, and the checks below inspect that record.
            var result = await refreshPolicy
                .ExecuteAndCaptureAsync(async () =>
                {
                    var refreshResult = await client.RefreshTokenAsync(credentials.Tokens.RefreshToken, null, null, cancellationToken);
                    return refreshResult;
                })
                .ConfigureAwait(false);

            // The token is checked after the retries so that a cancelled call throws
            // OperationCanceledException instead of returning an error result.
            cancellationToken.ThrowIfCancellationRequested();

            // A final exception is logged and rethrown. Otherwise the last error result's message,
            // or a fixed text, becomes the failed result.
            if (result.Outcome != OutcomeType.Successful)
            {
                Logger.Warning(result.FinalException, "Could not refresh tokens: {@result}", result);
#pragma warning disable S2139 // Exceptions should be either logged or rethrown but not both
                if (result.FinalException != null)
                    throw result.FinalException;
#pragma warning restore S2139 // Exceptions should be either logged or rethrown but not both

                return new Authentication.AuthenticationResult(result.FinalHandledResult?.Error ?? "Could not refresh tokens due to unknown error.");
            }

            var refreshResult = result.Result;
            if (refreshResult.IsError)
            {
                Logger.Warning("Could not refresh tokens: {@result}", refreshResult);
                return new Authentication.AuthenticationResult(refreshResult.Error);
            }

            // The refreshed access token is used to load user info, which supplies the email
            // claim. Single throws unless exactly one email claim is present.
            var userInfoResult = await client.GetUserInfoAsync(refreshResult.AccessToken);
            if (userInfoResult.IsError)
            {
                Logger.Warning("Could not get user info after token refresh: {@result}", userInfoResult);
                return new Authentication.AuthenticationResult(userInfoResult.Error);
            }

            var scopeValidator = new AccessTokenScopeValidator();
            // Rejects the new access token when AccessTokenScopeValidator finds its scopes are not
            // allowed by the configured Scopes string.
            if (!scopeValidator.AreTokenScopesAllowed(refreshResult.AccessToken, serverConfiguration.Scopes))
            {
                Logger.Warning("Scopes returned from server differ from allowed scopes: {@allowedScopes}", serverConfiguration.Scopes);
                return new Authentication.AuthenticationResult("Token scopes different from allow list.");
            }

            // The authentication time is this machine's UTC clock at the moment of refresh, and
            // the refresh token is taken to be valid for 30 days from it.
            var authentificationTime = DateTime.UtcNow;
            return new Authentication.AuthenticationResult(true)
            {
                Error = null,
                Tokens = new Authentication.LoginTokenSet
                {
                    AccessToken = refreshResult.AccessToken,
                    RefreshToken = refreshResult.RefreshToken,
                    IdToken = refreshResult.IdentityToken,
                    AuthenticationTime = authentificationTime,
                    AccessTokenExpiresAt = refreshResult.AccessTokenExpiration,
                    RefreshTokenExpiresAt = authentificationTime + TimeSpan.FromDays(30.0)
                },
                IsOffline = false,
                Email = userInfoResult.Claims.Single(c => c.Type == "email").Value
            };
        }

        public Task Logout(IUserContext user, IBrowser browser, IIdentityServerConfiguration configuration)
        {
            var client = _oidcClientFactory.CreateClient(configuration, browser);

            // The current user's ID token is sent as the hint for the session being ended. The
            // returned task is the OIDC client's logout task.
            return client.LogoutAsync(new LogoutRequest
            {
                IdTokenHint = user.Current.Tokens.IdToken
            });
        }

        public async Task<AccessToken> VerifyCode(VerifyCode verifyCode)
        {
            // Code verification does not need a signed-in user, so it goes through the
            // unauthenticated client.
            return await _webClientFactory.GetUnauthenticatedClient().VerifyCode(verifyCode);
        }

        /// <summary>
        /// Logs in using the 'exchange' grant type.
        /// </summary>
        /// <param name="credentials">Credentials to login.</param>
        /// <param name="serverConfiguration">Identity server configuration to use.</param>
        /// <returns>The task performing the login.</returns>
        /// <exception cref="ArgumentNullException">If serverConfiguration is null</exception>
        /// <exception cref="ArgumentNullException">If credentials is null</exception>
        /// <exception cref="ArgumentNullException">If credentials.UserName is null or empty</exception>
        /// <exception cref="ArgumentNullException">If credentials.AccessToken is null or empty</exception>
        public async Task<IAuthenticationResult> LoginWithExchangeToken(IUserCredentials credentials, IIdentityServerConfiguration serverConfiguration)
        {
            if (serverConfiguration == null)
            {
                throw new ArgumentNullException(nameof(serverConfiguration));
            }

            if (credentials == null)
            {
                throw new ArgumentNullException(nameof(credentials));
            }

            if (string.IsNullOrEmpty(credentials.UserName))
            {
                throw new ArgumentNullException("credentials.UserName");
            }

            if (string.IsNullOrEmpty(credentials.Tokens.AccessToken))
            {
                throw new ArgumentNullException("credentials.Token.AccessToken");
            }

            var httpClient = _httpClientFactory.Get();
            // A trailing slash is added so that appending 'connect/token' forms a path below the
            // authority. For example, an authority ending in 'identity' becomes
            // 'identity/connect/token'.
            var authorityUrl = serverConfiguration.AuthorityUrl;
            if (!authorityUrl.EndsWith("/"))
            {
                authorityUrl += "/";
            }

            // Form fields for the 'exchange' grant: the caller's current access token is sent as
            // 'token', together with the configured client id and scopes.
            var arguments = new Dictionary<string, string>
            {
                {"grant_type", "exchange"},
                {"scope", serverConfiguration.Scopes},
                {"client_id", serverConfiguration.ClientId},
                {"token", credentials.Tokens.AccessToken},
            };

            try
            {
                // Retries only on network exceptions, after one, two and five seconds, so at most
                // four posts are made. An HTTP error status is a normal result and is not retried.
                var tokenExchangePolicy = Polly.Policy
                    .HandleInner<HttpRequestException>()
                    .OrInner<WebException>()
                    .WaitAndRetryAsync(new[]
                    {
                        TimeSpan.FromSeconds(1),
                        TimeSpan.FromSeconds(2),
                        TimeSpan.FromSeconds(5)
                    });

                var postResult = await tokenExchangePolicy
                    .ExecuteAndCaptureAsync(async () =>
                    {
                        // The form content is built inside the lambda, so each attempt posts a new
                        // body.
                        var httpResponse = await httpClient.PostAsync(authorityUrl + "connect/token", new FormUrlEncodedContent(arguments));
                        return httpResponse;
                    })
                    .ConfigureAwait(false);

                // If the post still fails after the last retry, the result is unsuccessful and
                // carries no error message.
                if (postResult.Outcome != OutcomeType.Successful)
                {
                    Logger.Warning(postResult.FinalException, "Could not exchange tokens: {@result}", postResult);
                    return new Authentication.AuthenticationResult(false);
                }

                // The using declaration disposes the response when the try block ends, on each
                // return path below.
                using var result = postResult.Result;

                if (result.StatusCode != HttpStatusCode.OK)
                {
                    return new Authentication.AuthenticationResult(false);
                }

                var responseContent = await result.Content.ReadAsStringAsync();
                if (string.IsNullOrEmpty(responseContent))
                {
                    return new Authentication.AuthenticationResult(false);
                }

                // A missing field makes its indexer return null, so ToString throws, and a
                // non-numeric expires_in makes int.Parse throw; both reach the catch below. An
                // expires_in of 3600 makes the access token expire one hour after
                // authenticationTime.
                var responseObj = JObject.Parse(responseContent);
                var authenticationTime = DateTime.UtcNow;
                var authenticationResult = new Authentication.AuthenticationResult(true)
                {
                    Email = credentials.UserName,
                    Tokens = new Authentication.LoginTokenSet()
                    {
                        AccessToken = responseObj["access_token"].ToString(),
                        IdToken = responseObj["access_token"].ToString(),
                        RefreshToken = responseObj["refresh_token"].ToString(),
                        AuthenticationTime = authenticationTime,
                        AccessTokenExpiresAt = authenticationTime.AddSeconds(int.Parse(responseObj["expires_in"].ToString())),
                        RefreshTokenExpiresAt = authenticationTime.AddDays(30)
                    }
                };


                // A blank access_token string in the response still counts as a failure.
                if (string.IsNullOrWhiteSpace(authenticationResult.Tokens.AccessToken))
                {
                    return new Authentication.AuthenticationResult(false);
                }
                
                return authenticationResult;
            }
            catch (Exception ex)
            {
                // Any exception in the exchange, including parsing errors, is logged with its full
                // text and returned as a failed result carrying its message.
                Logger.Error($"Failed to exchange token: {ex}");
                return new Authentication.AuthenticationResult(ex.Message);
            }
        }
    }
}
