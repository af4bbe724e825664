/*
 * Creates a game conversation for a job id and returns a Response.
 */
using System.Threading.Tasks;
using LanvaLix;

namespace Pelberia.Api.Commands.Operations;

public interface IGameChatCommands
{
    Task<Response> CreateGameConversationByJobId(string jobId);
}
