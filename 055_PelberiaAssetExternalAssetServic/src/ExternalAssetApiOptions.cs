using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Pelberia.Asset.ExternalAssetService.Client;

public class ExternalAssetApiOptions
{
    public string Url { get; set; }
    /// <summary>
    /// Applied per request by a Polly timeout policy wrapped around the inner handler; defaults to
    /// 30 seconds.
    /// </summary>
    public TimeSpan HttpRequestTimeout { get; set; } = TimeSpan.FromSeconds(30);
    /// <summary>
    /// Passed to Refit as the Authorization header value getter, so it runs on each request.
    /// </summary>
    public Func<HttpRequestMessage, CancellationToken, Task<string>> AuthTokenGetter { get; set; }

    /// <summary>
    /// Optional inner message handler, usually supplied by Http.Extension's AddHttpMessageHandler method
    /// Useful for propagating security tokens etc
    /// </summary>
    public Func<HttpMessageHandler> HttpMessageHandlerFactory { get; set; }
}
