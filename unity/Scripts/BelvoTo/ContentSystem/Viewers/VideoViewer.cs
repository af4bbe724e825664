using System.Threading.Tasks;
using BelvoTo.InternalBackend;
using UnityEngine;

namespace BelvoTo.ContentSystem.Viewers
{
    /// <summary>
    /// A viewer of a video: prepares it in its video player and plays it; while a procedure is
    /// being edited it stays paused so the editor decides what plays.
    /// </summary>
    public class VideoViewer : Base2DViewer
    {
        [SerializeField] private AbstractVideoController _videoController;

        private bool _procedureMode;

        public AbstractVideoController VideoController => _videoController ??= GetComponentInChildren<AbstractVideoController>(true);

        public override async Task<(bool, SynergyHttpError)> LoadContentAsync()
        {
            var path = await GetLocalFilePath();
            if (path == null || !System.IO.File.Exists(path) || VideoController == null)
            {
                return (false, new SynergyHttpError(System.Net.HttpStatusCode.NotFound, $"Could not show {_fileName}"));
            }
            var prepared = new TaskCompletionSource<bool>();
            VideoController.enabled = true;
            VideoController.URL = "file://" + path;
            VideoController.SetPrepareCompleted(() => prepared.TrySetResult(true));
            VideoController.Prepare();
            await prepared.Task;
            VideoController.LoopState = true;
            if (!_procedureMode)
            {
                VideoController.Play();
            }
            return (true, null);
        }

        /// <summary>In a procedure's editing the video does not play by itself.</summary>
        public void SetProcedureMode(bool procedureMode)
        {
            _procedureMode = procedureMode;
            if (procedureMode)
            {
                VideoController?.Pause();
            }
        }
    }
}
