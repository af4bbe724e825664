using System;
using System.Threading;
using System.Threading.Tasks;
using BelvoTo.ContentSystem.Tags;
using BelvoTo.InternalBackend;
using BelvoTo.Utilities;
using Modules.BackendConnection.FileUpload;

namespace BelvoTo.ContentSystem
{
    /// <summary>
    /// The content system's services: the workspace's storage (over the backend, signed in with the
    /// user's access token), the file uploader and the tags the user picks.
    /// </summary>
    public class ContentSystemManager : MonoSingleton<ContentSystemManager>
    {
        public StorageManager StorageManager { get; } = new StorageManager();
        public TagCollectionManager TagCollection { get; } = new TagCollectionManager();
        public FileUploader FileUpload { get; private set; }

        /// <summary>Raised when the workspace's licence key was refused, with a way to give a new one.</summary>
        public event Action<Action<string>> OnLicensKeyFailed;

        /// <summary>The storage goes to the backend with the access token the sign-in gives.</summary>
        public void InitReferences(Func<CancellationToken, Task<string>> getAccessToken)
        {
            StorageManager.SetBackend(new BackendConnection(getAccessToken));
            FileUpload = new FileUploader(StorageManager);
        }

        /// <summary>Ready to serve the content: the uploader exists even without a backend.</summary>
        public void InitializeContentSystem()
        {
            FileUpload ??= new FileUploader(StorageManager);
        }
    }
}
