using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;

namespace Pelberia.Common.Wrappers
{
    /// <summary>
    /// Wrapper class for the HttpClient
    /// </summary>
    /// <remarks>
    /// This is a wrapper class for the <see cref="HttpClient"/> to enabling creating mocks for easier unit-testing using <see cref="IHttpClient"/>
    /// </remarks>
    public sealed class HttpClientWrapper : IHttpClient
    {
        private HttpClient _httpClient;

        /// <summary>
        /// Initializes a new instance of the <see cref="HttpClientWrapper"/> class.
        /// </summary>
        /// <param name="httpClient">The HTTP client</param>
        public HttpClientWrapper(HttpClient httpClient)
        {
            // The wrapper takes ownership, and Dispose also disposes the given client.
            _httpClient = httpClient ?? throw new ArgumentNullException(nameof(httpClient));
        }

        /// <inheritdoc/>
        public void SetAuthenticationHeader(AuthenticationHeaderValue value)
        {
            // Applies to every later request sent through this client, and null clears it.
            _httpClient.DefaultRequestHeaders.Authorization = value;
        }

        /// <inheritdoc/>
        public Task<HttpResponseMessage> PostAsync(String requestUri, HttpContent content, CancellationToken cancellationToken) => _httpClient.PostAsync(requestUri, content, cancellationToken);

        /// <inheritdoc />
        public void Dispose()
        {
            // Any call after Dispose throws NullReferenceException, because the client reference
            // is cleared.
            _httpClient.Dispose();
            _httpClient = null;
            GC.SuppressFinalize(this);
        }
    }
}
