/*
 * Reads conferences and divisions for a set of leagues. Each call takes an optional syncToOffline
 * flag that defaults to false.
 */
using LanvaLix.Sport;

namespace Pelberia.Baseball.Data.Provider;

public interface ISportDataProvider
{
    // Conference
    Task<IEnumerable<Conference>> GetConferencesByLeagues(IEnumerable<String> leagueIds, Boolean syncToOffline = false, CancellationToken cancellation = default);


    // Division
    Task<IEnumerable<Division>> GetDivisionsByLeagues(IEnumerable<String> leagueIds, Boolean syncToOffline = false, CancellationToken cancellation = default);
}
