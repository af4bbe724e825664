using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using Microsoft.Extensions.Configuration;
using System.Threading.Tasks;
using Serilog.Sinks.Http;

namespace Pelberia.Baseball.Security
{
    /// <summary>
    /// HTTP client for the Serilog sink that posts log payloads with the current bearer token.
    /// </summary>
    public sealed class LogstashHttpClient : IHttpClient
    {
        private readonly HttpClient _httpClient;
        /// <summary>
        /// Lazy, so the authentication service is resolved only on the first post.
        /// </summary>
        private readonly Lazy<IBaseballAuthenticationService> _authService;

        public LogstashHttpClient(Lazy<IBaseballAuthenticationService> authService, HttpClient? httpClient = null)
        {
            _authService = authService ?? throw new ArgumentNullException(nameof(authService));
            // A supplied HttpClient is still disposed by Dispose.
            _httpClient = httpClient ?? new HttpClient();
        }

        public async Task<HttpResponseMessage> PostAsync(string requestUri, HttpContent? content)
        {
            // Do not send anything while the application is offline.
            if (_authService.Value.Offline)
            {
                // A local error response is returned instead of throwing, and nothing is sent.
                return new HttpResponseMessage(HttpStatusCode.BadRequest);
            }

            // Bail out if we don't have an access token yet
            if (String.IsNullOrEmpty(_authService.Value.AccessToken))
            {
                return new HttpResponseMessage(HttpStatusCode.Unauthorized);
            }

            // Set on every post so a refreshed token is used; the header is shared by all requests
            // on this HttpClient.
            _httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", _authService.Value.AccessToken);
            return await _httpClient.PostAsync(requestUri, content);
        }

        /// <summary>
        /// Nothing to read from the sink's configuration: the address comes with each post.
        /// </summary>
        public void Configure(IConfiguration configuration)
        {
        }

        /// <summary>
        /// The sink's batch body as a stream: posted as JSON under the same offline and token rules.
        /// </summary>
        public Task<HttpResponseMessage> PostAsync(string requestUri, System.IO.Stream contentStream, CancellationToken cancellationToken)
        {
            var content = new StreamContent(contentStream);
            content.Headers.ContentType = new MediaTypeHeaderValue("application/json");
            return PostAsync(requestUri, content);
        }

        public void Dispose()
        {
            _httpClient.Dispose();
            GC.SuppressFinalize(this);
        }
    }
}
