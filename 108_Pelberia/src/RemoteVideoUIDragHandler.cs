/*
 * Lets a window be dragged inside its canvas while SetEnable(true) is in effect. A pointer press
 * records where the pointer and window started. Each drag moves the window by the pointer's
 * travel, converted from screen pixels into the window's local units by its lossy scale, and
 * clamps it to stay inside the canvas.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class RemoteVideoUIDragHandler : MonoBehaviour, IPointerDownHandler, IDragHandler
{
    [SerializeField] private Canvas _canvas;
    [SerializeField] private RectTransform _canvasRectTransform;
    [SerializeField] private RectTransform _windowRectTransform;

    /// <summary>
    /// Starts false, so dragging is ignored until SetEnable(true) is called.
    /// </summary>
    private bool _enabled;
    private Vector2 startPointerPosition;
    private Vector2 startWindowPosition;

    public void SetEnable(bool enable)
    {
        _enabled = enable;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if(_canvas == null)
        {
            Debug.LogError("Canvas can't be null on this drag handler script.");
            return;
        }
        
        if (!_enabled) return;
        startPointerPosition = eventData.position;
        startWindowPosition = _windowRectTransform.anchoredPosition;
    }
    public void OnDrag(PointerEventData eventData)
    {   
        if(_canvas == null) return; //Can't drag if there is no canvas attached

        if (!_enabled) return;
        // Measured from the press point, not from the last frame, so rounding does not build up
        // over a long drag.
        Vector2 pointerDelta = eventData.position - startPointerPosition;
        Vector2 newWindowPosition = startWindowPosition + new Vector2(
            pointerDelta.x / _windowRectTransform.lossyScale.x,
            pointerDelta.y / _windowRectTransform.lossyScale.y);

        // The clamp range depends on the pivot. Example: canvas 1920x1080, window 400x300, pivot
        // 0.5 gives maxPosition 1520x780, so x stays within -760 to 760 and y within -390 to 390.
        Vector2 maxPosition = _canvasRectTransform.sizeDelta - _windowRectTransform.sizeDelta;
        newWindowPosition.x = Mathf.Clamp(newWindowPosition.x, -maxPosition.x * _windowRectTransform.pivot.x,
            maxPosition.x * (1 - _windowRectTransform.pivot.x));
        newWindowPosition.y = Mathf.Clamp(newWindowPosition.y, -maxPosition.y * _windowRectTransform.pivot.y,
            maxPosition.y * (1 - _windowRectTransform.pivot.y));
        _windowRectTransform.anchoredPosition = newWindowPosition;
    }
}
