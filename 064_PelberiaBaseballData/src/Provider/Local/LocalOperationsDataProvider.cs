/*
 * Saves, reads and deletes logger-tracking records in a local store. The job, ticket,
 * logging-configuration and game-tracker lookups throw InvalidOperationException, and jobs by
 * assignee come back empty.
 */
using Pelberia.Data.OfflineSupport;
using LanvaLix.Operations;
using LanvaLix.Operations.WorkflowConfigurations;
using LanvaLix.Payroll;
using LanvaLix.Ticketing;
using System.Linq.Expressions;

namespace Pelberia.Baseball.Data.Provider.Local;

internal sealed class LocalOperationsDataProvider(IPermanentStore<BaseballLoggerTracking> store, IdFactory idFactory) : ILocalDataProvider, IOperationsDataProvider
{
    private readonly IdFactory _idFactory = idFactory;
    private readonly IPermanentStore<BaseballLoggerTracking> _store = store;

    IOperationsDataProvider IOperationsDataProvider.Local => this;
    Task<Job> IOperationsDataProvider.GetJob(string jobId, CancellationToken cancellation) => throw new InvalidOperationException();
    Task<IEnumerable<Ticket>> IOperationsDataProvider.GetLoggerTickets(string gameId, CancellationToken cancellation) => throw new InvalidOperationException();
    Task<BatballLoggerGameLoggingConfiguration> IOperationsDataProvider.GetLoggingConfiguration(string gameId, CancellationToken cancellation) => throw new InvalidOperationException();
    Task<GameTracker> IOperationsDataProvider.GetGameTracker(uint gameIid, CancellationToken cancellation) => throw new InvalidOperationException();

    public Task<IEnumerable<BaseballLoggerTracking>> GetPendingRequests(CancellationToken cancellation = default) => _store.QueryAsync(null, cancellation);
    Task<IEnumerable<Job>> IOperationsDataProvider.GetByAssignee(string userId, CancellationToken cancellation) => Task.FromResult(Enumerable.Empty<Job>());

    public Task Save(BaseballLoggerTracking record)
    {
        // Save fills missing fields before writing: an empty Id gets a new one from the id
        // factory, and a default Updated gets the current local time.
        if (string.IsNullOrEmpty(record.Id))
        {
            record.Id = _idFactory.CreateId();
        }
        if (record.Updated == default)
        {
            record.Updated = DateTime.Now;
        }

        try
        {
            // If the write throws, a warning is logged, Recreate is called and the write is tried
            // once more. An exception from that second attempt propagates out of Save.
            _store.Refresh(record);
        }
        catch (Exception ex)
        {
            this.LogWarning("PelberiaData", ex, "Failed to save {EntityType} {EntityId} to local database.", [record.GetType().Name, record.Id]);
            _store.Recreate();
            _store.Refresh(record);
        }
        return Task.CompletedTask;
    }

    public Task Delete(string entityId)
    {
        // The single id is wrapped in a one-item collection for the store's batch Remove.
        _store.Remove([entityId]);
        return Task.CompletedTask;
    }
}
