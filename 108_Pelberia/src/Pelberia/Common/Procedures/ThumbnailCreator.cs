/*
 * Runs one thumbnail capture at a time. CreateThumbnail takes the main camera, spawns the capture
 * overlay and waits for its events. On capture it reads the overlay's sizes and destroys the
 * overlay. It then screenshots the canvas at a size that covers 667x375, crops and rescales the
 * result to 667x375, writes it as a JPG to the destination, and calls the complete callback. A
 * cancel or an exception calls the cancel callback instead. The destination and callbacks are held
 * in fields, so a second CreateThumbnail before the first one ends replaces them.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Rendering;

namespace Pelberia.Common.Procedures
{
    public class ThumbnailCreator : MonoBehaviour
    {
        [SerializeField] private GameObject _thumbnailCapturePrefab;
        /// <summary>
        /// Final thumbnail size in pixels, used both to scale the screenshot and for the final
        /// resize.
        /// </summary>
        private readonly Vector2Int _thumbnailTargetSize = new Vector2Int(667, 375);
        
        private Camera _thumbnailCamera;
        private ThumbnailCaptureScreen _thumbnailCaptureScreen;
        private string _destinationFilePath;
        private Action _onCompleteCallback;
        private Action _onCancelCallback;
        private Vector2Int _canvasSize;
        private Vector2Int _previewSize;
        private Vector2Int _scaledCanvasSize;


        /// <summary>
        /// Removes an overlay that is still open if this component is destroyed mid-capture.
        /// </summary>
        private void OnDestroy()
        {
            Cleanup();
        }
        
        public void CreateThumbnail(string destinationFilePath, Action onComplete = null, Action onCancel = null)
        {
            _thumbnailCamera = Camera.main;
            StartThumbnailCapture(destinationFilePath, onComplete, onCancel);
        }
        
        private void StartThumbnailCapture(string destinationFilePath, Action onComplete = null, Action onCancel = null)
        {
            _onCompleteCallback = onComplete;
            _onCancelCallback = onCancel;
            _destinationFilePath = destinationFilePath;
            // The overlay is parented under this object; its two events are the only way a capture
            // continues or ends.
            var go = Instantiate(_thumbnailCapturePrefab, transform);
            _thumbnailCaptureScreen = go.GetComponent<ThumbnailCaptureScreen>();
            _thumbnailCaptureScreen.CaptureClicked += ThumbnailCaptureHandler;
            _thumbnailCaptureScreen.CancelClicked += OnCancelClicked;
        }

        private async void ThumbnailCaptureHandler()
        {
            // The overlay must be destroyed before the screenshot so it is not in the image; its
            // sizes are read here first, because Cleanup clears the screen reference.
            _canvasSize = _thumbnailCaptureScreen.GetCanvasSize();
            _previewSize = _thumbnailCaptureScreen.GetPreviewSize();
            Cleanup();
            // Failures are logged and reported as a cancel, so callers such as DisplayThumbnail
            // still restore their windows.
            try
            {
                await CaptureThumbnail();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                _onCancelCallback?.Invoke();
            }
        }

        private void OnCancelClicked()
        {
            Cleanup();
            _onCancelCallback?.Invoke();
        }

        private async Task CaptureThumbnail()
        {
            float canvasAspect = (float)_canvasSize.x / _canvasSize.y;
            float targetAspect = (float)_thumbnailTargetSize.x / _thumbnailTargetSize.y;
            // The canvas is scaled to cover the target: a taller canvas keeps width 667, a wider
            // one keeps height 375. Example: 1920x1080 (aspect about 1.7778, below 1.7787) takes
            // the second branch, giving round(666.67)=667 by 375.
            if (targetAspect > canvasAspect)
                _scaledCanvasSize = new Vector2Int(_thumbnailTargetSize.x, (int)Math.Round(_thumbnailTargetSize.x / canvasAspect));
            else
                _scaledCanvasSize = new Vector2Int((int)Math.Round(canvasAspect * _thumbnailTargetSize.y), _thumbnailTargetSize.y);
            
            float minScreenSpacePosition = (_thumbnailTargetSize.x - _previewSize.x) / 2.0f;
            float maxScreenSpacePosition = (_thumbnailTargetSize.x + _previewSize.x) / 2.0f;
            // Example: a preview 1000 wide gives min -166.5 and max 833.5, so InverseLerp of 0 is
            // 0.1665. A preview narrower than 667 makes min positive, and the result clamps to 0.
            float scaledScreenSpacePosition = Mathf.InverseLerp(minScreenSpacePosition, maxScreenSpacePosition, 0);
            float scaleFactor = (float)_scaledCanvasSize.x / _canvasSize.x;
            // scaleFactor times the canvas width is the scaled width, so the start is that
            // fraction of the scaled width: 0.1665 of 667 rounds to 111.
            int cropXStart = (int)Math.Round(scaledScreenSpacePosition * _canvasSize.x * scaleFactor);
            int cropXEnd = cropXStart + _previewSize.x;

            // The vertical start follows the same steps with the target height 375.
            float minYScreenSpacePosition = (_thumbnailTargetSize.y - _previewSize.y) / 2.0f;
            float maxYScreenSpacePosition = (_thumbnailTargetSize.y + _previewSize.y) / 2.0f;
            float scaledYScreenSpacePosition = Mathf.InverseLerp(minYScreenSpacePosition, maxYScreenSpacePosition, 0);
            int cropYStart = (int)Math.Round(scaledYScreenSpacePosition * _canvasSize.y * scaleFactor);
            int cropYEnd = cropYStart + _previewSize.y;
            
            // The canvas-sized rect at the origin is captured with the scaled size as the output
            // dimensions.
            Texture2D unscaledTexture = ContentUtilities.TakeScreenshotOfRect(new Rect(0, 0, _canvasSize.x, _canvasSize.y), _scaledCanvasSize.x, _scaledCanvasSize.y);
            Texture2D croppedTexture = ContentUtilities.CropTextureInPlace(unscaledTexture, new Rect(cropXStart, cropYStart, cropXEnd, cropYEnd));
            Texture2D scaledTexture = ContentUtilities.ScaleTexture(croppedTexture, _thumbnailTargetSize.x, _thumbnailTargetSize.y);
            byte[] bytes = scaledTexture.EncodeToJPG();
            // GetDirectoryName returns null for a root path, which throws here before anything is
            // written.
            Directory.CreateDirectory(Path.GetDirectoryName(_destinationFilePath) ?? throw new InvalidOperationException());
            await File.WriteAllBytesAsync(_destinationFilePath, bytes);
            // The complete callback runs only after the file has been fully written.
            _onCompleteCallback?.Invoke();
        }
        
        
        /// <summary>
        /// Does nothing once the overlay is gone, so OnDestroy after a finished capture has no
        /// effect. The handlers are removed before the overlay object is destroyed.
        /// </summary>
        private void Cleanup()
        {
            if (_thumbnailCaptureScreen != null)
            {
                _thumbnailCaptureScreen.CaptureClicked -= ThumbnailCaptureHandler;
                _thumbnailCaptureScreen.CancelClicked -= OnCancelClicked;
                Destroy(_thumbnailCaptureScreen.gameObject);
                _thumbnailCaptureScreen = null;
            }
        }
    }
}
