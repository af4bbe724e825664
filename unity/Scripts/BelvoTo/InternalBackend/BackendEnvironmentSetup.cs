using System;
using Synergy.StateManager;
using UnityEngine;

namespace BelvoTo.InternalBackend
{
    /// <summary>
    /// Where the backend is. The version check's address is built from the backend address kept
    /// in the player prefs (BackendUrlPref); the version check's answer then gives the addresses
    /// of the identity server, the storage API, the portal and the single sign-on service, which
    /// EndpointsState holds for the rest of the run. The scene's setup object publishes that state
    /// when it wakes.
    /// </summary>
    public class BackendEnvironmentSetup : MonoBehaviour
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

        /// <summary>
        /// Publishes the endpoints state, which the version check fills.
        /// </summary>
        private void Awake()
        {
            if (SynergyStateManager.GetSingleton<EndpointsState>(false) == null)
            {
                new EndpointsState().Publish();
            }
        }

        private static BackendEndpoints PublishedEndpoints => SynergyStateManager.GetSingleton<EndpointsState>(false)?.Endpoints.Value;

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
            return PublishedEndpoints != null;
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
            return PublishedEndpoints ?? throw new InvalidOperationException("The backend's endpoints are not known before the version check.");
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
