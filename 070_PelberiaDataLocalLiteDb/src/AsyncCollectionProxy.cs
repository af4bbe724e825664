using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace Pelberia.Data.Local.LiteDb
{
	/// <summary>
	/// Gives a LiteDB collection the task-based ICollectionProxy shape; LiteDB works synchronously,
	/// so each call runs at once and returns a finished task. Counts are of affected documents.
	/// </summary>
	internal sealed class AsyncCollectionProxy<T> : ICollectionProxy<T>
	{
		private readonly ISyncCollectionProxy<T> _collection;

		public AsyncCollectionProxy(ISyncCollectionProxy<T> collection)
		{
			_collection = collection;
		}

		public Task<int> Upsert(T document) => Task.FromResult(_collection.Upsert(new[] { document }));

		public Task<int> Upsert(IEnumerable<T> documents) => Task.FromResult(_collection.Upsert(documents));

		public Task<int> Insert(T document)
		{
			_collection.Insert(document);
			return Task.FromResult(1);
		}

		public Task<int> Insert(IEnumerable<T> documents)
		{
			var list = documents.ToList();
			_collection.Insert(list);
			return Task.FromResult(list.Count);
		}

		public Task<T> FindById<TKey>(TKey id) => Task.FromResult(_collection.FindById(id));

		public Task<IEnumerable<T>> Query(Expression<Func<T, bool>> predicate = null) => Task.FromResult(_collection.Query(predicate));

		public Task<int> Delete<TKey>(TKey id) => Task.FromResult(_collection.Delete(id) ? 1 : 0);

		public Task<int> Delete<TKey>(IEnumerable<TKey> ids) => Task.FromResult(_collection.Delete(ids));

		public Task<bool> EnsureIndex<K>(params Expression<Func<T, K>>[] indexDefinitions) => Task.FromResult(_collection.EnsureIndex(indexDefinitions));

		/// <summary>
		/// LiteDB makes a collection on its first write, so there is nothing to do ahead of it.
		/// </summary>
		public Task CreateCollection() => Task.CompletedTask;
	}
}
