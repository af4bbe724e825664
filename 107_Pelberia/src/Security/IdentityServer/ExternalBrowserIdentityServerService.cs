/*
 * Runs the OIDC authorization code flow in the user's external browser and catches the server's
 * redirects on loopback TCP listeners started in the constructor. For login, it prepares a start
 * URL and a PKCE state and opens the browser. It then accepts local connections until one carries
 * an error or a known state, trades the code for tokens at the token endpoint and answers the
 * browser with an HTML page. For logout, it opens the end-session URL and, unless forced, waits
 * for the redirect on the logout listener. ReadString and WriteStringAsync provide the minimal
 * HTTP reading and writing this needs, and Dispose stops both listeners.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using IdentityModel.Client;
using IdentityModel.OidcClient;
using Serilog;
using Pelberia.Common.Security;

namespace Pelberia.Security.IdentityServer
{
    public class ExternalBrowserIdentityServerService : IdentityServerServiceBase
    {
        private readonly IIdentityServerNotifications _notificationService;
        private TcpListener _loginListener;
        private TcpListener _logoutListener;
        /// <summary>
        /// This holds the most recent SocketException from port probing and becomes the inner
        /// exception when no port could be bound.
        /// </summary>
        private Exception _internalException;
        /// <summary>
        /// Maps each state value sent to the server to its AuthorizeState, so a redirect can be
        /// matched to the PKCE code verifier it belongs to.
        /// </summary>
        private readonly Dictionary<string, AuthorizeState> _validStates = new Dictionary<string, AuthorizeState>();
        private string _loginRedirectUri;
        private string _logoutRedirectUri;

        public ExternalBrowserIdentityServerService(IIdentityServerConfiguration configuration, IIdentityServerNotifications notificationService, ITokenProvider tokenProvider, ISystemService systemService) : base(configuration, tokenProvider, systemService)
        {
            _notificationService = notificationService ?? throw new ArgumentNullException("notificationService");

            StartLoginTcpListener(_configuration.RedirectUri);
            try
            {
                StartLogoutTcpListener(_configuration.RedirectUri);
            }
            catch
            {
                // If no logout port binds, the login listener that already started is stopped so
                // its port is released before the exception leaves the constructor.
                _loginListener.Stop();
                throw;
            }
        }

        protected override OidcClient CreateOidcClient()
        {
            // The redirect URIs come from the ports the listeners actually bound, so the server
            // redirects to sockets that are open.
            var options = new OidcClientOptions
            {
                Authority = _configuration.AuthorityUrl,
                ClientId = _configuration.ClientId,
                RedirectUri = _loginRedirectUri,
                Scope = _configuration.Scopes,
                LoadProfile = false,
                ClientSecret = _configuration.ClientSecret,
                TokenClientCredentialStyle = ClientCredentialStyle.PostBody,
                PostLogoutRedirectUri = _logoutRedirectUri,
            };

            return new OidcClient(options);
        }

        protected override async Task LogoutRemotely(bool forceLogout)
        {
            string endUrl;

            if (_identityToken != null)
            {
                endUrl = await OidcClient.PrepareLogoutAsync(new LogoutRequest {IdTokenHint = _identityToken});
                // The identity token is cleared once its hint has been placed in the logout URL.
                _identityToken = null;
            }
            else
            {
                endUrl = await OidcClient.PrepareLogoutAsync(new LogoutRequest());
            }

            Helpers.OpenInBrowser(endUrl);
            this.LogVerbose("Authentication", "Browser opened to logout.");

            // A forced logout does not wait for the redirect. It pauses one second after opening
            // the browser and returns.
            if (forceLogout)
            {
                await Task.Delay(1000);
                return;
            }

            while (true)
            {
                TcpClient client = null;

                try
                {
                    this.LogVerbose("Authentication", "Accepting logout TCP client ...");
                    client = await _logoutListener.AcceptTcpClientAsync();
                    this.LogVerbose("Authentication", "Logout TCP client accepted. Reading response ...");

                    var response = await ReadString(client);

                    this.LogVerbose("Authentication", string.Format("Logout response: {0} characters.", response.Length));

                    // Only a plain GET on the root path ends the wait. Any other request is closed
                    // by the finally block and the next connection is accepted. Each client is
                    // closed after its page is sent.
                    if (response.StartsWith("GET / HTTP/1.1"))
                    {
                        await SendResponseAsync(client, _notificationService.LogoutMessage, false);
                        break;
                    }
                }
                finally
                {
                    client?.Close();
                }
            }
        }

        private void StartLoginTcpListener(string redirectUri)
        {
            for (var i = 0; i < _configuration.LoginListenerPorts.Length; i++)
            {
                var port = _configuration.LoginListenerPorts[i];

                // The URI is written before each bind attempt, so after the loop it names the port
                // that bound. For example, with ports 5000 and 5001 and 5000 busy, it ends as the
                // base URI plus :5001.
                _loginRedirectUri = string.Format("{0}:{1}", redirectUri, port);

                try
                {
                    _loginListener = new TcpListener(IPAddress.Loopback, port);
                    _loginListener.Start();

                    this.LogVerbose("Authentication", "Login TCP Listener started successfully.");
                }
                catch (SocketException e)
                {
                    this.LogVerbose("Authentication", e, "Failed to start login TCP listener on {@Port}.", new object[] { port });
                    _loginListener = null;
                    _internalException = e;
                    continue;
                }

                break;
            }

            if (_loginListener == null)
            {
                // This is reached only when every configured port failed; an empty port list also
                // ends here.
                throw new WebException("Failed to start Identity Server Redirect Uri Login listener.", _internalException);
            }
        }

        private void StartLogoutTcpListener(string redirectUri)
        {
            for (var i = 0; i < _configuration.LogoutListenerPorts.Length; i++)
            {
                var port = _configuration.LogoutListenerPorts[i];

                // This follows the same rule as the login probe: the URI written last names the
                // bound logout port.
                _logoutRedirectUri = string.Format("{0}:{1}", redirectUri, port);

                try
                {
                    _logoutListener = new TcpListener(IPAddress.Loopback, port);
                    _logoutListener.Start();

                    this.LogVerbose("Authentication", "Logout TCP Listener started successfully.");
                }
                catch (SocketException e)
                {
                    this.LogVerbose("Authentication", e, "Failed to start logout TCP listener on {@Port}.", new object[] { port });
                    _logoutListener = null;
                    _internalException = e;
                    continue;
                }

                break;
            }

            if (_logoutListener == null)
            {
                throw new WebException("Failed to start Identity Server Redirect Uri Logout listener.", _internalException);
            }
        }

        private Task<string> ReadString(TcpClient client)
        {
            return ReadString(client, ReadStringTimeout);
        }

        private async Task<string> ReadString(TcpClient client, TimeSpan timeout)
        {
            var stream = client.GetStream();

            // The first phase waits for the first bytes, reducing the shared timeout by one retry
            // interval per poll. On exhaustion it logs and falls through without throwing. The
            // budget left over carries into the second phase.
            while (!stream.DataAvailable)
            {
                await Task.Delay(ReadStringRetryInterval);

                timeout = timeout - ReadStringRetryInterval;

                if (timeout < TimeSpan.Zero)
                {
                    this.LogWarning("Authentication", "Read string timed out: no data.");
                    break;
                }
            }

            var readBuffer = new byte[1024];

            using (var inStream = new MemoryStream())
            {
                // Keeps polling until the request headers are complete or the timeout passes, so a
                // request that arrives in several TCP segments is read whole.
                while (true)
                {
                    while (stream.DataAvailable)
                    {
                        // Data is copied in blocks of up to 1024 bytes while the socket reports
                        // data available.
                        var numberOfBytesRead = stream.Read(readBuffer, 0, readBuffer.Length);

                        if (numberOfBytesRead <= 0)
                            break;

                        inStream.Write(readBuffer, 0, numberOfBytesRead);
                    }

                    var text = Encoding.UTF8.GetString(inStream.ToArray());

                    // If the first phase already used up the timeout, this returns after the first
                    // pass with whatever arrived, possibly an empty string.
                    if (text.Contains("\r\n\r\n") || timeout < TimeSpan.Zero)
                        return text;

                    await Task.Delay(ReadStringRetryInterval);

                    timeout = timeout - ReadStringRetryInterval;
                }
            }
        }

        private static Task WriteStringAsync(TcpClient client, string str)
        {
            return Task.Run(
                () =>
                {
                    // No BOM is written, so the bytes sent match the Content-Length computed from
                    // the UTF-8 encoding of the body. Disposing the writer flushes it and also
                    // disposes the client's network stream.
                    using (var outStream = new StreamWriter(client.GetStream(), new UTF8Encoding(false)))
                    {
                        outStream.Write("HTTP/1.0 200 OK");
                        outStream.Write(Environment.NewLine);
                        outStream.Write("Content-Type: text/html; charset=UTF-8");
                        outStream.Write(Environment.NewLine);
                        // The length is counted in UTF-8 bytes rather than characters; for
                        // example, a body of five characters where one is é gives 6.
                        outStream.Write("Content-Length: " + Encoding.UTF8.GetBytes(str).Length);
                        outStream.Write(Environment.NewLine);
                        outStream.Write(Environment.NewLine);
                        outStream.Write(str);
                    }
                });
        }

        protected override async Task<bool> DoLogin(bool rememberMe, CancellationToken cancellationToken)
        {           
            var authorizeState = await OidcClient.PrepareLoginAsync();
            // The state parameter taken from the start URL becomes the key used to recognise this
            // login's redirect.
            _validStates.Add(GetStateFromRequest(authorizeState), authorizeState);

            Helpers.OpenInBrowser(authorizeState.StartUrl);
            this.LogVerbose("Authentication", "Browser opened to login.");

            NameValueCollection responseParams;
            TcpClient client;

            while (true)
            {
                this.LogVerbose("Authentication", "Accepting login TCP client ...");
                client = await _loginListener.AcceptTcpClientAsync(cancellationToken);
                this.LogVerbose("Authentication", "Login TCP client accepted. Reading response ...");

                var response = await ReadString(client);

                this.LogVerbose("Authentication", string.Format("Login response: {0} characters.", response.Length));

                responseParams = GetResponseAsParams(response);

                try
                {
                    // A request without code or error parameters is closed, and the loop keeps
                    // listening.
                    if (responseParams == null)
                    {
                        client.Close();
                        continue;
                    }

                    // An error parameter shows the access-denied page and ends the login with
                    // false, keeping the pending states.
                    if (responseParams["error"] != null)
                    {
                        await SendResponseAsync(client, _notificationService.AccessDenied, true);
                        Error = AuthenticationError.AccessDenied;
                        return false;
                    }

                    // A missing state value reaches TryGetValue as null and throws. The catch
                    // below then reports it as a response error.
                    if (!_validStates.TryGetValue(responseParams["state"], out authorizeState))
                    {
                        client.Close();
                        continue;
                    }

                    // Once a state matches, all pending states are dropped and this client stays
                    // open to receive the final page.
                    _validStates.Clear();
                    break;
                }
                catch (Exception e)
                {
                    this.LogWarning("Authentication", e, "Failed to parse login response.");
                    await SendResponseAsync(client, e.Message, true);
                    Error = AuthenticationError.Response;
                    // The exception message is shown to the browser as an error page before the
                    // exception is rethrown to the caller.
                    throw;
                }
            }

            using (var httpClient = new HttpClient())
            {
                this.LogVerbose("Authentication", "Requesting authorization code token ...");

                // The code is exchanged at the authority's token endpoint. The request sends the
                // same redirect URI as the authorize step and the code verifier of the state that
                // matched.
                var result = await httpClient.RequestAuthorizationCodeTokenAsync(new AuthorizationCodeTokenRequest
                {
                    Address = _configuration.AuthorityUrl + "/connect/token",
                    ClientId = _configuration.ClientId,
                    Code = responseParams["code"],
                    RedirectUri = _loginRedirectUri,
                    CodeVerifier = authorizeState.CodeVerifier,
                    ClientSecret = _configuration.ClientSecret
                });

                // An empty access token counts as a failure even when the response itself reports
                // no error.
                if (result.IsError || string.IsNullOrWhiteSpace(result.AccessToken))
                {
                    this.LogWarning("Authentication", "Authorization code token request failed.");
                    await SendResponseAsync(client, _notificationService.FailedToGetAccessToken, true);
                    Error = AuthenticationError.AccessToken;                    
                    return false;
                }

                this.LogVerbose("Authentication", "Authorization code token received, returning to app ...");

                await SendResponseAsync(client, _notificationService.ReturnToApp, false);

                this.LogVerbose("Authentication", "Returned to app after authentication code token was received.");

                Error = AuthenticationError.None;
                _refreshToken = result.RefreshToken;
                _identityToken = result.IdentityToken;
                // The refresh token is persisted through the token provider only when rememberMe
                // is set; otherwise the provider's copy is set to null.
                _tokenProvider.RefreshToken = rememberMe ? _refreshToken : null;
                // The expiry is derived from the lifetime the token endpoint reported in
                // ExpiresIn.
                _accessTokenExpiration = CalculateAccessTokenExpiration(result.ExpiresIn);
                _accessToken = result.AccessToken;

                return true;
            }
        }

        private static string GetStateFromRequest(AuthorizeState authorizeState)
        {
            // The whole start URL is parsed as a query string and the value of its state key is
            // returned.
            var collection = HttpUtility.ParseQueryString(authorizeState.StartUrl);
            return collection["state"];
        }

        private static NameValueCollection GetResponseAsParams(string response)
        {
            // Find index of beginning of parameters (could start with "code=" or "error=").
            var start = response.IndexOf("error", StringComparison.InvariantCultureIgnoreCase);
            if (start == -1)
                start = response.IndexOf("code", StringComparison.InvariantCultureIgnoreCase);
            var end = response.IndexOf("HTTP", StringComparison.InvariantCulture);
            // Null is returned when neither parameter name appears, when there is no HTTP marker,
            // or when the name appears only after that marker.
            if (start == -1 || end == -1 || start >= end)
                return null;

            // Trim to only parameters and parse.
            response = response.Substring(start, end - start - 1);
            return string.IsNullOrEmpty(response) ? null : HttpUtility.ParseQueryString(response);
        }

        private Task SendResponseAsync(TcpClient client, string message, bool isError)
        {
            var outStr = _notificationService.BuildHtml(isError, message);

            return WriteStringAsync(client, outStr);
        }

        protected override void Dispose(bool disposing)
        {
            // The listeners are stopped after the base cleanup. The null checks cover listeners
            // that never started.
            base.Dispose(disposing);
            _loginListener?.Stop();
            _logoutListener?.Stop();
        }
    }
}
