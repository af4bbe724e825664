/*
 * Replays stored requests on a timer. Each tick runs ProcessorLoop, which loads one stored request
 * and sends it through the callback that the retry handler registers. The bookmark is committed on
 * success, or on a client error that will not improve by retrying. The timer period follows the
 * last outcome: 2 seconds after success and one minute after failure, so a backlog drains at about
 * 30 requests a minute while the server accepts them and polling slows while it does not. Live
 * traffic changes the same state through NotifySuccess and StoreFailedRequest. Start must be
 * called to create the timer.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Pelberia.Infrastructure.Telemetry;

public sealed class HttpLocalStorageResendService : IHttpLocalStorageResendService, IDisposable
{
	private readonly IHttpLocalStorageProvider _httpLocalStorageProvider;
	private bool _lastSuccessState;
	internal bool LastSuccessState => _lastSuccessState;
	internal Task? ProcessorLoopTask { get; private set; }
	private readonly object _lastSuccessStateLock = new();
	private readonly object _timerLock = new();
	private bool _disposed;
	private int _processing;
	/// <summary>
	/// Starts at one minute, matching the initial failure state of _lastSuccessState.
	/// </summary>
	private TimeSpan _period = TimeSpan.FromMinutes(1);
	private Timer? _timer;
	private Func<HttpRequestMessage, CancellationToken, Task<HttpResponseMessage>>? _sendAsyncCallbackTask;

	public HttpLocalStorageResendService(IHttpLocalStorageProvider httpLocalStorageProvider)
	{
		_httpLocalStorageProvider = httpLocalStorageProvider;
	}

	public void SetSendAsyncCallbackTask(Func<HttpRequestMessage, CancellationToken, Task<HttpResponseMessage>> sendAsyncCallbackTask)
		=> _sendAsyncCallbackTask = sendAsyncCallbackTask;

	public void NotifySuccess()
		=> MarkSuccessState(true);

	public Task StoreFailedRequest(HttpRequestStorageData requestData)
	{
		MarkSuccessState(false);
		return _httpLocalStorageProvider.StoreRequestAsync(requestData);
	}

	public void Start()
	{
		// ProcessorLoopTask only marks that the service has started, so a second call to Start
		// returns early.
		if (ProcessorLoopTask is not null)
			return;

		lock (_timerLock)
		{
			// The first tick fires after one full period, not immediately.
			_timer ??= new Timer(OnTimerTick, null, _period, _period);
		}

		ProcessorLoopTask = Task.CompletedTask;
	}

	internal async Task ProcessorLoop()
	{
		// A tick that comes while a pass is still running is skipped, so no stored request is sent twice.
		if (Interlocked.Exchange(ref _processing, 1) == 1)
			return;

		try
		{
			if (_sendAsyncCallbackTask is null)
			{
				// While no sender is registered, the service stays at or drops to one-minute
				// polling.
				MarkSuccessState(false);
				return;
			}

			await TryLoadAndProcessRequest();
		}
		catch (Exception e)
		{
			Serilog.Log.Error(e, "Failed to process failed request");
		}
		finally
		{
			Interlocked.Exchange(ref _processing, 0);
		}
	}

	public void Dispose()
	{
		if (_disposed)
			return;
		_disposed = true;
		// Disposing stops later ticks, but a pass already running still finishes.
		_timer?.Dispose();
	}

	/// <summary>
	/// The call is not awaited; ProcessorLoop catches its own exceptions, so none escape onto the
	/// timer thread.
	/// </summary>
	private void OnTimerTick(object? state) => _ = ProcessorLoop();

	private void MarkSuccessState(bool successState)
	{
		lock (_lastSuccessStateLock)
		{
			// An unchanged state leaves the timer alone, because calling Change on every success
			// would keep pushing the next tick further back.
			if (_lastSuccessState == successState)
				return;

			_lastSuccessState = successState;
			_period = successState ? TimeSpan.FromSeconds(2) : TimeSpan.FromMinutes(1);
			_timer?.Change(_period, _period);
		}
	}

	private async Task TryLoadAndProcessRequest()
	{
		var request = await _httpLocalStorageProvider.LoadRequestAsync();
		if (!request.HasValue)
		{
			return;
		}

		var (httpRequestMessage, newBookmark) = request.Value;
		using var requestToDispose = httpRequestMessage;

		try
		{
			// The send uses CancellationToken.None, so a replay is never cancelled from here.
			using var responseMessage = await _sendAsyncCallbackTask!(httpRequestMessage, CancellationToken.None);
			var statusCode = (int)responseMessage.StatusCode;
			if (responseMessage.IsSuccessStatusCode)
			{
				await _httpLocalStorageProvider.CommitBookmarkAsync(newBookmark);
				MarkSuccessState(true);
			}
			else if (statusCode >= 400 && statusCode < 500
				&& responseMessage.StatusCode != System.Net.HttpStatusCode.Unauthorized
				&& responseMessage.StatusCode != System.Net.HttpStatusCode.RequestTimeout
				&& responseMessage.StatusCode != System.Net.HttpStatusCode.TooManyRequests)
			{
				// The server rejected this request itself, so move past it to the next one.
				await _httpLocalStorageProvider.CommitBookmarkAsync(newBookmark);
				Serilog.Log.Warning("Discarded stored request rejected with status {StatusCode}", statusCode);
				MarkSuccessState(true);
			}
			else
			{
				// Server errors, 401, 408, 429 and other non-success codes such as 3xx keep the
				// bookmark, so the same request is tried again on a later one-minute tick.
				MarkSuccessState(false);
			}
		}
		catch (Exception e)
		{
			MarkSuccessState(false);
			Serilog.Log.Error(e, "Failed to process failed request");
		}
	}
}
