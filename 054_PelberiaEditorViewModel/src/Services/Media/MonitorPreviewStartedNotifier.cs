/*
 * Starts an encode process through an EncodeProcessMonitor and turns its events into one awaitable
 * outcome. The outcome is the preview URLs, a MonitorException if the process exits first, or
 * cancellation after a timeout (30 seconds by default), in which case the process is killed. Line
 * and stats events are only logged. All four handlers are attached in the constructor and detached
 * on the first preview or exit, so later events no longer reach this object.
 */
using Serilog;
using Pelberia.Asset.EncodeClient;
using Pelberia.Vid.Sdk.Model.Common;

namespace Pelberia.Editor.ViewModel.Services.Media;

internal class MonitorPreviewStartedNotifier
{
    private CancellationTokenSource? _cancellationTokenSource;
    private ILogger? _logger;
    protected ILogger Logger => _logger ??= Log.ForContext(GetType());
    /// <summary>
    /// Completes once; any later await of it returns the same outcome.
    /// </summary>
    private readonly TaskCompletionSource<PreviewUrlsSet> _previewCreated = new();
    private readonly TimeSpan _defaultCancellationDelay = TimeSpan.FromSeconds(30);

    public MonitorPreviewStartedNotifier(EncodeProcessMonitor monitor)
    {
        Monitor = monitor ?? throw new ArgumentNullException(nameof(monitor));

        Monitor.LineReceived += OnLineReceived;
        Monitor.PreviewCreated += OnPreviewCreated;
        Monitor.Exited += OnExited;
        Monitor.StatsReceived += OnStatsReceived;
    }

    /// <summary>
    /// Disposing the old source also stops its pending CancelAfter timer, so resetting disarms an
    /// earlier timeout.
    /// </summary>
    private void ResetCancellationTokenSource()
    {
        _cancellationTokenSource?.Dispose();
        _cancellationTokenSource = new CancellationTokenSource();
        _cancellationTokenSource.Token.Register(() => _previewCreated.TrySetCanceled());
    }

    public EncodeProcessMonitor Monitor { get; }

    public async Task<PreviewUrlsSet> StartAndWaitForPreviewCreated(TimeSpan? cancelAfter = null)
    {
        Monitor.StartProcess();
        cancelAfter ??= _defaultCancellationDelay;
        ResetCancellationTokenSource();
        // The timeout is armed only after StartProcess returns.
        _cancellationTokenSource!.CancelAfter(cancelAfter.Value);

        try
        {
            return await _previewCreated.Task;
        }
        catch (Exception)
        {
            await Monitor.Kill();
            throw;
        }
    }

    private void OnPreviewCreated(object? sender, PreviewCreatedEventArgs args)
    {
        Monitor.LineReceived -= OnLineReceived;
        Monitor.PreviewCreated -= OnPreviewCreated;
        Monitor.Exited -= OnExited;
        Monitor.StatsReceived -= OnStatsReceived;
        // Disarms the timeout before completing, so a late cancellation cannot replace the result.
        ResetCancellationTokenSource();
        _previewCreated.TrySetResult(new PreviewUrlsSet { Video = args.VideoUrl, Audio = args.AudioUrl });
    }

    private void OnExited(object? sender, ExitedEventArgs e)
    {
        Monitor.LineReceived -= OnLineReceived;
        Monitor.PreviewCreated -= OnPreviewCreated;
        Monitor.Exited -= OnExited;
        Monitor.StatsReceived -= OnStatsReceived;
        ResetCancellationTokenSource();

        // An exit without an error still fails the wait, using a generic message.
        if (e.Error == null)
        {
            _previewCreated.TrySetException(new MonitorException(new Error { Message = "Unknown error" }));
        }
        else
        {
            _previewCreated.TrySetException(new MonitorException(e.Error));
        }
    }

    private void OnLineReceived(object? sender, LineReceivedEventArgs e)
    {
        Logger.Information("VidSdk: {Line}", e.Line);
    }

    private void OnStatsReceived(object? sender, StatsReceivedEventArgs e)
    {
        Logger.Information("VidSdk Stats: {Stats}", e.Stats?.ToString());
    }
}

internal class PreviewUrlsSet
{
    public string? Video { get; set; }
    public string? Audio { get; set; }
}

/// <summary>
/// Keeps the monitor's Error object alongside its message.
/// </summary>
internal class MonitorException : Exception
{
    public MonitorException(Error error) : base(error.Message)
    {
        Error = error;
    }

    public Error Error { get; }
}
