/*
 * A disposable handle to one local database. It gives out typed collections by name, ensures
 * collections and indexes, runs an integrity check and reports the database path.
 */
using System;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace Pelberia.Data.Local;

public interface IDatabaseProxy : IDisposable
{
    ICollectionProxy<T> GetCollection<T>(string collectionName);

    void IntegrityCheck();

    Task EnsureIndex<T, TKey>(string collectionName, Expression<Func<T, TKey>> descriptor);

    Task EnsureCollection<T>(string collectionName);

    string GetDatabasePath();
}
