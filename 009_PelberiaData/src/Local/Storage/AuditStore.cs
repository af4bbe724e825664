/*
 * Writes audit records for entities of type T into a local database. Each Log overload turns its
 * input into audit objects through an AuditFactory built from the given IdSelector, then inserts
 * them. The input can be one entity, several entities or bare entity ids. The database delegate is
 * called again on every Log call, so no database is held between calls.
 */
using Pelberia.Data.OfflineSupport;
using Pelberia.Data.OfflineSupport.Audit;

namespace Pelberia.Data.Local.Storage;

public class AuditStore<T> : IAuditStore<T>
{
    private readonly Func<ILocalDatabase> _dbFactory;
    private readonly AuditFactory<T> _auditFactory;

    public AuditStore(Func<ILocalDatabase> dbFactory, IdSelector idSelector)
    {
        _dbFactory = dbFactory;
        _auditFactory = new AuditFactory<T>(idSelector);
    }

    public void Log(T entity, OperationMode mode, StorageType storage, OperationType operation, OperationResult result, TimeSpan? elapsed = null)
    {
        var db = _dbFactory();
        var audit = _auditFactory.Create(entity, mode, storage, operation, result, elapsed);
        db.Insert(audit);
    }

    /// <summary>
    /// The Select is deferred, so audits are created only as Insert enumerates the sequence, and an
    /// empty input hands Insert an empty sequence.
    /// </summary>
    public void Log(IEnumerable<T> entities, OperationMode mode, StorageType storage, OperationType operation, OperationResult result, TimeSpan? elapsed = null)
    {
        var db = _dbFactory();
        var audits = entities.Select(entity => _auditFactory.Create(entity, mode, storage, operation, result, elapsed));
        db.Insert(audits);
    }

    public void Log(IEnumerable<string> entityIds, OperationMode mode, StorageType storage, OperationType operation, OperationResult result, TimeSpan? elapsed = null)
    {
        var db = _dbFactory();
        var audits = entityIds.Select(eId => _auditFactory.Create(eId, mode, storage, operation, result, elapsed));
        db.Insert(audits);
    }
}
