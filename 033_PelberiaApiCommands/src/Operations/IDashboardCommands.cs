using LanvaLix;
using LanvaLix.Operations;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Pelberia.Api.Commands.Operations
{
    /// <summary>
    /// Dashboard commands exposing aggregate counters for operations monitoring.
    /// </summary>
    public interface IDashboardCommands : IReadOnlyCommands<Dashboard>
    {
        /// <summary>
        /// Retrieves dashboard containers grouped by data center.
        /// </summary>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>List of containers with aggregated counts.</returns>
        Task<List<DashboardContainer>> GetDataCenterTotals(CancellationToken cancellationToken = default);

        /// <summary>
        /// Retrieves dashboard containers grouped by data center, filtered by league.
        /// </summary>
        /// <param name="leagueId">League moniker.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>List of containers with aggregated counts.</returns>
        Task<List<DashboardContainer>> GetDataCenterTotalsByLeague(string leagueId, CancellationToken cancellationToken = default);

        /// <summary>
        /// Retrieves dashboard containers grouped by server within a data center.
        /// </summary>
        /// <param name="dataCenter">Data center moniker.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>List of containers with aggregated counts.</returns>
        Task<List<DashboardContainer>> GetServersByDataCenter(string dataCenter, CancellationToken cancellationToken = default);

        /// <summary>
        /// Retrieves dashboard containers grouped by server within a data center, filtered by league.
        /// </summary>
        /// <param name="dataCenter">Data center moniker.</param>
        /// <param name="leagueId">League moniker.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>List of containers with aggregated counts.</returns>
        Task<List<DashboardContainer>> GetServersByDataCenterAndLeague(string dataCenter,string leagueId, CancellationToken cancellationToken = default);

        /// <summary>
        /// Retrieves references to the games on a specific server.
        /// </summary>
        /// <param name="server">Server moniker.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>List of game references.</returns>
        Task<List<BasicMonikerRef>> GetGamesByServers(string server, CancellationToken cancellationToken = default);

        /// <summary>
        /// Retrieves references to the games on a specific server, filtered by league.
        /// </summary>
        /// <param name="server">Server moniker.</param>
        /// <param name="leagueId">League moniker.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>List of game references.</returns>
        Task<List<BasicMonikerRef>> GetGamesByServersAndLeague(string server, string leagueId, CancellationToken cancellationToken = default);
    }
}
