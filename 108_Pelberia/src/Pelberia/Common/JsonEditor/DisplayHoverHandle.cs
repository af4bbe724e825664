using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Pelberia.Common.JsonEditor
{
    /// <summary>
    /// This is meant to be an invisible UI element of the editor which is always active
    /// and has a raw image component but no visible material.
    /// </summary>
    [DisallowMultipleComponent]
    public class DisplayHoverHandle : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        public Action<PointerEventData> OnHoverEnterEvent;
        public Action<PointerEventData> OnHoverExitEvent;

        public void OnPointerEnter(PointerEventData eventData)
        {
            OnHoverEnterEvent?.Invoke(eventData);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            OnHoverExitEvent?.Invoke(eventData);
        }
    }
}
