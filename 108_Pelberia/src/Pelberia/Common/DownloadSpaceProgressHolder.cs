/*
 * Shows one space's download as a list row with a cloned thumbnail, the space name, a progress bar
 * and a remove button. The owner calls InitializeProgressHolder once, then feeds SetProgress,
 * Complete or Error as the download runs. LateUpdate eases the shown fill toward the last reported
 * value each frame, and UpdateUI recolors or hides the bar. Error maps the error type to a popup
 * whose buttons reach the owner through the retry and remove callbacks given at setup. OnDestroy
 * frees the cloned thumbnail and detaches the button listener.
 */
using Common.CVI;
using Synergy.Modules.PopupSystem;
using Synergy.SynergyAppState;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;
using BelvoTo.ContentSystem;
using BelvoTo.InternalBackend;
using BelvoTo.Utilities;
// I found this function here: https://stackoverflow.com/questions/44733841/how-to-make-texture2d-readable-via-script
// Unity API is shit and there is no other way to get an runtime generated thumbnail texture to be readable

namespace Pelberia.Common
{

    public class DownloadSpaceProgressHolder : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {

        [SerializeField]
        Image _thumbnailHolder;

        [SerializeField]
        TMP_Text _spaceName;

        [SerializeField]
        Button _removeButton;

        [SerializeField]
        Image _progressBar;
        /// <summary>
        /// Readable copy of the thumbnail made in InitializeProgressHolder. This component owns it
        /// and its texture, and destroys both in TeardownRefs.
        /// </summary>
        Sprite _clonedSprite;

        /// <summary>
        /// Set only by InitializeProgressHolder. The hover handlers show the remove button only
        /// once it is true.
        /// </summary>
        bool _actualSpace;
        bool _completed;
        /// <summary>
        /// Last progress reported by the owner, expected from 0 to 1; LateUpdate moves
        /// _visualizedPercentage toward it.
        /// </summary>
        float _percentage;
        float _visualizedPercentage;
        /// <summary>
        /// Set when an error popup is raised and cleared by Download anyway; UpdateUI paints the
        /// bar red while it is true.
        /// </summary>
        bool _turnRed;

        OfflineProgressError _error;

        string _id;
        string _sName;

        bool _isIDevice;

        ExistingSpaceDataEntry _data;
        Sprite _sprite;

        Color _progressOrgColor;

        /// <summary>
        /// The popup currently shown for this row, kept so that a new error closes the old popup
        /// first.
        /// </summary>
        SynergyPopup _errorPopup;

        private System.Action<DownloadSpaceProgressHolder> _onRetry;

        private System.Action<DownloadSpaceProgressHolder> _onRemove;

        public void InitializeProgressHolder(ExistingSpaceDataEntry data, Sprite sprite, System.Action<DownloadSpaceProgressHolder> onRemoveFromList, System.Action<DownloadSpaceProgressHolder> onRetryClicked)
        {
            _data = data;
            _sprite = sprite;


            _id = _data.FileInfo.id;
            _sName = _data.FileInfo.GetDisplayTitle();

            _actualSpace = true;
            _spaceName.text = _sName;

            InitializeVariables();

            // On iDevices the remove button is always shown; elsewhere it starts hidden and the
            // pointer handlers show it on hover.
            _removeButton.gameObject.SetActive(_isIDevice);

            // The texture is duplicated rather than shared, so the row holds a readable texture it
            // can destroy without touching the caller's sprite. Rect, pivot and border are copied
            // so the clone lays out like the original.
            if (sprite != null && sprite.texture != null) //just in case
            {
                Texture2D cloned = DuplicateTexture(sprite.texture);
                _clonedSprite = Sprite.Create(cloned, sprite.rect, sprite.pivot, sprite.pixelsPerUnit, 0, SpriteMeshType.FullRect, sprite.border);
                _thumbnailHolder.sprite = _clonedSprite;
            }

            _onRemove = onRemoveFromList;
            _onRetry = onRetryClicked;

            _removeButton.onClick.AddListener(RemoveFromList);

            // Captured here so UpdateUI can restore the bar's color after it has been red.
            _progressOrgColor = _progressBar.color;

            SetProgress(0);
        }

