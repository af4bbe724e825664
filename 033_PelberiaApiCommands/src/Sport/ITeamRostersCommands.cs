/*
 * Declares read-only roster queries that are generic over the roster type R and its player type P,
 * where R must be a TeamRoster of P. The two-parameter interface holds all the members, and the
 * one-parameter form below fixes R to TeamRoster of P.
 */
using System;
using System.Collections.Generic;
using LanvaLix;
using LanvaLix.Annotation;
using LanvaLix.Sport;
using System.Threading.Tasks;
using System.Threading;

namespace Pelberia.Api.Commands.Sport
{
	public interface ITeamRostersCommands<R, P> : IReadOnlyCommands<R>
		where R : TeamRoster<P>
		where P : Player
	{
		/// <summary>
		/// Both dates are required here, whereas GetByPlayers takes them as optional.
		/// </summary>
		Task<PagedResponse<R>> GetByTeamAndTimePeriod(string teamId, DateTime startDate, DateTime endDate, int? skip = null, int? take = null, CancellationToken cancellationToken = default);
		Task<PagedResponse<R>> GetByPlayers(IEnumerable<string> playerIds, DateTime? startDate = null, DateTime? endDate = null, int? skip = null, int? take = null, CancellationToken cancellationToken = default);
		/// <summary>
		/// This member and the next two return plain lists rather than paged responses. Their
		/// inputs follow one another, leagues giving years and then teams, and GetByTeamsAndYears
		/// takes teams and years and returns paged rosters.
		/// </summary>
		Task<List<League>> GetLeagues(CancellationToken cancellationToken = default);
		Task<List<int>> GetYearsByLeagues(IEnumerable<string> leaguesIds, CancellationToken cancellationToken = default);
		Task<List<Team>> GetTeamsByLeaguesAndYears(IEnumerable<string> leaguesIds, IEnumerable<int> years, CancellationToken cancellationToken = default);
		Task<PagedResponse<R>> GetByTeamsAndYears(IEnumerable<string> teamsIds, IEnumerable<int> years, int? skip = null, int? take = null, CancellationToken cancellationToken = default);
    }

	/// <summary>
	/// Rosters typed by their player class alone: the rosters are TeamRoster&lt;P&gt;.
	/// </summary>
	public interface ITeamRostersCommands<P> : ITeamRostersCommands<TeamRoster<P>, P>
		where P : Player
	{
	}
}
