/*
 * Owns one LiteDatabase, opened from a file path or a stream, and hands out asynchronous
 * collection proxies for it. In shared mode each collection proxy is wrapped so that its calls
 * lock on the LiteDatabase instance and honour a cancellation token. Dispose cancels that token
 * before closing the database under the same lock. In direct mode the plain proxy is wrapped only
 * in AsyncCollectionProxy. Update writes a raw BsonDocument, also under the lock in shared mode.
 */
using Pelberia.Data;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq.Expressions;
using System.Threading;
using LiteDB;

namespace Pelberia.Data.Local.LiteDb
{
	public class LiteDbDatabaseProxy : IDatabaseProxy, IDisposable
	{
		private readonly LiteDatabase _liteDb;
		private readonly bool _sharedMode;
		private readonly string _dbPath;
		/// <summary>
		/// Cancelled by Dispose in shared mode, so synced calls waiting for the lock, or arriving
		/// later, throw instead of using a closed database.
		/// </summary>
		private readonly CancellationTokenSource _cancellation = new CancellationTokenSource();

		public LiteDbDatabaseProxy(string dbPath, bool sharedMode = false)
		{
			_sharedMode = sharedMode;
			_dbPath = dbPath;

			var connectionString = new ConnectionString
			{
				Filename = dbPath,
				Connection = sharedMode ? ConnectionType.Shared : ConnectionType.Direct
			};

			_liteDb = new LiteDatabase(connectionString);
		}

		/// <summary>
		/// A stream database leaves _sharedMode false and _dbPath null, so GetDatabasePath returns
		/// null and collections are not lock-wrapped.
		/// </summary>
		public LiteDbDatabaseProxy(Stream stream)
		{
			_liteDb = new LiteDatabase(stream);
		}

		internal IEnumerable<string> GetCollectionNames() => _liteDb.GetCollectionNames();

		public void DropCollection(string collectionName) => _liteDb.DropCollection(collectionName);

		/// <summary>
		/// Cancellation comes before the locked dispose, so a synced call that gets the lock
		/// afterwards sees the cancel and throws rather than running. Any exception during disposal
		/// is swallowed.
		/// </summary>
		public void Dispose()
		{
			if (_liteDb != null)
			{
				try
				{
					if (_sharedMode)
					{
						_cancellation.Cancel();
						lock (_liteDb)
						{
							_liteDb.Dispose();
						}

						_cancellation.Dispose();
					}
					else
					{
						_liteDb.Dispose();
					}
				}
				catch
				{
					// no worries
				}
			}
		}

		public ICollectionProxy<T> GetCollection<T>(string collectionName)
		{
			// New documents without an id get an ObjectId. LiteDB maps a type on its first
			// collection and lets other threads read the map before it is filled, so collections
			// are made one at a time.
			ILiteCollection<T> innerCollection;
			lock (BsonMapper.Global)
			{
				innerCollection = _liteDb.GetCollection<T>(collectionName, BsonAutoId.ObjectId);
			}
			var collection = new LiteDbCollectionProxy<T>(innerCollection);
			if (_sharedMode)
			{
				return new AsyncCollectionProxy<T>(new SyncedLiteDbCollectionProxy<T>(collection, _liteDb, _cancellation.Token));
			}
			return new AsyncCollectionProxy<T>(collection);
		}

		public Task EnsureIndex<T, TKey>(string collectionName, Expression<Func<T, TKey>> descriptor) =>
			GetCollection<T>(collectionName).EnsureIndex(descriptor);

		public Task EnsureCollection<T>(string collectionName) => GetCollection<T>(collectionName).CreateCollection();

		public string GetDatabasePath() => _dbPath;

		public void IntegrityCheck()
		{
		}

		/// <summary>
		/// The id mapping is put on the global mapper before GetCollection, with auto-id on, so the
		/// collection maps T with that id. An index on the id selector is then requested through
		/// the proxy.
		/// </summary>
		public void SetupCollection<T, K>(string collectionName, Expression<Func<T, K>> idSelector = null)
		{
			var _ = BsonMapper.Global.Entity<T>();

			if (idSelector != null)
			{
				_.Id(idSelector, true);
			}

			ICollectionProxy<T> collection = GetCollection<T>(collectionName);

			if (idSelector != null)
			{
				collection.EnsureIndex(idSelector);
			}
		}

		/// <summary>
		/// LiteDB's Update returns false when no document has the doc's _id.
		/// ApplyDataMigrationPerCollection relies on that result to move a document whose id it
		/// changed.
		/// </summary>
		internal bool Update(string collectionName, BsonDocument doc)
		{
			var innerCollection = _liteDb.GetCollection(collectionName);
			if (_sharedMode)
			{
				lock (_liteDb)
				{
					return innerCollection.Update(doc);
				}
			}
			else
			{
				return innerCollection.Update(doc);
			}
		}
	}
}
