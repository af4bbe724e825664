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
    public class DisplaySelectHandle : MonoBehaviour, IPointerDownHandler
    {
        public Action<PointerEventData> OnSelectEvent;

        public void OnPointerDown(PointerEventData eventData)
        {
            OnSelectEvent?.Invoke(eventData);
        }
    }
}
