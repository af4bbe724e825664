/*
 * Provides game chat commands. The inherited read/write calls use the game-chats path, and one
 * extra call asks the service to create a game conversation for a job id, which is sent as the
 * POST body.
 */
using System.Threading.Tasks;
using Pelberia.Api.Commands.Operations;
using Pelberia.Client.Web.Transport;
using LanvaLix;
using LanvaLix.Operations.Chat;

namespace Pelberia.Client.Web.Operations;

public class GameChatCommands(IWebApiClient webApiClient, IWebClientSettings settings, IUriBuilder uriBuilder) : ReadWriteCommands<GameChat>(webApiClient, uriBuilder), IGameChatCommands
{
    private readonly IWebApiClient webApiClient = webApiClient;
    private readonly IWebClientSettings settings = settings;
    private readonly IUriBuilder uriBuilder = uriBuilder;

    protected override string UrlPath => settings.OperationsBaseAddress + "/game-chats";

    public Task<Response> CreateGameConversationByJobId(string jobId)
    {
        var uri = uriBuilder.Create(UrlPath, "create-game-conversation-by-job-id");
        // No cancellation token is passed on this call.
        return webApiClient.Post<string, Response>(uri, jobId);
    }
}
