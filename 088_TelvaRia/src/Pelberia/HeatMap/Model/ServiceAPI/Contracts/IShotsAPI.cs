/*
 * Declares asynchronous per-game lookups keyed by game ID: game info, shot events, line-ups,
 * players of two teams, and a possession-shots update.
 */
using HeatMap.Model.Entities;
using System.Threading.Tasks;

namespace Pelberia.HeatMap.Model.ServiceAPI.Contracts
{
    public interface IShotsAPI
    {
        Task<Game> GetGameInfo(uint iGameID);
        Task<Shot[]> GetEvents(uint iGameID, bool isIDS);
        Task<PlayByPlay[]> GetLineUps(uint iGameID);
        Task<Player[]> GetGamePlayers(uint iTeamIDA, uint iTeamIDB);
        Task UpdatePossessionShots(uint iGameID);
    }
}
