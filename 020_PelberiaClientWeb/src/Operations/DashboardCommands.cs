/*
 * Fetches dashboard data from the operations web API. Each method builds a URI from the dashboard
 * path plus route segments and issues a GET through the shared client, returning the deserialized
 * list. The same client and URI builder go to the ReadOnlyCommands base and are also kept here for
 * these extra queries. Cancellation tokens pass straight through to the client.
 */
using Pelberia.Api.Commands.Operations;
using Pelberia.Client.Web.Transport;
using LanvaLix;
using LanvaLix.Operations;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Pelberia.Client.Web.Operations;

public class DashboardCommands : ReadOnlyCommands<Dashboard>, IDashboardCommands
{
    /// <summary>
    /// The base class gets this client too, but this copy is kept so the query methods below can
    /// call it directly.
    /// </summary>
    private readonly IWebApiClient webApiClient;
    private readonly IWebClientSettings settings;
    private readonly IUriBuilder uriBuilder;

    public DashboardCommands
    (
        IWebApiClient webApiClient,
        IWebClientSettings settings,
        IUriBuilder uriBuilder
    ) : base(webApiClient, uriBuilder)
    {
        this.settings = settings;
        this.webApiClient = webApiClient;
        this.uriBuilder = uriBuilder;
    }

    /// <summary>
    /// Read on every access, so it follows the current OperationsBaseAddress; with a base of "ops"
    /// it yields "ops/dashboard".
    /// </summary>
    protected override string UrlPath => settings.OperationsBaseAddress + "/dashboard";

    public Task<List<DashboardContainer>> GetDataCenterTotals
    (
        CancellationToken cancellationToken = default
    ) => webApiClient.Get<List<DashboardContainer>>(uriBuilder.Create(UrlPath, "dataCenters"), cancellationToken);

    /// <summary>
    /// Segments go in the order dashboard path, "dataCenters", leagueId.
    /// </summary>
    public Task<List<DashboardContainer>> GetDataCenterTotalsByLeague
    (
        string leagueId,
        CancellationToken cancellationToken = default
    ) => webApiClient.Get<List<DashboardContainer>>(uriBuilder.Create(UrlPath, "dataCenters", leagueId), cancellationToken);

    public Task<List<DashboardContainer>> GetServersByDataCenter
    (
        string dataCenter,
        CancellationToken cancellationToken = default
    ) => webApiClient.Get<List<DashboardContainer>>(uriBuilder.Create(UrlPath, "servers", dataCenter), cancellationToken);

    /// <summary>
    /// Unlike the unfiltered form, the data center comes before the literal "servers"; for ("dc1",
    /// "L1") the segments are dashboard path, "dc1", "servers", "L1".
    /// </summary>
    public Task<List<DashboardContainer>> GetServersByDataCenterAndLeague
    (
        string dataCenter,
        string leagueId,
        CancellationToken cancellationToken = default
    ) => webApiClient.Get<List<DashboardContainer>>(uriBuilder.Create(UrlPath, dataCenter, "servers", leagueId), cancellationToken);
    
    public Task<List<BasicMonikerRef>> GetGamesByServers
    (
        string server,
        CancellationToken cancellationToken = default
    ) => webApiClient.Get<List<BasicMonikerRef>>(uriBuilder.Create(UrlPath, "games", server), cancellationToken);

    /// <summary>
    /// Follows the server-and-league layout: the server comes before "games", then the league id.
    /// </summary>
    public Task<List<BasicMonikerRef>> GetGamesByServersAndLeague
    (
        string server,
        string leagueId,
        CancellationToken cancellationToken = default
    ) => webApiClient.Get<List<BasicMonikerRef>>(uriBuilder.Create(UrlPath, server, "games", leagueId), cancellationToken);
}
