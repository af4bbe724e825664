/*
 * Declares asynchronous operations for creating upload jobs, adding files to them, reading file
 * parts in pages, marking parts or whole files complete, resetting a file and sending chunks. The
 * create methods and AddUploadFile return nullable integers.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Pelberia.VideoExpress.Model.Models;

namespace Pelberia.VideoExpress.Services
{
    public interface ILegacyUploadDataService
    {
        Task<int?> CreateNonGameUpload(string uploadName);

        Task<bool> RemoveUpload(int uploadJobID);

        Task<UploadDestination> GetUploadDestination(int gameID);

        Task<int?> CreateDataUpload(int gameID, string server, string path);

        Task<int?> CreateRosterUpload(int gameID, string server, string path);

        Task<int?> CreateVideoUpload(int gameID, bool isHD, bool isTV, string commentText,
                                     string server, string path, bool rip);

        Task<int?> AddUploadFile(int uploadJobID, string fileName, long fileSize, int angleId, int angleIndex,
                                 string originalPath);

        Task<List<UploadFileItem>> GetFiles(int uploadJobId);
        /// <summary>
        /// Pages through a file's parts, with skip and take setting the window.
        /// </summary>
        Task<List<UploadFilePart>> GetParts(int uploadFileId, int skip, int take);

        /// <summary>
        /// Completes one numbered part, while the overload below takes only a file id.
        /// </summary>
        Task<bool> Complete(int uploadFileId, int part, string eTag = "");

        Task<bool> Complete(int uploadFileId, string hash = "");

        Task<bool> Reset(int uploadFileId, string awsUploadId);

        /// <summary>
        /// Accepts a cancellation token, so a chunk transfer can be stopped midway.
        /// </summary>
        Task<bool> PutChunk(string url, byte[] buffer, long length, CancellationToken token);


        Task<bool> UpdateProgress(UploadFileJob uploadFileJob);
    }
}
