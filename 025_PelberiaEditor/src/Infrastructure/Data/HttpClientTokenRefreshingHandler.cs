/*
 * For an authenticated user, waits for the token refresher before forwarding each request, so a
 * handler further down that reads the token gets the renewed one. Unauthenticated requests go
 * straight through. Disposing is raised on explicit disposal.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Data;
using Pelberia.Editor.Services.Interfaces;

namespace Pelberia.Editor.Infrastructure.Data;

/// <summary>
/// Renews the access token, when it is about to expire, before a signed-in user's request goes out.
/// </summary>
public class HttpClientTokenRefreshingHandler : DelegatingHandler
{
    private readonly IAccessTokenRefresher _tokenRefresher;
    private readonly IUserContext _userContext;

    public HttpClientTokenRefreshingHandler(IAccessTokenRefresher tokenRefresher, IUserContext userContext, HttpMessageHandler innerHandler)
        : base(innerHandler)
    {
        _tokenRefresher = tokenRefresher;
        _userContext = userContext;
    }

    public event EventHandler<EventArgs>? Disposing;

    protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
    {
        if (_userContext.IsAuthenticated)
        {
            // The refresher's boolean result is ignored, so the request is still sent when renewal
            // fails. An exception or cancellation from the refresher stops the request.
            await _tokenRefresher.RefreshAsync(cancellationToken).ConfigureAwait(false);
        }

        return await base.SendAsync(request, cancellationToken).ConfigureAwait(false);
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            // Raised only through Dispose, not from a finalizer, and before the base class
            // disposes the inner handler.
            Disposing?.Invoke(this, EventArgs.Empty);
        }

        base.Dispose(disposing);
    }
}
