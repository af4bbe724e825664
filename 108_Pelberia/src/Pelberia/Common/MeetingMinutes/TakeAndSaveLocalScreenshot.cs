/*
 * Captures a screenshot by rendering a camera into an off-screen RenderTexture at the end of a
 * frame and copying the pixels into a Texture2D. That texture, a name and a description built from
 * the current Photon room's DisplayName go to FunctionManager.CreateScreenshotUploaderUI. The
 * coroutine runs on the supplied MonoBehaviour, and its handle and textures live in fields so
 * Cleanup can stop a capture midway and free what it allocated. Once the texture is handed off,
 * the field is cleared, so the uploader owns it and Cleanup no longer destroys it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Photon.Pun;
using Pelberia.Common.Setup;
using UnityEngine;
using UnityEngine.UI;
using BelvoTo.InternalBackend.Analytics;

namespace Pelberia.Common.MeetingMinutes
{
    public class TakeAndSaveLocalScreenshot
    {
        /// <summary>
        /// Runs the capture coroutine, so the capture stops if this behaviour is disabled or
        /// destroyed.
        /// </summary>
        private readonly MonoBehaviour _coroutineOwner;
        private readonly FunctionManager _functionManager;
        private Coroutine _screenshotRoutine;
        private Texture2D _screenshot;
        private RenderTexture _rt;

        public TakeAndSaveLocalScreenshot(FunctionManager functionManager, MonoBehaviour coroutineOwner)
        {
            _functionManager = functionManager;
            _coroutineOwner = coroutineOwner;
        }

        /// <summary>
        /// Without a camera, the capture uses Camera.main.
        /// </summary>
        public void TakeCustomScreenshot(int width, int height, Camera camera = null)
        {
            TakeScreenshot(width, height, camera);
        }

        private void TakeScreenshot(int width, int height, Camera camera = null)
        {
            if (camera == null)
                camera = Camera.main;

            // A new request stops the running capture and frees its textures, so rapid calls yield
            // one screenshot, not overlapping ones sharing the same fields.
            Cleanup();
            
            _screenshotRoutine = _coroutineOwner.StartCoroutine(EndOfFrame(width, height, camera));
        }
        
        /// <summary>
        /// Each step checks for null, so it does nothing when no capture is running. It is also
        /// reached from every new capture request.
        /// </summary>
        public void Cleanup()
        {
            if (_screenshot != null)
                UnityEngine.Object.Destroy(_screenshot);
            
            _screenshot = null;
            
            if (_rt != null)
                UnityEngine.Object.Destroy(_rt);
            
            _rt = null;
            
            if (_screenshotRoutine != null)
                _coroutineOwner?.StopCoroutine(_screenshotRoutine);
            
            _screenshotRoutine = null;
        }
        
        private IEnumerator EndOfFrame(int resWidthN, int resHeightN, Camera myCamera)
        {
            var wait = new WaitForEndOfFrame();
            // Both textures are created before the first wait so that Cleanup during the wait can
            // destroy them. RGB24 drops alpha.
            _screenshot = new Texture2D(resWidthN, resHeightN,TextureFormat.RGB24, mipChain: false);

            // The render target gets a 24-bit depth buffer so the camera renders with depth
            // testing.
            _rt = new RenderTexture(resWidthN, resHeightN, 24);
                                                                    
            yield return wait;
            
            // The camera renders into the off-screen target, which is then made active because
            // ReadPixels copies from RenderTexture.active.
            myCamera.targetTexture = _rt;
            myCamera.Render();
            RenderTexture.active = _rt;
            
            _screenshot.ReadPixels(new Rect(0, 0, resWidthN, resHeightN), 0, 0);

            // Restores on-screen rendering before the next frame.
            myCamera.targetTexture = null;
            RenderTexture.active = null; 
            
            yield return wait; 
            
            // required to avoid Validate_IfPixelsAreReadableOnGPU errors
            _screenshot.Apply(updateMipmaps: false);

            UnityEngine.Object.Destroy(_rt);
            _rt = null;
            
            // Analytics
            new CustomAnalyticsEvent("ScreenshotCaptured", new Dictionary<string, object>());
            
            // Create Filename
            string screenshotName = ScreenshotName();
            
            // Reads the room's DisplayName custom property, so the capture must finish while
            // connected to a Photon room.
            var screenshotDescription =
                $"Screenshot of meeting \"{(string)PhotonNetwork.CurrentRoom.CustomProperties["DisplayName"]}\"";
            
            _functionManager.CreateScreenshotUploaderUI(screenshotName, screenshotDescription, _screenshot);

            // Ownership passes to the uploader UI; clearing the field keeps a later Cleanup from
            // destroying the texture it now shows.
            _screenshot = null;
            _screenshotRoutine = null;
        }
        
        private static string ScreenshotName()
        {
            // The name is image_ plus the local time as yyyyMMdd_HHmmss, so two captures in the
            // same second get the same name.
            return $"image_{DateTime.Now.ToString("yyyyMMdd_HHmmss")}";
        }
    }
}
