/*
 * A generic document database contract: store or insert one or many documents, get one by a typed
 * id, query with an optional predicate, remove by one or many ids, and ensure an index.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace Pelberia.Data.OfflineSupport;

public interface ILocalDatabase
{
	Task Store<T>(T document);

	Task Store<T>(IEnumerable<T> documents);

    Task Insert<T>(T document);

    Task Insert<T>(IEnumerable<T> documents);

    Task<T> Get<T, TId>(TId id);

	Task<IEnumerable<T>> Query<T>(Expression<Func<T, bool>> predicate = null);

	Task Remove<T, TId>(TId id);

	Task Remove<T, TId>(IEnumerable<TId> ids);

	Task EnsureIndex<T, TKey>(Expression<Func<T, TKey>> descriptor);
}
