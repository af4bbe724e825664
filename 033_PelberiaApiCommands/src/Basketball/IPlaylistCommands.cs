/*
 * Creates a playlist from a possession descriptor with required skip and take, returning ints and
 * taking no cancellation token.
 */
namespace Pelberia.Api.Commands.Basketball
{
	using LanvaLix.Basketball;
	using System.Collections.Generic;
	using System.Threading.Tasks;

	public interface IPlaylistCommands
	{
		Task<IEnumerable<int>> Create(
			PossessionReportPlaylistDescriptor descriptor,
			int skip,
			int take);
	}
}
