/*
 * Drag target that stores the dragged object's reference string from the shared reference manager
 * in the tracked value; an object with a null or empty reference changes nothing.
 */
using UnityEngine;
using Pelberia.Common.JsonEditor;

namespace Pelberia.Common.Procedures
{
	public class TransformReferenceDragTarget : TransformRecipient
	{
		//============================================================
		// PROTECTED
		//============================================================

		protected override void ApplyTransformDrag(Transform liveTransform, TypeInstanceTracker target)
		{
			var reference = _referenceManager.GetReference(liveTransform.gameObject);
			if (!string.IsNullOrEmpty(reference))
			{
				target.RecordAndPerformSetAction(reference);
			}
		}
	}
}
