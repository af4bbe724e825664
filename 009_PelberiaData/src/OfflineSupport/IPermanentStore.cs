using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;

namespace Pelberia.Data.OfflineSupport;

/// <summary>
/// Local cached storage for one entity type; Get and Query return null or an empty sequence instead
/// of failing when nothing matches.
/// </summary>
public interface IPermanentStore<T>
{
	/// <summary>
	/// The asynchronous method that inserts or updates an document into a local storage.
	/// </summary>
	/// <param name="entity">The document to be inserted or replaced.</param>
	/// <param name="cancellation">
	/// An eventual cancellation token to abort the operation.
	/// </param>
	Task Refresh(T entity, CancellationToken cancellation = default);

	/// <summary>
	/// The asynchronous method that inserts or updates elements into a local storage.
	/// </summary>
	/// <param name="entities">
	/// The documents to be inserted or replaced.
	/// </param>
	/// <param name="cancellation">
	/// An eventual cancellation token to abort the operation.
	/// </param>
	Task Refresh(IEnumerable<T> entities, CancellationToken cancellation = default);

	/// <summary>
	/// The asynchronous method that get a specific element identified by the id.
	/// </summary>
	/// <typeparam name="TKey">The type of the identifier.</typeparam>
	/// <param name="id">The value of the identifier.</param>
	/// <param name="cancellation">
	/// An eventual cancellation token to abort the operation.
	/// </param>
	/// <returns>
	/// The element in case found. Null in case no entity stored with that id.
	/// </returns>	
	Task<T> Get<TKey>(TKey id, CancellationToken cancellation = default);

	/// <summary>
	/// The asynchronous method that gets a specific element identified from the id.
	/// </summary>
	/// <typeparam name="TKey">The type of the identifier.</typeparam>
	/// <param name="id">The value of the identifier.</param>
	/// <param name="cancellation">
	/// An eventual cancellation token to abort the operation.
	/// </param>
	/// <returns>
	/// The element in case found. Null in case no entity stored with that id.
	/// </returns>
	Task<T> GetAsync<TKey>(TKey id, CancellationToken cancellation = default);

	/// <summary>
	/// The asynchronous method that queries the local storage collection using a filter.
	/// </summary>
	/// <param name="predicate">The filter that selects entities to be retrieved.</param>
	/// <param name="cancellation">
	/// An eventual cancellation token to abort the operation.
	/// </param>
	/// <returns>
	/// The resulting sequence. An empty sequence is returned in case of no entity found.
	/// </returns>
	Task<IEnumerable<T>> Query(Expression<Func<T, bool>> predicate = null, CancellationToken cancellation = default);

        
        /// <summary>
        /// The asynchronous method that queries the local storage collection using a filter.
        /// </summary>
        /// <param name="predicate">The filter that selects entities to be retrieved.</param>
        /// <param name="cancellation">
        /// An eventual cancellation token to abort the operation.
        /// </param>
        /// <returns>
        /// The resulting sequence. An empty sequence is returned in case of no entity found.
        /// </returns>
    Task<IEnumerable<T>> QueryAsync(Expression<Func<T, bool>> predicate = null, CancellationToken cancellation = default);
        
	/// <summary>
	/// The asynchronous method that removes elements identified by their ids from the local storage.
	/// </summary>
	/// <typeparam name="TKey">The identifier type.</typeparam>
	/// <param name="ids">The identifiers.</param>
	/// <param name="cancellation">
	/// An eventual cancellation token to abort the operation.
	/// </param>
	Task Remove<TKey>(IEnumerable<TKey> ids, CancellationToken cancellation = default);

	/// <summary>
	/// Declares an index on a field of the stored documents; it is made when the store first opens its database.
	/// </summary>
	void ConfigureIndex<TKey>(Expression<Func<T, TKey>> field);

	/// <summary>
	/// Declares an index on the named field (property) of the stored documents.
	/// </summary>
	void ConfigureIndex(string field);
}
