/*
 * Builds a preview for a space (thumbnail sprite, title, training flag and QR flag) from the
 * backend. Init stores the StorageManager and publishes a SpacePreviewInfoState with this object
 * as its callback handler, then fetches the user state without being awaited.
 * GetPreviewInfoForSpace may switch the StorageManager to the requested workspace, fetches the
 * newest file info and a thumbnail, and switches back afterwards. It uses the user state's
 * organization list to check that the requested workspace is one the user can reach.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using BelvoTo.ContentSystem;
using BelvoTo.ContentSystem.Tags;
using BelvoTo.InternalBackend;
using Synergy.StateManager;
using Synergy.SynergyAppState;

namespace BelvoTo.Synergy.Shared.DeepLink
{
    public class SpacePreviewInfoFetcher : MonoBehaviour, SpacePreviewInfoState.ICallbackHandler
    {
        /// <summary>
        /// Runs as async void, so Init returns before _userState is assigned. FindCorrectWorkspace
        /// dereferences _userState, so a preview request with a workspace id made before this await
        /// finishes would fail.
        /// </summary>
        private async void InitializeStateHolder()
        {
            _previewInfoState = new SpacePreviewInfoState {CallbackHandler = this};
            _previewInfoState.Publish();

            _userState = await SynergyStateManager.GetSingletonAsync<SynergyUserState>(this);
        }

        /// <summary>
        /// Must run before GetPreviewInfoForSpace or GetFileInfoFromSpaceId, because both go
        /// through _storageManager.
        /// </summary>
        public void Init(StorageManager storageManager)
        {
            _storageManager = storageManager;
            InitializeStateHolder();
        }

        [SerializeField]
        private Sprite _fallbackThumbnail;

        [SerializeField]
        private Sprite _arSpaceThumbnail;

        private SpacePreviewInfoState _previewInfoState;

        private SynergyUserState _userState;

        private StorageManager _storageManager;

        /// <summary>
        /// The 2x2 size is only a starting size: LoadImage replaces it with the decoded image's
        /// size. The sprite covers the whole texture, with its pivot at the centre (0.5, 0.5).
        /// </summary>
        private Sprite CreatePreviewSprite(byte[] bytes)
        {
            var result = new Texture2D(2, 2);
            result.LoadImage(bytes);
            return Sprite.Create(result, new Rect(0, 0, result.width, result.height), Vector2.one * 0.5f);
        }

        public async Task<(BackendFileInfo, SynergyHttpError)> GetFileInfoFromSpaceId(string spaceId)
        {
            return await _storageManager.GetNewestFileInfoAsync(spaceId);
        }

        /// <summary>
        /// Returns null when the file info cannot be fetched. Throws
        /// SpacePreviewUnavailableException when workspaceId names a workspace the user lacks. An
        /// empty or null workspaceId keeps the current workspace.
        /// </summary>
        public async Task<SpacePreviewInfo> GetPreviewInfoForSpace(string spaceId, string workspaceId)
        {
            string originalWorkspace = "";

            if(!string.IsNullOrEmpty(workspaceId))
            {
                var (workspaceFound, _) = FindCorrectWorkspace(workspaceId);
                if (workspaceFound)
                {
                    // We found the workspace. switch backend env if needed

                    // Remember current workspace
                    var currentWS = _storageManager.GetWorkSpace();
                    if (currentWS != workspaceId)
                    {
                        // originalWorkspace is set only when a switch really happens. Every later
                        // restore checks it is non-empty, so asking for the current workspace
                        // never triggers a SetWorkspace call.
                        originalWorkspace = currentWS;
                        // Change env and workspace
                        _storageManager.SetWorkspace(workspaceId);
                    }

                }
                else
                {
                    throw new SpacePreviewUnavailableException("Code points to workspace you don't have access to");
                }
            }

            var (fileInfo, fileInfoResponse) = await GetFileInfoFromSpaceId(spaceId);

            // Treats a null file info, or any returned error even alongside a file info, as
            // unavailable. The workspace switch is undone first so a failed lookup does not leave
            // the StorageManager on the other workspace.
            if (fileInfo == null || fileInfoResponse != null)
            {
                if (!string.IsNullOrEmpty(originalWorkspace))
                    _storageManager.SetWorkspace(originalWorkspace);
                return null;
            }

            //First we try and create an ar space thumbnail
            Sprite sprite;
            var fileTags = fileInfo.tags;
            // A space carrying any of the AR tags uses the fixed AR sprite and skips the thumbnail
            // download. Without a serialized AR sprite it falls back to the backend thumbnail.
            if (fileTags != null && TagDefinitions.ContainsARTags.Any(tag => fileTags.Contains(tag)) && _arSpaceThumbnail != null)
            {
                sprite = _arSpaceThumbnail;
            }
            else
            {
                //Next we try to pull the thumbnail from the backend
                var (thumbnailFileBytes, thumbnailResponse) = await _storageManager.GetThumbnailAsync(fileInfo);
                //finally we fallback to a generic thumbnail
                if (thumbnailFileBytes == null || thumbnailFileBytes.Length == 0 || thumbnailResponse != null)
                {
                    // The fallback sprite is re-encoded to PNG so that every non-AR case goes
                    // through the same CreatePreviewSprite path.
                    thumbnailFileBytes = _fallbackThumbnail.texture.EncodeToPNG();
                }
                sprite = CreatePreviewSprite(thumbnailFileBytes);
            }

            var spaceName = fileInfo.MetaData.Title;
            var trainingSpace = TagDefinitions.IsTrainingSpace(fileInfo);

            // If we switched workspace to go fetch the preview, switch back
            if (!string.IsNullOrEmpty(originalWorkspace))
                _storageManager.SetWorkspace(originalWorkspace);

            // Stays false if reading or decoding the space setup throws. The exception is logged
            // and the preview is still returned. The read uses ContentSpaceManager's
            // StorageManager and happens after the workspace has been restored.
            var isQrCodeSpace = false;
            try
            {
                var spaceSetup = ContentSpaceSetup.DecodeFromJson(await ContentSpaceManager.Instance.StorageManager.ReadFileAsAsciiStringAsync(fileInfo));
                isQrCodeSpace = spaceSetup.IsQrSpace;
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }

            return new SpacePreviewInfo(sprite, spaceName, trainingSpace, isQrCodeSpace);
        }

        /// <summary>
        /// Searches through user organization info for a matching workspace
        /// </summary>
        /// <param name="workspaceId">id of workspace to search for</param>
        /// <returns>(bool, WorkspaceAccess) If bool is false we didn't find the workspace</returns>
        private (bool, WorkspaceAccess) FindCorrectWorkspace(string workspaceId)
        {
            // Linear search over every organization's workspaces, returning the first id match. It
            // assumes UserOrganizationInfo already holds a value with an access response.
            var organizationAccess = _userState.UserOrganizationInfo.Value.UserAccessResponse.organizationAccess;
            foreach (var org in organizationAccess)
            {
                foreach (var space in org.Workspaces)
                {
                    if (space.WorkspaceId != workspaceId)
                        continue;
                    return (true, space);
                }
            }
            return (false, null);
        }
    }
}
