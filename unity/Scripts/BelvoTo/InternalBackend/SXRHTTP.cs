using System;
using System.Net;
using System.Net.Http;

namespace BelvoTo.InternalBackend
{
    /// <summary>
    /// Makes the app's HTTP clients: direct, or through the system's proxy once the version check
    /// found that only the proxy reaches the backend.
    /// </summary>
    public static class SXRHTTP
    {
        private static readonly TimeSpan ShortTimeout = TimeSpan.FromSeconds(10);

        public static bool IsUsingProxy { get; private set; }

        public static void EnableProxy(bool useProxy)
        {
            IsUsingProxy = useProxy;
        }

        /// <summary>
        /// The system proxy's address for the backend, or null when there is none.
        /// </summary>
        public static string GetProxyAddress()
        {
            var target = new Uri(BackendEnvironmentSetup.GetBackendUrl());
            var proxy = WebRequest.GetSystemWebProxy();
            if (proxy == null || proxy.IsBypassed(target))
            {
                return null;
            }
            return proxy.GetProxy(target)?.ToString();
        }

        public static HttpClient NewHttpClient()
        {
            return NewHttpClient(ClientCertificateOption.Manual, IsUsingProxy);
        }

        public static HttpClient NewHttpClient(ClientCertificateOption certificateOption, bool useProxy)
        {
            return new HttpClient(NewHandler(certificateOption, useProxy && IsUsingProxy), true);
        }

        /// <summary>
        /// A client with a short timeout, for checks that must not hold up the start.
        /// </summary>
        public static HttpClient NewHttpClientWithTimeout(bool allowProxy = true, bool useProxy = false)
        {
            var client = new HttpClient(NewHandler(ClientCertificateOption.Manual, allowProxy && (useProxy || IsUsingProxy)), true);
            client.Timeout = ShortTimeout;
            return client;
        }

        private static HttpClientHandler NewHandler(ClientCertificateOption certificateOption, bool useProxy)
        {
            return new HttpClientHandler
            {
                ClientCertificateOptions = certificateOption,
                UseProxy = useProxy,
                Proxy = useProxy ? WebRequest.GetSystemWebProxy() : null,
            };
        }
    }
}
