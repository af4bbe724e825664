/*
 * Serves as the base for space preview panels: it shows a title and image with an enter button and
 * a close-confirmation popup, and resets the enter button whenever the connection is lost. Awake
 * awaits the preview-info and user states and then subscribes to the connection and Photon states.
 * OnDestroy stops the button animation and clears those subscriptions. Subclasses decide when to
 * register button callbacks and extend closing and joining. Pressing enter starts a "Starting"
 * animation on the button, which runs until a disconnect cancels it or another press restarts it.
 */
using Synergy.StateManager;
using System.Threading.Tasks;
using Synergy.SynergyAppState;
using Pelberia.Common;
using TMPro;
using UnityEngine.UI;
using UnityEngine;
using System.Threading;
using System;

namespace Pelberia.Common
{
    //This class is intended to be a common base for the different space previews
    public abstract class SpacePreview : MonoBehaviour
    {
        [Header("Preview UI Element")]
        [SerializeField] protected GameObject _previewParent;
        [SerializeField] protected Button _enterButton;
        [SerializeField] protected Button _previewCloseButton;
        [SerializeField] protected Image _previewImage;
        [SerializeField] protected TMP_Text _spaceTitle;

        [Header("Close-Popup UI Element")]
        [SerializeField] protected GameObject _closePopupParent;
        [SerializeField] protected Button _confirmCloseButton;
        [SerializeField] protected Button _ignoreCloseButton;

        [Header("Other References")]
        [SerializeField] protected Sprite _fallbackThumbnail;

        /// <summary>
        /// Belongs to the running button animation; every path stops the animation by cancelling
        /// this source and setting it to null.
        /// </summary>
        CancellationTokenSource _joinButtonCancelToken;

        //Data
        protected SynergyUserState _userState;
        private SpacePreviewInfoState _previewInfoState;

        protected virtual async void Awake()
        {
            _previewInfoState = await SynergyStateManager.GetSingletonAsync<SpacePreviewInfoState>(this);
            _userState = await SynergyStateManager.GetSingletonAsync<SynergyUserState>(this);
            // The component may have been destroyed during the awaits. Unity's overloaded equality
            // reports a destroyed object as null, so subscribing is skipped in that case.
            if (this == null) return;
            SynergyStateManager.Subscribe(this, OnConnectionStateChanged, _userState.ConnectionState);
            SynergyStateManager.Subscribe(this, OnPhotonConnectionStateChanged, _userState.PhotonState);
        }

        protected virtual void OnDestroy()
        {
            _joinButtonCancelToken?.Cancel();
            SynergyStateManager.ClearAllSubscriptions(this);
        }

        /// <summary>
        /// These lambdas cannot be removed by reference, which is why RemoveButtonCallbacks clears
        /// every listener on each button. The enter lambda discards the returned task.
        /// </summary>
        protected virtual void SetButtonCallbacks()
        {
            _previewCloseButton?.onClick.AddListener(() => { SetClosePopupActive(true); });
            _ignoreCloseButton?.onClick.AddListener(() => { SetClosePopupActive(false); });
            _confirmCloseButton?.onClick.AddListener(OnCloseButtonPressed);

            _enterButton?.onClick.AddListener(() => { JoinPreviewSpace(); });
        }

        protected virtual void RemoveButtonCallbacks()
        {
            _previewCloseButton?.onClick.RemoveAllListeners();
            _ignoreCloseButton?.onClick.RemoveAllListeners();
            _confirmCloseButton?.onClick.RemoveAllListeners();

            _enterButton?.onClick.RemoveAllListeners();
        }

        private void OnConnectionStateChanged()
        {
            // Only DISCONNECTED, ERROR and NOT_QUEUED reset the button and close the preview; all
            // other states are ignored.
            switch (_userState.ConnectionState.Value)
            {
                case SynergyUserState.NetworkState.DISCONNECTED:
                case SynergyUserState.NetworkState.ERROR:
                case SynergyUserState.NetworkState.NOT_QUEUED:
                    SetJoinButtonDefaultState();
                    ClosePreview();
                    break;
            }
        }

