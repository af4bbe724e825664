namespace Pelberia.Data.Queries;

/// <summary>
/// A provider for getting all the local capture events from the local database.
/// </summary>
public interface IDataLocalCaptureEventsProvider
{
  /// <summary>
  /// Looks up the stored state of one local capture event by its id.
  /// </summary>
  Task<LocalCaptureEventState> Get(string localCaptureEventId, CancellationToken cancellation = default);
}
