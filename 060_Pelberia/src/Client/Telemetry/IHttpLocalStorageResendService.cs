/*
 * Disposable service contract that stores failed HTTP requests, takes the send callback to use,
 * starts through Start, and receives success notifications.
 */
using System.Net.Http;

namespace Pelberia.Client.Telemetry;

public interface IHttpLocalStorageResendService : IDisposable
{
    void NotifySuccess();
    Task StoreFailedRequest(HttpRequestMessage request);
    void Start();
    void SetSendAsyncCallbackTask(Func<HttpRequestMessage, CancellationToken, Task<HttpResponseMessage>> sendAsyncCallbackTask);
}