        private void OnPhotonConnectionStateChanged()
        {
            if(_userState.PhotonState.Value == SynergyUserState.PhotonConnectionState.DISCONNECTED)
            {
                SetJoinButtonDefaultState();
                ClosePreview();
            }
        }

        protected virtual void OnCloseButtonPressed()
        {
            ClosePreview();
        }

        /// <summary>
        /// Stops any running animation first. If the button is already interactable, its text is
        /// left as it is; otherwise the button is re-enabled and its child label reads "Start".
        /// </summary>
        private void SetJoinButtonDefaultState()
        {
            if(_joinButtonCancelToken != null)
            {
                _joinButtonCancelToken.Cancel();
                _joinButtonCancelToken = null;
            }

            if (_enterButton.interactable) return;
            _enterButton.interactable = true;
            var enterButtonText = _enterButton.GetComponentInChildren<TMP_Text>();
            if (enterButtonText != null)
            {
                enterButtonText.text = "Start";
            }
        }

        /// <summary>
        /// Forwards the request to the preview-info state's handler; that state is set in Awake, so
        /// Awake must have finished first.
        /// </summary>
        protected async Task<SpacePreviewInfo> GetSpacePreviewInfo(string spaceId, string workspaceId = "")
        {
            var previewInfo = await _previewInfoState.CallbackHandler.GetPreviewInfoForSpace(spaceId, workspaceId);
            return previewInfo;
        }

        protected virtual void ShowSpacePreview(Sprite previewImage, string spaceTitle)
        {
            _previewImage.sprite = previewImage;
            _spaceTitle.text = spaceTitle;
            _previewParent.SetActive(true);
        }

        /// <summary>
        /// Unlike ClosePreview, which only hides the popup, this clears the image and title as well
        /// as hiding the panel.
        /// </summary>
        protected void HideSpacePreview()
        {
            _previewImage.sprite = null;
            _spaceTitle.text = "";
            _previewParent.SetActive(false);
        }

        protected void SetClosePopupActive(bool active)
        {
            if (_closePopupParent == null)
            {
                return;
            }

            // SetActive is called only on a real change.
            if (_closePopupParent.activeSelf != active)
            {
                _closePopupParent.SetActive(active);
            }
        }

        /// <summary>
        /// The base version closes only the popup; overrides add their own closing.
        /// </summary>
        protected virtual void ClosePreview()
        {
            SetClosePopupActive(false);
        }

        /// <summary>
        /// Restarts the animation with a fresh token and returns true at once, without awaiting the
        /// animation. Overrides carry any real joining.
        /// </summary>
        protected virtual async Task<bool> JoinPreviewSpace()
        {
            if(_joinButtonCancelToken != null)
            {
                _joinButtonCancelToken.Cancel();
                _joinButtonCancelToken = null;
            }

            _joinButtonCancelToken = new CancellationTokenSource();
            SetJoinButtonPressedState(_joinButtonCancelToken.Token);
            return true;
        }

        /// <summary>
        /// Does nothing if the button is already disabled or has no TMP label. Otherwise it
        /// disables the button and updates the label every 500 ms: "Starting." at once, then
        /// "Starting..", "Starting...", "Starting....", then "Starting" with the counter back at 0.
        /// That makes a five-step cycle of 2.5 s.
        /// </summary>
        private async Task SetJoinButtonPressedState(CancellationToken cancellationToken)
        {
            //if the enter button is not interactable there is a race condition where 
            //it can hang around forever with no text
            if (!_enterButton.interactable)
            {
                return;
            }

            var enterButtonText = _enterButton.GetComponentInChildren<TMP_Text>();
            if (enterButtonText == null)
            {
                return;
            }

            var baseText = "Starting";

            enterButtonText.text = baseText;
            _enterButton.interactable = false;

            var dots = 0;
            while (!cancellationToken.IsCancellationRequested)
            {
                if (dots < 4)
                {
                    enterButtonText.text += ".";
                    dots++;
                }
                else
                {
                    enterButtonText.text = baseText;
                    dots = 0;
                }

                // Cancelling the token ends the loop, either at the while check or by cancelling
                // this delay.
                await Task.Delay(500, cancellationToken);
            }
        }
    }
}
