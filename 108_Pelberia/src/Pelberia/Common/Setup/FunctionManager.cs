/*
 * Drives screenshot capture. CountdownToScreenShot clears any earlier attempt and shows a
 * countdown canvas parented to the main camera; when it finishes, a fixed-size image is captured
 * from the first additional camera of the active camera setup. CreateScreenshotUploaderUI replaces
 * any open uploader and hands it the stored completion callback. CleanupScreenShot, also run when
 * the session is left, fires that pending callback once and destroys the countdown, capture helper
 * and uploader. Init must run first so the device manager and setup script are set.
 */
using System;
using Pelberia.Common.MeetingMinutes;
using Pelberia.Common.MeetingMinutes.UI;
using UnityEngine;
using BelvoTo.Synergy.Shared.WristMenu;
using BelvoTo.Utilities;
using BelvoTo.XRCore;

namespace Pelberia.Common.Setup
{
    /// <summary>
    /// Level script.
    /// </summary>
    public class FunctionManager : MonoBehaviour
    {
        [Header("Content Prefabs")] [SerializeField]
        protected GameObject _screenshotCanvasPrefab;

        [SerializeField] private GameObject _screenshotUploadPrefab;

        [Header("Settings")] [SerializeField] protected LayerMask _raycastLayerMask = new LayerMask();

        /// <summary>
        /// Capture size in pixels, 640 by 360 unless changed in the inspector.
        /// </summary>
        [SerializeField] private int _customScreenshotWidth = 640;
        [SerializeField] private int _customScreenshotHeight = 360;

        private CommonSetupScript _commonSetup;


        public  void Init(CommonSetupScript commonSetup)
        {
            _commonSetup = commonSetup;
            _commonSetup.SynergyMultiplayer.OnLeaveSession += FunctionManager_OnLeaveSession;
            _deviceManager = MonoSingleton<BaseXRDeviceManager>.Instance;
        }

        private void OnDestroy()
        {
            if (_commonSetup?.SynergyMultiplayer != null)
            {
                _commonSetup.SynergyMultiplayer.OnLeaveSession -= FunctionManager_OnLeaveSession;
            }
        }

        private void FunctionManager_OnLeaveSession()
        {
            CleanupScreenShot();
        }

        private TakeAndSaveLocalScreenshot _screenshotTaker;
        private BaseXRDeviceManager _deviceManager;
        private ScreenshotUploaderUI _uploader;
        private Action _screenshotDone;
        private ScreenshotCountdown _countdown;

        /// <summary>
        /// Takes the screenshot.
        /// </summary>
        public void TakeScreenshot()
        {
            Camera cameraToCaptureFrom = null;
            if (_screenshotTaker == null)
            {
                // The capture helper is created lazily and kept until CleanupScreenShot discards
                // it.
                _screenshotTaker = new TakeAndSaveLocalScreenshot(this, this);
            }

            // With no device manager or no additional cameras, null is passed as the camera.
            if (_deviceManager != null && !_deviceManager.ActiveCameraSetup.AdditionalCameras.IsNullOrEmpty())
            {
                cameraToCaptureFrom = _deviceManager.ActiveCameraSetup.AdditionalCameras[0];
            }

            _screenshotTaker.TakeCustomScreenshot(_customScreenshotWidth, _customScreenshotHeight, cameraToCaptureFrom);
        }

        public ScreenshotUploaderUI CreateScreenshotUploaderUI(string title, string description, Texture2D image)
        {
            if (_uploader != null)
            {
                // Only one uploader exists at a time; an earlier one is destroyed before the new
                // one is shown.
                Destroy(_uploader.gameObject);
            }

            _uploader = Instantiate(_screenshotUploadPrefab).GetComponent<ScreenshotUploaderUI>();
            _uploader.Initialize(_commonSetup);
            _uploader.Show(title, description, image, _screenshotDone);
            return _uploader;
        }

        internal void CountdownToScreenShot(GameObject screenshotCanvasPrefab, Action screenshotDone)
        {
            // Cleanup first runs any callback left from an earlier countdown, so that caller is
            // notified before its state is replaced.
            CleanupScreenShot();
            _screenshotDone = screenshotDone;
            _countdown = Instantiate(screenshotCanvasPrefab, Camera.main.transform).GetComponent<ScreenshotCountdown>();
            _countdown.OnCountdownFinished += () =>
            {
                // The countdown canvas is destroyed before the capture is requested.
                Destroy(_countdown.gameObject);
                TakeScreenshot();
            };
            _countdown.Show();
        }

        private void CleanupScreenShot()
        {
            if (_screenshotDone != null)
            {
                try
                {
                    // Exceptions from the callback are swallowed so the rest of the teardown still
                    // runs.
                    _screenshotDone();
                }
                catch
                {
                }

                _screenshotDone = null;
            }

            if (_countdown != null)
            {
                Destroy(_countdown.gameObject);
            }

            _countdown = null;

            if (_screenshotTaker != null)
            {
                _screenshotTaker.Cleanup();
            }
            _screenshotTaker = null;

            if (_uploader != null)
            {
                Destroy(_uploader.gameObject);
            }

            _uploader = null;
        }
    }
}
