namespace Pelberia.Data.OfflineSupport {

	/// <summary>
	/// Collections with the same name share one index folder.
	/// </summary>
	public interface IFullTextSearchFactory {

		/// <summary>
		/// Creates a new search with the given name.
		/// The search name will identify the search when creating a full text search for a given layer.
		/// </summary>
		IFullTextSearch GetFullTextSearch(string collectionName);

	}

}
