/*
 * Turns content-board and info-panel requests into networked content spawns through the shared
 * ContentNetworkSpawner. StartContentSpawn checks memory, records analytics and picks a pose from
 * an anchor before calling SpawnContent. ValidateContentSpawn runs the same memory check plus a
 * room-fit check for models and scenes, without spawning. Both checks go through CanSpawnSafely.
 * Start subscribes to the content space manager's web-browser event, so a browser viewer is
 * spawned at the panel and then made the active navigator once its viewer id arrives; OnDestroy
 * removes that subscription.
 */
using System;
using System.Collections.Generic;
using Pelberia.Common.Setup;
using UnityEngine;
using BelvoTo.Common.Multiplayer;
using BelvoTo.ContentSystem;
using BelvoTo.ContentSystem.DataManagement;
using BelvoTo.ContentSystem.DataManagement.Memory;
using BelvoTo.InternalBackend;
using BelvoTo.InternalBackend.Analytics;
using BelvoTo.Synergy.Shared.UI;
using BelvoTo.Utilities;


namespace Pelberia.Common.Network
{
    /// <summary>
    /// This is responsible for synchronizing the networking with the locally loaded content board.
    /// </summary>
    public class ContentBoardSync : MonoBehaviour
    {
        void Start()
        {
            ContentSpaceManager.Instance.WebBrowserRequestedFromInfoPanelEvent += OnWebBrowserRequestedFromInfoPanelEvent;
        }

        void OnDestroy()
        {
            // SafeInstance is checked first so that teardown does not go through Instance when the
            // manager is absent.
            if (ContentSpaceManager.SafeInstance != null)
            {
                ContentSpaceManager.Instance.WebBrowserRequestedFromInfoPanelEvent -= OnWebBrowserRequestedFromInfoPanelEvent;
            }
        }

        void OnWebBrowserRequestedFromInfoPanelEvent(string url, Transform uiTransform)
        {
            // The url is captured in the callback because the browser can only be pointed at it
            // after the spawner reports the new viewer id.
            SpawnContent(ContentSpaceManager.GenerateWebBrowserFileInfo(), uiTransform.position, uiTransform.rotation,
                (string id) => OnBrowserInstanceSpawned(id, url));
        }

        void OnBrowserInstanceSpawned(string viewerId, string url)
        {
            CommonSetupScript.StaticReference.InternetBrowserManager.RequestActiveBrowser(viewerId, WebBrowserViewer.WebBrowserRole.Navigator, url);
        }

        /// <summary>
        /// Wraps the backend file into a ContentViewerSetup and forwards to the same spawner call
        /// as the overload below; onViewerSpawned receives the spawned viewer's id.
        /// </summary>
        public void SpawnContent(BackendFileInfo backendFile, Vector3 pos, Quaternion rot, Action<string> onViewerSpawned, string parentId = "")
        {
            CommonSetupScript.StaticReference.ContentNetworkSpawner.RequestSpawnContent(ContentViewerSetup.WrapBackendFileInfo(backendFile), pos, rot, parentId, onViewerSpawned);
        }

        public void SpawnContent(ContentViewerSetup viewerSetup, Vector3 pos, Quaternion rot, Action<string> onViewerSpawned, string parentId = "")
        {
            CommonSetupScript.StaticReference.ContentNetworkSpawner.RequestSpawnContent(viewerSetup, pos, rot, parentId, onViewerSpawned);
        }


