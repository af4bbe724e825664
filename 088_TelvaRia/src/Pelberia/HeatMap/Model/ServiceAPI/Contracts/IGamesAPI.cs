using HeatMap.Model.Entities;
using TelvaRia.Model.Reporting;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Pelberia.HeatMap.Model.ServiceAPI.Contracts
{
    public interface IGamesAPI
    {
        /// <summary>
        /// Overloads differ only by the league filter.
        /// </summary>
        public Task<SportSeason[]> GetSportSeasons(uint sportTypeID, uint leagueId, CancellationToken token = default);
        public Task<SportSeason[]> GetSportSeasons(uint sportTypeID, CancellationToken token = default);
        /// <summary>
        /// Ids are nullable single values here, while other calls take arrays where several values
        /// fit.
        /// </summary>
        public Task<Division[]> GetDivisions(uint? sportTypeID, uint? leagueID, uint? divisionGroupID, CancellationToken token = default);
        public Task<DivisionGroup[]> GetDivisionGroups(uint? sportTypeID, uint? leagueID, CancellationToken token = default);
        public Task<League[]> GetLeagues(uint? sportTypeID, CancellationToken token = default);
        /// <summary>
        /// seasonID is the one required single value; leagues, division groups, divisions and sub
        /// types are arrays.
        /// </summary>
        public Task<TeamShortInfoDto[]> GetTeamsShortInfo(uint? sportTypeID, uint[] leagueIDs, uint[] divisionGroupIDs, uint[] divisionIDs, uint seasonID, uint[] gameSubTypeIDs, CancellationToken token = default);
        /// <summary>
        /// startDate and endDate are nullable; seasonID is a required single value.
        /// </summary>
        public Task<Game[]> GetGames(uint? sportTypeID, uint[] leagueIDs, uint[] divisionIDs,uint[] gameSubTypeIDs, uint[] teamIDs, uint seasonID, DateTime? startDate, DateTime? endDate, CancellationToken token = default);
        /// <summary>
        /// teamId is a nullable signed int, unlike the uint ids elsewhere; offensive is nullable
        /// too.
        /// </summary>
        public Task<GameShotDetails[]> GetGameShotDetails(uint[] gameIds, int? teamId, bool? offensive, GameShotDetailsIncludeType include, CancellationToken token = default);
        public Task<Player[]> GetTeamPlayers(uint[] teamIds, CancellationToken token = default);
        public Task<Player[]> GetPlayers(uint[] playerIds, CancellationToken token = default);
        Task<GameSubType[]> GetGameSubTypes(uint leagueID, CancellationToken token = default);
        /// <summary>
        /// GetTeamReportEvents below puts teamID between leagueID and gameSubTypeID, so its
        /// argument order differs from this call.
        /// </summary>
        Task<CourtZoneStat[]> GetCourtZoneStats(string courtName, uint leagueID, uint gameSubTypeID, uint season, CancellationToken token = default);
        /// <summary>
        /// Get the events statistic from given team for given league season and game sub type
        /// </summary>
        /// <param name="leagueID">The ID of league</param>
        /// <param name="teamID">The ID of team</param>
        /// <param name="gameSubTypeID">The ID of game sub type</param>
        /// <param name="season">The ID of season</param>
        /// <param name="token">The cancelation token</param>
        /// <returns>Statistic from given team for given league season and game sub type</returns>
        Task<ReportEvent[]> GetTeamReportEvents(uint leagueID, uint teamID, uint gameSubTypeID, uint season,  CancellationToken token = default);
    }
}
