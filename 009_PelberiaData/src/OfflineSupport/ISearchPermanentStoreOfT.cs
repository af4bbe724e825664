/*
 * Adds typed indexing to ISearchPermanentStore. The Try methods return false when indexing or
 * removal fails, and the critical callback decides whether an indexing failure is thrown instead.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Pelberia.Data.OfflineSupport {

	public interface ISearchPermanentStore<T> : ISearchPermanentStore {

		IPermanentStore<T> Store { get; }

		bool TryIndex(IEnumerable<T> items, Func<bool> critical, CancellationToken cancellation = default);

		Task<bool> TryIndexAsync(IEnumerable<T> items, Func<bool> critical, CancellationToken cancellation = default);

		bool TryRemoveIndex(IEnumerable<string> ids, CancellationToken cancellation = default);
		
		Task<bool> TryRemoveIndexAsync(IEnumerable<string> ids, CancellationToken cancellation = default);

	}

}
