using System.Diagnostics;
using System.Diagnostics.Metrics;
using OpenTelemetry.Metrics;
using OpenTelemetry.Trace;

namespace Pelberia.Client.Telemetry;

public interface IOpenTelemetryClient
{
    /// <summary>
    /// A <see cref="System.Diagnostics.Metrics.Meter"/> instance to use for creating measurements.
    /// </summary>
    Meter Meter { get; }

    /// <summary>
    /// Throws a <see cref="System.InvalidOperationException"/> exception when the telemetry API is used prior to the client being ready.
    /// </summary>
    bool ThrowOnNullActivity { get; set; }
    /// <summary>
    /// Takes the meter, tracer and logging providers together with the resend service, then starts
    /// and returns the main activity.
    /// </summary>
    Activity InitAndStart(
        MeterProvider meterProvider,
        TracerProvider tracingProvider,
        IDisposable loggingProvider,
        IHttpLocalStorageResendService localStorageResiliency,
        string mainActivityName,
        string telemetryName,
        string? telemetryVersion = null,
        ActivityKind defaultActivityKind = ActivityKind.Internal,
        string? meterName = null);

    void StopAndFlush();

    /// <summary>
    /// Returns null when no activity is created, unless ThrowOnNullActivity is set.
    /// </summary>
    Activity? StartActivity(string activityName, Activity? parent = null);
    Activity? AddEvent(string eventName, IDictionary<string, object>? tags = null);
    
    /// <summary>
    /// The factory receives the instrument name and builds the instrument when none exists for that
    /// name.
    /// </summary>
    Instrument GetOrCreateInstrument(string name, Func<string, Instrument> createInstrument);
}
