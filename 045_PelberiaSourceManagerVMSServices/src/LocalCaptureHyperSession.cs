/*
 * Connects an EncodeProcessMonitor to the session base. Monitor events update the encoding state,
 * log encoder output, push memory usage and raise preview URLs, and the exit event completes the
 * session's Task. StartProcess resets the state and starts the monitor's process. Disconnect
 * detaches the handlers, stops the process and drops the monitor reference, so later Disconnect
 * calls return at once.
 */
using Serilog;
using Pelberia.Asset.EncodeClient;
using Pelberia.SourceManager.VMS.Services.LivePreview;
using Pelberia.Vid.Sdk.Model.Common;

namespace Pelberia.SourceManager.VMS.Services;

public class LocalCaptureHyperSession : LocalCaptureHyperSessionBase
{
    /// <summary>
    /// Bytes per gigabyte as 2^30, used to turn the reported gigabyte figure into bytes; for
    /// example 1.5 becomes 1,610,612,736.
    /// </summary>
    internal const double Giga = 1_073_741_824;


    private volatile EncodeProcessMonitor? _localCaptureServerProcessMonitor;
    
    public LocalCaptureHyperSession(EncodeProcessMonitor encodeProcessMonitor, CancellationToken ct)
    {
        // Cancellation only ends the Task early so awaiting callers return; the encoder process is
        // not stopped here.
        ct.Register(() =>
        {
            Log.Debug("Cancelling LocalCaptureHyperSession");
            _tcs.TrySetCanceled();
        });
        
        _localCaptureServerProcessMonitor = encodeProcessMonitor;
        _localCaptureServerProcessMonitor.Exited += OnExited;
        _localCaptureServerProcessMonitor.EncodingStateChanged += OnEncodingStateChanged;
        _localCaptureServerProcessMonitor.LineReceived += OnLineReceived;
        _localCaptureServerProcessMonitor.PreviewCreated += OnPreviewUrlCreated;
        _localCaptureServerProcessMonitor.StatsReceived += OnStatsReceived;

        _state = EncodingState.NotStarted;
        
        Monitor = encodeProcessMonitor;
    }

    public override void StartProcess()
    { 
        _state = EncodingState.NotStarted;
        _localCaptureServerProcessMonitor!.StartProcess();
    }

    private void OnStatsReceived(object? sender, StatsReceivedEventArgs e)
    {
        // Every stats message is logged, but memory is published only when the stats carry a
        // gigabyte figure.
        Log.Information("VidSdk Stats: {Stats}", e.Stats);
        
        //Convert to bytes
        if(e.Stats is {MetricsProcess.HasGigabytesMem: true}) 
            MemoryUsageSubject.OnNext((ulong)(e.Stats.MetricsProcess.GigabytesMem * Giga));
    }

    private void OnLineReceived(object? sender, LineReceivedEventArgs e)
    {
        Log.Information("VidSDK: {Line}", e.Line);
    }

    private void OnEncodingStateChanged(object? sender, EncodingStateChangedEventArgs e)
    {
        _state = e.NewState;
    }

    private void OnPreviewUrlCreated(object? sender, PreviewCreatedEventArgs args)
    {
        RaisePreviewUrlsChanged(new PreviewUrlsSet
        {
            Video = args.VideoUrl,
            Audio = args.AudioUrl
        });
    }

    private void OnExited(object? sender, ExitedEventArgs e)
    {
        if (!e.Success)
            Log.Warning("VidSdk Error: {Error}", e.Error);

        // The exit error, null on success, becomes the Task result; if cancellation already
        // completed the Task, TrySetResult does nothing.
        _tcs.TrySetResult(e.Error);
    }

    public override async Task Disconnect()
    {
        Log.Information("Disconnecting LocalCapture Session");
        if (_localCaptureServerProcessMonitor is null) return;
        
        // Exit, state and preview handlers come off before Stop, so stopping neither resolves the
        // Task nor raises preview URLs; log and stats handlers stay attached until Stop finishes
        // so that output is still recorded.
        _localCaptureServerProcessMonitor.Exited -= OnExited;
        _localCaptureServerProcessMonitor.EncodingStateChanged -= OnEncodingStateChanged;
        _localCaptureServerProcessMonitor.PreviewCreated -= OnPreviewUrlCreated;
        
        await _localCaptureServerProcessMonitor.Stop();
        
        _localCaptureServerProcessMonitor.StatsReceived -= OnStatsReceived;
        _localCaptureServerProcessMonitor.LineReceived -= OnLineReceived;
        // With the field cleared, a second Disconnect returns immediately.
        _localCaptureServerProcessMonitor = null;
    }
}
