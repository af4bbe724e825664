using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading.Tasks;
using Pelberia.Common.UserManagement;
using Synergy.StateManager;
using Synergy.SynergyAppState;
using UnityEngine;
using BelvoTo.InternalBackend;
using BelvoTo.InternalBackend.Analytics;
using BelvoTo.UnityUtil;
using WebSocketSharp;

namespace Pelberia.Common.UserManagement
{
    /// <summary>
    /// Runs the version check that must succeed before sign-in, then checks in the background that
    /// the hosts listed in the response can be reached.
    /// </summary>
    public class VersionChecker
    {
        #region Private fields

        private readonly SynergyUserState _synergyUserState;

        #endregion

        #region Constants

        /// <summary>
        /// Counts total attempts, not extra retries: 3 means one try and two retries per endpoint.
        /// </summary>
        private const int HostCheckMaxRetries = 3;
        private const int HostCheckDelayBetweenRetriesMs = 1000;
        /// <summary>
        /// Per-attempt limit for each WSS or TCP connect. With a system proxy, one attempt can take
        /// 4 s direct WSS + 4 s proxied WSS + 4 s TCP, so an endpoint that never answers costs up
        /// to 3 × 12 s + 2 × 1 s = 38 s.
        /// </summary>
        private const int HostCheckPingTimeoutMs = 4000;

        #endregion

        public VersionChecker(SynergyUserState synergyUserState)
        {
            _synergyUserState = synergyUserState;
        }

        /// <summary>
        ///     This will first attempt to connect without a proxy and then try with a
        ///     proxy if it failed without a proxy.
        /// </summary>
        /// <param name="onSuccess">Callback for successful version check</param>
        /// <param name="onNetworkError">Callback for a failed version check; returns whether to retry</param>
        public async Task VersionCheck(Action<VersionResponse> onSuccess, Func<SynergyHttpError, bool> onNetworkError)
        {
            // Fetched once and reused for every attempt, so each successful call writes into the
            // same endpoint state.
            var endpointState = await SynergyStateManager.GetSingletonAsync<BackendEnvironmentSetup.EndpointsState>(this);
            // Each round tries direct and then proxied. The loop ends on the first success or when
            // the caller declines a retry, with 1 s between rounds.
            while (true)
            {
                Debug.Log("[HTTP] Attempting to connect without proxy");
                var (versionResponse, error) = await CallCheckVersionApi(false, endpointState);
                if (error == null)
                {
                    Debug.Log("[HTTP] Connected without proxy");
                    OnSuccess(versionResponse, false, onSuccess);
                    return;
                }

                Debug.Log("[HTTP] Attempting to connect with proxy");
                (versionResponse, error) = await CallCheckVersionApi(true, endpointState);
                if (error == null)
                {
                    Debug.Log("[HTTP] Connected with proxy");
                    OnSuccess(versionResponse, true, onSuccess);
                    return;
                }

                // A null callback counts as "do not retry", so one failed round ends the check.
                var shouldRetry = onNetworkError?.Invoke(error) ?? false;
                if (!shouldRetry)
                {
                    // Recorded only when giving up, not on every failed round.
                    new CustomAnalyticsEvent("HTTP", new Dictionary<string, object>
                    {
                        ["Error"] = "Could neither connect using proxy nor without"
                    });
                    return;
                }
                Debug.Log("[VersionChecker] Will retry shortly");
                await Task.Delay(HostCheckDelayBetweenRetriesMs);
            }
        }

