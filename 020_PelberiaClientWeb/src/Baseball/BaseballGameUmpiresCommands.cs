/*
 * Gives client access to umpire assignments in baseball games. Read and write operations are
 * inherited from ReadWriteCommands rooted at UrlPath. On top of these, the class adds a paged
 * lookup by game and a bulk restore by id, both built from the configured baseball base address.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Api.Commands.Baseball;
using Pelberia.Client.Web.Transport;
using LanvaLix;
using LanvaLix.Sport;

namespace Pelberia.Client.Web.Baseball;

public class BaseballGameUmpiresCommands :
    ReadWriteCommands<BaseballGameUmpire>, IBaseballGameUmpiresCommands
{
    private readonly IWebApiClient webApiClient;
    private readonly IWebClientSettings settings;
    private readonly IUriBuilder uriBuilder;

    public BaseballGameUmpiresCommands(IWebApiClient webApiClient, IWebClientSettings settings,
        IUriBuilder uriBuilder) : base(webApiClient, uriBuilder)
    {
        this.webApiClient = webApiClient;
        this.settings = settings;
        this.uriBuilder = uriBuilder;
    }

    /// <summary>
    /// Resource root for the inherited operations and for restore, e.g. "b/gameumpires" for base
    /// address "b".
    /// </summary>
    protected override string UrlPath => settings.BaseballBaseAddress + "/gameumpires";

    public Task<PagedResponse<BaseballGameUmpire>>
        GetByGame(string gameId, int? skip = null, int? take = null, CancellationToken cancellationToken = default)
    {
        // Lookup by game is rooted at base/games/{gameId}/gameumpires, not at UrlPath; skip and
        // take are folded in by the Create overload.
        return webApiClient.Get<PagedResponse<BaseballGameUmpire>>(
            uriBuilder.Create(settings.BaseballBaseAddress, new[] { "games", gameId, "gameumpires" }, skip, take), cancellationToken);
    }

    public async Task Restore(IEnumerable<string> ids, CancellationToken cancellationToken = default)
    {
        // Sends the ids as a PUT body to UrlPath/restore/bulk and awaits completion without
        // reading a result.
        await webApiClient.Put(uriBuilder.Create(UrlPath, "restore", "bulk"), ids, cancellationToken);
    }
}
