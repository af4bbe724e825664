/*
 * Fetches the 643-charts data for one game from the operations service with an HTTP GET, under a
 * path that is fixed per sport. The constructor builds the sport-specific base path once, from the
 * settings' operations base address followed by the sport. Each call then adds the game segments
 * to that path and sends the request with the caller's token.
 */
using System.Threading.Tasks;
using System.Threading;
using Pelberia.Api.Commands.Operations;
using Pelberia.Client.Web.Transport;
using LanvaLix;

namespace Pelberia.Client.Web.Operations;

public class BatballGameCommands : IBatballGameDataCommands
{
    private readonly IWebApiClient webApiClient;
    private readonly IUriBuilder uriBuilder;
    private readonly string urlPath;
    
    public BatballGameCommands(string sport, IWebApiClient webApiClient, IWebClientSettings settings, IUriBuilder uriBuilder)
    {
        this.webApiClient = webApiClient;
        this.uriBuilder = uriBuilder;
        this.urlPath = $"{settings.OperationsBaseAddress}/{sport}";
    }
    

    public Task<Response<string>> Get643ChartsData(string gameId, CancellationToken cancellationToken = default)
    {
        var uri = uriBuilder.Create(urlPath, "games", gameId, "data/643-charts");
        return webApiClient.Get<Response<string>>(uri, cancellationToken);
    }
}
