/*
 * Adapts a LiteDB collection to the synchronous collection-proxy interface. It wraps generic ids
 * in BsonValue keys and turns query results into lists. Batch writes, and building the id array
 * for a batch delete, hold a lock on the caller's sequence while it is read. EnsureIndex tries
 * each definition in turn. When LiteDB throws, the index is dropped by name and rebuilt through
 * TryRecreateIndex, and the overall result is the AND of every attempt. For expression indexes,
 * the name is the mapped expression source with every non-alphanumeric character removed.
 */
using Pelberia.Data;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Text.RegularExpressions;
using LiteDB;

namespace Pelberia.Data.Local.LiteDb
{
	internal class LiteDbCollectionProxy<T> : ISyncCollectionProxy<T>
	{
		private readonly ILiteCollection<T> _collection;

		public LiteDbCollectionProxy(ILiteCollection<T> collection)
		{
			_collection = collection;
		}

		/// <summary>
		/// Locks on the sequence object itself, so other code locking the same instance cannot
		/// change it while LiteDB enumerates it. The returned count is whatever LiteDB reports.
		/// </summary>
		public int Upsert(IEnumerable<T> documents)
		{
			lock (documents)
			{
				return _collection.Upsert(documents);
			}
		}

		/// <summary>
		/// The id is wrapped in a BsonValue, so TKey must be a type that BsonValue can hold; the
		/// same holds for every id-taking method below.
		/// </summary>
		public bool Upsert<TKey>(TKey id, T document)
		{
			return _collection.Upsert(new BsonValue(id), document);
		}

		public void Insert(T document)
		{
			_collection.Insert(document);
		}

		public void Insert(IEnumerable<T> documents)
		{
			lock (documents)
			{
				_collection.Insert(documents);
			}
		}

		public void Update(IEnumerable<T> documents)
		{
			lock (documents)
			{
				_collection.Update(documents);
			}
		}

		public void Update<TKey>(TKey id, T document)
		{
			_collection.Update(new BsonValue(id), document);
		}

		public T FindById<TKey>(TKey id)
		{
			return _collection.FindById(new BsonValue(id));
		}

		/// <summary>
		/// ToList runs the query here, so callers get a finished list rather than a lazy result
		/// that would read the collection later, outside any lock a wrapper holds. A null predicate
		/// returns every document.
		/// </summary>
		public IEnumerable<T> Query(Expression<Func<T, bool>> predicate = null)
		{
			var matches = predicate != null
				? _collection.Find(predicate)
				: _collection.FindAll();

			return matches.ToList();
		}

		public bool Delete<TKey>(TKey id)
		{
			return _collection.Delete(new BsonValue(id));
		}

		/// <summary>
		/// The ids are copied into a BsonArray under a lock on the caller's sequence, then removed
		/// with a single _id IN query outside that lock. For ids 1, 2 and 3, a three-element array
		/// is built and the result counts how many of those documents existed.
		/// </summary>
		public int Delete<TKey>(IEnumerable<TKey> ids)
		{
			BsonArray idArray;
			lock (ids)
			{
				idArray = new BsonArray(ids.Select(id => new BsonValue(id)));
			}

			var deleted = _collection.DeleteMany(LiteDB.Query.In("_id", idArray));
			return deleted;
		}

		public int Delete(Expression<Func<T, bool>> predicate)
		{
			return _collection.DeleteMany(predicate);
		}

		public int DeleteAll()
		{
			return _collection.DeleteAll();
		}

		/// <summary>
		/// An empty array returns true. When a definition's EnsureIndex throws, that definition's
		/// share of the result comes from the drop-and-rebuild attempt instead.
		/// </summary>
		public bool EnsureIndex<K>(params Expression<Func<T, K>>[] indexDefinitions)
		{
			bool success = true;
			foreach (var indexDefinition in indexDefinitions)
			{
				try
				{
					// The flag is combined with AND, so the result is true only if every index
					// succeeded.
					success &= _collection.EnsureIndex(indexDefinition);
				}
				catch (Exception ex)
				{
					Logger.Warning(ex, $"Failed to ensure index {indexDefinition} for type {typeof(T)}; drop and recreate index ...");
					success &= TryRecreateIndex(indexDefinition);
				}
			}
			return success;
		}

