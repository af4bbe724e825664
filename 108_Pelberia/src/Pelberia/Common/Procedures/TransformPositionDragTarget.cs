/*
 * Drag target that takes a dragged live transform and writes its local position into the tracked
 * value through a recorded set action.
 */
using UnityEngine;
using Pelberia.Common.JsonEditor;

namespace Pelberia.Common.Procedures
{
	public class TransformPositionDragTarget : TransformRecipient
	{
		//============================================================
		// PROTECTED
		//============================================================

		protected override void ApplyTransformDrag(Transform liveTransform, TypeInstanceTracker target)
		{
			var positionVector = liveTransform.localPosition;
			target.RecordAndPerformSetAction(positionVector);
		}
	}
}
