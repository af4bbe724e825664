using Serilog;

namespace Pelberia.Client.Telemetry;

public sealed class HttpLocalStorageResendService(
    IHttpLocalStorageProvider httpLocalStorageProvider,
    TimeProvider? timeProvider = null) : IHttpLocalStorageResendService, IDisposable
{
    private readonly IHttpLocalStorageProvider _httpLocalStorageProvider = httpLocalStorageProvider;

    /// <summary>
    /// Starts at one minute, the same period used after any failure, so an idle or failing endpoint
    /// is polled at most once a minute.
    /// </summary>
    private readonly PeriodicTimer _timer = new (TimeSpan.FromMinutes(1), timeProvider ?? TimeProvider.System);

    private bool _lastSuccessState = false;
    internal bool LastSuccessState => _lastSuccessState;
    internal Task ProcessorLoopTask = null!;
    private readonly object _lastSuccessStateLock = new();
    private Func<HttpRequestMessage, CancellationToken, Task<HttpResponseMessage>> _sendAsyncCallbackTask = null!;

    /// <summary>
    /// Sets the asynchronous callback used to send HTTP requests for resending failed operations.
    /// </summary>
    /// <param name="sendAsyncCallbackTask">Function that sends an <see cref="HttpRequestMessage"/> with the provided <see cref="CancellationToken"/>
    /// and returns the corresponding <see cref="HttpResponseMessage"/> of the operation.</param>
    public void SetSendAsyncCallbackTask(
        Func<HttpRequestMessage, CancellationToken, Task<HttpResponseMessage>> sendAsyncCallbackTask) => 
        _sendAsyncCallbackTask = sendAsyncCallbackTask;

    /// <summary>
    /// The lock keeps the state flag and timer period changing together when the handler and the
    /// processing loop report at the same time.
    /// </summary>
    private void MarkSuccessState(bool successState)
    {
        lock (_lastSuccessStateLock)
        {
            // Returning on an unchanged state avoids resetting the timer period on every request.
            if (_lastSuccessState == successState) 
                return;

            _lastSuccessState = successState;
            // Critical: Shorten the timer when we move to a success state!
            _timer.Period = successState ? TimeSpan.FromSeconds(2) : TimeSpan.FromMinutes(1);
        }
    }

    public void NotifySuccess() => MarkSuccessState(true);
    
    public Task StoreFailedRequest(HttpRequestMessage request)
    {
        MarkSuccessState(false);
        return _httpLocalStorageProvider.StoreRequestAsync(request);
    }

    public void Start()
    {
        // Guards against a second processing loop, but the check is not locked, so Start should be
        // called from a single thread.
        if (ProcessorLoopTask is not null)
            return;

        // The loop ends only when the timer is disposed, which makes WaitForNextTickAsync return
        // false.
        ProcessorLoopTask = Task.Run(async () =>
        {
            // Wait for the next tick from the PeriodicTimer
            while (await _timer.WaitForNextTickAsync()) 
                await ProcessorLoop();
        });
    }

    internal async Task ProcessorLoop()
    {
        try
        {
            // Until a handler registers its send callback, nothing is sent and the slow one-minute
            // period stays in effect.
            if (_sendAsyncCallbackTask == null)
            {
                MarkSuccessState(false);
                return;
            }
            await TryLoadAndProcessRequest();
        }
        catch (Exception ex)
        {
            Log.Error(ex, "Failed to process failed request");
        }
    }

    private async Task TryLoadAndProcessRequest()
    {
        // Load the next failed request that needs to be processed
        var request = await _httpLocalStorageProvider.LoadRequestAsync();

        if (request is not null)
        {
            var (requestMessage, newBookmark) = request.Value;
            using var requestToDispose = requestMessage;

            try
            {
                // The bookmark is committed on a success status or on a client error that a retry
                // cannot change (not a missing sign-in), so any other failed or throwing resend
                // leaves the same request to be tried on the next tick.
                using var response = await _sendAsyncCallbackTask(requestMessage, CancellationToken.None);
                if (response.IsSuccessStatusCode)
                {
                    // We can commit to the bookmark because this item was successfully processed
                    await _httpLocalStorageProvider.CommitBookmarkAsync(newBookmark);
                    MarkSuccessState(true);
                    return;
                }

                var statusCode = (int)response.StatusCode;
                if (statusCode >= 400 && statusCode < 500
                    && response.StatusCode != System.Net.HttpStatusCode.Unauthorized
                    && response.StatusCode != System.Net.HttpStatusCode.RequestTimeout
                    && response.StatusCode != System.Net.HttpStatusCode.TooManyRequests)
                {
                    // The server rejected this request itself, so move past it to the next one.
                    await _httpLocalStorageProvider.CommitBookmarkAsync(newBookmark);
                    Log.Warning("Discarded stored request rejected with status {StatusCode}", statusCode);
                    MarkSuccessState(true);
                    return;
                }

                MarkSuccessState(false);
            }
            catch (Exception ex)
            {
                MarkSuccessState(false);
                Log.Error(ex, "Failed to process failed request");
            }
        }
    }

    public void Dispose() => _timer?.Dispose();
}
