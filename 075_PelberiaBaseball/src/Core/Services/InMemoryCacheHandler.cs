using System.Collections.Concurrent;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;

namespace Pelberia.Baseball.Core.Services;

/// <summary>
/// The HTTP handler of the app's HttpClient: successful GET responses are kept in memory by URI and
/// served again until ClearCache (called after each login, so one session's data is not reused).
/// </summary>
public class InMemoryCacheHandler : DelegatingHandler
{
    private readonly ConcurrentDictionary<string, (HttpStatusCode Status, byte[] Body, MediaTypeHeaderValue? ContentType)> _cache = new();

    public InMemoryCacheHandler() : base(new HttpClientHandler())
    {
    }

    public void ClearCache() => _cache.Clear();

    protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
    {
        if (request.Method != HttpMethod.Get || request.RequestUri == null)
            return await base.SendAsync(request, cancellationToken);

        var key = request.RequestUri.AbsoluteUri;
        if (!_cache.TryGetValue(key, out var entry))
        {
            var response = await base.SendAsync(request, cancellationToken);
            if (!response.IsSuccessStatusCode)
                return response;

            var body = await response.Content.ReadAsByteArrayAsync(cancellationToken);
            entry = (response.StatusCode, body, response.Content.Headers.ContentType);
            _cache[key] = entry;
            response.Dispose();
        }

        var content = new ByteArrayContent(entry.Body);
        content.Headers.ContentType = entry.ContentType;
        return new HttpResponseMessage(entry.Status) { Content = content, RequestMessage = request };
    }
}
