/*
 * Sends Serilog HTTP sink batches as JSON POST requests, each carrying a bearer token fetched from
 * the delegate, through one HttpClient that this instance owns and disposes.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Configuration;
using Serilog.Sinks.Http;

namespace Pelberia.Infrastructure.Logger.Serilog
{
    public class LoggingProxyHttpClient : IHttpClient
    {
        private readonly Func<string> _retrieveToken;

        private readonly HttpClient _httpClient;

        public LoggingProxyHttpClient(Func<string> retrieveToken)
        {
            _retrieveToken = retrieveToken;
            _httpClient = new HttpClient();
        }

        /// <summary>
        /// Configuration is ignored; the only input is the token delegate passed to the
        /// constructor.
        /// </summary>
        public void Configure(IConfiguration configuration)
        {
        }

        public async Task<HttpResponseMessage> PostAsync(string requestUri, Stream contentStream, CancellationToken cancellationToken)
        {
            // The token is read again on each post, so a changed token applies to the next batch.
            string requestToken = _retrieveToken();
            if (string.IsNullOrEmpty(requestToken))
            {
                // With no token, nothing is sent; a locally built 401 response is returned
                // instead.
                return new HttpResponseMessage(HttpStatusCode.Unauthorized);
            }

            using (StreamContent content = new StreamContent(contentStream))
            {
                content.Headers.ContentType = new MediaTypeHeaderValue("application/json");
                HttpRequestMessage request = new HttpRequestMessage { Method = HttpMethod.Post, Content = content, RequestUri = new Uri(requestUri) };
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", requestToken);
                // The await sits inside the using block, so the content is disposed only after the
                // send completes.
                return await _httpClient.SendAsync(request, cancellationToken).ConfigureAwait(false);
            }
        }

        public void Dispose()
        {
            _httpClient?.Dispose();
        }
    }
}
