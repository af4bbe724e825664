/*
 * Sends each request to the inner handler. On success it notifies the resend service; on a
 * non-success status or an exception it hands the service a stored copy of the request. The
 * constructor registers base.SendAsync as the resend callback, so replays skip this handler and a
 * replay that fails is not stored a second time.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Pelberia.Infrastructure.Telemetry;

public sealed class HttpLocalStorageRetryHandler : DelegatingHandler
{
	private readonly IHttpLocalStorageResendService _httpLocalStorageResendService;

	public HttpLocalStorageRetryHandler(HttpMessageHandler handler, IHttpLocalStorageResendService httpLocalStorageResendService) : base(handler)
	{
		_httpLocalStorageResendService = httpLocalStorageResendService;
		_httpLocalStorageResendService.SetSendAsyncCallbackTask(base.SendAsync);
	}

	protected override HttpResponseMessage Send(HttpRequestMessage request, CancellationToken cancellationToken)
		=> SendAsync(request, cancellationToken).GetAwaiter().GetResult();

	protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
	{
		// The snapshot is taken before sending. CreateAsync buffers the body and puts a fresh copy
		// back on the request, so it can still be sent.
		var requestData = await HttpRequestStorageData.CreateAsync(request, cancellationToken).ConfigureAwait(false);

		try
		{
			var result = await base.SendAsync(request, cancellationToken).ConfigureAwait(false);
			if (result.IsSuccessStatusCode)
			{
				_httpLocalStorageResendService.NotifySuccess();
			}
			else
			{
				// The failed response is still returned to the caller unchanged.
				await _httpLocalStorageResendService.StoreFailedRequest(requestData).ConfigureAwait(false);
			}

			return result;
		}
		catch (Exception)
		{
			await _httpLocalStorageResendService.StoreFailedRequest(requestData).ConfigureAwait(false);
			// The exception is rethrown only after the copy has been stored.
			throw;
		}
	}
}
