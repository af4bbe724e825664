/*
 * Pins a header to the top of the enclosing ScrollRect's viewport while keeping it inside its
 * parent's rect, so it sticks as content scrolls and leaves with its parent. Each LateUpdate finds
 * where the header's top edge should sit in parent space and clamps that between the parent's top
 * and a floor near the parent's bottom. It then shifts anchoredPosition by the gap from where the
 * top edge is now.
 */
using UnityEngine;
using UnityEngine.UI;
namespace Pelberia.Common.UI
{
    public class StickyScrollHeader : MonoBehaviour
    {
        [SerializeField] private float _topPadding;

        [SerializeField] private float _bottomPadding = 20f;

        private ScrollRect _scrollRect;
        private RectTransform _target;
        private RectTransform _bounds;
        private RectTransform _viewport;

        /// <summary>
        /// Fills in only the references still missing, so it can run every frame; the viewport
        /// falls back to the ScrollRect's own transform when none is assigned.
        /// </summary>
        private void Initialize()
        {
            if (_target == null)
            {
                _target = transform as RectTransform;
            }

            if (_scrollRect == null)
            {
                _scrollRect = GetComponentInParent<ScrollRect>();
            }

            if (_bounds == null && _target != null)
            {
                _bounds = _target.parent as RectTransform;
            }

            if (_scrollRect != null)
            {
                _viewport = _scrollRect.viewport != null ? _scrollRect.viewport : _scrollRect.transform as RectTransform;
            }
        }

        private void LateUpdate()
        {
            Initialize();
            if (_target == null || _bounds == null || _viewport == null)
            {
                return;
            }

            Vector3 viewportTopWorldPoint = _viewport.TransformPoint(new Vector3(0f, _viewport.rect.yMax, 0f));
            // Viewport top edge, moved into the parent's local space and lowered by _topPadding.
            float desiredHeaderTopLocalZ = _bounds.InverseTransformPoint(viewportTopWorldPoint).y - _topPadding;
            Rect boundsRect = _bounds.rect;
            float headerHeight = _target.rect.height;
            float upperLimit = boundsRect.yMax;
            // The header top may go no lower than this, so its bottom stays _bottomPadding above
            // the parent's bottom; with parent yMin -500, padding 20 and header height 40, the
            // floor is -440.
            float lowerLimit = boundsRect.yMin + _bottomPadding + headerHeight;
            float clampedHeaderTopLocalZ = Mathf.Min(desiredHeaderTopLocalZ, upperLimit);
            if (lowerLimit <= upperLimit)
            {
                clampedHeaderTopLocalZ = Mathf.Max(clampedHeaderTopLocalZ, lowerLimit);
            }
            else
            {
                // The parent is too short to hold the header plus padding, so the header stays at
                // the parent's top.
                clampedHeaderTopLocalZ = upperLimit;
            }
            Vector3 currentHeaderTopWorldPoint = _target.TransformPoint(new Vector3(0f, _target.rect.yMax, 0f));
            float currentHeaderTopLocalZ = _bounds.InverseTransformPoint(currentHeaderTopWorldPoint).y;
            float localDelta = clampedHeaderTopLocalZ - currentHeaderTopLocalZ;
            if (Mathf.Abs(localDelta) < 0.0001f)
            {
                return;
            }

            // The delta is in the parent's space, which is the space anchoredPosition uses, so
            // adding it moves the top edge exactly onto the target.
            Vector2 anchoredPosition = _target.anchoredPosition;
            anchoredPosition.y += localDelta;
            _target.anchoredPosition = anchoredPosition;
        }
    }
}
