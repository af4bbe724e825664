/*
 * Fetches a team's game schedule filtered by lists of league, season, conference and division ids,
 * with optional skip and take.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using LanvaLix;
using LanvaLix.Operations.Customer;

namespace Pelberia.Api.Commands.Operations
{
    public interface ICustomerCommands
    {
        Task<PagedResponse<TeamGameSchedule>> GetTeamGameSchedule(string teamId, IList<string> leagueIds, IList<string> seasonIds, IList<string> conferenceIds, IList<string> divisionIds, int? skip = null, int? take = null);
    }
}
