/*
 * Keeps a Lucene full-text index in step with a permanent store of T. Two selectors turn each item
 * into an id and its search text, and the resulting map is saved through an IFullTextSearch taken
 * fresh from the factory on each call. RebuildIndex reads all items from the store and saves them.
 * The TryIndex and TryRemoveIndex pairs retry index writes and report success as a bool, and
 * TryIndex throws only when the caller's critical callback returns true.
 */
using Lucene.Net.Search;
using Polly;
using Serilog;
using Pelberia.Data.OfflineSupport;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Pelberia.Data.Local.Storage {

	/// <summary>
	/// Implements a search index on a generalized type, or grouping of entities.
	/// The search index can be reconstructed by enumerating all entities of the provided store.
	/// </summary>
	public sealed class SearchPermanentStore<T> : ISearchPermanentStore<T> {

		private readonly Func<T, string> _idSelector;
		private readonly Func<IFullTextSearch> _searchDirFactory;
		private readonly Func<T, string> _searchTermSelector;

		public SearchPermanentStore(
			IPermanentStore<T> store,
			Func<T, string> idSelector,
			Func<IFullTextSearch> searchDirFactory,
			Func<T, string> searchTermSelector) {

			Store = store;
			_idSelector = idSelector;
			_searchDirFactory = searchDirFactory;
			_searchTermSelector = searchTermSelector;
		}

		public IPermanentStore<T> Store { get; }

		/// <summary>
		/// The factory is called on every access, so two reads may return different instances.
		/// </summary>
		public IFullTextSearch FullTextSearch => _searchDirFactory();

		public async Task RebuildIndex(CancellationToken cancellation = default) {

			IEnumerable<T> items = await Store.QueryAsync(cancellation: cancellation);
			cancellation.ThrowIfCancellationRequested();

			// Two items with the same id make ToDictionary throw an ArgumentException here.
			var searchTermsById = items.ToDictionary(_idSelector, _searchTermSelector);
			FullTextSearch.Save(searchTermsById, cancellation);
		}

		public bool TryIndex(IEnumerable<T> items, Func<bool> critical, CancellationToken cancellation = default) {

			// Grouping by id first means duplicate ids do not throw, and the last item wins; for
			// example, items (1, "Bob") and (1, "Robert") produce {1: "Robert"}.
			var index = items
				.GroupBy(_idSelector)
				.ToDictionary(
					g => g.Key,
					g => _searchTermSelector(g.Last()));

			// Only IOException and FormatException are retried. After the first attempt there are
			// up to 5 retries, with Polly passing retry numbers 1 to 5, so the waits are 1, 2, 3,
			// 4 and 5 seconds (15 seconds in all).
			PolicyResult result = Policy
				.Handle<IOException>()
				.Or<FormatException>()
				.WaitAndRetry(5, i => TimeSpan.FromSeconds(i))
				.ExecuteAndCapture(_ => _searchDirFactory().Save(index), cancellation);

			if (result.Outcome == OutcomeType.Successful) return true;
			// Cancellation returns false before critical is consulted, so a cancelled save is
			// never rethrown.
			if (cancellation.IsCancellationRequested) return false;
			if (critical()) throw result.FinalException;

			// items is enumerated a second time to count it for the log.
			Log.Warning(result.FinalException,
				"Failed to index {Count} {TypeName} for full text search.",
				items.Count(), typeof(T).Name);

			return false;
		}

		public async Task<bool> TryIndexAsync(IEnumerable<T> items, Func<bool> critical, CancellationToken cancellation = default) {

			var index = items
				.GroupBy(_idSelector)
				.ToDictionary(
					g => g.Key,
					g => _searchTermSelector(g.Last()));

			PolicyResult result = await Policy
				.Handle<IOException>()
				.Or<FormatException>()
				.WaitAndRetryAsync(5, i => TimeSpan.FromSeconds(i))
				.ExecuteAndCaptureAsync(cts => Task.Run(() => _searchDirFactory().Save(index), cts), cancellation);

			if (result.Outcome == OutcomeType.Successful) return true;
			if (cancellation.IsCancellationRequested) return false;
			if (critical()) throw result.FinalException;

			Log.Warning(result.FinalException,
				"Failed to index {Count} {TypeName} for full text search.",
				items.Count(), typeof(T).Name);

			return false;
		}

		/// <summary>
		/// Unlike TryIndex, only IOException is retried, and there is no critical callback, so
		/// failures are only logged.
		/// </summary>
		public bool TryRemoveIndex(IEnumerable<string> ids, CancellationToken cancellation = default) {

			var deleteResult = Policy
				.Handle<IOException>()
				.WaitAndRetry(5, i => TimeSpan.FromSeconds(i))
				.ExecuteAndCapture(_ => _searchDirFactory().Delete(ids), cancellation);

			if (deleteResult.Outcome == OutcomeType.Successful) return true;
			if (cancellation.IsCancellationRequested) return false;

			Log.Warning(deleteResult.FinalException,
				"Failed to remove full text search index for {Count} {TypeName}.",
				ids.Count(), typeof(T).Name);

			return false;
		}

		public async Task<bool> TryRemoveIndexAsync(IEnumerable<string> ids, CancellationToken cancellation = default) {

			var deleteResult = await Policy
				.Handle<IOException>()
				.WaitAndRetryAsync(5, i => TimeSpan.FromSeconds(i))
				.ExecuteAndCaptureAsync(cts => Task.Run(() => _searchDirFactory().Delete(ids), cts), cancellation);

			if (deleteResult.Outcome == OutcomeType.Successful) return true;
			if (cancellation.IsCancellationRequested) return false;

			Log.Warning(deleteResult.FinalException,
				"Failed to remove full text search index for {Count} {TypeName}.",
				ids.Count(), typeof(T).Name);

			return false;
		}

	}

}
