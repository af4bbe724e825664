/*
 * Sits in the HTTP handler chain and passes every failed request, whether it got a non-success
 * status or threw, to the resend service for storage. It also reports each success so the service
 * can shorten its retry period.
 */
namespace Pelberia.Client.Telemetry;

public class HttpLocalStorageRetryHandler : DelegatingHandler
{
    private readonly IHttpLocalStorageResendService _httpLocalStorageResendService;

    public HttpLocalStorageRetryHandler(HttpMessageHandler handler, IHttpLocalStorageResendService httpLocalStorageResendService) :
        base(handler)
    {
        _httpLocalStorageResendService = httpLocalStorageResendService;
        // Registering base.SendAsync lets the resend service send stored requests straight to the
        // inner handler. A resend that fails again therefore skips this override and is not stored
        // a second time.
        _httpLocalStorageResendService.SetSendAsyncCallbackTask(base.SendAsync);
    }

    protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
    {
        try
        {
            var result = await base.SendAsync(request, cancellationToken);
            if (result.IsSuccessStatusCode)
                _httpLocalStorageResendService.NotifySuccess();
            else
                await _httpLocalStorageResendService.StoreFailedRequest(request);
            return result;
        }
        catch (Exception)
        {
            await _httpLocalStorageResendService.StoreFailedRequest(request);
            // The request is stored before the exception is rethrown, so the caller still sees the
            // original failure.
            throw;
        }
    }

    protected override HttpResponseMessage Send(HttpRequestMessage request, CancellationToken cancellationToken)
    {
        try
        {
            var result = base.Send(request, cancellationToken);
            if (result.IsSuccessStatusCode)
                _httpLocalStorageResendService.NotifySuccess();
            else
                _httpLocalStorageResendService.StoreFailedRequest(request).GetAwaiter().GetResult();
            return result;
        }
        catch
        {
            _httpLocalStorageResendService.StoreFailedRequest(request).GetAwaiter().GetResult();
            throw;
        }
    }
}
