/*
 * Resizes a header to follow the x scale of a manipulated object while cancelling that object's
 * scale on itself: each LateUpdate the width becomes the initial width times the object's x scale
 * and the local scale becomes its inverse. With an x scale of 2 the width doubles and the local x
 * scale is 0.5.
 */
using UnityEngine;

public class VideoChatHeaderScaler : MonoBehaviour
{
    [SerializeField] private Transform _objectManipulatorTransform;
    
    private RectTransform _cacheRectTransform;
    private Rect _initialRect;
    private Vector2 _initialAnchoredPosition;

    private void Awake()
    {
        _cacheRectTransform = transform as RectTransform;
        _initialRect = _cacheRectTransform.rect;
        _initialAnchoredPosition = _cacheRectTransform.anchoredPosition;
    }

    private void LateUpdate()
    {
        Vector3 objectScale = _objectManipulatorTransform.localScale;

        Vector2 sizeDelta = new Vector2(_initialRect.width * objectScale.x, _initialRect.height);
        _cacheRectTransform.sizeDelta = sizeDelta;

        // Scales below 0.00001 are clamped so a zero scale never divides by zero.
        Vector3 newScale = new Vector3(1f / Mathf.Max(0.00001f, objectScale.x), 1f / Mathf.Max(0.00001f, objectScale.y), 1f);
        _cacheRectTransform.localScale = newScale;

        // The y offset is divided by the object's y scale, matching the inverse scale set above.
        _cacheRectTransform.anchoredPosition = new Vector2(_initialAnchoredPosition.x, _initialAnchoredPosition.y * newScale.y);
    }
}
