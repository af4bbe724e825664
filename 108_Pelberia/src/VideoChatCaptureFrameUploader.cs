/*
 * Shows a captured video chat frame for review, then uploads it as a JPG with a thumbnail, tags
 * and metadata. Show with a cache path loads the bytes from temporary storage, decodes them into a
 * texture and calls the texture overload, which hands the texture to ImageCaptureUploaderUI and
 * applies the given tags one frame later. When the UI raises its upload event, the image and a
 * resized thumbnail are encoded and sent to the storage manager, whose callbacks show a success or
 * error popup. Success and cancel both hide the panel, destroy the UI's thumbnail texture and
 * raise OnFileUploaded or OnCancel.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SynergyXR.ContentProcessingModule.Util;
using UnityEngine;
using TMPro;
using BelvoTo.ContentSystem;
using BelvoTo.ContentSystem.Tags;
using BelvoTo.InternalBackend;
using BelvoTo.Synergy.Shared.UI;
using BelvoTo.Utilities;

public class VideoChatCaptureFrameUploader : MonoBehaviour
{
    /// <summary>
    /// Length in pixels of the thumbnail's longer side; the shorter side keeps the aspect ratio.
    /// </summary>
    private const int THUMBNAIL_MAX_SIZE = 256;

    [SerializeField] private ImageCaptureUploaderUI _imageCaptureUploaderUI;
        
    [Header("Tags")]
    [SerializeField] private TagSearchButtonCollection _tagSearchButtonCollection;
    [SerializeField] private TMP_InputField _tagSearchInputField;

    //Delegate
    public event Action<BackendFileInfo> OnFileUploaded;
    public event Action OnCancel;

    private string _screenshotDescription;
    private ContentSystemManager _contentSystemManager;
    
    private void Awake()
    {
        // Subscribed once in Awake, so the handlers stay attached however often the panel is shown
        // and hidden.
        _imageCaptureUploaderUI.OnUpload += ImageCaptureUploaderUI_OnUpload;
        _imageCaptureUploaderUI.OnCancel += ImageCaptureUploaderUI_OnCancel;
        _tagSearchInputField.onSubmit.AddListener(TagSearchInputField_OnSubmit);
    }

    /// <summary>
    /// Stores the manager used when a tag is typed and submitted, so this must run before the tag
    /// field is used.
    /// </summary>
    public void Initialize(ContentSystemManager contentSystemManager)
    {
        _contentSystemManager = contentSystemManager;
        _imageCaptureUploaderUI.Initialize(contentSystemManager);
    }

    public void Show( string screenshotName, string screenshotDescription, string cachePath, List<string> tags)
    {
        // The loading state is shown while the cached bytes are fetched; the texture overload
        // replaces it once decoding succeeds.
        _imageCaptureUploaderUI.ShowLoading();
        gameObject.SetActive(true);
        
        //download Image From Cache and load Texture
        ContentSystemManager.Instance.StorageManager.GetBackend().GetTemporaryStoredData(cachePath, (byteArray) =>
        {
            // The 2 by 2 size is only a start; LoadImage resizes the texture to the decoded image.
            Texture2D tempTex = new Texture2D(2, 2);
            tempTex.LoadImage(byteArray);
            Show(screenshotName,screenshotDescription,tempTex,tags);

        }, (httpError) =>
        {
            // If the cached image cannot be fetched, a popup is shown and the panel hides when it
            // is dismissed.
            _imageCaptureUploaderUI.ShowNoImagePopup(() => { Hide(); });
        }, OperationPriority.USER);
    }

    public void Show(string screenshotName, string screenshotDescription, Texture2D screenshotTexture, List<string> tags)
    {
        // Kept until upload, where it becomes the metadata description.
        _screenshotDescription = screenshotDescription;
        _imageCaptureUploaderUI.Show(screenshotName, screenshotTexture);
        gameObject.SetActive(true);
        
        // Set tags - TagSearchButtonCollection requires at least one frame to
        // initialize, so we need to wait before setting the tags.
        StartCoroutine(SetTagsCoroutine(tags));
    }

    private IEnumerator SetTagsCoroutine(List<string> tags)
    {
        // TagSearchButtonCollection requires at least one frame to initialize,
        // so we need to wait before setting the tags.
        yield return null;
        
        // Runs one frame after Show so the tag button collection exists before tags are matched
        // against it.
        SetTags(tags);
    }

    public void Hide()
    {
        Clear();
        gameObject.SetActive(false);
    }

    private void ImageCaptureUploaderUI_OnUpload(Texture2D texture, string title, List<string> tags)
    {
        // The title becomes the stored file name, with a .jpg ending added when missing.
        string fileName = GetFileNameWithFileType(title);

        _imageCaptureUploaderUI.loadingPanel.Show();

        List<string> keywords = new List<string>();

        // The memory estimate is taken from the full image dimensions and travels with the upload
        // in the metadata.
        long memoryUsage = MemoryEstimates.CalculateImageEstimate(texture.width, texture.height);
        
        // Encode to JPG and upload
        // JPG (without Alpha Channel) is chosen for best quality vs. size ratio
        byte[] textureData = texture.EncodeToJPG(100);
        
        // Encode thumbnail to JPG and upload
        Texture2D thumbnailTexture = ResizeTextureToThumbnail(texture);
        // Only the encoded bytes are uploaded, so the temporary thumbnail texture is destroyed
        // right after encoding.
        byte[] thumbnailTextureData = thumbnailTexture.EncodeToJPG(100);
        Destroy(thumbnailTexture);

        CustomMetaData metaData = new CustomMetaData()
        {
            Description = _screenshotDescription,
            Title = title,
            MemoryUsage = memoryUsage
        };
        
        // Upload runs at high priority; StorageManager_OnFileUploaded or StorageManager_OnError
        // handles the result.
        ContentSystemManager.Instance.StorageManager.Upload(tags, keywords, fileName,textureData, thumbnailTextureData, null, null, metaData, OperationPriority.HIGH, StorageManager_OnFileUploaded, StorageManager_OnError);
    }

    private void SetTags(List<string> tags)
    {
        // Null or empty tag lists leave the tag state untouched.
        if (tags == null || tags.Count == 0)
        {
            return;
        }
        
        TagCollectionManager tagCollection = ContentSystemManager.Instance.TagCollection;
        
        foreach (string tag in tags)
        {
            // Tags the collection does not know yet are added as temporary filter tags so they can
            // be selected.
            if (!tagCollection.ContainsTag(tag))
            {
                tagCollection.AddTag(tag, TagCollection.TEMP_FILTER_TAGS);
            }

            if (_tagSearchButtonCollection != null)
            {
                // Only the first button whose tag matches is marked selected.
                foreach (TagButton tagButton in _tagSearchButtonCollection.CurrentContent)
                {
                    if (tagButton.Tag == tag)
                    {
                        tagButton.Container.SetTagState(TagCollection.SELECTED_TAGS);
                        break;
                    }
                }
            }
        }
    }
    
    private void TagSearchInputField_OnSubmit(string submitTag)
    {
        // Surrounding spaces are trimmed and blank input is ignored, but the field is cleared in
        // every case.
        submitTag = submitTag.Trim();
        if (!string.IsNullOrEmpty(submitTag))
        {
            _contentSystemManager.TagCollection.AddTag(submitTag, TagCollection.SELECTED_TAGS);
        }

        _tagSearchInputField.SetTextWithoutNotify(string.Empty);
    }
    
    private void StorageManager_OnFileUploaded(BackendFileInfo backendFileInfo)
    {
        // The panel hides and the event fires only after the user dismisses the success popup.
        _imageCaptureUploaderUI.ShowFileUploadedPopup(() =>
        {
            Hide();
            OnFileUploaded?.Invoke(backendFileInfo);
        });
    }
    
    private void StorageManager_OnError(SynergyHttpError synergyHttpError)
    {
        // On failure the panel stays open behind the error popup, so the user can try again or
        // cancel.
        Debug.LogError(synergyHttpError);
        _imageCaptureUploaderUI.ShowErrorPopup();
    }
    
    
    /// <summary>
    /// Scales so the longer side becomes 256 pixels: 1920 by 1080 gives a factor of 256/1920 and a
    /// 256 by 144 thumbnail; images smaller than 256 are scaled up, so 128 by 64 becomes 256 by
    /// 128.
    /// </summary>
    private static Texture2D ResizeTextureToThumbnail(Texture texture)
    {
        float longerSide = Mathf.Max(texture.width, texture.height);
        float scaleFactor = THUMBNAIL_MAX_SIZE / longerSide;
        int width = (int) (texture.width * scaleFactor);
        int height = (int) (texture.height * scaleFactor);
    
        RenderTexture renderTex = RenderTexture.GetTemporary(width, height);
        renderTex.filterMode = FilterMode.Bilinear;
       
        // ReadPixels reads from the active render texture, so the blit target must be active
        // before reading; it is cleared and the temporary texture released afterwards.
        RenderTexture.active = renderTex;
        Graphics.Blit(texture, renderTex);
       
        Texture2D resizedTexture = new Texture2D(width, height);
        resizedTexture.ReadPixels(new Rect(0, 0, width, height), 0, 0);
        resizedTexture.Apply();
    
        RenderTexture.active = null;
        RenderTexture.ReleaseTemporary(renderTex);

        return resizedTexture;
    }
    
    private void ImageCaptureUploaderUI_OnCancel()
    {
        // Hides first so OnCancel listeners see the panel already closed.
        Hide();
        OnCancel?.Invoke();
    }

    private void Clear()
    {
        // Destroys the thumbnail texture held by the UI and drops the reference so it is not used
        // after hiding.
        if (_imageCaptureUploaderUI.thumbnail != null)
        {
            Destroy(_imageCaptureUploaderUI.thumbnail);
        }

        _imageCaptureUploaderUI.thumbnail = null;
    }
    
    //helper shinanigans to verify base storage handling stays uniform
    private static string GetFileNameWithFileType(string fileName)
    {
        // Appends .jpg unless the name already ends with it in any letter case: "Shot" becomes
        // "Shot.jpg", "A.JPG" stays as is, and a blank name is returned unchanged.
        if (!string.IsNullOrWhiteSpace(fileName) && !fileName.ToLower().EndsWith(".jpg"))
        {
            fileName += ".jpg"; 
        }

        return fileName;
    }
}
