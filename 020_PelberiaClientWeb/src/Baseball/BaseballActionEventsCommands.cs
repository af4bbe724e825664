/*
 * Fetches paged baseball action events for a single game from the web API, adding this one
 * game-scoped query to the inherited read-only commands. The UrlPath override and the query both
 * read settings.BaseballBaseAddress, so changing that setting moves both.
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

public class BaseballActionEventsCommands : ReadOnlyCommands<ActionEntity>, IBaseballActionEventsCommands
{
    private readonly IWebApiClient webApiClient;
    private readonly IWebClientSettings settings;
    private readonly IUriBuilder uriBuilder;

    public BaseballActionEventsCommands(IWebApiClient webApiClient, IWebClientSettings settings, IUriBuilder uriBuilder) : base(webApiClient, uriBuilder)
    {
        this.webApiClient = webApiClient;
        this.settings = settings;
        this.uriBuilder = uriBuilder;
    }
    protected override string UrlPath => settings.BaseballBaseAddress;

    public Task<PagedResponse<ActionEntity>> GetActionEventsByGameAsync(string gameId, Source source, int? skip = null, int? take = null, CancellationToken cancellationToken = default)
    {
        // The request path is the baseball base address followed by
        // games/{gameId}/{source}/actions. The source segment is whatever source.ToString()
        // yields. Skip and take go to uriBuilder unchanged for paging, nulls included.
        return webApiClient.Get<PagedResponse<ActionEntity>>(uriBuilder.Create(settings.BaseballBaseAddress, ["games", gameId, source.ToString(), "actions"], skip, take), cancellationToken);
    }
}
