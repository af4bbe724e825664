/*
 * Forwards the begin, move and end drag events on this object to the three matching actions. Other
 * components can then subscribe without implementing the handler interfaces themselves, and each
 * event is skipped when no handler is attached.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Pelberia.Common.JsonEditor
{
	public class DisplayDragHandle : MonoBehaviour, IDragHandler, IBeginDragHandler, IEndDragHandler
	{
		public Action<PointerEventData> OnBeginDragEvent;
		public Action<PointerEventData> OnDragEvent;
		public Action<PointerEventData> OnEndDragEvent;

		public void OnBeginDrag(PointerEventData eventData)
		{
			OnBeginDragEvent?.Invoke(eventData);
		}

		public void OnDrag(PointerEventData eventData)
		{
			OnDragEvent?.Invoke(eventData);
		}

		public void OnEndDrag(PointerEventData eventData)
		{
			OnEndDragEvent?.Invoke(eventData);
		}
	}
}
