/*
 * Provides client access to baseball play-by-play records. Read and write operations come from
 * ReadWriteCommands, and one extra call fetches a game's play-by-play.
 */
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Api.Commands.Baseball;
using Pelberia.Client.Web.Transport;
using LanvaLix;
using LanvaLix.Sport;

namespace Pelberia.Client.Web.Baseball;

public class BaseballPlayByPlayCommands : ReadWriteCommands<BaseballPlayByPlay>, IBaseballPlayByPlayCommands
{
    private readonly IWebApiClient webApiClient;
    private readonly IWebClientSettings settings;
    private readonly IUriBuilder uriBuilder;

    protected override string UrlPath => settings.BaseballBaseAddress + "/playbyplays";

    public BaseballPlayByPlayCommands(IWebApiClient webApiClient, IWebClientSettings settings,
        IUriBuilder uriBuilder) : base(webApiClient, uriBuilder)
    {
        this.webApiClient = webApiClient;
        this.settings = settings;
        this.uriBuilder = uriBuilder;
    }

    public Task<Response<BaseballPlayByPlay>> GetByGame(string gameId, CancellationToken cancellationToken = default)
    {
        // The segment is singular "playbyplay" under the game route, while UrlPath uses the
        // plural. The reply is a single Response rather than a page.
        var uri = uriBuilder.Create(settings.BaseballBaseAddress, "games", gameId, "playbyplay");

        return webApiClient.Get<Response<BaseballPlayByPlay>>(uri, cancellationToken);
    }
}
