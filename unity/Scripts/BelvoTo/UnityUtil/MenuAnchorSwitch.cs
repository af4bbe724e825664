using System;
using UnityEngine;

namespace BelvoTo.UnityUtil
{
    /// <summary>
    /// Tells which side of its object a menu should sit on: the side away from the middle of the view, so the menu
    /// stays on screen. Listeners hear each change.
    /// </summary>
    public class MenuAnchorSwitch : MonoBehaviour
    {
        public enum AlignPosition
        {
            Leftside,
            Rightside,
            Top,
            Bottom,
        }

        public event Action<AlignPosition> OnAlignPositionChanged;

        public AlignPosition HorizontalAlignPosition { get; private set; } = AlignPosition.Rightside;

        private void Update()
        {
            Camera camera = Camera.main;
            if (camera == null) return;
            Vector3 viewPosition = camera.WorldToViewportPoint(transform.position);
            AlignPosition position = viewPosition.x > 0.5f ? AlignPosition.Leftside : AlignPosition.Rightside;
            if (position == HorizontalAlignPosition) return;
            HorizontalAlignPosition = position;
            OnAlignPositionChanged?.Invoke(position);
        }
    }
}
