/*
 * Extends the base customer tag commands with team-scoped tag and author queries and a lookup of
 * possession numbers from a tag descriptor.
 */
namespace Pelberia.Api.Commands.Basketball
{
	using LanvaLix;
	using LanvaLix.Basketball;
	using LanvaLix.Security;
	using LanvaLix.Tagging;
	using System.Collections.Generic;
	using System.Threading;
	using System.Threading.Tasks;

	public interface ICustomerTagsCommands : ICommandsBase<CustomerTag>
	{
		/// <summary>
		/// Unlike most paged calls in these commands, skip and take are required ints, not
		/// nullable.
		/// </summary>
		Task<PagedResponse<IEventTag>> GetTagsByTeamAsync(string teamid, int skip, int take, CancellationToken cancellationToken = default);

		Task<PagedResponse<User>> GetTagAuthorsAsync(string teamid, CancellationToken cancellationToken = default);

		/// <summary>
		/// Returns a plain list of ints, not a paged response.
		/// </summary>
		Task<List<int>> GetPossessionsAsync(
			PossessionReportTagsDescriptor descriptor,
			CancellationToken cancellationToken = default);
	}
}
