/*
 * Sets the horizontal offsets of its RectTransform from the screen's safe area once, at Awake. It
 * either shrinks the rect inward by the left and right insets or, for the inverse type, extends it
 * outward by them. Each side is applied only if its flag is on, and is scaled by _multiplier;
 * vertical offsets are kept.
 */
using UnityEngine;

namespace Pelberia.Common
{
    public class SafeAreaApplier : MonoBehaviour
    {
        [SerializeField]
        private SafeAreaType _type;

        [SerializeField]
        private bool _left;

        [SerializeField]
        private bool _right;

        [SerializeField]
        private float _multiplier;

        private RectTransform _rectTransform;

        private void Awake()
        {
            RectTransform rectTransform = base.transform as RectTransform;
            // Objects without a RectTransform are left unchanged.
            if (!(rectTransform == null))
            {
                _rectTransform = rectTransform;
                // Any type other than SafeArea takes the inverse path.
                if (_type == SafeAreaType.SafeArea)
                {
                    ApplySafeArea();
                }
                else
                {
                    ApplyInverseSafeArea();
                }
            }
        }

        private void ApplySafeArea()
        {
            Rect safeArea = Screen.safeArea;
            _rectTransform.offsetMin = new Vector2(safeArea.x * _multiplier * (float)(_left ? 1 : 0), _rectTransform.offsetMin.y);
            // The right inset is screen width minus safe width minus safe x; e.g. width 2400, safe
            // x 100 and safe width 2200 give 100, so offsetMin.x becomes 100 and offsetMax.x
            // becomes -100 at multiplier 1.
            _rectTransform.offsetMax = new Vector2(-((float)Screen.width - safeArea.width - safeArea.x) * _multiplier * (float)(_right ? 1 : 0), _rectTransform.offsetMax.y);
        }

        private void ApplyInverseSafeArea()
        {
            Rect safeArea = Screen.safeArea;
            Vector2 safeOffsetMin = new Vector2(safeArea.x * _multiplier * (float)(_left ? 1 : 0), _rectTransform.offsetMin.y);
            Vector2 safeOffsetMax = new Vector2(-((float)Screen.width - safeArea.width - safeArea.x) * _multiplier * (float)(_right ? 1 : 0), _rectTransform.offsetMax.y);
            // Negating the horizontal offsets pushes the edges outward by the insets instead of
            // inward; the vertical offsets stay as they are.
            _rectTransform.offsetMin = new Vector2(-safeOffsetMin.x, safeOffsetMin.y);
            _rectTransform.offsetMax = new Vector2(-safeOffsetMax.x, safeOffsetMax.y);
        }
    }
}
