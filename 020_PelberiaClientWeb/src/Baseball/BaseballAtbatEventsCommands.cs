/*
 * Fetches paged at-bat events for one game, mirroring the action-events commands except for the
 * final path segment. The query reuses the injected client, settings and uriBuilder that are also
 * handed to the read-only base class.
 */
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Api.Commands;
using Pelberia.Api.Commands.Baseball;
using LanvaLix;
using Pelberia.Client.Web.Transport;
using LanvaLix.Baseball;

namespace Pelberia.Client.Web.Baseball;

public class BaseballAtbatEventsCommands : ReadOnlyCommands<AtbatEntity>, IBaseballAtbatEventsCommands
{
    private readonly IWebApiClient webApiClient;
    private readonly IWebClientSettings settings;
    private readonly IUriBuilder uriBuilder;

    public BaseballAtbatEventsCommands(IWebApiClient webApiClient, IWebClientSettings settings, IUriBuilder uriBuilder) : base(webApiClient, uriBuilder)
    {
        this.webApiClient = webApiClient;
        this.settings = settings;
        this.uriBuilder = uriBuilder;
    }
    /// <summary>
    /// This reads the same setting as the at-bat query below.
    /// </summary>
    protected override string UrlPath => settings.BaseballBaseAddress;

    public Task<PagedResponse<AtbatEntity>> GetAtbatEventsByGameAsync(string gameId, Source source, int? skip = null, int? take = null, CancellationToken cancellationToken = default)
    {
        // The URL becomes base address plus games/{gameId}/{source}/atbats. Skip and take are
        // forwarded as given, so leaving both null leaves paging to uriBuilder and the server.
        return webApiClient.Get<PagedResponse<AtbatEntity>>(uriBuilder.Create(settings.BaseballBaseAddress, ["games", gameId, source.ToString(), "atbats"], skip, take), cancellationToken);

    }
}
