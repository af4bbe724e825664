using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace Pelberia.Data.Local.LiteDb
{
	/// <summary>
	/// The synchronous collection calls that the LiteDB proxies and lock wrappers of this folder
	/// share; AsyncCollectionProxy hands them on as the store-neutral ICollectionProxy.
	/// </summary>
	public interface ISyncCollectionProxy<T>
	{
		int Upsert(IEnumerable<T> documents);
		bool Upsert<TKey>(TKey id, T document);
		void Insert(T document);
		void Insert(IEnumerable<T> documents);
		T FindById<TKey>(TKey id);
		IEnumerable<T> Query(Expression<Func<T, bool>> predicate = null);
		bool Delete<TKey>(TKey id);
		int Delete<TKey>(IEnumerable<TKey> ids);
		bool EnsureIndex<K>(params Expression<Func<T, K>>[] indexDefinitions);
		bool EnsureIndex(string[] indexDefinitions);
	}
}
