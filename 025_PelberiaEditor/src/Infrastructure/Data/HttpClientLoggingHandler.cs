/*
 * Times each request sent to the inner handler. On success it logs the method, address, status
 * code and elapsed milliseconds at debug level; if sending throws, it logs a warning with the
 * exception and rethrows.
 */
using System;
using System.Diagnostics;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Serilog;

namespace Pelberia.Editor.Infrastructure.Data;

/// <summary>
/// Logs each request with its status code and duration, and each request that fails.
/// </summary>
public class HttpClientLoggingHandler : DelegatingHandler
{
    private static readonly ILogger Logger = Log.ForContext<HttpClientLoggingHandler>();

    public HttpClientLoggingHandler(HttpMessageHandler innerHandler)
        : base(innerHandler)
    {
    }

    protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
    {
        var stopwatch = Stopwatch.StartNew();
        try
        {
            var response = await base.SendAsync(request, cancellationToken).ConfigureAwait(false);
            // Error status codes also end up here, because only thrown exceptions count as
            // failures.
            Logger.Debug("HTTP {Method} {Uri} -> {StatusCode} in {Elapsed} ms",
                request.Method, request.RequestUri, (int)response.StatusCode, stopwatch.ElapsedMilliseconds);
            return response;
        }
        catch (Exception e) when (e is not OperationCanceledException)
        {
            // The when clause skips cancellations, so they pass on without a warning. Every other
            // exception is logged and rethrown unchanged.
            Logger.Warning(e, "HTTP {Method} {Uri} failed after {Elapsed} ms",
                request.Method, request.RequestUri, stopwatch.ElapsedMilliseconds);
            throw;
        }
    }
}
