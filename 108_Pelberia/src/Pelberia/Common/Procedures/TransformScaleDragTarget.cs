/*
 * Drag target that writes the dragged transform's local scale into the tracked value through a
 * recorded set action.
 */
using UnityEngine;
using Pelberia.Common.JsonEditor;

namespace Pelberia.Common.Procedures
{
	public class TransformScaleDragTarget : TransformRecipient
	{
		//============================================================
		// PROTECTED
		//============================================================

		protected override void ApplyTransformDrag(Transform liveTransform, TypeInstanceTracker target)
		{
			var scaleVector = liveTransform.localScale;
			target.RecordAndPerformSetAction(scaleVector);
		}
	}
}
