/*
 * Carries the storage and operation for audit entries, along with a read-only mode. Log records a
 * result with an optional elapsed time, UseFor returns a context for a given storage and optional
 * operation, and GetDescriptor returns a string.
 */
using System;
using System.Collections.Concurrent;

namespace Pelberia.Data.OfflineSupport.Audit;

public interface IAuditContext
{
    StorageType? Storage { get; set; }

    OperationType Operation { get; set; }

    OperationMode Mode { get; }

    void Log(StorageType storageType, OperationResult logResult, TimeSpan? elapsed = null);

    IAuditContext UseFor(StorageType storage, OperationType? operation = null);

    string GetDescriptor();
}
