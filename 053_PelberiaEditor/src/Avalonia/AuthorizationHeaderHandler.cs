/*
 * HTTP delegating handler that sets a Bearer Authorization header carrying the current user's
 * access token on every outgoing request, synchronous or asynchronous, before passing it to the
 * inner handler.
 */
using Pelberia.Client;

using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;

namespace Pelberia.Editor.Avalonia;

public class AuthorizationHeaderHandler : DelegatingHandler
{
    public AuthorizationHeaderHandler(HttpMessageHandler innerHandler)
        : base(innerHandler)
    {
    }

    protected override HttpResponseMessage Send(HttpRequestMessage request, CancellationToken cancellationToken)
    {
        AddAuthorizationHeader(request);
        return base.Send(request, cancellationToken);
    }

    protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
    {
        AddAuthorizationHeader(request);
        return await base.SendAsync(request, cancellationToken);
    }

    private static string GetAccessToken()
    {
        // Each step is null-conditional, so with no user context, session or tokens the result is
        // null.
        return OpenTelemetryHelper.UserContext?.Current?.Tokens?.AccessToken;
    }

    static void AddAuthorizationHeader(HttpRequestMessage request)
    {
        // Assigning replaces any Authorization header the request already had.
        request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", GetAccessToken());
    }
}
