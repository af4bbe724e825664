using System;
using System.Collections.Generic;
using Synergy.Modules.PopupSystem;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace BelvoTo.ContentSystem.Tags
{
    /// <summary>
    /// The panel an image (a screenshot, a frame of a video call) is named and tagged in before
    /// it is uploaded: it shows the image, takes the title and the tags picked, and asks its owner
    /// to upload or cancel; the owner shows how that went through its popups.
    /// </summary>
    public class ImageCaptureUploaderUI : MonoBehaviour
    {
        [SerializeField] private RawImage _preview;
        [SerializeField] private TMP_InputField _titleInputField;
        [SerializeField] public TMP_InputField tagSearchInputField;
        [SerializeField] private Button _uploadButton;
        [SerializeField] private Button _cancelButton;
        [SerializeField] public UploadLoadingPanel loadingPanel;

        private ContentSystemManager _contentSystemManager;

        /// <summary>The image to upload, as shown.</summary>
        [NonSerialized] public Texture2D thumbnail;

        /// <summary>The input field the user last went into (the title or the tag search).</summary>
        public TMP_InputField selectedInputField { get; private set; }

        /// <summary>A field's text was submitted (the tag search's, to add the tag).</summary>
        public event Action<TMP_InputField> OnInputFieldSubmit;
        /// <summary>Upload the image with this title and these tags.</summary>
        public event Action<Texture2D, string, List<string>> OnUpload;
        public event Action OnCancel;

        private void Awake()
        {
            foreach (var field in new[] { _titleInputField, tagSearchInputField })
            {
                if (field == null) continue;
                field.onSelect.AddListener(_ => selectedInputField = field);
                field.onSubmit.AddListener(_ => OnInputFieldSubmit?.Invoke(field));
            }
            if (_titleInputField != null) _titleInputField.onValueChanged.AddListener(_ => UpdateUploadButton());
            if (_uploadButton != null) _uploadButton.onClick.AddListener(Upload);
            if (_cancelButton != null) _cancelButton.onClick.AddListener(() => OnCancel?.Invoke());
        }

        public void Initialize(ContentSystemManager contentSystemManager)
        {
            _contentSystemManager = contentSystemManager;
        }

        /// <summary>Shows the image under that name, ready to be tagged and uploaded.</summary>
        public void Show(string title, Texture2D image)
        {
            thumbnail = image;
            if (_preview != null) _preview.texture = image;
            if (_titleInputField != null) _titleInputField.text = title ?? "";
            if (loadingPanel != null) loadingPanel.Hide();
            UpdateUploadButton();
        }

        /// <summary>The image is still coming: the panel waits.</summary>
        public void ShowLoading()
        {
            if (loadingPanel != null) loadingPanel.Show();
        }

        public void ShowErrorPopup()
        {
            if (loadingPanel != null) loadingPanel.Hide();
            ShowPopup("Upload failed", "The image could not be uploaded. Please try again.", null);
        }

        public void ShowFileUploadedPopup(Action onClose)
        {
            if (loadingPanel != null) loadingPanel.Hide();
            ShowPopup("Image uploaded", "The image was uploaded to the workspace.", onClose);
        }

        public void ShowNoImagePopup(Action onClose)
        {
            if (loadingPanel != null) loadingPanel.Hide();
            ShowPopup("No image", "The image could not be found.", onClose);
        }

        private void Upload()
        {
            var title = _titleInputField != null ? _titleInputField.text.Trim() : "";
            if (thumbnail == null || title.Length == 0) return;
            var tags = _contentSystemManager != null ? _contentSystemManager.TagCollection.IncludedTags : new List<string>();
            OnUpload?.Invoke(thumbnail, title, tags);
        }

        // An image is uploaded under a name.
        private void UpdateUploadButton()
        {
            if (_uploadButton != null) _uploadButton.interactable = _titleInputField == null || _titleInputField.text.Trim().Length > 0;
        }

        private static void ShowPopup(string header, string message, Action onClose)
        {
            PopupManager.Instance.CallRequestPopup(new RequestPopupSettings
            {
                Header = header,
                Message = message,
                Buttons = new List<PopupButton> { new PopupButton("OK", onClose) },
            });
        }
    }

    /// <summary>What the uploader shows while the image comes or goes.</summary>
    public class UploadLoadingPanel : MonoBehaviour
    {
        public void Show() => gameObject.SetActive(true);
        public void Hide() => gameObject.SetActive(false);
    }
}
