/*
 * Fetches live game clips for a request.
 */
using System.Threading;
using System.Threading.Tasks;
using LanvaLix;
using LanvaLix.Editor;

namespace Pelberia.Api.Commands.Editor
{
    public interface ILiveCommands
    {
        /// <summary>
        /// The CancellationToken has no default, so every caller must pass one.
        /// </summary>
        Task<Response<LiveGameClipsResponse>> Get(LiveGameClipsRequest request, CancellationToken cancellationToken);
    }
}
