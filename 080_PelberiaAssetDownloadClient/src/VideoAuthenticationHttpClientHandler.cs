using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

namespace Pelberia.Asset.DownloadClient
{
    /// <summary>
    /// Sets the authorization bearer token on HTTP requests,
    /// if a valid request token is returned from RetrieveAuthenticationToken.
    /// </summary>
    public sealed class VideoAuthenticationHttpClientHandler : HttpClientHandler
    {
        public Func<Uri, string> RetrieveAuthenticationToken { get; set; }

        /// <summary>
        /// The default function used by RetrieveAuthenticationToken unless overriden.
        /// This function returns null until set.
        /// </summary>
        public static Func<Uri, string> DefaultRetrieveAuthenticationToken { get; set; }

        /// <summary>
        /// Matches request URLs with the central asset service host name regex.
        /// </summary>
        public static Func<Uri, bool> DefaultUriValidator => uri => Regex.IsMatch(uri.Host, "^asset.*mediaservice.example$");

        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            // An Authorization header the caller already set is kept. The per-instance function
            // wins over the static default, and a null or empty token sends the request unchanged.
            if (request.Headers.Authorization == null)
            {
                var retrieveToken = RetrieveAuthenticationToken ?? DefaultRetrieveAuthenticationToken;
                var token = retrieveToken?.Invoke(request.RequestUri);
                if (!string.IsNullOrEmpty(token))
                {
                    request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
                }
            }

            return base.SendAsync(request, cancellationToken);
        }
    }
}
