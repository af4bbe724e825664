/*
 * Drives live preview as a state machine. Each public Handle method logs the current state, then
 * runs the matching handler of that state on the thread pool while holding a one-slot semaphore,
 * so handlers never overlap. Handlers change the manager through its internal setters. The State
 * setter checks each move against a table of allowed type pairs, but accepts ShutdownState and
 * FailedState from anywhere. PreviewUrls and IsPreviewAvailable push to Rx subjects only when the
 * value actually changes, and the PreviewMonitor setter moves event subscriptions from the old
 * monitor to the new one.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Asset.EncodeClient;
using Pelberia.SourceManager.VMS.Services.Interfaces;
using Pelberia.Vid.Sdk.Model.Encode;
using ILogger = Serilog.ILogger;

namespace Pelberia.SourceManager.VMS.Services.LivePreview;

public class LivePreviewManager : ILivePreviewManager
{
    private IPreviewUrlsSet _previewUrls;
    private bool _isPreviewAvailable;
    /// <summary>
    /// Only written through PreviewMonitor, so the attached event handlers always follow whichever
    /// monitor is stored here.
    /// </summary>
    private EncodeProcessMonitor _previewMonitor;
    private LivePreviewStateBase _state;
    private ILogger _logger;

    protected ILogger Logger => _logger ??= Serilog.Log.ForContext(this.GetType());

    /// <summary>
    /// Subject.OnNext calls subscribers synchronously, so observers run on the thread that sets the
    /// property; inside a handler, that is a thread-pool thread holding _lock. A Subject keeps no
    /// last value, so late subscribers see only later changes.
    /// </summary>
    private readonly Subject<IPreviewUrlsSet> _previewUrlChanged = new();
    private readonly Subject<bool> _isPreviewAvailableChanged = new();

    /// <summary>
    /// Each entry is (from state type, to state type, label). Validation uses only the two types;
    /// the label, a handler name or "Exception", is read only by FormatStatesAsDOT. A pair missing
    /// here, such as PreviewRunningState to PreviewRunningState, makes the State setter throw.
    /// </summary>
    private readonly List<(Type, Type, string)> _allowedTransitions = new()
    {
        (typeof(InitialState), typeof(CaptureStartingState), nameof(LivePreviewStateBase.HandleCaptureStarting)),
        (typeof(InitialState), typeof(CaptureStartingPreviewPausedState), nameof(LivePreviewStateBase.HandleCaptureStartingFromEditor)),
        (typeof(InitialState), typeof(PreviewRunningState), nameof(LivePreviewStateBase.HandleResume)),
        (typeof(WaitingForDeviceState), typeof(PreviewRunningState), nameof(LivePreviewStateBase.HandlePreviewDeviceChanged)),
        (typeof(PreviewRunningState), typeof(PreviewPausedState), nameof(LivePreviewStateBase.HandlePause)),
        (typeof(PreviewRunningState), typeof(CaptureStartingState), nameof(LivePreviewStateBase.HandleCaptureStarting)),
        (typeof(PreviewRunningState), typeof(CaptureStartingPreviewPausedState), nameof(LivePreviewStateBase.HandleCaptureStartingFromEditor)),
        (typeof(PreviewRunningState), typeof(WaitingForDeviceState), nameof(Exception)),
        (typeof(PreviewPausedState), typeof(PreviewRunningState), nameof(LivePreviewStateBase.HandleResume)),
        (typeof(PreviewPausedState), typeof(CapturePreviewPausedState), nameof(LivePreviewStateBase.HandleCaptureStarted)),
        (typeof(PreviewPausedState), typeof(InitialState), nameof(Exception)),
        (typeof(CaptureStartingState), typeof(CaptureRunningState), nameof(LivePreviewStateBase.HandleCaptureStarted)),
        (typeof(CaptureStartingState), typeof(InitialState), nameof(LivePreviewStateBase.HandleCaptureStopped)),
        (typeof(CaptureStartingPreviewPausedState), typeof(CapturePreviewPausedState), nameof(LivePreviewStateBase.HandleCaptureStarted)),
        (typeof(CaptureStartingPreviewPausedState), typeof(PreviewPausedState), nameof(LivePreviewStateBase.HandleCaptureStopped)),
        (typeof(CaptureRunningState), typeof(CapturePreviewPausedState), nameof(LivePreviewStateBase.HandlePause)),
        (typeof(CaptureRunningState), typeof(PreviewRunningState), nameof(LivePreviewStateBase.HandleCaptureStopped)),
        (typeof(CaptureRunningState), typeof(WaitingForDeviceState), nameof(Exception)),
        (typeof(CapturePreviewPausedState), typeof(CaptureRunningState), nameof(LivePreviewStateBase.HandleResume)),
        (typeof(CapturePreviewPausedState), typeof(PreviewPausedState), nameof(LivePreviewStateBase.HandleCaptureStopped)),
        (typeof(ShutdownState), typeof(ShutdownState), nameof(LivePreviewStateBase.HandleShutdown)),
    };

    public LivePreviewManager(string vidSdkLogLevel)
    {
        VidSdkLogLevel = vidSdkLogLevel;
        // The backing field starts false, so this goes through the setter and emits true, but
        // nothing can be subscribed yet, so no observer sees it.
        IsPreviewAvailable = true;
        // Assigned to the field directly, because validation rejects a null old state.
        _state = new InitialState();
    }

    public IObservable<IPreviewUrlsSet> PreviewUrlsChanged => _previewUrlChanged;

    public IObservable<bool> IsPreviewAvailableChanged => _isPreviewAvailableChanged;

    public async Task HandlePreviewDeviceChanged(IPreviewDeviceSet devices)
    {
        // State is read here before the lock is taken, so the logged state can differ from the one
        // that finally handles the call.
        Logger.Debug($"Live preview manager {nameof(HandlePreviewDeviceChanged)} on {State}");

        await AtomicOnThreadPool(() => State.HandlePreviewDeviceChanged(devices, this));
    }

    public async Task HandleShutdown()
    {
        Logger.Debug($"Live preview manager {nameof(HandleShutdown)} on {State}");

        await AtomicOnThreadPool(() => State.HandleShutdown(this));
    }

    public async Task HandleResume(IPreviewDeviceSet? devices = null)
    {
        Logger.Debug($"Live preview manager {nameof(HandleResume)} on {State}");

        // devices may be null and is passed to the state handler unchanged.
        await AtomicOnThreadPool(() => State.HandleResume(devices, this));
    }

    public async Task HandlePause()
    {
        Logger.Debug($"Live preview manager {nameof(HandlePause)} on {State}");

        await AtomicOnThreadPool(() => State.HandlePause(this));
    }

    public async Task HandleCaptureStarting(IPreviewDeviceSet devices)
    {
        Logger.Debug($"Live preview manager {nameof(HandleCaptureStarting)} on {State}");

        await AtomicOnThreadPool(() => State.HandleCaptureStarting(devices, this));
    }

    public async Task HandleCaptureStartingFromEditor()
    {
        Logger.Debug($"Live preview manager {nameof(HandleCaptureStartingFromEditor)} on {State}");

        await AtomicOnThreadPool(() => State.HandleCaptureStartingFromEditor(this));
    }


    public async Task HandleCaptureStarted(EncodeProcessMonitor otherMonitor, IPreviewUrlsSet previewUrls)
    {
        Logger.Debug($"Live preview manager {nameof(HandleCaptureStarted)} on {State}");
        // The capture monitor and its URLs go to the state as given; PreviewPausedState wraps them
        // into CaptureMonitor and leaves PreviewMonitor alone.
        await AtomicOnThreadPool(() => State.HandleCaptureStarted(otherMonitor, previewUrls, this));
    }

    public async Task HandleCaptureStopped(IPreviewDeviceSet devices)
    {
        Logger.Debug($"Live preview manager {nameof(HandleCaptureStopped)} on {State}");

        await AtomicOnThreadPool(() => State.HandleCaptureStopped(devices, this));
    }

    /// <summary>
    /// Assigning FailedState goes through the State setter, which accepts FailedState from any
    /// current state without an entry in _allowedTransitions.
    /// </summary>
    internal void Failed(Exception exception)
    {
        // Does not take _lock, so it can be called from inside a running handler without waiting
        // on the semaphore.
        Logger.Error(exception, $"Live preview manager {nameof(Failed)} on {State}");
        State = new FailedState(exception);
    }

    public IPreviewUrlsSet PreviewUrls
    {
        get => _previewUrls;
        internal set
        {
            // Interfaces cannot overload !=, so this compares references: a new PreviewUrlsSet
            // holding the same URLs still counts as a change and is published, while setting the
            // same instance again is ignored.
            if (_previewUrls != value)
            {
                Logger.Verbose("Live preview manager set PreviewUrl from {@oldValue} to {@newValue}", _previewUrls, value);
                _previewUrls = value;
                _previewUrlChanged.OnNext(value);
            }
        }
    }

    public bool IsPreviewAvailable
    {
        get => _isPreviewAvailable;
        internal set
        {
            // Only a real change is logged and published; setting false twice in a row emits once.
            if (_isPreviewAvailable != value)
            {
                Logger.Verbose("Live preview manager set IsPreviewAvailable from {@oldValue} to {@newValue}", _isPreviewAvailable, value);
                _isPreviewAvailable = value;
                _isPreviewAvailableChanged.OnNext(value);
            }
        }
    }

    internal LivePreviewStateBase State
    {
        get => _state;
        set
        {
            // Validation runs first, so a rejected transition throws before logging or assignment
            // and leaves _state on the old state.
            ValidateStateTransition(_state, value);
            Logger.Information("Live preview manager switched from {oldState} to {newState}", _state, value);
            _state = value;
        }
    }

    internal EncodeProcessMonitor PreviewMonitor
    {
        get => _previewMonitor;
        set
        {
            // Detaching before attaching means that assigning the same monitor again leaves each
            // handler attached once, and assigning null only detaches the old monitor.
            DetachEvents(_previewMonitor);
            _previewMonitor = value;
            AttachEvents(_previewMonitor);
        }
    }

    internal EncodeMonitorPreviewUrlDecorator CaptureMonitor { get; set; }

    internal IPreviewDeviceSet PreviewDevices { get; set; }

    internal string VidSdkLogLevel { get; }

    private void AttachEvents(EncodeProcessMonitor monitor)
    {
        if (monitor == null)
            return;

        monitor.PreviewCreated += OnMonitorPreviewCreated;
        monitor.ProgressChanged += OnMonitorProgressChanged;
        monitor.EncodingStateChanged += OnMonitorEncodingStateChanged;

        monitor.Exited += OnMonitorExited;
        monitor.LineReceived += OnMonitorLineReceived;
        monitor.StatsReceived += OnStatsReceived;
    }

    /// <summary>
    /// One slot, shared by all public Handle methods. SemaphoreSlim is not reentrant, so a state
    /// handler that called a public Handle method on the same manager would wait on itself forever.
    /// </summary>
    private readonly SemaphoreSlim _lock = new(1, 1);

    private void DetachEvents(EncodeProcessMonitor monitor)
    {
        if (monitor == null)
            return;

        monitor.PreviewCreated -= OnMonitorPreviewCreated;
        monitor.ProgressChanged -= OnMonitorProgressChanged;
        monitor.EncodingStateChanged -= OnMonitorEncodingStateChanged;

        monitor.Exited -= OnMonitorExited;
        monitor.LineReceived -= OnMonitorLineReceived;
        monitor.StatsReceived -= OnStatsReceived;
    }

    private void OnMonitorLineReceived(object? sender, LineReceivedEventArgs e)
    {
        Logger.Debug("VidSdk: {Line}", e.Line);
    }

    private void OnStatsReceived(object? sender, StatsReceivedEventArgs e)
    {
        Logger.Debug("VidSdk Stats: {Stats}", e.Stats?.ToString());
    }

    /// <summary>
    /// Only failed exits are logged; a successful exit produces no output.
    /// </summary>
    private void OnMonitorExited(object? sender, ExitedEventArgs e)
    {
        if (!e.Success)
            Logger.Warning("VidSdk Error: {Error}", e.Error?.ToString());
    }

    private void OnMonitorEncodingStateChanged(object? sender, EncodingStateChangedEventArgs e)
    {
    }


    private void OnMonitorProgressChanged(object? sender, EncodeProgressEventArgs e)
    {
    }

    private void OnMonitorPreviewCreated(object? sender, PreviewCreatedEventArgs e)
    {

    }

    private async Task AtomicOnThreadPool(Func<Task> task)
    {
        // Task.Run moves both the wait and the handler off the caller's context, and the returned
        // task carries the handler's completion or exception back to the caller.
        await Task.Run(async () =>
        {
            await _lock.WaitAsync();
            try
            {
                await task();
            }
            finally
            {
                // Released in finally, so a throwing handler does not leave later calls blocked.
                _lock.Release();
            }
        });
    }

    private void ValidateStateTransition(LivePreviewStateBase oldState, LivePreviewStateBase newState)
    {
        // Null on either side throws ArgumentNullException before any table lookup.
        oldState = oldState ?? throw new ArgumentNullException(nameof(oldState));
        newState = newState ?? throw new ArgumentNullException(nameof(newState));

        // Any state may move to ShutdownState or FailedState, whatever the table holds.
        if(newState is ShutdownState || newState is FailedState)
            return;

        // Exact runtime types are compared, so a subclass of a listed state would not match its
        // base's entries.
        var key = (oldState.GetType(), newState.GetType());

        if (!_allowedTransitions.Select(t => (t.Item1, t.Item2)).Contains(key))
        {
            Logger.Error("Cannot switch from state {oldState} to state {newState}. Transition not registered.", oldState, newState);
            throw new InvalidOperationException($"Cannot switch from state {oldState} to {newState}");
        }
    }

    /// <summary>
    /// Builds a Graphviz DOT digraph of the table, removing "State" from type names and "Handle"
    /// from labels. For example, (PreviewPausedState, PreviewRunningState, "HandleResume") becomes
    /// PreviewPaused -&gt; PreviewRunning [ label = "Resume()" ], and entries labelled Exception
    /// show as Exception().
    /// </summary>
    private string FormatStatesAsDOT()
    {
        var states = _allowedTransitions
            .Select(t =>
            {
                string from = t.Item1.Name.Replace("State", string.Empty);
                string to = t.Item2.Name.Replace("State", string.Empty);
                string action = t.Item3.Replace("Handle", string.Empty);

                return $"{from} -> {to} [ label = \"{action}()\" ]";
            }).ToList();

        var str = new StringBuilder();
        str.AppendLine("digraph {");
        foreach (var s in states)
            str.AppendLine($"  {s}");

        str.Append("}");

        return str.ToString();
    }
}
