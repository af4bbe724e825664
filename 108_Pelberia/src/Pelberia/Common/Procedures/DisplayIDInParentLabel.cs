/*
 * Makes a simple line display show its value inside the parent foldable's label input, and keeps
 * that display present when the parent is collapsed.
 */
using Pelberia.Common.JsonEditor;
using TMPro;
using UnityEngine.UI;
using BelvoTo.ContentSystem.DataManagement;

namespace Pelberia.Common.Procedures
{
	public class DisplayIDInParentLabel : DisplaySimpleLine
	{
		//============================================================
		// Methods (protected virtual)
		//============================================================

		protected override void SetTracker(TypeInstanceTracker tracker)
		{
			// The parent must be a DisplayFoldable, since a failed as-cast gives null and reading
			// LabelInputField then throws. The swap runs before base.SetTracker, so the base call
			// already sees the label field.
			ReplaceInputField((_parent as DisplayFoldable).LabelInputField.InputField);
			base.SetTracker(tracker);
		}
		public override bool PresentWhenCollapsed()
		{
			return true;
		}
	}
}
