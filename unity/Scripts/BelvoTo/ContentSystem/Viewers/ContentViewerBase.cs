using System.Threading.Tasks;
using BelvoTo.InternalBackend;
using UnityEngine;

namespace BelvoTo.ContentSystem.Viewers
{
    /// <summary>
    /// What the viewers of each kind of content share: they are set up with the content they show
    /// and their viewer root, load it, and give their part of the viewer's setup.
    /// </summary>
    public abstract class ContentViewerBase : MonoBehaviour, IViewer
    {
        protected ViewerRoot _viewerRoot;
        protected Transform _contentParent;
        protected ContentSetup _contentSetup;
        protected BackendFileInfo _fileInfo;
        protected string _fileName;

        public BackendFileInfo FileInfo => _fileInfo;

        public virtual BoxCollider ContentCollider => GetComponentInChildren<BoxCollider>();

        public int Layer => gameObject.layer;

        public virtual void Setup(Transform contentParent, IContentViewer viewerRoot, ContentSetup contentSetup, out SynergyHttpError setupError)
        {
            _contentParent = contentParent;
            _viewerRoot = viewerRoot as ViewerRoot;
            _contentSetup = contentSetup;
            _fileInfo = contentSetup?.File;
            _fileName = _fileInfo?.GetDisplayTitle() ?? contentSetup?.Title ?? name;
            setupError = _fileInfo == null ? new SynergyHttpError(System.Net.HttpStatusCode.NotFound, "No file to show") : null;
        }

        /// <summary>Loads what the viewer shows: whether it worked, and the error if not.</summary>
        public abstract Task<(bool, SynergyHttpError)> LoadContentAsync();

        /// <summary>The viewer's own part of its setup (the settings of its kind), to be kept with the space; null when it has none.</summary>
        public virtual ContentViewerSetup GetSpecificContentViewerSetup() => null;

        /// <summary>The user asks to lock or unlock the viewer in place.</summary>
        public virtual void RequestSetToggleLock(bool locked)
        {
            _viewerRoot?.SetToggleLock(locked);
        }

        public virtual bool Is3DViewer() => false;

        /// <summary>The size the content takes, in metres.</summary>
        public virtual Vector3 GetContentSize() => Vector3.one;

        public Vector3 GetBoundsSize() => GetContentSize();

        /// <summary>The file of the content on this device, downloaded from the workspace's storage when needed; null when it can't be had.</summary>
        protected async Task<string> GetLocalFilePath()
        {
            if (!string.IsNullOrEmpty(_contentSetup?.LocalFilePath))
            {
                return _contentSetup.LocalFilePath;
            }
            var storage = ContentSpaceManager.SafeInstance?.StorageManager;
            if (_fileInfo == null || storage == null)
            {
                return null;
            }
            var (path, error) = await storage.DownloadToCacheAsync(_fileInfo);
            if (error != null)
            {
                Debug.LogWarning($"[{GetType().Name}] Could not get {_fileName}: {error.ErrorText}");
            }
            if (_contentSetup != null)
            {
                _contentSetup.LocalFilePath = path;
            }
            return path;
        }
    }
}
