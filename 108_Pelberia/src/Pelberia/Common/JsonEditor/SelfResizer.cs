/*
 * Sizes a RectTransform to fit its active children and lays them out in one column or row from the
 * top-left corner. Nested SelfResizer children are resized first, depth first, and TMP_Text
 * children are set to their preferred size. Other children are neither counted nor moved. The
 * total size sums the children along the layout axis, takes the largest child across it and adds
 * the padding.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Pelberia.Common.JsonEditor {
    public class SelfResizer : MonoBehaviour {
        public bool ChildrenVertical = true;   // If children are being aligned vertically (top to bottom) or horizontally (left to right)

        [Header("Padding")]
        public float LeftPadding;
        public float RightPadding;
        public float TopPadding;
        public float BottomPadding;
        public virtual void Resize() {
            var validConfigChildren = new List<RectTransform>();
            RectTransform rectTransform = this.transform as RectTransform;
            foreach (RectTransform child in rectTransform) {
                // Only direct children are visited, and inactive ones take no space.
                if (child == null || !child.gameObject.activeSelf) continue;

                var selfResizer = child.GetComponent<SelfResizer>();

                if (selfResizer != null) {
                    selfResizer.Resize();
                    validConfigChildren.Add(child);
                } else {
                    var tmpText = child.GetComponent<TMPro.TMP_Text>();
                    if (tmpText != null) {
                        var textPref = (Vector2)tmpText.GetPreferredValues();
                        child.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, textPref.x);
                        child.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, textPref.y);
                        validConfigChildren.Add(child);
                    }
                }
            }

            Vector2 newSize = Vector2.zero;   // Total size of all valid child configuration elements
            var childrenSizes = new List<Vector2>(validConfigChildren.Count);
            for (int i = 0; i < validConfigChildren.Count; i++) {
                // Sizes are read after each child was resized above, then cached so that
                // positioning uses the same values.
                var childSize = validConfigChildren[i].rect.size;
                childrenSizes.Add(childSize);

                if (ChildrenVertical) {
                    newSize.y += childSize.y;
                    newSize.x = Mathf.Max(newSize.x, childSize.x);
                } else {
                    newSize.x += childSize.x;
                    newSize.y = Mathf.Max(newSize.y, childSize.y);
                }
            }

            // Example: vertical layout, children 100x20 and 80x30, padding 5 on every side, gives
            // 110 x 60.
            newSize.x += LeftPadding + RightPadding;
            newSize.y += TopPadding + BottomPadding;
            rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, newSize.x);
            rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, newSize.y);

            var currentPosition = new Vector2(LeftPadding, TopPadding);
            for (int i = 0; i < validConfigChildren.Count; i++) {
                var child = validConfigChildren[i];
                var childSize = childrenSizes[i];
                // Continuing the example, the children are inset at (5,5) and (5,25) from the left
                // and top edges and keep their measured sizes.
                child.SetInsetAndSizeFromParentEdge(RectTransform.Edge.Left, currentPosition.x, childSize.x);
                child.SetInsetAndSizeFromParentEdge(RectTransform.Edge.Top, currentPosition.y, childSize.y);

                if (ChildrenVertical) {
                    currentPosition.y += childSize.y;
                } else {
                    currentPosition.x += childSize.x;
                }
            }
        }
    }
}
