/*
 * Declares the team command contract on top of the generic read-write commands for Team, adding
 * search, lookup and external-ID members. Every member returns a Task and takes an optional
 * CancellationToken. Most listing members return PagedResponse<Team> and take nullable skip and
 * take, so omitting them passes null to the implementation. Two older search signatures carry
 * Obsolete attributes naming the parameter-object overloads to use instead, and both stay callable
 * with only a compiler warning.
 */
using LanvaLix;
using LanvaLix.Sport;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Pelberia.Api.Commands.Sport
{
    public interface ITeamsCommands : IReadWriteCommands<LanvaLix.Sport.Team>
    {
        /// <summary>
        /// Obsolete without the error flag only warns, so existing callers still compile; the
        /// message names the SearchTeamsParams overload that follows.
        /// </summary>
        [Obsolete("Use Search(SearchTeamsParams searchTeamsParams, CancellationToken cancellationToken = default)")]
        Task<PagedResponse<Team>> Search(string sportId, string leagueId, string divisionId, string conferenceId, int? skip = default(int?), int? take = default(int?), CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// This overload has no skip or take parameters, unlike the obsolete one it replaces.
        /// </summary>
        Task<PagedResponse<Team>> Search(LanvaLix.Sport.SearchTeamsParams searchTeamsParams, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// The obsolete message names the SearchTeamsByMultipleParams overload, which, unlike the
        /// Search pair, keeps skip and take as separate parameters.
        /// </summary>
        [Obsolete("Use SearchByMultipleParams(SearchTeamsByMultipleParams searchParams, int? skip = null, int? take = null, CancellationToken cancellationToken = default)")]
        Task<PagedResponse<Team>> SearchByMultipleParams(
                   string sportId,
                   string[] leagueIds,
                   string[] divisionIds,
                   string[] conferenceIds,
                   string[] permissionGroupIds,
                   string teamName,
                   int? skip = default(int?),
                   int? take = default(int?),
                   CancellationToken cancellationToken = default(CancellationToken));

        Task<PagedResponse<Team>> SearchByMultipleParams(SearchTeamsByMultipleParams searchParams,
                    int? skip = null,
                    int? take = null,
                    CancellationToken cancellationToken = default(CancellationToken));


        /// <summary>
        /// Shares its parameter shape with the current SearchByMultipleParams overload, so callers
        /// can switch between the two without building a different parameter object.
        /// </summary>
        Task<PagedResponse<Team>> PublicSearchByMultipleParams(SearchTeamsByMultipleParams searchParams,
    int? skip = null,
    int? take = null,
    CancellationToken cancellationToken = default(CancellationToken));

        Task<Response<Team>> GetByIdWithDeleted(string id,
                       CancellationToken cancellationToken = default(CancellationToken));

        Task<PagedResponse<Team>> GetByLeague(string leagueId, int? skip = null, int? take = null, CancellationToken cancellationToken = default);

        Task<PagedResponse<Team>> GetByLeagues(IEnumerable<string> leagueIds, int? skip = null, int? take = null, CancellationToken cancellationToken = default);

        /// <summary>
        /// Despite the singular name, this takes a sequence of league IDs, like GetByLeagues.
        /// </summary>
        Task<PagedResponse<Team>> GetPublicByLeague(IEnumerable<string> leagueIds, int? skip = null, int? take = null, CancellationToken cancellationToken = default);

        /// <summary>
        /// seasonId and userTeamOwned default to null, so a call with only sportId leaves both
        /// unset; the nullable bool gives three states: true, false or not given.
        /// </summary>
        Task<PagedResponse<Team>> GetBySport(string sportId, string seasonId = null, bool? userTeamOwned = null, int? skip = null, int? take = null, CancellationToken cancellationToken = default);
        /// <summary>
        /// Same parameters as GetBySport minus userTeamOwned.
        /// </summary>
        Task<PagedResponse<Team>> GetBySportUserScoped(string sportId, string seasonId = null, int? skip = null, int? take = null, CancellationToken cancellationToken = default);

        Task<PagedResponse<Team>> GetPublicBySport(string sportId, string seasonId = null, int? skip = null, int? take = null, CancellationToken cancellationToken = default);

        Task<PagedResponse<Team>> GetByConference(string conferenceId, int? skip = null, int? take = null, CancellationToken cancellationToken = default);

        Task<PagedResponse<Team>> GetByDivision(string divisionId, int? skip = null, int? take = null, CancellationToken cancellationToken = default);

        /// <summary>
        /// Unlike the other listing members, this has no skip or take parameters, yet it still
        /// returns a PagedResponse.
        /// </summary>
        Task<PagedResponse<Team>> GetTeamsWithStatsAsync(string leagueId, string divisionId, string competitionId, string seasonId, CancellationToken cancellationToken = default);

        /// <summary>
        /// The result pairs each string key with a sequence of teams, so one key can carry several
        /// teams.
        /// </summary>
        Task<IEnumerable<KeyValuePair<string, IEnumerable<Team>>>> GetByExternalIds(ExternalSourceType type, IEnumerable<string> ids, CancellationToken cancellationToken = default);

        /// <summary>
        /// Takes a dictionary from string keys to lists of ExternalSourceId and returns a bare Task
        /// with no Response.
        /// </summary>
        Task UpdateExternalIds(Dictionary<string, List<ExternalSourceId>> dict, CancellationToken cancellationToken = default);
    }
}