        //ObjectSpawner spawns via drag and drop. This method spawns for instance from the content board.
        public bool StartContentSpawn(BackendFileInfo backendFileInfo, Transform spawnAnchor, out string errorMessage)
        {
            // A null anchor falls back to the main camera, so content is placed at the camera's
            // position and facing.
            if (spawnAnchor == null)
            {
                spawnAnchor = Camera.main.transform;
            }

            errorMessage = null;

            var type = FileUtilities.GetContentTypeFromFileExtension(backendFileInfo.fileExtension);

            if (type == ContentType.Environment)
            {
                //This type has a memory bound that is not accurate.
                backendFileInfo.MetaData.MemoryUsage = 0;
            }

            // On failure the method logs the file size against the calculated memory size and
            // current used memory against the budget. It sends two analytics records and returns
            // false, with errorMessage taken from the ContentResult that wraps the memory error.
            if (!CanSpawnSafely(backendFileInfo))
            {
                var memoryError = new MemoryError(backendFileInfo, backendFileInfo.MetaData.MemoryUsage);
                errorMessage = new ContentResult(memoryError).MemoryError.Message;
                Debug.Log("Attempted to spawn real size " + MemoryUtil.ConvertBytesToMegabytes((long)(backendFileInfo.fileSize)).ToString("F1") + " calculated size " + MemoryUtil.ConvertBytesToMegabytes(backendFileInfo.MetaData.MemoryUsage).ToString("F1"));
                Debug.Log("Physical Memory: " + MemoryUtil.ConvertBytesToMegabytes(MemoryManager.GetTotalUsedMemory()).ToString("F1") + "/" + MemoryUtil.ConvertBytesToMegabytes(MemoryManager.GetMemoryBudget()).ToString("F1"));
                Debug.LogException(new Exception(memoryError.Message));
                new CustomAnalyticsEvent("ContentSpawnedOutOfMemoryError", new Dictionary<string, object>()
                {
                    { "ContentType", type },
                    { "File", backendFileInfo.fileName },
                    { "FileExtension", backendFileInfo.fileExtension },
                    { "Memory", MemoryUtil.AsDictionary() },
                    { "ContentMemoryMb", MemoryUtil.ConvertBytesToMegabytes(backendFileInfo.MetaData.MemoryUsage) }
                });

                MemoryUtil.LogMemoryErrorAnalytics(new MemoryError(backendFileInfo, backendFileInfo.MetaData.MemoryUsage));
                return false;
            }

            // Recorded once the memory check passes, with the content's memory in megabytes and a
            // snapshot from MemoryUtil.AsDictionary.
            new CustomAnalyticsEvent("ContentSpawned", new Dictionary<string, object>()
            {
                { "ContentType", type },
                { "FileExtension", backendFileInfo.fileExtension },
                { "Memory", MemoryUtil.AsDictionary() },
                { "ContentMemoryMb", MemoryUtil.ConvertBytesToMegabytes(backendFileInfo.MetaData.MemoryUsage) }
            });

            switch (type)
            {
                case ContentType.Model:
                case ContentType.Scene:
                case ContentType.Document:
                case ContentType.Image:
                case ContentType.Web:
                    // All five supported types share one placement: the anchor's position, a
                    // rotation derived from its forward vector, and
                    // WorldspacePlacer.HandlePlacementOnSpawnSuccess as the spawn callback.
                    var idealRot = WorldspacePlacer.CalculateIdealRotation(spawnAnchor.forward);
                    var setup = ContentViewerSetup.WrapBackendFileInfo(backendFileInfo);
                    SpawnContent(setup, spawnAnchor.position, idealRot, WorldspacePlacer.HandlePlacementOnSpawnSuccess);
                    break;
                default:
                    // Any other type, such as Environment, fails here with errorMessage set even
                    // though the memory check passed.
                    string typeErrorMessage = "Content Type '" + type + "' behaviour is not defined.";
                    errorMessage = typeErrorMessage;
                    Debug.LogError(typeErrorMessage);
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Memory is only checked when the storage manager reports that the file will load a new
        /// object; content that would not load a new object passes. A failed check is still turned
        /// into true when the file's upload choices contain IndividualMemUsages.
        /// </summary>
        private bool CanSpawnSafely(BackendFileInfo fileInfo)
        {
            var isSafe = true;
            if (ContentSpaceManager.Instance.StorageManager.WillCauseANewObjectToLoad(fileInfo, default, null))
            {
                isSafe = MemoryManager.CanSpawnSafely(fileInfo);
                if (!isSafe
                    && fileInfo.MetaData?.UploadChoices != null
                    && fileInfo.MetaData.UploadChoices.Contains("IndividualMemUsages"))
                {
                    return true;
                }
            }

            return isSafe;
        }


        /// <summary>
        /// Checks without spawning: memory first, then, for models and scenes, whether the file's
        /// model bounds fit the current content space bounds. If either bounds value cannot be
        /// obtained, the fit check is skipped and the file passes. Each failure produces a fixed
        /// short message.
        /// </summary>
        internal bool ValidateContentSpawn(BackendFileInfo file, out string errorMsg)
        {
            errorMsg = null;
            if (!CanSpawnSafely(file))
            {
                errorMsg = "Too big to fit in memory";
                return false;
            }

            // The type here comes from the whole file info, whereas StartContentSpawn derives it
            // from the extension.
            var contentType = FileUtilities.GetContentTypeFromFileInfo(file);
            if (contentType == ContentType.Model || contentType == ContentType.Scene)
            {
                if (ContentSpace.GetContentBounds(out var contentSpaceBounds))
                {
                    if (file.GetModelBounds(out var modelBounds) && !ContentSpace.CanModelFitInRoom(modelBounds, contentSpaceBounds, out var msg))
                    {
                        errorMsg = "Too large for current Space";
                        return false;
                    }
                }
            }

            return true;
        }
    }
}
