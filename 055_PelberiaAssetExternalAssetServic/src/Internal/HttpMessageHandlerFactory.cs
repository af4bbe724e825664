/*
 * Wraps the caller's handler, or a new HttpClientHandler when no factory is given, in a Polly
 * timeout policy handler, so each request times out after the given span.
 */
using System;
using System.Net.Http;
using Microsoft.Extensions.Http;
using Polly;

namespace Pelberia.Asset.ExternalAssetService.Client.Internal;

internal static class HttpMessageHandlerFactory
{
    public static HttpMessageHandler CreateWithTimeout(
        TimeSpan timeout,
        Func<HttpMessageHandler> innerHandlerFactory = null)
    {
        var timeoutHandler = new PolicyHttpMessageHandler(Policy.TimeoutAsync<HttpResponseMessage>(timeout));
        timeoutHandler.InnerHandler = innerHandlerFactory?.Invoke() ?? new HttpClientHandler();
        return timeoutHandler;
    }
}
