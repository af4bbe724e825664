// Stand-in for UnityEngine.RectTransform: a UI element's rectangle, laid out from its anchors, pivot, anchored
// position and size within its parent's rectangle (a screen-space canvas at the root takes the screen's size).
using System;

namespace UnityEngine
{
    /// <summary>
    /// Stores anchors, pivot and size delta in fields while the position lives in the base
    /// transform's localPosition; anchoredPosition, the offsets and rect are derived from these and
    /// the parent's rect on each read.
    /// </summary>
    public class RectTransform : Transform
    {
        public enum Edge { Left, Right, Top, Bottom }
        public enum Axis { Horizontal, Vertical }

        private Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f), m_AnchorMax = new Vector2(0.5f, 0.5f);
        private Vector2 m_SizeDelta = new Vector2(100f, 100f), m_Pivot = new Vector2(0.5f, 0.5f);


        public Vector2 anchorMin { get => m_AnchorMin; set => m_AnchorMin = value; }
        public Vector2 anchorMax { get => m_AnchorMax; set => m_AnchorMax = value; }
        public Vector2 sizeDelta { get => m_SizeDelta; set => m_SizeDelta = value; }
        public Vector2 pivot { get => m_Pivot; set => m_Pivot = value; }

        private Rect ParentRect => parent is RectTransform p ? p.rect : Rect.zero;

        private bool IsScreenCanvas => parent is not RectTransform && GetComponent<Canvas>() is Canvas c && c.renderMode != RenderMode.WorldSpace;

        private Vector2 AnchorReference
        {
            get
            {
                var pr = ParentRect;
                var a = new Vector2(Mathf.LerpUnclamped(m_AnchorMin.x, m_AnchorMax.x, m_Pivot.x), Mathf.LerpUnclamped(m_AnchorMin.y, m_AnchorMax.y, m_Pivot.y));
                return pr.position + Vector2.Scale(pr.size, a);
            }
        }

        public Vector2 anchoredPosition
        {
            // Only localPosition is stored, so resizing the parent shifts this anchoredPosition
            // here, whereas Unity keeps the anchoredPosition and moves the element.
            get => (Vector2)localPosition - AnchorReference;
            set { var r = AnchorReference; localPosition = new Vector3(value.x + r.x, value.y + r.y, localPosition.z); }
        }
        public Vector3 anchoredPosition3D
        {
            get { var a = anchoredPosition; return new Vector3(a.x, a.y, localPosition.z); }
            set { anchoredPosition = value; localPosition = new Vector3(localPosition.x, localPosition.y, value.z); }
        }

        public Rect rect
        {
            get
            {
                // A screen-space canvas takes the raw screen size here; Unity divides it by the
                // canvas scale factor.
                var size = IsScreenCanvas ? new Vector2(Screen.width, Screen.height) : Vector2.Scale(ParentRect.size, m_AnchorMax - m_AnchorMin) + m_SizeDelta;
                return new Rect(-m_Pivot.x * size.x, -m_Pivot.y * size.y, size.x, size.y);
            }
        }

        public Vector2 offsetMin
        {
            get => anchoredPosition - Vector2.Scale(m_SizeDelta, m_Pivot);
            set
            {
                var offset = value - offsetMin;
                m_SizeDelta -= offset;
                anchoredPosition += Vector2.Scale(offset, Vector2.one - m_Pivot);
            }
        }
        public Vector2 offsetMax
        {
            get => anchoredPosition + Vector2.Scale(m_SizeDelta, Vector2.one - m_Pivot);
            set
            {
                var offset = value - offsetMax;
                m_SizeDelta += offset;
                anchoredPosition += Vector2.Scale(offset, m_Pivot);
            }
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            var i = (int)axis;
            var parentSize = ParentRect.size;
            var s = m_SizeDelta;
            s[i] = size - parentSize[i] * (m_AnchorMax[i] - m_AnchorMin[i]);
            m_SizeDelta = s;
        }

        public void SetInsetAndSizeFromParentEdge(Edge edge, float inset, float size)
        {
            var axis = edge == Edge.Top || edge == Edge.Bottom ? 1 : 0;
            var end = edge == Edge.Top || edge == Edge.Right;
            var anchorValue = end ? 1f : 0f;
            var min = m_AnchorMin; min[axis] = anchorValue; m_AnchorMin = min;
            var max = m_AnchorMax; max[axis] = anchorValue; m_AnchorMax = max;
            var s = m_SizeDelta; s[axis] = size; m_SizeDelta = s;
            var p = anchoredPosition;
            p[axis] = end ? -inset - size * (1f - m_Pivot[axis]) : inset + size * m_Pivot[axis];
            anchoredPosition = p;
        }

        public void GetLocalCorners(Vector3[] corners)
        {
            var r = rect;
            corners[0] = new Vector3(r.xMin, r.yMin, 0f);
            corners[1] = new Vector3(r.xMin, r.yMax, 0f);
            corners[2] = new Vector3(r.xMax, r.yMax, 0f);
            corners[3] = new Vector3(r.xMax, r.yMin, 0f);
        }

        public void GetWorldCorners(Vector3[] corners)
        {
            GetLocalCorners(corners);
            for (var i = 0; i < 4; i++) corners[i] = TransformPoint(corners[i]);
        }


        internal override void CopyTransformTo(Transform target)
        {
            base.CopyTransformTo(target);
            if (target is RectTransform r)
            {
                r.m_AnchorMin = m_AnchorMin; r.m_AnchorMax = m_AnchorMax; r.m_SizeDelta = m_SizeDelta; r.m_Pivot = m_Pivot;
            }
        }
    }
}