        private void InitializeVariables()
        {
            _error = null;

            _completed = false;
            _percentage = _visualizedPercentage = 0;

            // Drives both the remove button's starting visibility and the hover handlers.
            _isIDevice = Setup.PlatformSpecificSetup.Instance.PlatformType == Synergy.SynergyAppState.PlatformState.Type.IDevice;
        }

        public void Complete()
        {
            _completed = true;
        }

        public void SetProgress(float percentage)
        {
            _percentage = percentage;
        }

        /// <summary>
        /// Marks the row complete and raises a popup for the error. Because _error stays set,
        /// UpdateUI keeps the bar visible instead of hiding it as it does after Complete.
        /// </summary>
        public void Error(OfflineProgressError error)
        {
            _error = error;
            _completed = true;

            ProcessError();
        }

        //Getters
        public string GetID() { return _id; }
        public ExistingSpaceDataEntry GetData() { return _data; }
        public Sprite GetSprite() { return _sprite; }
        public bool GetCompleted() { return _completed; }
        public bool IsActualSpace() { return _actualSpace; }

        //Error Handling
        void ProcessError()
        {
            // _error must be non-null here. ContentNotFound, MetaFetching and unlisted types raise
            // no popup and leave the bar its normal color, though the bar stays shown while the
            // error is stored.
            switch (_error.EContentType)
            {
                case OfflineErrorType.Unknown:
                    SetPopupValues("Unknown error", "An unknown error occurred. " + _sName + " could not be downloaded", true, false);
                    break;
                case OfflineErrorType.ContentFetching:
                    SetPopupValues("Content error", "We had trouble downloading some of your content in " + _sName, true, false);
                    break;
                case OfflineErrorType.ContentNotFound:
                    break;
                case OfflineErrorType.Space:
                    SetPopupValues("Space error", "Error downloading " + _sName, true, false);
                    break;
                case OfflineErrorType.Environment:
                    SetPopupValues("Environment error", "We had trouble downloading the environment for " + _sName, true, false);
                    break;
                case OfflineErrorType.Procedure:
                    SetPopupValues("Procedure error", "We had trouble downloading a key procedure in " + _sName, true, false);
                    break;
                case OfflineErrorType.MetaFetching:
                    break;
                case OfflineErrorType.CharacterNotFound:
                    SetPopupValues("Error", "We had trouble downloading required base files", true, false);
                    break;
                default:
                    break;
            }
        }

        void SetPopupValues(string header, string msg, bool hasRetry, bool hasRunAnyway)
        {
            // Every popup turns the bar red until the user picks Download anyway.
            _turnRed = true;

            // One popup per row: a previous one is closed before the new one is requested.
            if (_errorPopup != null)
            {
                _errorPopup.ClosePopup();
            }

            //Buttons
            List<PopupButton> buttons = new List<PopupButton>();

            PopupButton retry = new PopupButton("Retry", BtnRetryDownload, StylableButton.ColorTheme.Primary);
            PopupButton continueAnyway = new PopupButton("Download anyway", BtnDownloadAnyway, StylableButton.ColorTheme.Primary);
            PopupButton remove = new PopupButton("Remove", BtnRemove, StylableButton.ColorTheme.Error);

            // Buttons appear in the order Retry, Download anyway, Remove, and Remove is always
            // included. With the current callers (hasRetry true, hasRunAnyway false) the popup
            // shows Retry and Remove as an Error message.
            if (hasRetry)
            {
                buttons.Add(retry);
            }
            if (hasRunAnyway)
            {
                buttons.Add(continueAnyway);
            }

            buttons.Add(remove);

            //Settings
            RequestPopupSettings settings = new RequestPopupSettings
            {
                Header = header,
                Message = msg,
                MessageType = (hasRunAnyway) ? PopupManager.MessageType.Warning : PopupManager.MessageType.Error,
                Buttons = buttons
            };

            _errorPopup = PopupManager.Instance.CallRequestPopup(settings);
        }

