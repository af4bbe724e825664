/*
 * Wraps one document collection of type T. It offers upsert, insert, lookup by id, predicate query
 * and delete by id, with single and batch forms that return an int, plus index and collection
 * creation.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace Pelberia.Data.Local;

public interface ICollectionProxy<T>
{
	Task<int> Upsert(T document);

	Task<int> Upsert(IEnumerable<T> documents);

	Task<int> Insert(T document);

	Task<int> Insert(IEnumerable<T> documents);

	Task<T> FindById<TKey>(TKey id);

	Task<IEnumerable<T>> Query(Expression<Func<T, bool>> predicate = null);

	Task<int> Delete<TKey>(TKey id);

	Task<int> Delete<TKey>(IEnumerable<TKey> ids);

	Task<bool> EnsureIndex<K>(params Expression<Func<T, K>>[] indexDefinitions);

	Task CreateCollection();
}
