/*
 * Overlay shown during a thumbnail capture. It turns cancel and capture button clicks into the
 * CancelClicked and CaptureClicked events and reports its own size and the size of its preview
 * area. Button listeners exist only while it is enabled, so a disabled overlay raises no events.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Pelberia.Common.Procedures
{
    public class ThumbnailCaptureScreen : MonoBehaviour
    {
        [SerializeField] private RectTransform _rectTransform;
        [SerializeField] private RectTransform _previewRectTransform;
        [SerializeField] private Button _cancelButton;
        [SerializeField] private Button _captureButton;
        
        public event Action CancelClicked;
        public event Action CaptureClicked;


        private void OnEnable()
        {
            _cancelButton.onClick.AddListener(OnCancelClicked);
            _captureButton.onClick.AddListener(OnCaptureClicked);
        }
        
        private void OnDisable()
        {
            _cancelButton.onClick.RemoveListener(OnCancelClicked);
            _captureButton.onClick.RemoveListener(OnCaptureClicked);
        }

        /// <summary>
        /// Lets the owner block or allow capture clicks; a non-interactable button raises no
        /// CaptureClicked.
        /// </summary>
        public void SetCaptureButtonInteractable(bool interactable)
        {
            _captureButton.interactable = interactable;
        }
        
        public Vector2Int GetCanvasSize()
        {
            // Sizes are sizeDelta values truncated to whole pixels; sizeDelta matches the real
            // size only when the anchors do not stretch.
            return new Vector2Int((int)_rectTransform.sizeDelta.x, (int)_rectTransform.sizeDelta.y);
        }
        
        public Vector2Int GetPreviewSize()
        {
            return new Vector2Int((int)_previewRectTransform.sizeDelta.x, (int)_previewRectTransform.sizeDelta.y);
        }
        
        private void OnCancelClicked() => CancelClicked?.Invoke();
        
        private void OnCaptureClicked() => CaptureClicked?.Invoke();
    }
}
