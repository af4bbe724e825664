/*
 * Forwards each pointer click on this object to OnClickEvent, and does nothing when no handler is
 * attached.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Pelberia.Common.JsonEditor
{
	public class DisplayClickHandle : MonoBehaviour, IPointerClickHandler 
	{
		public Action<PointerEventData> OnClickEvent;

		public void OnPointerClick(PointerEventData eventData)
		{
			OnClickEvent?.Invoke(eventData);
		}
	}
}
