using System.Collections.Generic;

namespace Pelberia.Data.OfflineSupport {

	/// <summary>
	/// Search returns the ids of matching entries, not their texts. Saving an id that already
	/// exists replaces its entry.
	/// </summary>
	public interface IFullTextSearch {

		/// <summary>
		/// Stores the given texts in the search index, keyed by their id.
		/// </summary>
		void Save(IReadOnlyDictionary<string, string> searchTextById, System.Threading.CancellationToken cancellation = default(System.Threading.CancellationToken));

		/// <summary>
		/// Searches the index.
		/// </summary>
		IEnumerable<string> Search(string searchText, int? maxResults = null);

		/// <summary>
		/// Deletes the given entries from the search index.
		/// </summary>
		void Delete(IEnumerable<string> ids);

		/// <summary>
		/// Clears the search index.
		/// </summary>
		void Clear();

	}

}
