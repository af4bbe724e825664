/*
 * A world-space panel that shows a captured screenshot, takes a title and tags, and uploads a
 * full-quality JPEG plus a thumbnail whose longer side is 256 px through the storage manager.
 * Initialize must run before Show, because both rely on _commonSetup and the uploader's events.
 * Show stores the done callback and description, resets tag selection and places the panel. The
 * panel destroys itself on cancel, when the content space deactivates, or from the callback given
 * to the uploaded popup. OnDestroy then unhooks events, invokes the done callback and moves the
 * selected tags back to the list.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Pelberia.Common.Setup;
using TMPro;
using BelvoTo.ContentSystem.Tags;
using JetBrains.Annotations;
using SynergyXR.ContentProcessingModule.Util;
using BelvoTo.InternalBackend;
using BelvoTo.InternalBackend.Analytics;
using BelvoTo.Synergy.Shared.UI;

namespace Pelberia.Common.MeetingMinutes.UI
{
    public class ScreenshotUploaderUI : MonoBehaviour
    {
        [Header("Worldspace Placement")] 
        [SerializeField] private LayerMask _raycastLayerMask;
        [SerializeField] private float _spawnDistance = 2;
        
        [Header("UI")]
        [SerializeField] private ImageCaptureUploaderUI _imageCaptureUploaderUI;
        
        [Header("Tags")]
        [SerializeField] private TagSearchButtonCollection _tagSearchButtonCollection;
        
        /// <summary>
        /// Pixel length of the thumbnail's longer side; the shorter side scales to match.
        /// </summary>
        private const int THUMBNAIL_MAX_SIZE = 256;
        
        private CommonSetupScript _commonSetup;
        private string _screenshotDescription;
        private Texture2D _screenshotTexture;
        /// <summary>
        /// Invoked once from OnDestroy, however the panel closes.
        /// </summary>
        private Action _doneCallback;
        
        public void Initialize(CommonSetupScript commonSetup)
        {
            _commonSetup = commonSetup;
            
            // Removed again in OnDestroy.
            _commonSetup.ContentSpaceManager.OnContentSpaceDeactivatedEvent += OnContentSpaceDeactivatedEvent;
            
            _imageCaptureUploaderUI.Initialize(commonSetup.ContentSystemManager);
            _imageCaptureUploaderUI.OnInputFieldSubmit += ImageCaptureUploaderUI_OnInputFieldSubmit;
            _imageCaptureUploaderUI.OnUpload += ImageCaptureUploaderUI_OnUpload;
            _imageCaptureUploaderUI.OnCancel += ImageCaptureUploaderUI_OnCancel;
            
            // The tag button collection is optional; without it, tags can still be typed and
            // submitted.
            if (_tagSearchButtonCollection != null)
            {
                _tagSearchButtonCollection.SetInputField(_imageCaptureUploaderUI.tagSearchInputField);
                _tagSearchButtonCollection.ClearCallback();
                _tagSearchButtonCollection.ContentSelected += TagCollectionOnContentSelected;
                
                _tagSearchButtonCollection.gameObject.SetActive(true);
            }
        }
        
        private void OnContentSpaceDeactivatedEvent()
        {
            Clear();
            Destroy(gameObject);
        }

        private void ImageCaptureUploaderUI_OnCancel()
        {
            Clear();
            Destroy(this.gameObject);
        }

        private void ImageCaptureUploaderUI_OnUpload(Texture2D texture, string title, List<string> tags)
        {
            // The title becomes the file name, with .jpg added when missing.
            var fileName = GetFileNameWithFileType(title);
                
            _imageCaptureUploaderUI.loadingPanel.Show();
                
            // Analytics
            new CustomAnalyticsEvent("ScreenshotUpload", new Dictionary<string, object>());
                
            var metadata = new List<string>();

            // The memory estimate travels with the upload in CustomMetaData.MemoryUsage.
            long memoryUsage = MemoryEstimates.CalculateImageEstimate(texture.width, texture.height, 4);
                
            // Encoding needs a CPU-readable texture; quality 100 keeps the full image.
            var image = texture.EncodeToJPG(quality: 100);

            var thumbnailJpg =  ResizeTextureToThumbnail(texture);
            var thumbnailBytes = thumbnailJpg.EncodeToJPG(quality: 100);
            // The temporary thumbnail texture is destroyed right after encoding, because Unity
            // textures are not freed by garbage collection.
            Destroy(thumbnailJpg);

            var customMetadata = new CustomMetaData
            {
                Description = _screenshotDescription,
                Title = title,
                MemoryUsage = memoryUsage
            };

            // The upload runs with callbacks: OnFileUploaded on success, OnError on failure. Only
            // the uploaded popup's callback closes the panel.
            _commonSetup.ContentSystemManager.StorageManager.Upload(
                tags,
                metadata,
                fileName,
                image,
                thumbnailBytes,
                null,
                null,
                customMetadata,
                OperationPriority.Normal,
                OnFileUploaded,
                OnError);
        }

        //==============================================================================================================
        // Initialization
        //==============================================================================================================

        public void Show(string screenshotName, string screenshotDescription, Texture2D screenshotTexture, Action doneCallback)
        {
            _doneCallback = doneCallback;
            
            // Clears tags left selected by an earlier upload.
            _commonSetup.ContentSystemManager.TagCollection.ResetSelection();
            _screenshotDescription = screenshotDescription;

            _imageCaptureUploaderUI.Show(screenshotName, screenshotTexture);
            
            // Puts the panel in the world through WorldspacePlacer, with the raycast mask and
            // spawn distance.
            WorldspacePlacer.SetValidUIWorldspacePosition(gameObject, _raycastLayerMask, false, _spawnDistance, 0.35f);
        }

        //==============================================================================================================
        // Events
        //==============================================================================================================
        
        private void ImageCaptureUploaderUI_OnInputFieldSubmit(TMP_InputField inputField)
        {
            // Only a submit in the tag search field adds a tag.
            if (inputField == _imageCaptureUploaderUI.tagSearchInputField)
            {
                OnSubmitTagSearch(inputField.text);
            }
        }
        
        private void OnSubmitTagSearch(string submitTag)
        {
            // Whitespace adds no tag: "  " trims to "", so null is passed on, and the field is
            // still cleared.
            submitTag = submitTag.Trim();
            TagContainer tagContainer = null;

            if (!string.IsNullOrEmpty(submitTag))
            {
                tagContainer = _commonSetup.ContentSystemManager.TagCollection.AddTag(submitTag, TagCollection.Selected);
            }
            
            TagCollectionOnContentSelected(tagContainer);
        }
        
        private void TagCollectionOnContentSelected(TagButton button)
        {
            TagCollectionOnContentSelected(button.Container);
        }

        private void TagCollectionOnContentSelected([CanBeNull]TagContainer tagContainer)
        {
            // The field is cleared only while it holds focus.
            if (_imageCaptureUploaderUI.selectedInputField != _imageCaptureUploaderUI.tagSearchInputField)
                return;
            
            _imageCaptureUploaderUI.tagSearchInputField.text = string.Empty;
        }
        
        private void OnDestroy()
        {
            _commonSetup.ContentSpaceManager.OnContentSpaceDeactivatedEvent -= OnContentSpaceDeactivatedEvent;

            if (_screenshotTexture != null)
            {
                Destroy(_screenshotTexture);
            }
            _screenshotTexture = null;
            
            if (_doneCallback != null)
            {
                // The callback's exceptions are swallowed so the unsubscribe and tag reset below
                // still run.
                try
                {
                    _doneCallback.Invoke();
                }
                catch
                {
                    // ignored
                }
            }
            _doneCallback = null;
            
            if (_tagSearchButtonCollection != null)
            {
                _tagSearchButtonCollection.ContentSelected -= TagCollectionOnContentSelected;
            }
            // Selected tags go back to the list so the next panel starts with none selected.
            ResetSelectedTags();
        }

        private void ResetSelectedTags()
        {
            _commonSetup.ContentSystemManager.TagCollection.MoveAllTags(TagCollection.Selected,
                TagCollection.List);
        }

        private void OnError(SynergyHttpError synergyHttpError)
        {
            Debug.LogError(synergyHttpError);
            _imageCaptureUploaderUI.ShowErrorPopup();
        }
        
        private void OnFileUploaded (BackendFileInfo backendFileInfo)
        {
            _imageCaptureUploaderUI.ShowFileUploadedPopup(() =>
            {
                Clear();
                Destroy(this.gameObject);
            });
        }

        private void Clear()
        {
            if(_imageCaptureUploaderUI.thumbnail != null)
                Destroy(_imageCaptureUploaderUI.thumbnail);
            
            _imageCaptureUploaderUI.thumbnail = null;
        }
        
        //==============================================================================================================
        // Images
        //==============================================================================================================

        private static Texture2D ResizeTextureToThumbnail(Texture texture)
        {
            // For 1920x1080, multiplier = 256/1920 ≈ 0.1333, giving 256x144.
            var biggerSize = Mathf.Max(texture.width, texture.height);
            var multiplier = THUMBNAIL_MAX_SIZE / (float) biggerSize;
            
            var width = (int)(texture.width * multiplier);
            var height = (int)(texture.height * multiplier);
            
            // A temporary RenderTexture with bilinear filtering; Blit scales the source into it.
            var tempRt = RenderTexture.GetTemporary(width, height);
            
            tempRt.filterMode = FilterMode.Bilinear;
            
            RenderTexture.active = tempRt;

            Graphics.Blit(texture, tempRt);
            
            // ReadPixels copies from the active RenderTexture, so this must happen before active
            // is reset.
            var myTexture2D = new Texture2D(width, height);
            myTexture2D.ReadPixels(new Rect(0, 0, width, height), 0, 0);
            myTexture2D.Apply();
            
            RenderTexture.active = null;
            RenderTexture.ReleaseTemporary(tempRt);

            return myTexture2D;
        }
        
        //==============================================================================================================
        // Util
        //==============================================================================================================
        
        private static string GetFileNameWithFileType(string fileName)
        {
            // Case-insensitive: "Report" becomes "Report.jpg", while "a.JPG" and null or blank
            // names come back unchanged.
            if (!string.IsNullOrWhiteSpace(fileName) && !fileName.ToLower().EndsWith(".jpg"))
            {
                fileName += ".jpg";
            }
            return fileName;
        }
    }
}
