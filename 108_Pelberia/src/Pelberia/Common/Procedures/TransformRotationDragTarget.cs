/*
 * Drag target that writes the dragged transform's local Euler angles into the tracked value
 * through a recorded set action.
 */
using UnityEngine;
using Pelberia.Common.JsonEditor;

namespace Pelberia.Common.Procedures
{
	public class TransformRotationDragTarget : TransformRecipient
	{
		//============================================================
		// PROTECTED
		//============================================================

		protected override void ApplyTransformDrag(Transform liveTransform, TypeInstanceTracker target)
		{
			var angleVector = liveTransform.localEulerAngles;
			target.RecordAndPerformSetAction(angleVector);
		}
	}
}
