/*
 * Times a data operation from construction until disposal and records the elapsed milliseconds as
 * a query-duration histogram point tagged with a description. DataMetric starts a stopwatch in its
 * constructor. On Dispose it stops the stopwatch and passes the elapsed time to
 * RecordQueryDuration on the shared OpenTelemetry client's meter, so it fits a using block around
 * the measured call.
 */
using System.Diagnostics;
using System.Diagnostics.Metrics;
using Pelberia.Client.Telemetry;

namespace Pelberia.Client.Data.Composition.Telemetry;

public sealed class DataMetric : IDisposable
{
    private readonly Stopwatch _sw;
    public DataStoreType StoreType { get; }
    public string Description { get; }

    public DataMetric(DataStoreType storeType, string description)
    {
        StoreType = storeType;
        Description = description;
        _sw = Stopwatch.StartNew();
    }
    
    private void Track()
    {
        OpenTelemetryClient.Instance.Meter.RecordQueryDuration(StoreType, _sw.ElapsedMilliseconds, Description);
    }

    public void Dispose()
    {
        _sw.Stop();
        Track();
    }
}
public static class MeterExtensions
{
    /// <summary>
    /// The as cast yields null when the returned instrument is not a double histogram, which is why
    /// the caller records through a null-conditional call.
    /// </summary>
    public static Histogram<double>? TryGetOnlineQueryHistogram(IOpenTelemetryClient client) => client.GetOrCreateInstrument(
        "editor-client.query.online.duration",
        (name) => client.Meter?.CreateHistogram<double>(name, "ms", "Duration of online queries" )
    ) as Histogram<double>;

    public static void RecordQueryDuration(this Meter meter, DataStoreType storeType, double elapsedMilliseconds, string queryDescription)
    {
        if (meter == null)
        {
            return;
        }
        // Only online queries are recorded; InMemory and Offline throw NotSupportedException, so
        // disposing a DataMetric built for those types throws from Dispose.
        switch (storeType)
        {
            case DataStoreType.Online:
                
                var onlineHistogram = TryGetOnlineQueryHistogram(OpenTelemetryClient.Instance);
                onlineHistogram?.Record(elapsedMilliseconds, new KeyValuePair<string, object?>(Keys.Properties.QueryDescription, queryDescription));
                break;
            case DataStoreType.InMemory:
                throw new NotSupportedException($"Measure for {storeType} is not currently supported");
            case DataStoreType.Offline:
                throw new NotSupportedException($"Measure for {storeType} is not currently supported");
            default:
                throw new ArgumentOutOfRangeException(nameof(storeType), storeType, null);
        }
    }
}
