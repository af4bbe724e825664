/*
 * Lets the user resize a window by dragging this handle. Pointer-down inside the handle records
 * the pointer position in the window's local space and the window's current size. Each drag then
 * sets the size from that starting point, so accumulated deltas cannot make the size drift, and
 * reports the new width and height through OnResized. Entering the handle shows a centred resize
 * cursor, and leaving it restores the default cursor.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Pelberia.Common.JsonEditor
{
    public class RuntimeInfoBarResizerButton : MonoBehaviour, IPointerDownHandler, IDragHandler, IPointerUpHandler, IPointerExitHandler, IPointerEnterHandler
    {
        [SerializeField] private RectTransform _windowTransform = null;
        [SerializeField] private bool _heightResizeAllowed = true;
        [SerializeField] private bool _widthResizeAllowed = true;
        [SerializeField] private Texture2D _resizeCursorTexture = null;

        private RectTransform _resizeButtonTransform = null;
        private Vector2 _originalLocalPointerPosition = Vector2.zero;
        private Vector2 _originalSizeDelta = Vector2.zero;
        private bool _isResizing = false;
        
        /// <summary>
        /// Carries the new width and height; an axis that may not be resized is passed as null.
        /// </summary>
        public event Action<float?, float?> OnResized;
        
        private void Awake()
        {
            _resizeButtonTransform = GetComponent<RectTransform>();
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            if (!RectTransformUtility.RectangleContainsScreenPoint(_resizeButtonTransform, eventData.position, eventData.pressEventCamera))
                return;

            _isResizing = true;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(_windowTransform, eventData.position, eventData.pressEventCamera, out _originalLocalPointerPosition);
            _originalSizeDelta = _windowTransform.sizeDelta;
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (!_isResizing) return;

            if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(_windowTransform, eventData.position, eventData.pressEventCamera, out Vector2 localPointerPosition))
                return;

            // The delta is subtracted, so dragging 50 units down gives resizeDelta.y = -50 and the
            // height grows by 50.
            Vector2 resizeDelta = localPointerPosition - _originalLocalPointerPosition;
            Vector2 newSizeDelta = _originalSizeDelta;
            if (_heightResizeAllowed)
                newSizeDelta.y -= resizeDelta.y;
            if (_widthResizeAllowed)
                newSizeDelta.x -= resizeDelta.x;

            _windowTransform.sizeDelta = newSizeDelta;
            OnResized?.Invoke(_widthResizeAllowed ? newSizeDelta.x : null, _heightResizeAllowed ? newSizeDelta.y : null);
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            _isResizing = false;
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            if (_resizeCursorTexture == null)
                return;
            
            Cursor.SetCursor(_resizeCursorTexture, new Vector2(_resizeCursorTexture.width / 2f, _resizeCursorTexture.height / 2f), CursorMode.Auto);
        }
    }
}
