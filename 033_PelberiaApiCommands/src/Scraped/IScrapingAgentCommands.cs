/*
 * Adds two things to the read-write Agent commands: a paged search with an optional sport id, and
 * a default-agent lookup by sport, league and team.
 */
using LanvaLix.Scraped.Core;
using LanvaLix;
using System.Threading.Tasks;

namespace Pelberia.Api.Commands.Scraped
{
	public interface IScrapingAgentCommands : IReadWriteCommands<Agent>
	{
		Task<PagedResponse<Agent>> Search(string sportId = null, int? skip = null, int? take = null);
		Task<Response<Agent>> GetDefaultAgent(string sportId, string leagueId, string teamId, string entityType = null);
	}
}
