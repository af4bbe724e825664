/*
 * A message handler that adds an Authorization Bearer header to a request before passing it to the
 * inner handler. It does so only when the request has an address and the filter accepts that
 * address, or when no filter is set.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;

namespace Pelberia.Editor.Infrastructure.Data;

/// <summary>
/// Puts the current bearer token on requests whose address <see cref="AllowedUriFilter"/> accepts.
/// </summary>
public class AuthorizationBearerTokenHandler : DelegatingHandler
{
    private readonly Func<string?> _retrieveToken;

    public AuthorizationBearerTokenHandler(Func<string?> retrieveToken, HttpMessageHandler innerHandler)
        : base(innerHandler)
    {
        _retrieveToken = retrieveToken;
    }

    public Predicate<Uri>? AllowedUriFilter { get; init; }

    protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
    {
        // A null AllowedUriFilter lets every request that has an address through.
        if (request.RequestUri != null && (AllowedUriFilter?.Invoke(request.RequestUri) ?? true))
        {
            // The callback runs for each request, so a token that was renewed after construction
            // is picked up.
            var token = _retrieveToken();
            // A null or empty token leaves any Authorization header already on the request as it
            // was.
            if (!string.IsNullOrEmpty(token))
            {
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
            }
        }

        return base.SendAsync(request, cancellationToken);
    }
}
