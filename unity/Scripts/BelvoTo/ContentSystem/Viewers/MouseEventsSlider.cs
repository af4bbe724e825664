using System;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace BelvoTo.ContentSystem.Viewers
{
    /// <summary>A slider that also tells when the user starts and stops dragging it (a progress bar the user scrubs).</summary>
    public class MouseEventsSlider : Slider, IBeginDragHandler, IEndDragHandler
    {
        public event Action DragBegin;
        public event Action DragEnd;

        public void OnBeginDrag(PointerEventData eventData)
        {
            DragBegin?.Invoke();
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            DragEnd?.Invoke();
        }
    }
}
