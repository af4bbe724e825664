using LanvaLix;

using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Pelberia.Api.Commands
{
	/// <summary>
	/// Adds create, update and delete to read access.
	/// </summary>
	public interface IReadWriteCommands<T> : IReadOnlyCommands<T> where T : class, IApiEntity
	{
		/// <summary>
		/// Updates a single item
		/// </summary>
		/// <param name="item">the item with changes</param>
		/// <param name="cancellationToken">A CancellationToken to use for cancelling the request</param>
		/// <returns>A promise of a response with any errors or warnings</returns>
		Task<Response> Update(T item, CancellationToken cancellationToken = default);
		/// <summary>
		/// Updates multiple items at once
		/// </summary>
		/// <param name="items">the items with changes</param>
		/// <param name="cancellationToken">A CancellationToken to use for cancelling the request</param>
		/// <returns>A promise of a response with any errors or warnings</returns>
		Task<Response> Update(IEnumerable<T> items, CancellationToken cancellationToken = default);
		/// <summary>
		/// Creates a single item
		/// </summary>
		/// <param name="item">the item to create</param>
		/// <param name="cancellationToken">A CancellationToken to use for cancelling the request</param>
		/// <returns>A promise of a response with the id of the new item and any errors or warnings</returns>
		Task<Response<string>> Create(T item, CancellationToken cancellationToken = default);
		/// <summary>
		/// Creates multiple items at once
		/// </summary>
		/// <param name="items">the items to create</param>
		/// <param name="cancellationToken">A CancellationToken to use for cancelling the request</param>
		/// <returns>A promise of a response with the ids of the new items and any errors or warnings</returns>
		Task<Response<IEnumerable<string>>> Create(IEnumerable<T> items, CancellationToken cancellationToken = default);
		/// <summary>
		/// Deletes a single item
		/// </summary>
		/// <param name="id">the id of the object to delete</param>
		/// <param name="cancellationToken">A CancellationToken to use for cancelling the request</param>
		/// <returns>A promise of a response with any errors or warnings</returns>
		Task Delete(string id, CancellationToken cancellationToken = default);
		/// <summary>
		/// Deletes multiple items at once
		/// </summary>
		/// <param name="ids">the ids of the objects to delete</param>
		/// <param name="cancellationToken">A CancellationToken to use for cancelling the request</param>
		/// <returns>A promise of a response with any errors or warnings</returns>
		Task Delete(IEnumerable<string> ids, CancellationToken cancellationToken = default);
	}
}
