/*
 * A drag handle that resizes a window's RectTransform. Pressing over the handle records the
 * pointer's position in the window's local space and the starting sizeDelta. Each drag sets the
 * size from the offset since that press, and pointer up ends the resize. After every resize the
 * JsonWindow gets its new size and the manager re-lays out the active windows. Hovering shows a
 * resize cursor, and leaving restores the default.
 */
using Pelberia.Common.JsonEditor;
using UnityEngine;
using UnityEngine.EventSystems;

public class WindowResizerButton : MonoBehaviour, IPointerDownHandler, IDragHandler, IPointerUpHandler, IPointerExitHandler,
                                                  IPointerEnterHandler
{
    [SerializeField] private RectTransform _windowTransform;
    [SerializeField] private bool _heightResizeAllowed = true;
    [SerializeField] private bool _widthResizeAllowed = true;
    [SerializeField] private bool _updateCameraCenterOnResize;
    [SerializeField] private Texture2D _resizeCursorTexture;

    private RectTransform        _resizeButtonTransform;
    private Vector2              _originalLocalPointerPosition;
    private Vector2              _originalSizeDelta;
    private bool                 _isResizing;
    private JsonWindow           _windowObject;

    private void Awake()
    {
        // A JsonWindow must sit on the same object as _windowTransform, since every drag calls it.
        _windowObject = _windowTransform.GetComponent<JsonWindow>();
        _resizeButtonTransform = GetComponent<RectTransform>();
        if (_resizeButtonTransform == null)
        {
            Debug.LogError("WindowResizerButton: Resize button Transform has not been set", this);
            return;
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        // Bail early if the pointer down event was outside of the resize button.
        if (!RectTransformUtility.RectangleContainsScreenPoint(_resizeButtonTransform, eventData.position, eventData.pressEventCamera))
            return;

        _isResizing = true;
        // The reference point is measured in the window's space, not the handle's.
        RectTransformUtility.ScreenPointToLocalPointInRectangle(_windowTransform, eventData.position,
                                                                eventData.pressEventCamera,
                                                                out _originalLocalPointerPosition);
        _originalSizeDelta = _windowTransform.sizeDelta;
    }

    public void OnDrag(PointerEventData eventData)
    {

        if (!_isResizing)
            return;

        // Drag events whose point cannot be mapped into the window's plane are dropped.
        if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(_windowTransform, eventData.position,
                                                                eventData.pressEventCamera, out Vector2 localPointerPosition))
        {
            return;
        }


        // The offset is always taken from the press point and the original size, not the previous
        // frame. For example, size (400, 300) with an offset of (−50, 20) becomes (450, 280).
        var offsetToOriginal = localPointerPosition - _originalLocalPointerPosition;
        var sizeDelta = _originalSizeDelta;

        // Vertical size works a little differently because while positioned top left, resizing the height expands the other way.
        // Thus, these operations are subtractions.
        if (_heightResizeAllowed)
            sizeDelta.y -= offsetToOriginal.y;
        if (_widthResizeAllowed)
            sizeDelta.x -= offsetToOriginal.x;

        _windowTransform.sizeDelta = sizeDelta;
        _windowObject.DraggedToNewSize(sizeDelta);
        _windowObject.Manager.RelayoutActiveWindows();

    }

    public void OnPointerUp(PointerEventData eventData)
    {
        // Ends resizing whether or not a resize had started.
        _isResizing = false;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        // Resets the cursor on exit, even in the middle of a drag.
        Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        // The hotspot is the texture's center, for example (16, 16) for a 32 × 32 cursor.
        if (_resizeCursorTexture != null)
            Cursor.SetCursor(_resizeCursorTexture, new Vector2(_resizeCursorTexture.width / 2, _resizeCursorTexture.height / 2),
                             CursorMode.Auto);
    }

}
