using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using BelvoTo.ContentSystem;
using BelvoTo.InternalBackend;

namespace Modules.BackendConnection.FileUpload
{
    /// <summary>Uploads files from this device to the workspace, telling how far each upload is.</summary>
    public class FileUploader
    {
        private readonly StorageManager _storageManager;

        public FileUploader(StorageManager storageManager)
        {
            _storageManager = storageManager;
        }

        /// <summary>
        /// Uploads the file as a new file of the workspace, or in place of an existing one (its id),
        /// with the tags; gives the file as the workspace lists it, or the error.
        /// </summary>
        public async Task<(BackendFileInfo, SynergyHttpError)> UploadFileAsync(string localPath, string fileName, List<string> tags,
            BackendFileInfo existing = null, Action<UploadStatus, float> progress = null)
        {
            if (!File.Exists(localPath))
            {
                return (null, new SynergyHttpError(System.Net.HttpStatusCode.NotFound, $"No file {localPath} to upload"));
            }
            progress?.Invoke(UploadStatus.Uploading, 0f);
            var content = await File.ReadAllBytesAsync(localPath);
            var done = new TaskCompletionSource<(BackendFileInfo, SynergyHttpError)>();
            if (existing != null)
            {
                _storageManager.ModifyFileFullCall(tags, new List<string>(), existing, fileName, content, null, null, null, existing.MetaData, OperationPriority.Normal,
                    file => done.TrySetResult((file, null)), error => done.TrySetResult((null, error)));
            }
            else
            {
                _storageManager.Upload(tags, new List<string>(), fileName, content, null, null, null, null, OperationPriority.Normal,
                    file => done.TrySetResult((file, null)), error => done.TrySetResult((null, error)));
            }
            var result = await done.Task;
            if (result.Item2 == null)
            {
                progress?.Invoke(UploadStatus.Processing, 1f);
                progress?.Invoke(UploadStatus.Publishing, 1f);
            }
            return result;
        }
    }
}
