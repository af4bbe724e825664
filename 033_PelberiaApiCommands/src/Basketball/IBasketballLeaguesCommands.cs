/*
 * Adds a paged GetAll to the read-write league commands; its only inputs are skip, take and
 * cancellation.
 */
using System.Threading;
using System.Threading.Tasks;
using LanvaLix;
using LanvaLix.Basketball;

namespace Pelberia.Api.Commands.Basketball
{
	public interface IBasketballLeaguesCommands : IReadWriteCommands<BasketballLeague>
	{
		Task<PagedResponse<BasketballLeague>> GetAll(int? skip = null, int? take = null, CancellationToken cancellationToken = default);
	}
}
