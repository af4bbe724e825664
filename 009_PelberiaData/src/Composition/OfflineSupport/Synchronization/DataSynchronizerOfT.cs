namespace Pelberia.Data.Composition.OfflineSupport.Synchronization;

/// <summary>
/// One pass of pushing the pending local changes of one entity type to the service; the
/// synchronizer factory builds one per collection and the wiring runs it as a chain step.
/// </summary>
public delegate Task DataSynchronizer<T>(CancellationToken cancellation);
