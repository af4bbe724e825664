/*
 * Moves the play/stop group along the dock's width so that it stays clear of a visible window bar.
 * Init must be called before UpdatePlacement.
 */
using UnityEngine;

namespace Pelberia.Common.Procedures
{
    public class ProcedurePlayStopGroup : MonoBehaviour
    {
        private ProcedureEditor _editor;
        private RectTransform _transform;
        private ProcedureEditDock _dock;
        private ProcedureSharedWindowBar _windowBar;
        
        public void Init(ProcedureEditDock dock, ProcedureSharedWindowBar windowBar)
        {
            _transform = GetComponent<RectTransform>();
            _dock = dock;
            _windowBar = windowBar;
        }

        public void UpdatePlacement()
        {
            float dockWidth = _dock.DockRect.rect.width;

            float maxX = dockWidth;
            if(_windowBar != null && _windowBar.gameObject.activeInHierarchy)
                maxX = dockWidth - (_windowBar.BarRect.rect.width + 60 + _transform.rect.width * 0.5f);

            // The result is an offset from the dock centre, and it is never positive. With a
            // 1000-wide dock, a 300-wide bar and a 100-wide group, maxX = 1000 - (300 + 60 + 50) =
            // 590, and min(500, 590) - 500 = 0, which keeps the group centred. A 500-wide bar
            // gives maxX = 390, so x = -110.
            float newPositionX = Mathf.Min(dockWidth * 0.5f, maxX) - dockWidth * 0.5f;

            Vector2 currentPosition = _transform.anchoredPosition;
            _transform.anchoredPosition = new Vector2(newPositionX, currentPosition.y);
        }
    }
}
