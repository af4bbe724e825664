/*
 * Each LateUpdate sets only this panel's height, keeping its width, to the summed heights of its
 * active RectTransform children plus spacing between them. For example, children 40, 60 and 20
 * tall with spacing 10 give 120 + 2 × 10 = 140; with no active children the height is 0.
 */
using UnityEngine;

namespace BelvoTo.UnityUtil
{
    /// <summary>Keeps this panel as tall as its active children stacked, plus spacing between them.</summary>
    public class AutoFitHeightToChildren : MonoBehaviour
    {
        [SerializeField] private float _spacing;

        private void LateUpdate()
        {
            QuickLayout();
        }

        public void QuickLayout()
        {
            if (transform is not RectTransform rectTransform) return;
            float height = 0f;
            int count = 0;
            foreach (Transform child in transform)
            {
                if (!child.gameObject.activeSelf || child is not RectTransform childRect) continue;
                height += childRect.rect.height;
                count++;
            }
            if (count > 1) height += _spacing * (count - 1);
            rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, height);
        }
    }
}
