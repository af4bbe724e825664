/*
 * Holds the live-preview state base, one concrete state and their helpers. Every base handler is a
 * no-op except HandleShutdown, which tries to stop the preview monitor within one second, falls
 * back to a kill raced against another second, and always ends in ShutdownState.
 * PreviewPausedState resumes in one of two ways. For a network-stream video device it clears the
 * preview. Otherwise it starts a preview server through MonitorPreviewStartedNotifier, which turns
 * the monitor's first preview-created event, exit or timeout into one awaited result. States act
 * only through the LivePreviewManager passed as context, so each State assignment is checked by
 * its transition table.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Pelberia.Asset.EncodeClient;
using Pelberia.SourceManager.VMS.Services.Extensions;
using Pelberia.SourceManager.VMS.Services.Interfaces;
using Pelberia.Vid.Sdk.Model.Encode;
using System.Threading;

using ILogger = Serilog.ILogger;

namespace Pelberia.SourceManager.VMS.Services.LivePreview;

internal class MonitorException : Exception
{
    /// <summary>
    /// The SDK error's Message becomes the exception message, and the full Error stays available on
    /// the Error property.
    /// </summary>
    public MonitorException(Vid.Sdk.Model.Common.Error error) : base(error.Message)
    {
        Error = error;
    }

    public Vid.Sdk.Model.Common.Error Error { get; }
}

/// <summary>
/// The TaskCompletionSource completes once, so the first of preview created, process exit or
/// timeout decides the outcome; later TrySet calls have no effect.
/// </summary>
internal class MonitorPreviewStartedNotifier
{
    private CancellationTokenSource _cancellationTokenSource;
    private ILogger _logger;

    protected ILogger Logger => _logger ??= Serilog.Log.ForContext(this.GetType());

    private readonly TaskCompletionSource<PreviewUrlsSet> _previewCreated = new ();

    private readonly TimeSpan _defaultCancellationDelay = TimeSpan.FromSeconds(10);

    public MonitorPreviewStartedNotifier(EncodeProcessMonitor monitor)
    {
        Monitor = monitor ?? throw new ArgumentNullException(nameof(monitor));

        // Subscriptions are made before StartProcess is called, so events raised right after start
        // reach the handlers.
        Monitor.LineReceived += OnLineReceived;
        Monitor.PreviewCreated += OnPreviewCreated;
        Monitor.Exited += OnExited;
        Monitor.StatsReceived += OnStatsReceived;
    }

    private void ResetCancellationTokenSource()
    {
        _cancellationTokenSource?.Dispose();
        _cancellationTokenSource = new CancellationTokenSource();
        // Cancelling the token cancels the pending result task, which is how the timeout reaches
        // StartAndWaitForPreviewCreated.
        _cancellationTokenSource.Token.Register(() =>
        {
            _previewCreated.TrySetCanceled();
        });
    }

    public EncodeProcessMonitor Monitor { get; }

    public async Task<IPreviewUrlsSet> StartAndWaitForPreviewCreated(TimeSpan? cancelAfter = null)
    {
        // The process starts before the timer is armed, so the timeout counts from when
        // StartProcess returns; with no argument it is 10 seconds.
        Monitor.StartProcess();

        cancelAfter = cancelAfter ?? _defaultCancellationDelay;

        ResetCancellationTokenSource();
        _cancellationTokenSource.CancelAfter(cancelAfter.Value);

        try
        {
            return await _previewCreated.Task;
        }
        catch (OperationCanceledException)
        {
            // TrySetCanceled makes the await throw TaskCanceledException, an
            // OperationCanceledException, so a timeout kills the process and rethrows. A
            // MonitorException from an exit does not enter this block.
            await Monitor.Kill();
            throw;
        }
    }

    private void OnPreviewCreated(object sender, PreviewCreatedEventArgs args)
    {
        // All four handlers are removed so a later exit or further output no longer reaches this
        // notifier.
        Monitor.LineReceived -= OnLineReceived;
        Monitor.PreviewCreated -= OnPreviewCreated;
        Monitor.Exited -= OnExited;
        Monitor.StatsReceived -= OnStatsReceived;

        // The old source, which carried the timeout, is disposed and replaced by one with no
        // CancelAfter before the result is set.
        ResetCancellationTokenSource();
        _previewCreated.TrySetResult(new PreviewUrlsSet
        {
            Video = args.VideoUrl,
            Audio = args.AudioUrl
        });
    }

    private void OnExited(object sender, ExitedEventArgs e)
    {
        Monitor.LineReceived -= OnLineReceived;
        Monitor.PreviewCreated -= OnPreviewCreated;
        Monitor.Exited -= OnExited;
        Monitor.StatsReceived -= OnStatsReceived;

        ResetCancellationTokenSource();

        // Any exit seen here came before a preview was created, so even an exit with no error
        // completes the task with a MonitorException carrying "Unknown error".
        if (e.Error == null)
        {
            _previewCreated.TrySetException(new MonitorException(new Vid.Sdk.Model.Common.Error
            {
                Message = "Unknown error"
            }));
        }
        else
        {
            Logger.Warning("VidSdk Error: {Error}", e.Error.ToString());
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

internal class PreviewUrlsSet : IPreviewUrlsSet
{
    public string Video { get; set; }
    public string Audio { get; set; }
}

public class PreviewDeviceSet : IPreviewDeviceSet
{
    public PreviewDeviceSet(Device video, Device audio)
    {
        Video = video;
        Audio = audio;
    }

    public Device Video { get; set; }
    public Device Audio { get; set; }
}

internal class PreviewPausedState : LivePreviewStateBase
{
    internal override async Task HandleResume(IPreviewDeviceSet devices, LivePreviewManager context)
    {
        try
        {
            // A network-stream video device gets no preview server: URLs are cleared and the
            // preview is marked unavailable, yet the state still becomes PreviewRunningState. A
            // null devices throws here and ends in the catch block.
            if (devices.Video.IsNetworkStream())
            {
                context.PreviewDevices = devices;
                context.PreviewMonitor = null;
                context.PreviewUrls = null;
                context.IsPreviewAvailable = false;
                context.State = new PreviewRunningState();
            }
            else
            {
                // The devices argument is stored first, and the server then starts on the stored
                // context.PreviewDevices.
                context.PreviewDevices = devices;
                var notifier = new MonitorPreviewStartedNotifier(VidSdkEncoder.StartLFVServer(context.PreviewDevices.Video,
                    context.PreviewDevices.Audio, null, null, context.VidSdkLogLevel));

                // Waits up to the notifier's default of 10 seconds; on timeout the notifier kills
                // the process and the exception falls through to the catch below.
                var previewUrlSet = await notifier.StartAndWaitForPreviewCreated();

                // Assigning the new monitor detaches events from any previous one; only after the
                // URLs are known are they published and the state moved.
                context.PreviewMonitor = notifier.Monitor;
                context.PreviewUrls = previewUrlSet;
                context.IsPreviewAvailable = true;
                context.State = new PreviewRunningState();
            }
        }
        catch
        {
            // Any failure, from starting, waiting or the state change itself, resets the manager
            // to InitialState with no monitor and no URLs, then rethrows; PreviewPausedState to
            // InitialState is listed in the manager's table.
            context.PreviewMonitor = null;
            context.PreviewUrls = null;
            context.IsPreviewAvailable = true;
            context.State = new InitialState();
            throw;
        }
    }

    internal override Task HandleCaptureStarted(EncodeProcessMonitor monitor, IPreviewUrlsSet previewUrls, LivePreviewManager context)
    {
        // The capture monitor is wrapped together with its URLs in CaptureMonitor; PreviewMonitor
        // and PreviewUrls are left as they were.
        context.CaptureMonitor = new EncodeMonitorPreviewUrlDecorator(monitor, previewUrls);
        context.IsPreviewAvailable = true;
        context.State = new CapturePreviewPausedState();

        return Task.CompletedTask;
    }


    internal override Task HandlePreviewDeviceChanged(IPreviewDeviceSet devices, LivePreviewManager context)
    {
        // Only stores the devices and updates availability; no server is started and the state
        // does not change.
        context.PreviewDevices = devices;

        if (devices.Video.IsNetworkStream())
        {
            context.IsPreviewAvailable = false;
        }
        else
        {
            context.IsPreviewAvailable = true;
        }

        return Task.CompletedTask;
    }

}

/// <summary>
/// Each default handler returns a completed task without touching the context, so a call the
/// current state does not override is ignored and causes no transition.
/// </summary>
internal abstract class LivePreviewStateBase
{
    private ILogger _logger;

    protected ILogger Logger => _logger ??= Serilog.Log.ForContext(GetType());

    internal virtual Task HandleResume(IPreviewDeviceSet devices, LivePreviewManager context)
    {
        return Task.CompletedTask;
    }

    internal virtual Task HandlePause(LivePreviewManager context)
    {
        return Task.CompletedTask;
    }

    internal virtual Task HandlePreviewDeviceChanged(IPreviewDeviceSet devices, LivePreviewManager context)
    {
        return Task.CompletedTask;
    }

    internal virtual Task HandleCaptureStarting(IPreviewDeviceSet devices, LivePreviewManager context)
    {
        return Task.CompletedTask;
    }

    internal virtual Task HandleCaptureStarted(EncodeProcessMonitor monitor, IPreviewUrlsSet previewUrls, LivePreviewManager context)
    {
        return Task.CompletedTask;
    }

    internal virtual Task HandleCaptureStopped(IPreviewDeviceSet devices, LivePreviewManager context)
    {
        return Task.CompletedTask;
    }

    internal virtual Task HandleCaptureStartingFromEditor(LivePreviewManager context)
    {
        return Task.CompletedTask;
    }

    internal virtual async Task HandleShutdown(LivePreviewManager context)
    {
        var monitor = context.PreviewMonitor;

        // With no preview monitor there is nothing to stop, so the state moves straight to
        // ShutdownState.
        if (monitor == null)
        {
            context.State = new ShutdownState();
            return;
        }

        try
        {
            var stopDelay = TimeSpan.FromSeconds(1);
            var killDelay = TimeSpan.FromSeconds(1);

            // Stop is raced against a 1-second delay. If Stop finishes in 300 ms, no kill is sent;
            // if it takes longer, Kill is raced against a second 1-second delay.
            var stopTask = monitor.Stop();
            var stopDelayTask = Task.Delay(stopDelay);

            // WhenAny returns the finished task without rethrowing, so a faulted stop or kill task
            // does not reach the catch; only exceptions thrown while calling Stop or Kill do.
            var finished = await Task.WhenAny(stopTask, stopDelayTask);

            if (finished == stopDelayTask)
            {
                var killDelayTask = Task.Delay(killDelay);
                await Task.WhenAny(monitor.Kill(), killDelayTask);
            }
        }
        catch (Exception ex)
        {
            Logger.Error(ex, "Unable to stop/kill vid-sdk on shutdown.");
        }
        finally
        {
            context.State = new ShutdownState();
        }
    }
    /// <summary>
    /// Kills without trying Stop first and logs any error instead of throwing, so callers never see
    /// a failed kill; a null monitor is a no-op.
    /// </summary>
    protected virtual async Task StopMonitor(EncodeProcessMonitor monitor)
    {
        if (monitor == null)
            return;

        try
        {
            await monitor.Kill();
        }
        catch (Exception e)
        {
            Logger.Error(e, "Unable to stop/kill monitor from LivePreviewStateBase.");
        }
    }
}
