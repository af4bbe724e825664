/*
 * Implements IGamesAPI as a set of GET queries. Each method builds a URI from a resource name,
 * usually derived from the entity type, an optional action segment and a hand-built query string.
 * It then calls WebClientGetSRPayload, which deserializes a ServiceResponse envelope and returns
 * only its Payload. Array arguments are sent as comma-separated lists. A null nullable argument is
 * interpolated as an empty string, so that parameter is still sent, only with an empty value, e.g.
 * sportTypeID=&leagueID=7.
 */
using HeatMap.Model.Entities;

using Pelberia.HeatMap.Model.ServiceAPI.Contracts;

namespace Pelberia.HeatMap.Model.ServiceAPI.Services
{
    public class GamesAPI : HeatMapServiceAPIBase, IGamesAPI
    {
        public GamesAPI(Uri uri, string token)
            : base(uri, token)
        {

        }

        public async Task<SportSeason[]> GetSportSeasons(uint sportTypeID, uint leagueId, CancellationToken token = default)
        {
            return await WebClientGetSRPayload<SportSeason[]>(GetFullUri(RESTServiceAPIBase.GetDefaultResourceName<SportSeason>(), $"sportTypeID={sportTypeID}&leagueId={leagueId}"), token);
        }
        public Task<SportSeason[]> GetSportSeasons(uint sportTypeID, CancellationToken token = default)
        {
            // A league of 0 is sent as leagueId=0; the parameter is not left out.
            return GetSportSeasons(sportTypeID, 0, token);
        }

        public async Task<Division[]> GetDivisions(uint? sportTypeID, uint? leagueID, CancellationToken token = default)
        {
            return await WebClientGetSRPayload<Division[]>(GetFullUri(RESTServiceAPIBase.GetDefaultResourceName<Division>(), $"sportTypeID={sportTypeID}&leagueID={leagueID}"), token);
        }

        public async Task<Division[]> GetDivisions(uint? sportTypeID, uint? leagueID, uint? divisionGroupID, CancellationToken token = default)
        {
            // This overload sends the plural keys leagueIDs and divisionGroupIDs, each with a
            // single value, while the two-argument form sends leagueID.
            return await WebClientGetSRPayload<Division[]>(GetFullUri(RESTServiceAPIBase.GetDefaultResourceName<Division>(), $"sportTypeID={sportTypeID}&leagueIDs={leagueID}&divisionGroupIDs={divisionGroupID}"), token);
        }

        public Task<DivisionGroup[]> GetDivisionGroups(uint? sportTypeID, uint? leagueID, CancellationToken token = default)
        {
            return WebClientGetSRPayload<DivisionGroup[]>(GetFullUri(RESTServiceAPIBase.GetDefaultResourceName<DivisionGroup>(), $"sportTypeID={sportTypeID}&leagueIDs={leagueID}"), token);
        }

        public async Task<League[]> GetLeagues(uint? sportTypeID, CancellationToken token = default)
        {
            return await WebClientGetSRPayload<League[]>(GetFullUri(RESTServiceAPIBase.GetDefaultResourceName<League>(), $"sportTypeID={sportTypeID}"), token);
        }

        public async Task<CourtZoneStat[]> GetCourtZoneStats(string courtName, uint leagueID, uint gameSubTypeID, uint season, CancellationToken token = default)
        {
            // courtName is URL encoded, so spaces or "&" in it do not alter the
            // query.
            return await WebClientGetSRPayload<CourtZoneStat[]>(GetFullUri(RESTServiceAPIBase.GetDefaultResourceName<CourtZoneStat>(), $"courtName={Uri.EscapeDataString(courtName ?? string.Empty)}&leagueID={leagueID}&gameSubTypeID={gameSubTypeID}&season={season}"), token);
        }

