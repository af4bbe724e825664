/*
 * Holds the app's telemetry providers, meter and activity source behind one shared instance.
 * InitAndStart must run first to create the meter and source and start the main activity.
 * StartActivity and AddEvent then trace under it, and GetOrCreateInstrument caches metric
 * instruments by name. StopAndFlush stops the main activity, flushes traces and then metrics, and
 * disposes logging and the resend service.
 */
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Diagnostics.Metrics;
using OpenTelemetry.Metrics;
using OpenTelemetry.Trace;

namespace Pelberia.Client.Telemetry;

public class OpenTelemetryClient : IOpenTelemetryClient
{
    private ActivitySource? _activitySource;
    private MeterProvider? _meterProvider;
    private TracerProvider? _tracingProvider;
    private IDisposable? _loggingProvider;
    private IHttpLocalStorageResendService? _localStorageResiliency;
    private ActivityKind _defaultActivityKind;
    private Activity? MainActivity { get; set; }
    public Meter? Meter { get; private set; }

    private readonly ConcurrentDictionary<string, Instrument> _instruments = [];

    public bool ThrowOnNullActivity { get; set; } = true;

    private static readonly AsyncLocal<IOpenTelemetryClient?> _asyncLocalInstance = new();
    private static readonly IOpenTelemetryClient _instance = new OpenTelemetryClient();

    /// <summary>
    /// A value set through SetTestingInstance applies only within the current async flow and the
    /// tasks it starts; everywhere else, the process-wide instance is returned.
    /// </summary>
    public static IOpenTelemetryClient Instance =>
        _asyncLocalInstance.Value ?? _instance;

    public static void SetTestingInstance(IOpenTelemetryClient instance) =>
        _asyncLocalInstance.Value = instance;
    
    public Activity? InitAndStart(
        MeterProvider meterProvider, 
        TracerProvider tracingProvider, 
        IDisposable loggingProvider, 
        IHttpLocalStorageResendService localStorageResiliency,
        string mainActivityName,
        string telemetryName, 
        string? telemetryVersion = null,
        ActivityKind defaultActivityKind = ActivityKind.Internal,
        string? meterName = null)
    {
        _meterProvider = meterProvider;
        _tracingProvider = tracingProvider;
        _loggingProvider = loggingProvider;
        _localStorageResiliency = localStorageResiliency;
        _defaultActivityKind = defaultActivityKind;

        Meter = new Meter(meterName ?? telemetryName, telemetryVersion);
        _activitySource = new ActivitySource(telemetryName, telemetryVersion);
        return MainActivity = StartActivity(mainActivityName);
    }

    public void StopAndFlush()
    {
        MainActivity?.Stop();
        _tracingProvider?.ForceFlush();
        _meterProvider?.ForceFlush();
        _loggingProvider?.Dispose();
        _localStorageResiliency?.Dispose();
    }

    /// <summary>
    /// Returns null before InitAndStart and when no listener samples the activity. With a parent,
    /// the new activity is tied to that parent's context rather than to Activity.Current.
    /// </summary>
    public Activity? StartActivity(string activityName, Activity? parent = null) =>
        parent != null ?
            _activitySource?.StartActivity(activityName, _defaultActivityKind, parent.Context) :
            _activitySource?.StartActivity(activityName, _defaultActivityKind);

    public Activity? AddEvent(string eventName, IDictionary<string, object?>? tags = null)
    {
        // With no current activity this throws by default, or returns null when
        // ThrowOnNullActivity is false.
        if (Activity.Current == null)
        {
            if (ThrowOnNullActivity)
                throw new InvalidOperationException("Trying to track event without started activity");
            return null;
        }
        
        var tmp = new ActivityTagsCollection();
        if (tags != null) 
            foreach (var (key, value) in tags)
                tmp[key] = value;
        return Activity.Current?.AddEvent(new ActivityEvent(eventName, tags: tmp));
    }

    /// <summary>
    /// The factory runs only when the name is not yet cached. Concurrent first calls may each run
    /// it, but only one result is kept.
    /// </summary>
    public Instrument GetOrCreateInstrument(string name, Func<string, Instrument> createInstrument)
        => _instruments.GetOrAdd(name, createInstrument);
}
