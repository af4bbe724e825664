/*
 * Defines suggestion searches for players and teams, narrowed by sport, SuggestPlayerType,
 * Datasource, league, season and free text; the player search also takes a team. Both accept an
 * optional take to cap results, but neither accepts a skip.
 */
using LanvaLix;
using LanvaLix.Baseball;
using LanvaLix.Baseball.Consolidated.Source;

namespace Pelberia.Api.Commands.Baseball;

public interface IBaseballSearchCommands
{
	Task<PagedResponse<PlayerSearchResult>> SuggestPlayers(
			string sportId,
			SuggestPlayerType playerType,
			Datasource dataSource,
			string leagueId,
			string seasonId,
			string teamId,
			string text,
			int? take = null, CancellationToken cancellationToken = default);

	Task<PagedResponse<TeamSearchResult>> SuggestTeams(
			string sportId,
			SuggestPlayerType playerType,
			Datasource dataSource,
			string leagueId,
			string seasonId,
			string text,
			int? take = null, CancellationToken cancellationToken = default);
}