        public async Task<TeamShortInfoDto[]> GetTeamsShortInfo(uint? sportTypeID, uint[] leagueIDs, uint[] divisionGroupIDs, uint[] divisionIDs, uint seasonID, uint[] gameSubTypeIDs, CancellationToken token = default)
        {
            // Uses the fixed resource Teams, because the name derived from TeamShortInfoDto would
            // be TeamShortInfos. string.Join needs every array to be non-null, and an empty array
            // sends an empty value, e.g. leagueIDs=.
            return await WebClientGetSRPayload<TeamShortInfoDto[]>(GetFullUri("Teams", "GetTeamsShortInfo",
                $"sportTypeID={sportTypeID}&leagueIDs={string.Join(",", leagueIDs)}&divisionGroupIDs={string.Join(",", divisionGroupIDs)}&divisionIDs={string.Join(",", divisionIDs)}&seasonID={seasonID}&gameSubTypeIDs={string.Join(",", gameSubTypeIDs)}"), token);
        }

        public async Task<Game[]> GetGames(uint? sportTypeID, uint[] leagueIDs, uint[] divisionIDs, uint[] gameSubTypeIDs, uint[] teamIDs, uint seasonID, DateTime? startDate, DateTime? endDate, CancellationToken token = default)
        {
            // Dates are sent as yyyy-MM-dd with the time of day dropped, and a null date gives
            // startDate= or endDate= with no value.
            var qry = $"sportTypeID={sportTypeID}&leagueIDs={string.Join(",", leagueIDs)}&divisionIDs={string.Join(",", divisionIDs)}&gameSubTypeIDs={string.Join(",", gameSubTypeIDs)}&teamIDs={string.Join(",", teamIDs)}&seasonID={seasonID}&startDate={startDate.ToDateStringISO8610()}&endDate={endDate.ToDateStringISO8610()}";

            return await WebClientGetSRPayload<Game[]>(GetFullUri(RESTServiceAPIBase.GetDefaultResourceName<Game>(), "GetGames", qry), token);
        }

        public async Task<GameShotDetails[]> GetGameShotDetails(uint[] gameIds, int? teamId, bool? offensive, GameShotDetailsIncludeType include, CancellationToken token = default)
        {
            // Sent under the Games resource. include goes out as the enum member name; offensive
            // goes out as True or False, and as empty when it is null, as teamId does.
            return await WebClientGetSRPayload<GameShotDetails[]>(GetFullUri(RESTServiceAPIBase.GetDefaultResourceName<Game>(), "GetGameShotDetails", $"gameIds={string.Join(",", gameIds)}&include={include}&offensive={offensive}&teamId={teamId}"), token);
        }

        public async Task<Player[]> GetTeamPlayers(uint[] teamIds, CancellationToken token = default)
        {
            // The action GetTeamsPlayers sits under the Players resource, with the team ids joined
            // by commas, e.g. teamIDs=4,9.
            return await WebClientGetSRPayload<Player[]>(GetFullUri(RESTServiceAPIBase.GetDefaultResourceName<Player>(), "GetTeamsPlayers", $"teamIDs={string.Join(",", teamIds)}"), token);
        }

        public async Task<Player[]> GetPlayers(uint[] playerIds, CancellationToken token = default)
        {
            return await WebClientGetSRPayload<Player[]>(GetFullUri(RESTServiceAPIBase.GetDefaultResourceName<Player>(), "GetPlayers", $"playerIDs={string.Join(",", playerIds)}"), token);
        }
        public async Task<GameSubType[]> GetGameSubTypes(uint leagueID, CancellationToken token = default)
        {
            return await WebClientGetSRPayload<GameSubType[]>(GetFullUri(RESTServiceAPIBase.GetDefaultResourceName<GameSubType>(), $"leagueID={leagueID}"), token);
        }

        public async Task<ReportEvent[]> GetTeamReportEvents(uint leagueID, uint teamID, uint gameSubTypeID, uint season, CancellationToken token = default)
        {
            return await WebClientGetSRPayload<ReportEvent[]>(GetFullUri(RESTServiceAPIBase.GetDefaultResourceName<ReportEvent>(), $"leagueID={leagueID}&teamID={teamID}&gameSubTypeID={gameSubTypeID}&season={season}"), token);
        }
    }
}
