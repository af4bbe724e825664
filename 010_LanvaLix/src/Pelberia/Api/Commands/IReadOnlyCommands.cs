using LanvaLix;

using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Pelberia.Api.Commands
{
	/// <summary>
	/// Read access to entities of one type.
	/// </summary>
	public interface IReadOnlyCommands<T> : ICommandsBase<T> where T : class, IApiEntity
	{
		/// <summary>
		/// Gets a single item.
		/// </summary>
		/// <param name="id">The id of the object to retrieve.</param>
		/// <param name="cancellationToken">A CancellationToken to use for cancelling the request</param>
		/// <returns>The object with a specified id</returns>
		Task<Response<T>> Get(string id, CancellationToken cancellationToken = default);
		/// <summary>
		/// Gets multiple items, optionally paginated
		/// </summary>
		/// <param name="ids">A list of ids for objects that should be retrieved.</param>
		/// <param name="skip">Number of items to skip (rounded up to nearest page).</param>
		/// <param name="take">Number of items to return.</param>
		/// <param name="cancellationToken">A CancellationToken to use for cancelling the request</param>
		/// <returns>The objects with specified ids</returns>
		Task<PagedResponse<T>> Get(IEnumerable<string> ids, int? skip = null, int? take = null, CancellationToken cancellationToken = default);
		/// <summary>
		/// Gets multiple items, optionally paginated
		/// </summary>
		/// <param name="skip">Number of items to skip (rounded up to nearest page).</param>
		/// <param name="take">Number of items to return.</param>
		/// <param name="cancellationToken">A CancellationToken to use for cancelling the request</param>
		/// <returns>A paginated result</returns>
		Task<PagedResponse<T>> Get(int? skip = null, int? take = null, CancellationToken cancellationToken = default);
	}
}
