/*
 * Declares the asynchronous read contract for sport reference data, games, encoding info,
 * playlists and live clip data; every lookup takes an optional cancellation token. Only GetGame,
 * GetPlaylist and GetLiveData declare nullable results, so callers of those must handle a missing
 * item.
 */
using Pelberia.Data.Entities;
using Pelberia.Data.Queries;
using LanvaLix;
using LanvaLix.Editor;
using LanvaLix.Security;
using LanvaLix.Sport;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Pelberia.Data.Queries
{
    public interface IDataCommonProvider
    {
        Task<LanvaLix.Sport.Sport> GetSport(string sportId, CancellationToken cancellation = default);
        Task<IEnumerable<LanvaLix.Sport.Sport>> GetSports(CancellationToken cancellation = default);
        Task<League> GetLeague(string leagueId, CancellationToken cancellation = default);
        Task<Team> GetTeam(string teamId, CancellationToken cancellation = default);
        Task<IEnumerable<League>> GetLeagues(CancellationToken cancellation = default);
        Task<IEnumerable<UserRef>> GetCustomersByTeam(string teamId, CancellationToken cancellation = default);
        Task<IEnumerable<Season>> GetSeasonsByLeague(string leagueId, CancellationToken cancellation = default);
        Task<IEnumerable<Team>> GetTeamsByLeague(string leagueId, CancellationToken cancellation = default);
        /// <summary>
        /// Both date bounds may be passed as null, while the team and season ids are required
        /// strings.
        /// </summary>
        Task<IEnumerable<Game>> GetGamesByTeamAndSeason(string teamId, string seasonId, DateTime? fromDate, DateTime? toDate, CancellationToken cancellation = default);
        Task<IEnumerable<League>> GetLeaguesByUserSport(string userSportId, CancellationToken cancellation = default);
        Task<IEnumerable<FullGameEncodingInfo>> GetFullGameEncodingInfos(string[] assetIds, CancellationToken cancellation = default);
        Task<Game?> GetGame(string gameId, CancellationToken cancellation = default);
        /// <summary>
        /// Unlike GetGame, this lookup keys the game by an unsigned integer rather than a string
        /// id.
        /// </summary>
        Task<IEnumerable<string>> GetAssetsForGame(uint gameIid, CancellationToken cancellation = default);
        Task<Playlist?> GetPlaylist(string playlistId, CancellationToken cancellation = default);
        Task<LiveGameClipsResponse?> GetLiveData(string gameId, DateTime? updatesAfter, CancellationToken cancellation = default);

        /// <summary>
        /// These are default interface members: an implementation that does not override Local or
        /// Remote throws NotImplementedException when either is read, so callers must know the
        /// concrete provider supplies them.
        /// </summary>
        IDataCommonProvider Local => throw new NotImplementedException();
        IDataCommonProvider Remote => throw new NotImplementedException();
    }
}
