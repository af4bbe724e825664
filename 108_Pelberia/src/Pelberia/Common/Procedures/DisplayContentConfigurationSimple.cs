/*
 * Shows a 3D model content entry in the procedure editor and keeps its thumbnail current. When a
 * file is presented, a copy of the cached model is instantiated and photographed by the editor's
 * photo booth. The snapshot is saved as PNG through the localized loader's thumbnail cache, and
 * the resulting path goes to the image displayer. A CancellationTokenSource kept between calls
 * lets each new presentation abandon the previous one. Presentation is skipped while the model
 * importer is in any mode other than None, and a state subscription refreshes the entry once the
 * importer returns to None.
 */
using Common.CVI;
using Pelberia.Common.JsonEditor;
using Pelberia.Common.Setup;
using Synergy.Modules.PopupSystem;
using Synergy.StateManager;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using TMPro;
using Synergy.SynergyAppState;
using UnityEngine;
using UnityEngine.UI;
using BelvoTo.ContentSystem;
using BelvoTo.ContentSystem.Viewers;
using BelvoTo.InternalBackend;
using BelvoTo.UnityUtil;
using BelvoTo.Utilities;

namespace Pelberia.Common.Procedures
{
    public class DisplayContentConfigurationSimple : DisplayBaseContentConfiguration<ContentConfiguration>
    {
        /// <summary>
        /// Optional button; OnEnable and OnDisable allow it to be null.
        /// </summary>
        [SerializeField] private Button _settingsButton;
        /// <summary>
        /// Token source for the thumbnail job started by the latest PresentFile call. It is
        /// replaced on every call and cancelled and disposed on destroy.
        /// </summary>
        private CancellationTokenSource _thumbnailCancellationTokenSource;

        protected override void SetupCallbacks()
        {
            base.SetupCallbacks();
            // This subscription is released in OnDestroy by ClearAllSubscriptions.
            SynergyStateManager.Subscribe(this, OnImportModeChanged, _procedureEditor.ModelImport.State.Mode);
        }

        private void OnImportModeChanged()
        {
            // PresentFile returns early while an import is running, so the entry is refreshed once
            // the mode is back to None.
            if (_procedureEditor.ModelImport.State.Mode.Value == ProcedureModelImport.ImportMode.None)
                RefreshPathToChoice();
        }

        protected override void OnDestroy()
        {
            // Cancel comes before Dispose so an in-flight PresentFile stops at its next
            // cancellation check instead of writing or displaying after the component is gone.
            _thumbnailCancellationTokenSource?.Cancel();
            _thumbnailCancellationTokenSource?.Dispose();

            SynergyStateManager.ClearAllSubscriptions(this);
            base.OnDestroy();
        }

        protected override void SetTracker(TypeInstanceTracker tracker)
        {
            // The comparison must happen before base.SetTracker replaces _tracker. True means the
            // same tracker is being set again, and it is passed on as the reload flag.
            bool reloadContent = _tracker == tracker;
            base.SetTracker(tracker);
            MultiLanguageSetTracker(ContentType.Model, ProcedureContentImport.ModelImport, reloadContent);
        }

        protected override void OnEnable()
        {
            base.OnEnable();

            // The listener is added on enable and removed on disable, so repeated enable cycles
            // never stack duplicate handlers.
            if (_settingsButton != null)
                _settingsButton.onClick.AddListener(OnSettingsClicked);
        }

        protected override void OnDisable()
        {
            base.OnDisable();

            if (_settingsButton != null)
                _settingsButton.onClick.RemoveListener(OnSettingsClicked);
        }


        public override bool IsTypeSupported(Type type, List<string> parentPrefix)
        {
            if (!base.IsTypeSupported(type, parentPrefix))
                return false;

            // This is an exact type comparison, so types derived from ContentConfiguration are not
            // accepted by this display.
            return type == typeof(ContentConfiguration);
        }

        protected async override void ReplaceFromBackend(BackendFileInfo file)
        {
            // Replacement targets this element's tracker, using the same "common" tag as the other
            // content displays here.
            await _contentImporter.DoReplaceBackendElement(_tracker, file, "common");
        }

        protected async override void OverwriteLocalClicked()
        {
            await _contentImporter.DoReplaceFromLocalFile(_tracker, "common");
        }

        private async void OnSettingsClicked()
        {
            Debug.Log("OnSettingsClicked ");
            // The tracker value must be a ContentConfiguration; anything else is logged and the
            // click is ignored.
            ContentConfiguration uiContentConfiguration = _tracker.Value as ContentConfiguration;
            if (uiContentConfiguration == null)
            {
                Debug.LogError("Could not get info for content list", this);
                return;
            }


            // Edit mode puts this element's tracker in the second slot and leaves the first null.
            // The list display instead fills the first slot when importing new elements.
            _procedureEditor.ModelImport.InitFromTracker(null, _tracker, ProcedureModelImport.ImportMode.Edit);
            await _procedureEditor.ModelImport.EditConfiguration(uiContentConfiguration);
        }

