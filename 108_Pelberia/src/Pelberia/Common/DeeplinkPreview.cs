/*
 * Shows a space preview when the special-state entry point reports launch arguments. It fetches
 * preview info for the space id and shows a loading panel after a short delay while it waits.
 * Users below author level who open a space that is not a training space get a warning popup
 * instead of a preview. Otherwise the preview appears with a visual occluder behind it, and
 * closing hides the preview, loading panel and occluder together.
 */
using System;
using System.Collections;
using Common.CVI;
using Pelberia.Common.Setup;
using Synergy.Modules.PopupSystem;
using Synergy.StateManager;
using UnityEngine;
using UnityEngine.UI;
using BelvoTo.ContentSystem.PermissionSystem;
using BelvoTo.Synergy.Shared.DeepLink;
using BelvoTo.Utilities;
using static Synergy.Modules.PopupSystem.PopupManager;
using ColorTheme = global::Common.CVI.StylableButton.ColorTheme;
using Object = UnityEngine.Object;

namespace Pelberia.Common
{
    public class DeepLinkPreview : SpacePreview
    {
        /// <summary>
        /// Turned on in ShowSpacePreview and off in ClosePreview, so it is visible exactly while a
        /// preview is shown.
        /// </summary>
        [SerializeField] private GameObject _visualOccluder;
        [SerializeField] private GameObject _loadingDetailsPanel;
        [SerializeField] private SpecialStateEntryPoint _specialStateEntryPoint;

        /// <summary>
        /// Handle of the pending delayed-show coroutine, or null when none is running;
        /// HideLoadingDetailsPanel uses it to stop the coroutine before it can turn the panel on.
        /// </summary>
        Coroutine _showLoadingPanelCoroutine;

        protected override void Awake()
        {
            base.Awake();

            // Subscribed here and removed in OnDestroy, so launch arguments are handled only while
            // this instance exists.
            _specialStateEntryPoint.OnReadyToLaunchIntoSpace += FetchAndShowSpacePreview;
            SetButtonCallbacks();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            SynergyStateManager.ClearAllSubscriptions(this);
            _specialStateEntryPoint.OnReadyToLaunchIntoSpace -= FetchAndShowSpacePreview;
            RemoveButtonCallbacks();
        }

        protected override void ClosePreview()
        {
            base.ClosePreview();
            HideSpacePreview();
            HideLoadingDetailsPanel();
            SetVisualOccluderActive(false);
        }

        private async void FetchAndShowSpacePreview(CMDLineParamManager.LaunchArguments launchArguments)
        {
            // Without a space id there is nothing to fetch, and StartCoroutine cannot run on an
            // inactive object, so both cases return before any UI changes.
            if (string.IsNullOrEmpty(launchArguments.SpaceId) || !gameObject.activeInHierarchy)
                return;

            try
            {
                // Stops any coroutine left over from an earlier request before storing a new one,
                // so at most one delayed show is pending.
                HideLoadingDetailsPanel();
                _showLoadingPanelCoroutine = StartCoroutine(ShowLoadingDetailsPanel());

                // The await hands control back to Unity, so the loading coroutine can fire during
                // this wait if the fetch takes longer than half a second.
                Synergy.SynergyAppState.SpacePreviewInfo previewInfo = await GetSpacePreviewInfo(launchArguments.SpaceId);


               if (previewInfo == null)
                {
                    Debug.LogError("Could not retrieve space info.");
                    return;
                }
               // Users below author level may only open training spaces; for any other space they
               // get a single-button warning popup and no preview.
               if (!PermissionManager.AuthorOrHigher() && !previewInfo.TrainingSpace)
                {
                    var requestSettings = new RequestPopupSettings()
                    {
                        Header = "Scanned QR is not training space",
                        Message = "You only have access to training spaces with your current user-level permissions." + Environment.NewLine + "Contact your administrator for info about your permission level.",
                        MessageType = MessageType.Warning,
                        Buttons = new() { new("Ok", null, ColorTheme.Confirm) }
                    };
                    MonoSingleton<PopupManager>.Instance.CallRequestPopup(requestSettings);
                    return;
                }

                if (string.IsNullOrEmpty(previewInfo.Title))
                    previewInfo.Title = "SynergyXR session";

                ShowSpacePreview(previewInfo.Sprite, previewInfo.Title);
            }
            finally
            {
                // Runs on every exit path, including the early returns, so neither the panel nor
                // its pending coroutine outlives the request.
                HideLoadingDetailsPanel();
            }
        }

        /// <summary>
        /// Delays the loading panel by 0.5 s so fast fetches never flash it; for example, a fetch
        /// that finishes in 0.3 s reaches the finally block, which stops this coroutine before the
        /// panel appears.
        /// </summary>
        IEnumerator ShowLoadingDetailsPanel()
        {
            _loadingDetailsPanel.SetActive(false);
            yield return new WaitForSeconds(0.5f);

            // Leaves the panel hidden if the preview is already open when the delay ends.
            if (!_previewParent.activeSelf)
                _loadingDetailsPanel.SetActive(true);
        }

        private void HideLoadingDetailsPanel()
        {
            if (_showLoadingPanelCoroutine != null)
            {
                StopCoroutine(_showLoadingPanelCoroutine);
                _showLoadingPanelCoroutine = null;
            }
            
            _loadingDetailsPanel.SetActive(false);
        }

        protected override void ShowSpacePreview(Sprite previewImage, string spaceTitle) 
        {
            base.ShowSpacePreview(previewImage, spaceTitle);
            SetVisualOccluderActive(true);
        }

        private void SetVisualOccluderActive(bool active) 
        {
            _visualOccluder.SetActive(active);
        }
    }
}
