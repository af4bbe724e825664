/*
 * Reports watched videos one at a time or in bulk.
 */
using System.Threading;
using System.Threading.Tasks;
using LanvaLix;
using LanvaLix.Editor;

namespace Pelberia.Api.Commands.Editor
{
    public interface IReportsCommands
    {
        Task<Response> ReportVideoWatched(ReportVideoWatchedRequest request, CancellationToken cancellationToken);
        /// <summary>
        /// Takes an array of the same request type as ReportVideoWatched; neither method gives its
        /// token a default.
        /// </summary>
        Task<Response> VideoWatchedBulk(ReportVideoWatchedRequest[] request, CancellationToken cancellationToken);
    }
}