		/// <summary>
		/// Each string goes to EnsureIndex as an expression. On failure, the same string is passed
		/// to DropIndex as the index name, and then the identical EnsureIndex call is retried.
		/// </summary>
		public bool EnsureIndex(string[] indexDefinitions)
		{
			bool success = true;
			foreach (var indexDef in indexDefinitions)
			{
				try
				{
					success &= _collection.EnsureIndex(indexDef);
				}
				catch (Exception ex)
				{
					Logger.Warning(ex, $"Failed to ensure index {indexDef} for type {typeof(T)}; drop and recreate index ...");
					success &= TryRecreateIndex(indexDef, c => c.EnsureIndex(indexDef));
				}
			}
			return success;
		}

		/// <summary>
		/// A drop failure, whether returned as false or thrown, is only logged, so the rebuild is
		/// always attempted. The result is true only when the callback returns true; a throwing
		/// callback gives false.
		/// </summary>
		private bool TryRecreateIndex(string name, Func<ILiteCollection<T>, bool> ensureCallback)
		{
			try
			{
				if (!_collection.DropIndex(name))
				{
					Logger.Warning($"Failed to drop index {name} for type {typeof(T)}. Try to recreate anyway ...");
				}
			}
			catch (Exception ex)
			{
				Logger.Warning(ex, $"Failed to drop index {name} for type {typeof(T)}. Try to recreate anyway ...");
			}

			try
			{
				if (ensureCallback(_collection))
				{
					return true;
				}
				
				Logger.Warning($"Failed to recreate index {name} for type {typeof(T)}.");
				return false;
			}
			catch (Exception ex)
			{
				Logger.Warning(ex, $"Failed to recreate index {name} for type {typeof(T)}.");
				return false;
			}
		}

		/// <summary>
		/// Returns false without touching the collection when no name can be derived. The one
		/// caller passes no flag, so rebuilt expression indexes are not unique.
		/// </summary>
		private bool TryRecreateIndex<K>(Expression<Func<T, K>> indexDefinition, bool unique = false)
		{
			var indexName = GetIndexName(indexDefinition);
			if (string.IsNullOrEmpty(indexName))
			{
				return false;
			}

			return TryRecreateIndex(indexName, c => c.EnsureIndex(indexDefinition, unique));
		}

		/// <summary>
		/// For example, a path source such as $.Name becomes Name once the dollar sign and dot are
		/// stripped. Any failure in mapping or matching is logged and gives null, which
		/// TryRecreateIndex treats as "cannot rebuild".
		/// </summary>
		internal static string GetIndexName<K>(Expression<Func<T, K>> indexDefinition)
		{
			try
			{
				var expr = GetIndexExpression(indexDefinition);
				// replace all non-alphanumeric characters with nothing
				return Regex.Replace(expr.Source, "[^a-z0-9]", "", RegexOptions.IgnoreCase | RegexOptions.Compiled, TimeSpan.FromMilliseconds(500));
			}
			catch (Exception ex)
			{
				Logger.Warning(ex, $"Failed to build index name for expression {indexDefinition} for type {typeof(T)}");
				return null;
			}
		}

		/// <summary>
		/// Converts the selector with the global mapper. If K is a non-string enumerable and the
		/// expression is a scalar path, [*] is appended so the index covers each element. A scalar
		/// expression that is not a path throws instead. Non-scalar expressions are returned
		/// unchanged.
		/// </summary>
		private static BsonExpression GetIndexExpression<K>(Expression<Func<T, K>> keySelector)
		{
			var expression = BsonMapper.Global.GetExpression(keySelector);

			//NON-STRING IEnumerable - apply [*] to access to IEnumerable members
			if (typeof(K) != typeof(string) &&
				typeof(IEnumerable).IsAssignableFrom(typeof(K)))
			{
				//Only if expression result is scalar value
				if (expression.IsScalar)
				{
					if (expression.Type == BsonExpressionType.Path)
					{
						expression = expression.Source + "[*]";
					}
					else
					{
						throw new LiteException(0, $"Expression `{expression.Source}` must return a enumerable expression");
					}
				}
			}

			return expression;
		}

		public int Count() => _collection.Count();

		/// <summary>
		/// Passes both expressions to LiteDB UpdateMany and returns the number of documents it
		/// changed.
		/// </summary>
		public int Update(Expression<Func<T, T>> updater, Expression<Func<T, bool>> selector) => _collection.UpdateMany(updater, selector);
	}
}
