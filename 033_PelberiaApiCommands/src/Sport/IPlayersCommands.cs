/*
 * Extends the read-write Player commands with paged lookups by team, sport, name, prefix and
 * personal details. It also adds a lookup by iid, reads and writes of external ids, and a referee
 * listing by sport.
 */
using System.Collections.Generic;
using LanvaLix;
using LanvaLix.Annotation;
using LanvaLix.Sport;
using System;
using System.Threading.Tasks;
using System.Threading;

namespace Pelberia.Api.Commands.Sport
{
	/// <summary>
	/// Players commands
	/// </summary>
	/// <seealso cref="Synergy.Api.Commands.IReadWriteCommands&lt;Player&gt;" />
	public interface IPlayersCommands : IReadWriteCommands<Player>
	{
		/// <summary>
		/// Get all team players
		/// </summary>
		/// <param name="teamId">Id of the Team.</param>
		/// <param name="skip">The skip.</param>
		/// <param name="take">The take.</param>
		/// <returns>Response with list of Players.</returns>
		Task<PagedResponse<Player>> GetByTeam(string teamId, int? skip = null, int? take = null, CancellationToken cancellationToken = default);
		/// <summary>
		/// Returns Referee items, not Player items, for the given sport.
		/// </summary>
		Task<PagedResponse<Referee>> GetRefereesBySport(string sportId, int? skip = null, int? take = null, CancellationToken cancellationToken = default);
		Task<PagedResponse<Player>> GetByPersonalDetails(SearchPlayersParams searchParams, CancellationToken cancellationToken = default);
		Task<PagedResponse<Player>> GetPlayers(string name, string sportId, int? skip = null, int? take = null, CancellationToken cancellationToken = default);
		Task<Response<Player>> GetByIid(uint iid, CancellationToken cancellationToken = default);
		/// <summary>
		/// lastUpdated defaults to null, but userTeamOwned defaults to false rather than null, so
		/// leaving it out passes an explicit false.
		/// </summary>
		Task<PagedResponse<Player>> GetBySport(string sportId, DateTime? lastUpdated = null, bool? userTeamOwned = false, int? skip = null, int? take = null, CancellationToken cancellationToken = default);
		Task<PagedResponse<Player>> SearchByPrefix(string sportId, string prefix, int? skip = null, int? take = null, CancellationToken cancellationToken = default);
		Task<PagedResponse<Player>> GetCurrentUserTeamPlayersWithoutRoster(int? skip = null, int? take = null, CancellationToken cancellationToken = default);
		/// <summary>
		/// Returns pairs of a string key and a sequence of players, and a single ExternalSourceType
		/// applies to every id passed in.
		/// </summary>
		Task<IEnumerable<KeyValuePair<string, IEnumerable<Player>>>> GetByExternalIds(ExternalSourceType type, IEnumerable<string> ids, CancellationToken cancellationToken = default);
		/// <summary>
		/// Takes a map from a string key to a list of ExternalSourceId values and returns a bare
		/// Task with no response payload.
		/// </summary>
		Task UpdateExternalIds(Dictionary<string, List<ExternalSourceId>> dict, CancellationToken cancellationToken = default);
    }
}
