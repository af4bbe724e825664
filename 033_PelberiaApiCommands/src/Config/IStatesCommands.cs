/*
 * Adds a paged by-country lookup to the read-only state commands; it offers no writes.
 */
using LanvaLix;
using LanvaLix.Config;
using System.Threading;
using System.Threading.Tasks;

namespace Pelberia.Api.Commands.Config
{
	public interface IStatesCommands : IReadOnlyCommands<State>
	{
		Task<PagedResponse<State>> GetByCountry(string countryId, int? skip = default, int? take = default, CancellationToken cancellationToken = default);
	}
}
