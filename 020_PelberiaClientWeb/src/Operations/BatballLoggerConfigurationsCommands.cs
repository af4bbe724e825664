/*
 * Reads the game-logging configuration for one game from the batball logger configurations
 * endpoint of the operations service.
 */
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Api.Commands.Operations;
using Pelberia.Client.Web.Transport;
using LanvaLix.Operations.WorkflowConfigurations;

namespace Pelberia.Client.Web.Operations;

public class BatballLoggerConfigurationsCommands : IBatballLoggerConfigurationsCommands
{
    private readonly IWebApiClient webApiClient;
    private readonly IWebClientSettings settings;
    private readonly IUriBuilder uriBuilder;

    public BatballLoggerConfigurationsCommands(IWebApiClient webApiClient, IWebClientSettings settings, IUriBuilder uriBuilder)
    {
        this.webApiClient = webApiClient;
        this.settings = settings;
        this.uriBuilder = uriBuilder;
    }

    /// <summary>
    /// This is recomputed on every access instead of being stored, so it always uses the current
    /// OperationsBaseAddress of the settings object.
    /// </summary>
    protected string UrlPath => settings.OperationsBaseAddress + "/batball-logger-configurations";

    /// <summary>
    /// The cancellation token is passed on, so callers can cancel this request.
    /// </summary>
    public Task<BatballLoggerGameLoggingConfiguration> GetConfiguration(string gameId, CancellationToken cancellationToken = default)
    {
        // The segments follow the base path in this order: game-logging, then the game id. The
        // response is read directly as the configuration type, with no Response wrapper.
        var uri = uriBuilder.Create(UrlPath, "game-logging", gameId);
        return webApiClient.Get<BatballLoggerGameLoggingConfiguration>(uri, cancellationToken);
    }
}
