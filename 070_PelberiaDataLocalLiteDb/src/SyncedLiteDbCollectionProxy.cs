/*
 * Serializes every call on one collection proxy by locking on a shared object, which the database
 * proxy sets to its LiteDatabase. Most calls check a cancellation token both before and after
 * taking the lock, so they fail with OperationCanceledException once the database is being
 * disposed. Reads also retry on InvalidOperationException while still holding the lock.
 * EnsureIndex calls take the lock but skip the token checks.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading;
using LiteDB;
using Polly;
using Polly.Retry;

namespace Pelberia.Data.Local.LiteDb
{
	internal sealed class SyncedLiteDbCollectionProxy<T> : ISyncCollectionProxy<T>
	{
		private const int MaxReadRetryAttempts = 2;
		private readonly LiteDbCollectionProxy<T> _collection;
		private readonly object _lockObject;
		private readonly CancellationToken _cancellation;
		private readonly RetryPolicy _readRetryPolicy;

		internal SyncedLiteDbCollectionProxy(LiteDbCollectionProxy<T> collection, object lockObject, CancellationToken cancellation)
		{
			_collection = collection;
			_lockObject = lockObject;
			_cancellation = cancellation;
			// Two retries after the first try, waiting attempt × 0.25 s, that is 0.25 s then 0.5
			// s. A read therefore runs at most three times.
			_readRetryPolicy = Policy.Handle<InvalidOperationException>().WaitAndRetry(MaxReadRetryAttempts, attempt => TimeSpan.FromSeconds(attempt * 0.25));
		}

		private TResult Execute<TResult>(Func<TResult> action)
		{
			_cancellation.ThrowIfCancellationRequested();
			// The second check catches a cancel that happened while this thread was waiting for
			// the lock.
			lock (_lockObject)
			{
				_cancellation.ThrowIfCancellationRequested();
				return action();
			}
		}

		private void Execute(Action action)
		{
			_cancellation.ThrowIfCancellationRequested();
			lock (_lockObject)
			{
				_cancellation.ThrowIfCancellationRequested();
				action();
			}
		}

		public int Upsert(IEnumerable<T> documents) => Execute(() => _collection.Upsert(documents));
		public bool Upsert<TKey>(TKey id, T document) => Execute(() => _collection.Upsert<TKey>(id, document));
		public void Insert(T document) => Execute(() => _collection.Insert(document));
		public void Insert(IEnumerable<T> documents) => Execute(() => _collection.Insert(documents));
		public void Update(IEnumerable<T> documents) => Execute(() => _collection.Update(documents));
		public void Update<TKey>(TKey id, T document) => Execute(() => _collection.Update<TKey>(id, document));
		/// <summary>
		/// The retry runs inside the lock, so other callers on the same lock wait through the
		/// delays as well.
		/// </summary>
		public T FindById<TKey>(TKey id) => Execute(() => _readRetryPolicy.Execute(() => _collection.FindById<TKey>(id)));
		public IEnumerable<T> Query(Expression<Func<T, bool>> predicate = null) => Execute(() => _readRetryPolicy.Execute(() => _collection.Query(predicate)));
		public bool Delete<TKey>(TKey id) => Execute(() => _collection.Delete<TKey>(id));
		public int Delete<TKey>(IEnumerable<TKey> ids) => Execute(() => _collection.Delete<TKey>(ids));

		public int Delete(Expression<Func<T, bool>> predicate) => Execute(() => _collection.Delete(predicate));
		public int DeleteAll() => Execute(() => _collection.DeleteAll());

		/// <summary>
		/// The lock is taken without the cancellation checks, so index setup still runs after a
		/// cancel if the lock is free.
		/// </summary>
		public bool EnsureIndex<K>(params Expression<Func<T, K>>[] indexDefinitions)
		{
			lock (_lockObject)
			{
				return _collection.EnsureIndex(indexDefinitions);
			}
		}

		public bool EnsureIndex(string[] indexDefinitions)
		{
			lock (_lockObject)
			{
				return _collection.EnsureIndex(indexDefinitions);
			}
		}

		public int Count() => Execute(() => _collection.Count());

		public int Update(Expression<Func<T, T>> updater, Expression<Func<T, bool>> selector) => Execute(() => _collection.Update(updater, selector));
	}
}