        /// <summary>
        /// Call version check API with or without using proxy
        /// </summary>
        public static async Task<(VersionResponse VersionResponse, SynergyHttpError Error)> CallCheckVersionApi(bool useProxy, BackendEnvironmentSetup.EndpointsState endpointState)
        {
            // Declared outside the using block because the state-update lambda below captures it.
            VersionResponse versionResponse;
            try
            {
                using (var client = SXRHTTP.NewHttpClientWithTimeout(true, useProxy))
                {
                    var response = await client.GetAsync(BackendEnvironmentSetup.GetVersionCheckUrl());

                    var versionResponseStr = await USBackendTools.UnpackResponseString(response);
                    // A 2xx response with a blank body also counts as a failure and keeps the
                    // response's status and reason.
                    var error = response switch
                    {
                        // If the version check fails, we are not connected to the server
                        var r when !r.IsSuccessStatusCode || string.IsNullOrWhiteSpace(versionResponseStr) => new SynergyHttpError(r.StatusCode, r.ReasonPhrase),
                        _ => null
                    };
                    if (error != null)
                    {
                        return (null, error);
                    }

                    Debug.Log("Got OK response " + versionResponseStr);
                    // Trimmed before parsing, because surrounding whitespace in the body would
                    // otherwise reach the JSON parser.
                    versionResponseStr = versionResponseStr.Trim();
                    versionResponse = JsonHelper.FromJson<VersionResponse>(versionResponseStr);
                    Debug.Log($"Got version endpoint response\nidentity {versionResponse.identityServerBaseUrl}" +
                              $"\nstorage {versionResponse.storageBaseUrl}\nwatermark {versionResponse.watermark ?? "NULL"}" +
                              $"\nStorageUrl: {versionResponse.BackendEndpoints.StorageUrl}" +
                              $"\nPortalUrl: {versionResponse.BackendEndpoints.PortalUrl}" +
                              $"\nIdentityServerLoginUrl: {versionResponse.BackendEndpoints.IdentityServerUrl}" +
                              $"\nEntraIdTokenUrl: {versionResponse.BackendEndpoints.EntraIdTokenUrl}" +
                              $"\nEntraIdAuthorizeUrl: {versionResponse.BackendEndpoints.EntraIdAuthorizeUrl}");
                    // Endpoint state is written only after a parsed success, so a failed direct
                    // attempt leaves the previous proxy flag and endpoints in place for the
                    // proxied attempt.
                    SynergyStateManager.CallbackAsOne(() =>
                    {
                        endpointState.UsingProxy.Set(useProxy);
                        endpointState.Endpoints.Set(versionResponse.BackendEndpoints);
                    });
                    return (versionResponse, null);
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                // Any exception is reported as one Error_400 with the exception text and never
                // rethrown. This includes a failed request, a parse failure or a missing
                // BackendEndpoints hit while logging, and it makes the caller fall back to the
                // proxy or ask to retry.
                return (null, new SynergyHttpError(SynergyErrorStatus.Error_400, $"Error checking version: {e}"));
            }
        }

        /// <summary>
        /// Checks whether relevant hosts and endpoints are reachable and accessible before proceeding with authentication
        /// to avoid issues like CORS errors and timeouts.
        /// </summary>
        /// <param name="vr"></param>
        private async Task TestPortsAndEndpoints(VersionResponse vr)
        {
            var currentBadHostChecks = new List<HostCheckItem>();
            // A null response or a null list means no checks, so the user is never logged out for
            // lack of data.
            var checks = vr?.HostCheckListV2 ??
                         new List<HostCheckItem>();
            // Hosts are checked one after another, so one unreachable host delays the checks of
            // every host after it.
            foreach (var hostCheckItem in checks)
            {
                var (success, statusCode) = await CheckHost(hostCheckItem);

                var data = new Dictionary<string, object>
                {
                    ["Success"] = success,
                    ["Host"] = hostCheckItem.DisplayHost
                };
                if (statusCode.HasValue)
                {
                    data["StatusCode"] = statusCode.Value;
                }

                // Every host gets a HostCheck event. Failures also get a PortBlockedEvent carrying
                // the same data.
                new CustomAnalyticsEvent("HostCheck", data);

                // We log events about the port blocking
                if (!success)
                {
                    new CustomAnalyticsEvent("PortBlockedEvent", data);
                    // Failing hosts without BlockAppStart are only reported. They never mark the
                    // user as unable to connect.
                    if (hostCheckItem.BlockAppStart)
                    {
                        currentBadHostChecks.Add(hostCheckItem);
                        // Updated on each blocking failure, so the state shows partial results
                        // while the remaining hosts are still being checked.
                        _synergyUserState.BadHostChecks.Set(currentBadHostChecks);
                        _synergyUserState.CantConnectToHosts.Set(true);
                    }
                }
            }

            // The logout happens at most once, and only after all hosts have been checked.
            if (currentBadHostChecks.Count > 0)
            {
                _synergyUserState.CallbackHandler.UserLogout();
                _synergyUserState.CantConnectToHosts.Set(true);
            }
        }

        /// <summary>
        /// Ping the host to ensure it is open with retries
        ///
        /// Every wss/tcp endpoint of the host must be reachable through either a web socket or a raw tcp check, because
        /// web socket and raw tcp checks have different purposes and no one check method can take all circumstances
        /// into account. Afterwards every HTTP GET endpoint must be reachable.
        /// </summary>
        private async Task<(bool Success, int? ResponseCode)> CheckHost(HostCheckItem hostCheckItem)
        {
            // Check all wss and tcp endpoints for this host
            foreach (var checkItem in hostCheckItem.WssOrTcpEndpointChecks ?? new List<WssOrTcpEndpointCheckItem>())
            {
                // An endpoint passes if either WSS or TCP succeeds in any attempt. The first
                // endpoint that fails ends the host check with no status code.
                var isPortOpen = false;
                var attempt = 0;

                while (attempt < HostCheckMaxRetries)
                {
                    Debug.Log($"[Host Check] Host: {hostCheckItem.DisplayHost}, WSS URL: {checkItem.WssUrl}, attempt: {attempt}");
                    // WSS is tried first. TCP is tried in the same attempt only when WSS fails.
                    var isWssPortOpen = await IsWssPortOpenAsync(checkItem);
                    if (isWssPortOpen)
                    {
                        isPortOpen = true;
                        break;
                    }

                    var isTcpPortOpen = await IsTcpPortOpenAsync(checkItem);
                    if (isTcpPortOpen)
                    {
                        isPortOpen = true;
                        break;
                    }

                    // Check for repeated access failure
                    attempt++;
                    // Leaves the loop without waiting after the final attempt, so the retry delay
                    // only falls between attempts.
                    if (attempt >= HostCheckMaxRetries)
                    {
                        break;
                    }

                    await Task.Delay(HostCheckDelayBetweenRetriesMs);
                }

                if (!isPortOpen)
                {
                    // Remaining WSS/TCP endpoints and all HTTP checks are skipped once one
                    // endpoint fails.
                    return (false, null);
                }
            }

            var httpGetEndpointChecks = hostCheckItem.HttpGetEndpointChecks ?? new List<HttpEndpointCheckItem>();
            foreach (var httpEndpointCheckItem in httpGetEndpointChecks)
            {
                var isHttpSuccessful = false;
                int? statusCode = null;
                var attempt = 0;

                while (attempt < HostCheckMaxRetries)
                {
                    Debug.Log($"[Host Check] Host: {hostCheckItem.DisplayHost}, URL: {httpEndpointCheckItem.Url}, status code: {httpEndpointCheckItem.ResponseCode}, attempt: {attempt}");
                    var (isSuccessful, statusCodeCheckResult) = await IsHttpSuccessful(httpEndpointCheckItem);
                    // The reported code is the one from the last attempt. It is -1 when that
                    // attempt threw.
                    statusCode = statusCodeCheckResult;

                    if (isSuccessful)
                    {
                        isHttpSuccessful = true;
                        break;
                    }

                    // Check for repeated access failure
                    attempt++;
                    if (attempt >= HostCheckMaxRetries)
                    {
                        break;
                    }

                    await Task.Delay(HostCheckDelayBetweenRetriesMs);
                }

                if (!isHttpSuccessful)
                {
                    return (false, statusCode);
                }
            }

            // Success carries no status code, so StatusCode appears in analytics only for HTTP
            // failures. A host with no endpoints passes.
            return (true, null);
        }

        /// <summary>
        /// Check an HTTP GET endpoint to see if is is reachable.
        /// </summary>
        /// <returns><c>true</c>, if port was opened, <c>false</c> otherwise, together with the status code.</returns>
        /// <param name="check">The endpoint to check.</param>
        private async Task<(bool IsSuccessful, int StatusCode)> IsHttpSuccessful(HttpEndpointCheckItem check)
        {
            try
            {
                using (var client = SXRHTTP.NewHttpClientWithTimeout(false))
                using (var requestMessage = new HttpRequestMessage(HttpMethod.Get, check.Url))
                {
                    var response = await client.SendAsync(requestMessage);

                    var statusCode = (int)response.StatusCode;

                    // if ResponseCode is null, if the port was opened the status code will be one of the "Successful 2xx" HTTP status codes, https://httpstatuses.com/.
                    // if ResponseCode is set, we expect the status code to match it, which mainly is used for the web socket check
                    var isSuccess = check.ResponseCode.HasValue ? statusCode == check.ResponseCode.Value : response.IsSuccessStatusCode;
                    Debug.Log($"[Host Check HTTP] URL: {check.Url} - status code: {statusCode} --> {isSuccess}");

                    // If the response is not successful, log the status code for debugging
                    if (!isSuccess)
                    {
                        Debug.LogWarning($"[Host Check HTTP] URL: {check.Url} --> Expected status code: {check.ResponseCode}. Got status code: {statusCode}");
                    }

                    return (isSuccess, statusCode);
                }
            }
            catch (Exception exception)
            {
                Debug.LogException(exception);
                Debug.Log($"[Host Check HTTP] URL: {check.Url} --> Catch clause");

                // -1 marks a request that threw, so it cannot be confused with a real HTTP status.
                return (false, -1);
            }
        }

        /// <summary>
        /// Check if a web socket endpoint is reachable.
        /// First tries a direct connection, then with sys proxy if direct connection fails.
        /// </summary>
        private async Task<bool> IsWssPortOpenAsync(WssOrTcpEndpointCheckItem checkItem)
        {
            // First try direct connection (an empty proxy address disables the sys proxy)
            var isConnected = await IsWssPortOpenAsync(checkItem, proxyAddress: string.Empty);

            // If direct connection fails, try with sys proxy
            if (!isConnected)
            {
                // Try using the existing logic for proxy detection
                isConnected = SXRHTTP.IsUsingProxy && await IsWssPortOpenAsync(checkItem, SXRHTTP.GetProxyAddress());
            }

            return isConnected;
        }

        /// <summary>
        /// Checks whether a WebSocket endpoint is reachable by attempting to establish a connection.
        /// Optionally uses a specified proxy address for the connection attempt.
        /// </summary>
        /// <param name="checkItem">An object containing the WebSocket URL and associated data to check connectivity for.</param>
        /// <param name="proxyAddress">The address of the proxy server to use for the WebSocket connection. Null uses the system proxy if one is active; empty means no proxy is to be used.</param>
        /// <returns>
        /// A task that represents the asynchronous operation. The result is true if the WebSocket port is open; otherwise, false.
        /// </returns>
        private async Task<bool> IsWssPortOpenAsync(WssOrTcpEndpointCheckItem checkItem, string proxyAddress)
        {
            try
            {
                // Create a new WebSocket instance for the endpoint check
                using var client = new WebSocket(checkItem.WssUrl);

                // Manually set proxy to ensure system's proxy is used (WebSocketSharp might not detect proxy from Windows proxy settings automatically in some cases)
                // Or passing explicit proxy if provided
                if (!string.IsNullOrEmpty(proxyAddress))
                {
                    Debug.Log($"[Host Check WSS] Using manually extracted proxy: {proxyAddress}");
                    client.SetProxy(proxyAddress, null, null);
                }
                else if (proxyAddress == null && SXRHTTP.IsUsingProxy)
                {
                    Debug.Log("[Host Check WSS] Using proxy");
                    proxyAddress = SXRHTTP.GetProxyAddress();
                    client.SetProxy(proxyAddress, null, null);
                }
                else
                {
                    Debug.Log("[Host Check WSS] Not using proxy");
                    // Explicitly cleared so the library does not apply a proxy of its own when the
                    // app is not using one.
                    client.SetProxy(null, null, null);
                }

                // Set up completion source to track connection result
                var connectTask = new TaskCompletionSource<bool>();
                // Started before ConnectAsync, so the 4 s limit covers the whole handshake.
                var delayTask = Task.Delay(HostCheckPingTimeoutMs);
                var connected = false;

                // Subscribe to events
                client.OnOpen += (_, _) =>
                {
                    connected = true;
                    connectTask.SetResult(true);
                };

                // Errors are only logged and do not complete connectTask, so a refused connection
                // reports false only after the full 4 s timeout.
                client.OnError += (_, e) => Debug.LogError("[Host Check WSS] Error: " + e.Message);

                // Start connection asynchronously
                client.ConnectAsync();

                // Wait for either connection success or timeout
                if (await Task.WhenAny(connectTask.Task, delayTask) == delayTask)
                {
                    Debug.LogError($"[Host Check WSS] host: {checkItem.WssUrl} --> timeout");
                    // The socket is disposed on return, even though its connect attempt may still
                    // be pending.
                    return false;
                }

                // Wait for connection task to complete
                await connectTask.Task;

                // Determine success or failure based on connection state
                var resultText = connected ? "Success" : "Failure";
                Debug.Log($"[Host Check WSS] host: {checkItem.WssUrl} --> {resultText}");
                return connected;
            }
            catch (Exception exception)
            {
                Debug.LogException(exception);
                Debug.Log($"[Host Check WSS] host: {checkItem.WssUrl} --> Catch clause");
                return false;
            }
        }

        /// <summary>
        /// Check if a tcp endpoint is reachable
        /// </summary>
        private async Task<bool> IsTcpPortOpenAsync(WssOrTcpEndpointCheckItem checkItemItem)
        {
            try
            {
                using var client = new TcpClient();
                // Connects to the raw host name and port, with no proxy.
                var connectTask = client.ConnectAsync(checkItemItem.TcpUrl, checkItemItem.TcpPort);
                var delayTask = Task.Delay(HostCheckPingTimeoutMs);

                // The timeout does not cancel the connect. Disposing the client on return ends it.
                if (await Task.WhenAny(connectTask, delayTask) == delayTask)
                {
                    Debug.LogError($"[Host Check TCP] host: {checkItemItem.TcpUrl} - port: {checkItemItem.TcpPort} --> timeout");
                    return false;
                }

                // Rethrows connect errors such as a refused connection or an unknown host, and the
                // catch turns them into false.
                await connectTask;
                var resultText = client.Connected ? "Success" : "Failure";
                Debug.Log($"[Host Check TCP] host: {checkItemItem.TcpUrl} - port: {checkItemItem.TcpPort} --> {resultText}");

                return client.Connected;
            }
            catch (Exception exception)
            {
                Debug.LogException(exception);
                Debug.Log($"[Host Check TCP] host: {checkItemItem.TcpUrl} - port: {checkItemItem.TcpPort} --> Catch clause");

                return false;
            }
        }

        /// <summary>
        /// Order matters: the proxy mode and the stored response are set before the host checks
        /// start and before the caller's callback runs.
        /// </summary>
        void OnSuccess(VersionResponse versionResponse, bool usingProxy, Action<VersionResponse> onSuccess)
        {
            // Applies the proxy mode that reached the version endpoint.
            SXRHTTP.EnableProxy(usingProxy);
            _synergyUserState.VersionResponse.Set(versionResponse);
            TestPortsAndEndpoints(versionResponse);
            // Analytics through the cloud are available from now on
            AnalyticsManager.DidCheckVersion = true;
            // onSuccess must not be null. It is invoked without a null check.
            onSuccess(versionResponse);
        }
    }
}