        /// <summary>
        /// Hands this row back to the owner, which decides how to restart the download.
        /// </summary>
        private void BtnRetryDownload()
        {
            _onRetry?.Invoke(this);
        }

        /// <summary>
        /// Clears the error and the red color. Since Error left _completed true, UpdateUI then
        /// hides the bar as for a finished download.
        /// </summary>
        private void BtnDownloadAnyway()
        {
            _turnRed = false;
            _error = null;
        }

        private void BtnRemove()
        {
            RemoveFromList();
        }

        private void LateUpdate()
        {
            // Closes 10% of the remaining gap each frame. With a target of 1 the shown value goes
            // 0, 0.1, 0.19, 0.271, so catching up takes many frames and its speed depends on the
            // frame rate.
            _visualizedPercentage += (_percentage - _visualizedPercentage) * 0.1f;

            // Keeps the fill in the 0 to 1 range that Image.fillAmount uses, even if SetProgress
            // received a value outside it.
            _visualizedPercentage = Mathf.Clamp(_visualizedPercentage, 0, 1);

            UpdateUI();
        }

        void UpdateUI()
        {
            _progressBar.fillAmount = _visualizedPercentage;
            _progressBar.color = _turnRed ? Color.red : _progressOrgColor;
            // The bar hides only after a completion with no error; while in progress or with an
            // error pending it stays shown.
            if (_completed && _error == null)
            {
                _progressBar.gameObject.SetActive(false);
            }
            else
            {
                _progressBar.gameObject.SetActive(true);
            }
        }

        void RemoveFromList()
        {
            _onRemove?.Invoke(this);
        }

        void OnDestroy()
        {
            TeardownRefs();
        }

        void TeardownRefs()
        {
            // Detaches the listener added in InitializeProgressHolder.
            _removeButton.onClick.RemoveListener(RemoveFromList);

            if (_thumbnailHolder != null)
                _thumbnailHolder.sprite = null;

            if (_clonedSprite != null)
            {
                // First destroy the texture asset, then the sprite
                Destroy(_clonedSprite.texture); // Destroy the texture associated with the sprite
                Destroy(_clonedSprite);
                _clonedSprite = null;
            }
            _spaceName.text = null;
        }

        Texture2D DuplicateTexture(Texture2D source)
        {
            // The copy goes through the GPU, so it works even when the source texture is not
            // CPU-readable. The caller owns the returned texture and must destroy it, as
            // TeardownRefs does.
            RenderTexture renderTex = RenderTexture.GetTemporary(
                        source.width,
                        source.height,
                        0,
                        RenderTextureFormat.Default,
                        RenderTextureReadWrite.sRGB);

            // Blit the pixels on texture to the RenderTexture
            Graphics.Blit(source, renderTex);
            // Backup the currently set RenderTexture
            RenderTexture previous = RenderTexture.active;
            // Set the current RenderTexture to the temporary one we created
            RenderTexture.active = renderTex;
            // Create a new readable Texture2D to copy the pixels to it
            Texture2D readableText = new Texture2D(source.width, source.height, TextureFormat.RGBA32, false);

            // Copy the pixels from the RenderTexture to the new Texture
            readableText.ReadPixels(new Rect(0, 0, renderTex.width, renderTex.height), 0, 0);
            // Uploads the pixels read back on the CPU to the GPU so the new texture can be drawn.
            readableText.Apply();
            // Reset the active RenderTexture
            RenderTexture.active = previous;
            // Release the temporary RenderTexture
            RenderTexture.ReleaseTemporary(renderTex);

            return readableText;
        }

        /// <summary>
        /// Hover shows the remove button only on non-iDevice platforms and only once the row has
        /// been initialized.
        /// </summary>
        public void OnPointerEnter(PointerEventData eventData)
        {
            if (_actualSpace && !_isIDevice)
                _removeButton.gameObject.SetActive(true);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            if (_actualSpace && !_isIDevice)
                _removeButton.gameObject.SetActive(false);
        }
    }
}
