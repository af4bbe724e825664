/*
 * Starts time tracking per presentation view, stops and flushes it, and exposes the last reported
 * values per view as longs.
 */
using Pelberia.Editor.Model.Events;

namespace Pelberia.Editor.Services;

public interface ITimeSpentByEditViewTrackingService
{
    public IReadOnlyDictionary<PresentationViewType, long> LastReportedData { get; }
    void Start();
    void StopAndFlush();
}
