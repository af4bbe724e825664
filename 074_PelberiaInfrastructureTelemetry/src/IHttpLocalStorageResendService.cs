using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System;

namespace Pelberia.Infrastructure.Telemetry;

/// <summary>
/// Background service that resends locally stored (unsent) telemetry payloads.
/// </summary>
public interface IHttpLocalStorageResendService : IDisposable
{
	/// <summary>
	/// Notifies the background service that communication with the telemetry service has resumed successfully.
	/// </summary>
	void NotifySuccess();

	/// <summary>
	/// Stores an HTTP request's data for deferred resend.
	/// </summary>
	/// <param name="requestData">The data for the request to be resent.</param>
	Task StoreFailedRequest(HttpRequestStorageData requestData);

	/// <summary>
	/// Starts the background service.
	/// </summary>
	void Start();

	/// <summary>
	/// Sets the callback method to be used to resend HTTP requests.
	/// </summary>
	void SetSendAsyncCallbackTask(Func<HttpRequestMessage, CancellationToken, Task<HttpResponseMessage>> sendAsyncCallbackTask);
}
