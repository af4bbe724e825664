/*
 * Wraps a common data provider so that each query result passes through a shared decorator before
 * reaching the caller. Each method calls the same method on the wrapped provider with unchanged
 * arguments. It then hands the returned task to IDecorator.Decorate and returns whatever task that
 * produces. C# evaluates the argument first, so the inner call is already started when Decorate
 * receives its task. The Local and Remote views are forwarded from the wrapped provider without
 * decoration.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Data.Composition.Decorators;
using Pelberia.Data.Entities;
using Pelberia.Data.Queries;
using LanvaLix.Config;
using LanvaLix.Editor;
using LanvaLix.Security;
using LanvaLix.Sport;

namespace Pelberia.Data.Composition.QueriesDecoratos
{
    internal class CommonProviderDecorator : IDataCommonProvider
    {
        private readonly IDataCommonProvider _commonProvider;
        private readonly IDecorator _decorator;

        public CommonProviderDecorator(IDataCommonProvider commonProvider, IDecorator decorator)
        {
            _commonProvider = commonProvider;
            _decorator = decorator;
        }

        /// <summary>
        /// The default new() token equals CancellationToken.None, which is never cancelled. The
        /// token reaches only the wrapped provider, not the decorator.
        /// </summary>
        public Task<Sport?> GetSport(string sportId, CancellationToken cancellation = new())
        {
            return _decorator.Decorate(_commonProvider.GetSport(sportId, cancellation));
        }

        public Task<IEnumerable<UserRef>> GetCustomersByTeam(string teamId, CancellationToken cancellation = new())
        {
            return _decorator.Decorate(_commonProvider.GetCustomersByTeam(teamId, cancellation));
        }

        public Task<IEnumerable<Sport>> GetSports(CancellationToken cancellation = new())
        {
            return _decorator.Decorate(_commonProvider.GetSports(cancellation));
        }

        public Task<League> GetLeague(string leagueId, CancellationToken cancellation = new())
        {
            return _decorator.Decorate(_commonProvider.GetLeague(leagueId, cancellation));
        }

        public Task<Team?> GetTeam(string teamId, CancellationToken cancellation = new())
        {
            return _decorator.Decorate(_commonProvider.GetTeam(teamId, cancellation));
        }

        public Task<IEnumerable<League>> GetLeagues(CancellationToken cancellation = new())
        {
            return _decorator.Decorate(_commonProvider.GetLeagues(cancellation));
        }

        public Task<IEnumerable<Season>> GetSeasonsByLeague(string leagueId, CancellationToken cancellation = new())
        {
            return _decorator.Decorate(_commonProvider.GetSeasonsByLeague(leagueId, cancellation));
        }

        public Task<IEnumerable<Team>> GetTeamsByLeague(string leagueId, CancellationToken cancellation = new())
        {
            return _decorator.Decorate(_commonProvider.GetTeamsByLeague(leagueId, cancellation));
        }

        /// <summary>
        /// Both dates are optional and are forwarded as given, null included; any filtering they
        /// imply is done by the wrapped provider.
        /// </summary>
        public Task<IEnumerable<Game>> GetGamesByTeamAndSeason(string teamId, string seasonId, DateTime? fromDate, DateTime? toDate, CancellationToken cancellation = new())
        {
            return _decorator.Decorate(_commonProvider.GetGamesByTeamAndSeason(teamId, seasonId, fromDate, toDate, cancellation));
        }

        public Task<IEnumerable<League>> GetLeaguesByUserSport(string userSportId, CancellationToken cancellation = new())
        {
            return _decorator.Decorate(_commonProvider.GetLeaguesByUserSport(userSportId, cancellation));
        }

        /// <summary>
        /// The asset id array is forwarded as the same array reference, empty or not.
        /// </summary>
        public Task<IEnumerable<FullGameEncodingInfo>> GetFullGameEncodingInfos(string[] assetIds, CancellationToken cancellation = new())
        {
            return _decorator.Decorate(_commonProvider.GetFullGameEncodingInfos(assetIds, cancellation));
        }

        public Task<Game?> GetGame(string gameId, CancellationToken cancellation = new())
        {
            return _decorator.Decorate(_commonProvider.GetGame(gameId, cancellation));
        }

        /// <summary>
        /// Takes a numeric game id rather than the string id that GetGame uses, and yields asset
        /// ids as strings.
        /// </summary>
        public Task<IEnumerable<string>> GetAssetsForGame(uint gameIid, CancellationToken cancellation = new())
        {
            return _decorator.Decorate(_commonProvider.GetAssetsForGame(gameIid, cancellation));
        }

        public Task<Playlist?> GetPlaylist(string playlistId, CancellationToken cancellation = new())
        {
            return _decorator.Decorate(_commonProvider.GetPlaylist(playlistId, cancellation));
        }

        public Task<LiveGameClipsResponse?> GetLiveData(string gameId, DateTime? updatesAfter, CancellationToken cancellation = new())
        {
            return _decorator.Decorate(_commonProvider.GetLiveData(gameId, updatesAfter, cancellation));
        }

        /// <summary>
        /// Local and Remote return the wrapped provider's own views, not decorated wrappers, so
        /// queries made through them skip the decorator.
        /// </summary>
        IDataCommonProvider IDataCommonProvider.Local => _commonProvider.Local;

        IDataCommonProvider IDataCommonProvider.Remote => _commonProvider.Remote;
    }
}
