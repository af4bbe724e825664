/*
 * Logs audit records for entities of type T, given as whole entities, as sequences of entities, or
 * only as ids. Every entry has a mode, a storage, an operation, a result and an optional elapsed
 * time. The enums below define the values those fields can take.
 */
using System;
using System.Collections.Generic;
using LanvaLix.Assets;
using LanvaLix.Config;
using LanvaLix.Editor;
using LanvaLix.Sport;

namespace Pelberia.Data.OfflineSupport.Audit;

public interface IAuditStore<T>
{
    void Log(T entity, OperationMode mode, StorageType storage, OperationType operation, OperationResult result, TimeSpan? elapsed = null);

    void Log(IEnumerable<T> entities, OperationMode mode, StorageType storage, OperationType operation, OperationResult result, TimeSpan? elapsed = null);

    void Log(IEnumerable<string> entityIds, OperationMode mode, StorageType storage, OperationType operation, OperationResult result, TimeSpan? elapsed = null);
}

public enum OperationMode
{
    OnDemand,
    Sync
}
public enum OperationResult
{
    NotAvailable,
    Success,
    Error
}
/// <summary>
/// Register and Check appear here alongside Add, Delete and Update, so audit operations cover more
/// than the three kinds in ChangeType.
/// </summary>
public enum OperationType
{
    Add,
    Delete,
    Update,
    Register,
    Check
}
public enum StorageType
{
    Transient,
    Online,
    Offline
}
