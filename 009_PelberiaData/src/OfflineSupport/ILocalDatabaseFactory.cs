/*
 * Creates the three local databases (synced, changes and audit) and runs an integrity check on
 * each one; it also serves as a full-text search factory.
 */
using System;

namespace Pelberia.Data.OfflineSupport;

public interface ILocalDatabaseFactory : IDisposable, IFullTextSearchFactory
{
    ILocalDatabase CreateSynced();

    ILocalDatabase CreateChanges();

    ILocalDatabase CreateAudit();

    void IntegrityCheckSynced();

    void IntegrityCheckChanges();

    void IntegrityCheckAudit();
}
