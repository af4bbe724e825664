/*
 * Serves operations data with several routes. Job, ticket, logging configuration and tracker
 * lookups go only to the web provider through QueryOnlineOnly. Pending tracking requests come only
 * from the local provider, and jobs by assignee use the shared Query path. Saving a tracking
 * record goes only to the web provider, and deleting through the interface is not supported.
 */
using Pelberia.Data.OfflineSupport;
using LanvaLix.Operations;
using LanvaLix.Operations.WorkflowConfigurations;
using LanvaLix.Payroll;
using LanvaLix.Ticketing;

namespace Pelberia.Baseball.Data.Provider;

/// <summary>
/// IOperationsDataProvider implementation supporting offline.
/// </summary>
/// <remarks>
/// Internal class controlled by the offline module.
/// It serves as the offline mode's IOperationsDataProvider and
/// uses the web provider and local provider interfaces for backing logic.
/// </remarks>
internal sealed class OperationsDataProvider(IOfflineSupportDataProviderContext context, IOperationsDataProvider webProvider, IOperationsDataProvider localProvider, IPermanentStore<BaseballLoggerTracking> store)
  : OfflineSupportDataProviderBase<IOperationsDataProvider>(context, webProvider, localProvider), IOperationsDataProvider
{
  private readonly IPermanentStore<BaseballLoggerTracking> _store = store;

  public Task<Job?> GetJob(string jobId, CancellationToken cancellation = default) => QueryOnlineOnly(()=> Web.GetJob(jobId, cancellation), cancellation);
  
  public Task<IEnumerable<Ticket>> GetLoggerTickets(string gameId, CancellationToken cancellation = default) => QueryOnlineOnly(() => Web.GetLoggerTickets(gameId, cancellation), cancellation);
  
  public Task<BatballLoggerGameLoggingConfiguration?> GetLoggingConfiguration(string gameId, CancellationToken cancellation = default) => QueryOnlineOnly(() => Web.GetLoggingConfiguration(gameId, cancellation), cancellation);
  
  public Task<GameTracker?> GetGameTracker(uint gameIid, CancellationToken cancellation = default) => QueryOnlineOnly(() => Web.GetGameTracker(gameIid, cancellation), cancellation);
  
  /// <summary>
  /// Calls the local provider directly, without any base class wrapper.
  /// </summary>
  public Task<IEnumerable<BaseballLoggerTracking>> GetPendingRequests(CancellationToken cancellation = default) => Local.GetPendingRequests(cancellation);

  public Task<IEnumerable<Job>> GetByAssignee(string userId, CancellationToken cancellation = default)
  {
    // Passes a condition that is always false and no refresh action.
    return Query(p => p.GetByAssignee(userId, cancellation), () => false, null, cancellation);
  }

  /// <summary>
  /// Only the web provider receives the record, inside ExecuteOnlineOnly. The local provider is not
  /// called here.
  /// </summary>
  Task IOperationsDataProvider.Save(BaseballLoggerTracking record) => ExecuteOnlineOnly(() => Web.Save(record));

  /// <summary>
  /// Deleting through this interface always throws InvalidOperationException and touches neither
  /// provider.
  /// </summary>
  Task IOperationsDataProvider.Delete(string id) => throw new InvalidOperationException();
}
