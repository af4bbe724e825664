using System;
using System.Collections.Generic;
using System.Linq;
using Modules.BackendConnection.FileUpload;

namespace BelvoTo.InternalBackend
{
    /// <summary>
    /// One progress for several uploads: the stage of the upload furthest behind and the mean of
    /// their progress (0 to 1), reported on every change.
    /// </summary>
    public class UploadProgressAggregator
    {
        private readonly Dictionary<string, (UploadStatus Status, float Progress)> _files = new Dictionary<string, (UploadStatus, float)>();
        private readonly object _gate = new object();

        public event Action<UploadStatus, float> OnProgress;

        /// <summary>
        /// Adds a file that has not started; its id is what UpdateFileProgress takes.
        /// </summary>
        public string RegisterFile()
        {
            var id = Guid.NewGuid().ToString("N");
            lock (_gate)
            {
                _files[id] = (UploadStatus.Uploading, 0f);
            }
            return id;
        }

        public void UpdateFileProgress(string fileId, UploadStatus status, float progress)
        {
            UploadStatus overallStatus;
            float overallProgress;
            lock (_gate)
            {
                if (!_files.ContainsKey(fileId))
                {
                    return;
                }
                _files[fileId] = (status, Math.Clamp(progress, 0f, 1f));
                overallStatus = _files.Values.Min(f => f.Status);
                overallProgress = _files.Values.Average(f => f.Progress);
            }
            OnProgress?.Invoke(overallStatus, overallProgress);
        }
    }
}
