using System;
using Synergy.StateManager;
using UnityEngine;

namespace BelvoTo.InternalBackend
{
    /// <summary>
    /// Where the backend is. The version check's address is built from the backend address kept
    /// in the player prefs (BackendUrlPref); the version check's answer then gives the addresses
    /// of the identity server, the storage API, the portal and the single sign-on service, which
    /// EndpointsState holds for the rest of the run.
    /// </summary>
    public static class BackendEnvironmentSetup
    {
        /// <summary>
        /// The player prefs key of the backend's address (scheme, host and port).
        /// </summary>
        public const string BackendUrlPref = "SynergyBackendUrl";
        private const string DefaultBackendUrl = "http://localhost:5080";
        private const string VersionCheckPath = "/xr/api/version/check";

        /// <summary>
        /// The app's client at the identity server.
        /// </summary>
        private const string ClientId = "synergyxr.app";
        private const string ClientSecret = "synergyxr-app-secret";

        /// <summary>
        /// The endpoints the last successful version check returned, and whether it went through
        /// the proxy.
        /// </summary>
        public class EndpointsState : StateHolder<EndpointsState>
        {
            public StateField<bool> UsingProxy = new StateField<bool>(false);
            public StateField<BackendEndpoints> Endpoints = new StateField<BackendEndpoints>();
        }

        private static EndpointsState _endpointsState;

        /// <summary>
        /// The endpoints state, published on first use.
        /// </summary>
        public static EndpointsState Endpoints
        {
            get
            {
                if (_endpointsState == null || !_endpointsState.IsPublished)
                {
                    _endpointsState = SynergyStateManager.GetSingleton<EndpointsState>(false);
                    if (_endpointsState == null)
                    {
                        _endpointsState = new EndpointsState();
                        _endpointsState.Publish();
                    }
                }
                return _endpointsState;
            }
        }

        public static string GetBackendUrl()
        {
            var url = PlayerPrefs.GetString(BackendUrlPref, "");
            return (string.IsNullOrEmpty(url) ? DefaultBackendUrl : url).TrimEnd('/');
        }

        /// <summary>
        /// True once a version check has given the backend's endpoints.
        /// </summary>
        public static bool IsInitialized()
        {
            return Endpoints.Endpoints.Value != null;
        }

        public static string GetVersionCheckUrl()
        {
            return $"{GetBackendUrl()}{VersionCheckPath}?version={Uri.EscapeDataString(Application.version)}&platform={Application.platform}";
        }

        public static string GetIdentityServerUrl()
        {
            return RequireEndpoints().IdentityServerUrl;
        }

        /// <summary>
        /// The storage API's address with the given path ("/api/v3/...") after it.
        /// </summary>
        public static string GetStorageUrl(string path = "")
        {
            return Join(RequireEndpoints().StorageUrl, path);
        }

        public static string GetPortalUrl()
        {
            return RequireEndpoints().PortalUrl;
        }

        public static string GetEntraIdTokenUrl()
        {
            return RequireEndpoints().EntraIdTokenUrl;
        }

        public static string GetEntraIdAuthorizeUrl()
        {
            return RequireEndpoints().EntraIdAuthorizeUrl;
        }

        public static string GetClientId()
        {
            return ClientId;
        }

        public static string GetClientSecret()
        {
            return ClientSecret;
        }

        private static BackendEndpoints RequireEndpoints()
        {
            return Endpoints.Endpoints.Value ?? throw new InvalidOperationException("The backend's endpoints are not known before the version check.");
        }

        private static string Join(string baseUrl, string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return baseUrl.TrimEnd('/');
            }
            return baseUrl.TrimEnd('/') + "/" + path.TrimStart('/');
        }
    }
}
