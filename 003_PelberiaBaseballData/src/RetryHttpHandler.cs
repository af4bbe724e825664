/*
 * Retries HTTP requests through Polly on 429, 502 and 503 responses and on connection failures,
 * and aborts them when an injected observable emits a reason. SendAsync links the caller's token
 * with a local source that the observable's first value cancels. It runs the inner handler under a
 * wait-and-retry policy, then returns the successful response or throws an exception chosen by
 * which cancellation fired.
 */
using System.Net;
using System.Reactive.Linq;
using Polly;
using Pelberia.Baseball.Data.Offline;

namespace Pelberia.Baseball.Data;

public sealed class RetryHttpHandler : DelegatingHandler {
    private const int RetryAttempts = 5;
    private const float RetryDelayBaseInSeconds = 0.5f;

    /// <summary>
    /// Lazy, so the observable is not resolved until the first request is sent.
    /// </summary>
    private readonly Lazy<IObservable<string>> _cancellationReasonObs;

    public RetryHttpHandler(Lazy<IObservable<string>> cancellationReason, HttpClientHandler? innerHandler = null) : base(innerHandler ?? new HttpClientHandler()) {
        _cancellationReasonObs = cancellationReason ?? throw new ArgumentNullException("cancellationReason");
    }

    protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken) {
        string cancellationReason = string.Empty;
        CancellationTokenSource appStateChangeCancellation = new CancellationTokenSource();
        try {
            using CancellationTokenSource combinedCancellation = CancellationTokenSource.CreateLinkedTokenSource(new CancellationToken[2] { cancellationToken, appStateChangeCancellation.Token });
            using IDisposable cancellationReasonSubscription = _cancellationReasonObs.Value.Take(1).Do(delegate(string reason) {
                // Take(1) keeps only the first reason, which later goes into the exception
                // message.
                cancellationReason = reason;
            }).Subscribe(delegate {
                appStateChangeCancellation.Cancel();
            });
            // Set by the status predicate on each response, so a disposed-object failure is
            // retried only after a retryable status has been seen.
            bool anyBadResult = false;
            // Set by the retry callback, limiting connection-failure retries to one.
            bool connectionFailedRetried = false;
            // The delay grows linearly: attempt 1 waits 0.5 s, attempt 5 waits 2.5 s.
            PolicyResult<HttpResponseMessage> result = await Policy.HandleResult((HttpResponseMessage m) => anyBadResult = ShouldRetry(m.StatusCode)).Or((HttpRequestException ex) => ex.InnerException is ObjectDisposedException && anyBadResult).Or<Exception>((Exception ex) => ex.IsConnectionFailed(cancellationToken) && !ex.IsTimeout(cancellationToken) && !connectionFailedRetried)
                .WaitAndRetryAsync(RetryAttempts, (int attempt) => TimeSpan.FromSeconds(attempt * RetryDelayBaseInSeconds), delegate(DelegateResult<HttpResponseMessage> res, TimeSpan delay) {
                    // Responses from discarded attempts are disposed before the next try.
                    res.Result?.Dispose();
                    Exception? ex = res.Exception;
                    if (ex != null && ex.IsConnectionFailed(cancellationToken)) {
                        connectionFailedRetried = true;
                    }
                })
                .ExecuteAndCaptureAsync((CancellationToken cts) => base.SendAsync(request, cts), combinedCancellation.Token);
            if (result.Outcome == OutcomeType.Successful) {
                return result.Result;
            }
            // Caller cancellation is reported before an app-state cancellation.
            cancellationToken.ThrowIfCancellationRequested();
            if (appStateChangeCancellation.IsCancellationRequested) {
                throw new DataOperationCancelledException("Cannot complete cloud query or command because app state changed: " + cancellationReason + ".");
            }
            // With no captured exception, the last outcome was a retryable status, whose code is
            // reported.
            throw result.FinalException ?? new HttpRequestException($"HTTP request failed with status code {result.FinalHandledResult.StatusCode}", new WebException());
        } finally {
            appStateChangeCancellation.Dispose();
        }
    }

    /// <summary>
    /// True only for 429, 502 and 503.
    /// </summary>
    private static bool ShouldRetry(HttpStatusCode code) {
        if (code != HttpStatusCode.TooManyRequests && code != HttpStatusCode.BadGateway && code != HttpStatusCode.ServiceUnavailable) {
            return false;
        }
        return true;
    }
}
