/*
 * Adds team searches and lookups to the read-write team commands: by a parameter object, by
 * several filter arrays, by league, sport, conference or division, and teams with stats. Two
 * members carry Obsolete and name their replacements, which is why System is imported.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

using LanvaLix;
using LanvaLix.Basketball;

namespace Pelberia.Api.Commands.Basketball
{
	public interface IBasketballTeamsCommands : IReadWriteCommands<BasketballTeam>
	{
		/// <summary>
		/// The preferred Search overload, which gathers its filters and paging into a single
		/// SearchTeamsParams object.
		/// </summary>
		Task<PagedResponse<BasketballTeam>> Search(SearchTeamsParams searchTeamsParams, CancellationToken cancellationToken = default);
		/// <summary>
		/// Obsolete, so callers get a compiler warning that points them to the SearchTeamsParams
		/// overload. Both overloads are named Search, so the argument types decide which one a call
		/// site binds to.
		/// </summary>
		[Obsolete("Use Search(SearchTeamsParams searchTeamsParams, CancellationToken cancellationToken = default)")]
		Task<PagedResponse<BasketballTeam>> Search(string leagueId, string divisionId, string conferenceId, int? skip = null, int? take = null, CancellationToken cancellationToken = default);
		/// <summary>
		/// Takes arrays of leagues, divisions, conferences and permission groups plus a team name,
		/// so one call can filter on several values of each.
		/// </summary>
		Task<PagedResponse<BasketballTeam>> SearchByMultipleParams(
			string sportId,
			string[] leagueIds,
			string[] divisionIds,
			string[] conferenceIds,
			string[] permissionGroupIds,
			string teamName,
			int? skip = null,
			int? take = null,
			CancellationToken cancellationToken = default);
		Task<PagedResponse<BasketballTeam>> GetByLeague(string leagueId, int? skip = null, int? take = null, CancellationToken cancellationToken = default);
		/// <summary>
		/// seasonId is optional and defaults to null, so a caller may pass only the sport id and
		/// paging.
		/// </summary>
		Task<PagedResponse<BasketballTeam>> GetBySport(string sportId, string seasonId = null, int? skip = null, int? take = null, CancellationToken cancellationToken = default);
		Task<PagedResponse<BasketballTeam>> GetByConference(string conferenceId, int? skip = null, int? take = null, CancellationToken cancellationToken = default);
		Task<PagedResponse<BasketballTeam>> GetByDivision(string divisionId, int? skip = null, int? take = null, CancellationToken cancellationToken = default);
		/// <summary>
		/// Obsolete in favour of GetTeamsWithStats, which takes a request object in place of four
		/// positional ids.
		/// </summary>
		[Obsolete("Use GetTeamsWithStats(GetTeamsWithStatsRequest request, CancellationToken cancellationToken)")]
		Task<PagedResponse<BasketballTeam>> GetTeamsWithStatsAsync(
			string leagueId,
			string divisionId,
			string competitionId,
			string seasonId,
			CancellationToken cancellationToken = default);
		/// <summary>
		/// The replacement for GetTeamsWithStatsAsync; its filters travel in one request object.
		/// </summary>
		Task<PagedResponse<BasketballTeam>> GetTeamsWithStats(GetTeamsWithStatsRequest request, CancellationToken cancellationToken = default);
	}
}
