/*
 * Searches and updates encoder files and reads encoding information and video angles for games.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using LanvaLix;
using LanvaLix.Operations;

namespace Pelberia.Api.Commands.Operations
{
    public interface IEncoderFilesCommands
    {
        /// <summary>
        /// Every filter defaults to null, so each can be left out.
        /// </summary>
        Task<IEnumerable<EncoderFile>> Search(
            uint? encoderFileId = null,
            uint? gameIid = null,
            string filename = null,
            string jobId = null);
        /// <summary>
        /// Each update addresses the encoder file by its uint id.
        /// </summary>
        Task UpdateEncoderSegmentNumber(uint encoderFileId, SegmentNumber segmentNumber);
        Task UpdateEncoderUploadAngle(uint encoderFileId, uint uploadAngle);
        Task<Response> MoveEncoderFiles(MoveEncoderFilesRequest request);
        /// <summary>
        /// Takes an array of asset ids; only this method and GetVideoAngles accept a cancellation
        /// token.
        /// </summary>
        Task<IEnumerable<GameEncodingInfo>> GetFullGameEncodingInfos(string[] assetIds, CancellationToken cancellationToken = default);
        Task UpdateEncoderFileOwner(uint encoderFileId, uint ownerId);
        /// <summary>
        /// skip and take are plain ints that default to 0, not nullable as in the other paged
        /// queries.
        /// </summary>
        Task<PagedResponse<GameVideoAngleResult>> GetVideoAngles(List<uint> gameIds, int skip = 0, int take = 0, CancellationToken cancellationToken = default);
    }
}
