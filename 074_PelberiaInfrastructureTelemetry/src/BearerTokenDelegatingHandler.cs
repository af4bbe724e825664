/*
 * Adds a Bearer Authorization header to each outgoing request, sync or async, then passes the
 * request to the inner handler. The token delegate is called once per request, so a refreshed
 * token is picked up on the next send.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;

namespace Pelberia.Infrastructure.Telemetry;

public sealed class BearerTokenDelegatingHandler(
    HttpMessageHandler innerHandler,
    Func<string> getAccessToken
) : DelegatingHandler(innerHandler)
{
	protected override HttpResponseMessage Send(
		HttpRequestMessage request,
		CancellationToken cancellationToken)
	{
		AddAuthorizationHeader(request);
		return base.Send(request, cancellationToken);
	}

	protected override Task<HttpResponseMessage> SendAsync(
		HttpRequestMessage request,
		CancellationToken cancellationToken)
	{
		AddAuthorizationHeader(request);
		return base.SendAsync(request, cancellationToken);
	}

	private void AddAuthorizationHeader(HttpRequestMessage request)
	{
		var token = getAccessToken();
		// A null or empty token adds nothing, and any Authorization header already on the request
		// is left as it was.
		if (!string.IsNullOrEmpty(token))
		{
			request.Headers.Authorization = new AuthenticationHeaderValue(
				"Bearer", token);
		}
	}
}
