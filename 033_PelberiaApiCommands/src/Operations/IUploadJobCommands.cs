/*
 * Declares an upload job file search on top of read and write commands for UploadJob.
 */
using LanvaLix.Operations;
using LanvaLix;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Threading;

namespace Pelberia.Api.Commands.Operations
{
    /// <summary>
    /// The type is written with its full namespace, LanvaLix.Operations.UploadJob.
    /// </summary>
    public interface IUploadJobCommands : IReadWriteCommands<LanvaLix.Operations.UploadJob>
    {
        /// <summary>
        /// Returns a bare enumerable of UploadJobFile, filtered by game and an array of file types.
        /// </summary>
        Task<IEnumerable<UploadJobFile>> SearchByGameAndUploadFileTypes(string gameId, UploadFileType[] uploadFileTypes, CancellationToken cancellationToken = default);
    }
}
