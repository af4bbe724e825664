/*
 * Builds and caches the web clients the data layer uses, and wires a health-check ping into
 * IOnline. The constructor derives a health URL for the chosen service and hands it, together with
 * a bare ping client factory, to SetupPingingServiceAvailability, keeping the returned handle.
 * Client instances are cached in static fields, so all factory instances share them until Dispose
 * stops pinging, cancels pending requests and clears them.
 */
#region Using

using System;
using System.Net.Http;
using Pelberia.Client;
using Pelberia.Client.Web;
using Pelberia.Client.Web.Transport;
using Pelberia.Data.OfflineSupport.Synchronization;

// ReSharper disable StaticMemberInGenericType

#endregion

namespace Pelberia.Data.Web;

public class SynergyWebClientFactory : IClientFactory, IDisposable
{
    public SynergyWebClientFactory(string webApiUrl, IClientHttpClientFactory factory, PingService pingService, IOnline online)
    {
        _webApiUrl = webApiUrl;
        _httpClientFactory = factory;
        _serviceAvailability = online.SetupPingingServiceAvailability(GetPingUrl(webApiUrl, pingService), GetPingClient);
    }

    public ISynergyClient GetUnauthenticatedClient()
    {
        // The client is built lazily on the first call; later calls return the same instance,
        // which carries no user store.
        return _unauthenticatedClient ??=
                   new PelberiaWebClient(
                       _webApiUrl,
                       null,
                       null,
                       () => _httpClientFactory.GetNew(),
                       null,
                       null);
    }

    public ISynergyClient GetAuthenticatedClient(IUserContext user)
    {
        // Unauthenticated users are rejected before the cache is touched.
        if (!user.IsAuthenticated)
        {
            throw new NotAuthorizedException(user, null);
        }

        lock (Synchronizer)
        {
            // Only the first call builds the client, with a store for that call's user. Later
            // callers get that same instance whatever user they pass, as long as the user is
            // authenticated.
            _authenticatedClient ??=
                new PelberiaWebClient(_webApiUrl,
                                     null,
                                     null,
                                     () => _httpClientFactory.GetNew(),
                                     new SynergyWebClientUserStore(user),
                                     null);
        }

        return _authenticatedClient;
    }

    private HttpClient GetPingClient()
    {
        // Pings use a bare handler with no cookies, credentials or pre-authentication, and the
        // client timeout matches the ping timeout.
        var httpClient = _httpClientFactory.GetSimpleNew(() => new HttpClientHandler
                                                                   {
                                                                       PreAuthenticate = false,
                                                                       UseCookies = false,
                                                                       UseDefaultCredentials = false
                                                                   });
        httpClient.Timeout = Timers.ServicePingTimeout;
        return httpClient;
    }

    private static string GetPingUrl(string webApiUrl, PingService pingService)
    {
        var settings = WebClientSettings.GetDefaultSettings(webApiUrl);
        // Any value other than Editor, including an undefined one such as 0, falls back to the
        // assets address.
        var targetAddress = pingService == PingService.Editor
                                ? settings.EditorBaseAddress
                                : settings.AssetsBaseAddress;

        return targetAddress + "/health";
    }

    public enum PingService
    {
        Editor = 1,
        Assets = 2
    }

    public void Dispose()
    {
        // Pinging stops first, then each client cancels its pending requests; the finally blocks
        // dispose each client even if cancelling throws.
        if (_serviceAvailability is not null)
        {
            _serviceAvailability.Dispose();
            _serviceAvailability = null;
        }

        if (_unauthenticatedClient is not null)
        {
            try
            {
                _unauthenticatedClient.CancelPendingRequests();
            }
            finally
            {
                _unauthenticatedClient.Dispose();
                // Because these fields are static, clearing them affects every factory instance,
                // and the next Get call builds a fresh client.
                _unauthenticatedClient = null;
            }
        }

        if (_authenticatedClient is not null)
        {
            try
            {
                _authenticatedClient.CancelPendingRequests();
            }
            finally
            {
                _authenticatedClient.Dispose();
                _authenticatedClient = null;
            }
        }
    }

    private static readonly object Synchronizer = new();
    private static PelberiaWebClient _unauthenticatedClient;
    private static PelberiaWebClient _authenticatedClient;

    private readonly string _webApiUrl;
    private readonly IClientHttpClientFactory _httpClientFactory;
    private IDisposable _serviceAvailability;

    #region Nested type: SynergyWebClientUserStore

    private class SynergyWebClientUserStore : IUserStore
    {
        private readonly IUserContext _user;

        public SynergyWebClientUserStore(IUserContext user)
        {
            _user = user;
        }

        public string UserToken
        {
            // The token is read on every access, so a token refreshed in the user context is
            // picked up without rebuilding the client; writes are ignored.
            get => _user.Current.Tokens.AccessToken;
            set { }
        }
    }

    #endregion
}