        protected override void OnDeleteClicked()
        {
            // Cancel has no callback, so only the Delete button reaches DeleteContent.
            RequestPopupSettings popupSettings = new RequestPopupSettings
            {
                Header = "Delete content",
            };
            popupSettings.Message = "Are you sure you wish to delete this content from the procedure?";
            popupSettings.MessageType = PopupManager.MessageType.Warning;
            popupSettings.ColorTheme = SynergyPopup.ColorTheme.Background;
            popupSettings.BlockingBackgroundSettings = new BlockingBackgroundSettings
            {
                DisplayBlockingBackground = true
            };
            popupSettings.Buttons = new List<PopupButton>
                {
                    new("Cancel", null, StylableButton.ColorTheme.Secondary),
                    new("Delete", () => DoDelete(), StylableButton.ColorTheme.Secondary),
                };

            MonoSingleton<PopupManager>.Instance.CallRequestPopup(popupSettings);
        }

        private void DoDelete()
        {
            DeleteContent();
        }


        protected async override void PresentFile(string filePath, bool foundFallback)
        {
            if (_imageLoaderAndDisplayer == null) return;
            if (_procedureEditor.ModelImport.State.Mode.Value != ProcedureModelImport.ImportMode.None) return;
            // Mode values at or below TransitioningOutgoing mean the player has not set up its
            // content yet, so the cache and loader below cannot be used yet.
            if (_player.State.Mode.Value <= ProcedurePlayerMode.TransitioningOutgoing) // May happen before player has started
            {
                // The image is cleared so no stale thumbnail stays visible while the player is not
                // ready.
                _imageLoaderAndDisplayer.SetImageToPath(null);
                return;
            }

            base.PresentFile(filePath, foundFallback);

            // Do not bother with thumbnail if the actual file is missing:
            if (!File.Exists(filePath))
                filePath = null;

            // Cache, loader and configuration are read before the await, so the snapshot callback
            // uses the values from this call.
            ContentCache contentCache = _player.Cache;
            LocalizedLoader localLoader = _player.LocalizedLoader;
            ContentConfiguration uiContentConfiguration = _tracker.Value as ContentConfiguration;

            // The previous call's job is cancelled first, so an older, slower thumbnail cannot
            // overwrite the image chosen by this call.
            _thumbnailCancellationTokenSource?.Cancel();
            _thumbnailCancellationTokenSource = new CancellationTokenSource();
            CancellationToken token = _thumbnailCancellationTokenSource.Token;
            // The displayer is put into its loading state before the awaited thumbnail work
            // starts.
            _imageLoaderAndDisplayer.BeginLoading();

            string image = await localLoader.UpdateInThumbnailCache(
                // The configuration object based on which we create a thumbnail:
                uiContentConfiguration,

                // Path to the content file of the configured object.
                // We pass it in because when importing a new file we need to make
                // a thumbnail of the designated file, rather than what is in the
                // config already, since it might be different file name with a
                // different extension.
                filePath,

                // The snapshot taker:
                async (BaseContentConfiguration configurationObject, string thumbPath) => {
                    // This check runs before any instantiation, so a superseded call does no model
                    // work.
                    if (token.IsCancellationRequested) return false;

                    // First, instantiate a copy of the model:
                    GameObject modelPrefab = contentCache.GetInstantiatedGameObject(configurationObject.UID);
                    if (modelPrefab == null)
                    {
                        Debug.LogError("DisplayContentConfigurationSimple: Could not get configuration gameobject from cache", this);
                        return false;
                    }

                    // Then take a snapshot of the copy model, that is parented under
                    // the instantiated model, so that it will share the same
                    // visibility and layer settings.
                    ModelPhotoBoothController photoBooth = _procedureEditor.ContentPhotoBooth;
                    GameObject temporaryContentObject = ModelCleaner.RegisteredInstantiate(modelPrefab);
                    temporaryContentObject.name = configurationObject.FileName;
                    temporaryContentObject.SetActive(true);

                    Texture2D snapshot = await photoBooth.SnapshotGameObject(temporaryContentObject);
                    byte[] thumbnailData = snapshot.EncodeToPNG();

                    // The snapshot texture and temporary copy are destroyed before the
                    // cancellation check, so they are released on both paths.
                    UnityEngine.Object.Destroy(snapshot);
                    UnityEngine.Object.Destroy(temporaryContentObject);

                    // A call superseded during the snapshot drops its result here instead of
                    // writing the file.
                    if (token.IsCancellationRequested) return false;

                    await File.WriteAllBytesAsync(thumbPath, thumbnailData);
                    // True reports a written thumbnail; false covers cancellation and a model
                    // missing from the cache.
                    return true;
                });

            // Even if this call finished its image, a superseded call must not replace the newer
            // call's display.
            if (token.IsCancellationRequested) return;

            // This is checked again because the field may have changed during the await.
            if (_imageLoaderAndDisplayer != null)
            {
                _imageLoaderAndDisplayer.SetImageToPath(image);
            }
        }
    }
}
