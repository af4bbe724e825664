using System;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace BelvoTo.ContentSystem.Viewers
{
    /// <summary>
    /// A slider that also tells when the user starts and stops dragging it, with its value then (a
    /// progress bar the user scrubs).
    /// </summary>
    public class MouseEventsSlider : Slider, IBeginDragHandler, IEndDragHandler
    {
        public event Action<float> DragBegin;
        public event Action<float> DragEnd;

        public void OnBeginDrag(PointerEventData eventData)
        {
            DragBegin?.Invoke(value);
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            DragEnd?.Invoke(value);
        }
    }
}
