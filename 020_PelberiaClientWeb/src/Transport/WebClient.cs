/*
 * Every request goes through one private SendAsync, which builds the message, sets the Accept
 * header, the bearer token and the caller headers, applies the timeout and checks the reply before
 * returning it. The string calls read the whole body and dispose the response.
 * DownloadContentAsync reads only the headers and passes the undisposed response to BinaryContent
 * along with its stream. UploadStringAsync wraps the body as UTF-8 JSON, optionally gzips it, then
 * hands it to InvokeAsync. One HttpClient is created per instance and disposed with it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Client.Web.Compression;
using LanvaLix;

namespace Pelberia.Client.Web.Transport
{
    /// <summary>
    /// HttpClient transport: each request carries the user's token as a bearer header and the
    /// caller application's properties as headers; the context values go in the query. A reply
    /// with an error code throws (see EnsureSuccess), except Bad Request, whose body is returned.
    /// </summary>
    public class WebClient : IWebClient
    {
        private readonly HttpClient httpClient;
        private readonly IWebClientSettings settings;
        private readonly IUserStore userStore;
        private readonly ICallerApplication callerApplication;
        private readonly IUriBuilder uriBuilder;

        public WebClient(IWebClientSettings settings, IUserStore userStore, ICallerApplication callerApplication, IUriBuilder uriBuilder, Func<HttpClient> httpClient)
        {
            this.settings = settings;
            this.userStore = userStore;
            this.callerApplication = callerApplication;
            this.uriBuilder = uriBuilder;
            // No factory, or a factory that returns null, falls back to a new HttpClient whose
            // handler decompresses replies only when AutoDecompression is set.
            this.httpClient = httpClient?.Invoke()
                ?? new HttpClient(settings.AutoDecompression ? new DecompressionHandler() : new HttpClientHandler());
        }

        public async Task<string> DownloadStringAsync(Uri uri, CancellationToken cancellationToken)
        {
            using (var response = await SendAsync(uri, HttpMethod.Get, null, HttpCompletionOption.ResponseContentRead, cancellationToken).ConfigureAwait(false))
            {
                return await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            }
        }

        public Task<string> UploadStringAsync(Uri uri, HttpMethods method, string data, IDictionary<string, string> context = null, CancellationToken cancellationToken = default)
        {
            // An empty dictionary is treated like null, and the URI is left untouched.
            if (context != null && context.Count > 0)
            {
                uri = uriBuilder.AppendQueryParameters(uri, context);
            }

            // A null body becomes an empty string, so the request always has content.
            HttpContent content = new StringContent(data ?? string.Empty, Encoding.UTF8, "application/json");
            if (settings.CompressRequestBody)
            {
                // Compression wraps the finished JSON content rather than the raw string.
                content = new CompressedContent(content, new GZipCompressor());
            }

            return InvokeAsync(uri, method, content, cancellationToken);
        }

        public async Task<string> InvokeAsync(Uri uri, HttpMethods method, HttpContent content, CancellationToken cancellationToken)
        {
            // The enum name is upper-cased to form the verb; for example, a Post member becomes
            // "POST".
            using (var response = await SendAsync(uri, new HttpMethod(method.ToString().ToUpperInvariant()), content, HttpCompletionOption.ResponseContentRead, cancellationToken).ConfigureAwait(false))
            {
                return await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            }
        }

        public async Task<BinaryContent> DownloadContentAsync(Uri uri, CancellationToken cancellationToken)
        {
            // ResponseHeadersRead returns once the headers arrive, so the body is streamed
            // afterward; the response is not disposed here because its stream stays in use.
            var response = await SendAsync(uri, HttpMethod.Get, null, HttpCompletionOption.ResponseHeadersRead, cancellationToken).ConfigureAwait(false);
            return new BinaryContent(response)
            {
                Data = await response.Content.ReadAsStreamAsync().ConfigureAwait(false),
                Type = response.Content.Headers.ContentType?.MediaType,
                Length = response.Content.Headers.ContentLength
            };
        }

        public void CancelPendingRequests()
        {
            httpClient.CancelPendingRequests();
        }

        public void Dispose()
        {
            httpClient.Dispose();
        }

        private async Task<HttpResponseMessage> SendAsync(Uri uri, HttpMethod method, HttpContent content, HttpCompletionOption completion, CancellationToken cancellationToken)
        {
            // The request and the linked token source are both disposed when SendAsync returns;
            // the response is not, because the callers own it.
            using (var request = new HttpRequestMessage(method, uri) { Content = content })
            using (var timeout = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken))
            {
                // A zero or negative Timeout adds no limit, though the caller's token still
                // applies through the link. With a 30-second Timeout, the linked token cancels
                // after 30 s even if the caller's token never fires.
                if (settings.Timeout > TimeSpan.Zero)
                {
                    timeout.CancelAfter(settings.Timeout);
                }

                request.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                // userStore may be null, and a null or empty token means no Authorization header
                // is sent.
                var token = userStore?.UserToken;
                if (!string.IsNullOrEmpty(token))
                {
                    request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
                }

                // TryAddWithoutValidation skips value checks and returns false, without throwing,
                // for names that cannot go on request headers.
                foreach (var property in callerApplication?.CallerProperties ?? Enumerable.Empty<KeyValuePair<string, string>>())
                {
                    request.Headers.TryAddWithoutValidation(property.Key, property.Value);
                }

                var response = await httpClient.SendAsync(request, completion, timeout.Token).ConfigureAwait(false);
                // This runs before the response is returned, so callers get only replies that
                // passed the check.
                await response.EnsureSuccess().ConfigureAwait(false);
                return response;
            }
        }
    }
}
