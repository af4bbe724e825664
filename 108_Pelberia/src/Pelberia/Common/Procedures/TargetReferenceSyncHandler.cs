/*
 * Shows a position, rotation and scale gizmo on the scene object that a target reference points
 * at, and writes gizmo changes straight to that object's local transform. OnSelect first adds the
 * matching hierarchy entry as a secondary selection and then defers to OnRefreshSelect.
 * OnRefreshSelect skips null references, clears manipulation for placeholders, and resolves the
 * reference's slash-separated path under the photo booth model. A missing path segment falls back
 * to the model object itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RTG;
using Pelberia.Common.JsonEditor;
using Pelberia.Common.Procedures;
using UnityEngine;

namespace Pelberia.Common.Procedures
{
	public class TargetReferenceSyncHandler : TypeSyncHandler<TargetReference>
	{
		public TargetReferenceSyncHandler(ProcedureEditViewSync sync) : base(sync) {}

		protected override async void OnRefreshSelect(TypeInstanceTracker tracker, TargetReference targetReference, List<TypeInstanceTracker> selectedChildren)
		{
			// this can happen if you abort edit while in the middle of deleting a reference
			if (targetReference == null)
			{
				Debug.LogError("Got null targetref from tracker " + tracker);
				return;
			}
			
			base.OnRefreshSelect(tracker, targetReference, selectedChildren);
			// A placeholder has no scene object, so the active manipulation is cleared instead of
			// being aimed at anything.
			if (targetReference.IsTempPlaceHolder == true)
			{
				Sync.ClearCurrentManipulation();
				return;
			}

			TrackerInfo info = new TrackerInfo(tracker, true);
			// This callback applies gizmo values to the moved object directly, not through the
			// trackers.
			info.SetUpdateComponentFunc(UpdateComponent);
			
			GameObject contentObject = Sync.Editor.ContentPhotoBooth.GetModelObject();
			// When no model object is available, the method returns without setting a context, and
			// the previous manipulation stays as it was.
			if (contentObject == null)
			{
				return;
			}
			
			GameObject targetObject = GetTargetReferenceObject(targetReference, contentObject);
			info.SetPosition("Position");
			info.SetRotation("Rotation");
			info.SetScale("Scale");
			info.SetCustomTarget(targetObject);
			
			// if the variable is scale - we only want to show the scale gizmo
			if (selectedChildren.Count > 0) {
				string selectedChild = selectedChildren[0].LocalId;
				// IsRelativeScale is treated as a scale field as well.
				if (selectedChild == "Scale" || selectedChild == "IsRelativeScale") {
					info.ScaleOnly = true;
				}
			}
			

			await Sync.SetTransformManipulationContext(info);
		}

		protected override async void OnSelect(JsonEditor.TypeInstanceTracker tracker, TargetReference targetReference, List<JsonEditor.TypeInstanceTracker> selectedChildren) {
			if (targetReference == null)
			{
				Debug.LogError("Got null targetref from tracker " + tracker);
				return;
			}
			
			var window = tracker.Window;
			var manager = window.Manager;
			TypeInstanceTracker hierarchyTarget = HierarchyTransformTarget.FindTransformInHierarchyWindow(manager, targetReference);
			if (hierarchyTarget != null)
			{
				manager.AddSecondarySelection(hierarchyTarget);
			}
			else
			{
				Debug.Log("Could not find a hierarchyTransform for " + targetReference.Target);
			}
			
			// Selection still proceeds when no hierarchy entry is found; the secondary selection
			// is simply skipped.
			OnRefreshSelect(tracker, targetReference, selectedChildren);
			
			
		}
		
		
		
		private void UpdateComponent(TrackerInfo trackerInfo, TypeInstanceTracker tracker, Vector3? newPosition, Vector3? newEulerAngles, Vector3? newLocalScale, GameObject movedObject) {
			// Update the RTG window.
			if (newPosition.HasValue) {
				movedObject.transform.localPosition = newPosition.Value;
			}
			if (newEulerAngles.HasValue) {
				movedObject.transform.localEulerAngles = newEulerAngles.Value;
			}
			if (newLocalScale.HasValue) {
				movedObject.transform.localScale = newLocalScale.Value;
			}
		}
		
		/// <summary>
		/// A path that starts with a slash is rooted at a child named ModelRoot, so "/Arm/Hand"
		/// becomes three names matched level by level. A null or empty target has no segments and
		/// returns contentObject. At each level, only the first child with a matching name is
		/// followed.
		/// </summary>
		private GameObject GetTargetReferenceObject(TargetReference value, GameObject contentObject) {
			var currentTransform = contentObject.transform;
			string[] splits = Array.Empty<string>();

			string target = value.Target;
			
			if (!string.IsNullOrEmpty(target)) {
				if (target[0] == '/') {
					target = "ModelRoot" + target;
				}
				splits = target.Split('/');
			}

			int i = 0;
			bool foundElement = false;
			while (i < splits.Length) {
				foreach (Transform childTransform in currentTransform) {
					if (childTransform.name == splits[i]) {
						currentTransform = childTransform;
						foundElement = true;
						break;
					}
				}
				if (!foundElement) {
					Debug.LogError($"TargetReferenceSyncHandler.GetTargetReferenceObject: Couldn't find scene object at path '{target}'");
					// A missing segment returns the whole content object, not the partly matched
					// one.
					return contentObject;
				}

				foundElement = false;
				i++;
			}
			
			return currentTransform.gameObject;
		}		
	}
}
