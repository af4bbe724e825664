/*
 * Edits GrabAndPlaceOperation entries in the procedure editor. On selection, the chosen child
 * field becomes a custom gizmo child: the highlight point, the grab points, the socket pose and
 * size, or the non-VR rotation. That setup is passed to the transform manipulation context.
 * Editing HighlightOffset moves the preview to the starting or ready phase of the main operation.
 * Validation needs a resolvable Target and an optional Destination. Setting Target or Destination
 * is upgraded into a replacement of the whole operation, whose Position keeps the target where it
 * is, expressed relative to the destination.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Pelberia.Common.JsonEditor;
using System.Linq;
using Pelberia.Common.Undo;
using RTG;
using Newtonsoft.Json.Linq;
using Debug = UnityEngine.Debug;
using TMPro;

namespace Pelberia.Common.Procedures
{
    public class GrabAndPlaceOperationSyncHandler : OperationSyncHandler<GrabAndPlaceOperation>
    {

        public GrabAndPlaceOperationSyncHandler(ProcedureEditViewSync sync) : base(sync) { }

        protected override void OnModifyTime(DetailedStateTarget targetTime, List<string> childNames, bool preTime)
        {
            base.OnModifyTime(targetTime, childNames, preTime);
            // Only a HighlightOffset edit changes the phase. With preTime true it becomes
            // MainOperationStarting, otherwise MainOperationReady; other fields keep whatever the
            // base chose.
            if (childNames.Count > 0 && (childNames[0] == "HighlightOffset"))
            {
                if (preTime)
                {
                    targetTime.OperationPhase = OperationPhase.MainOperationStarting;
                }
                else
                {
                    targetTime.OperationPhase = OperationPhase.MainOperationReady;
                }
            }
        }

        /// <summary>
        /// Declared async void, so the caller gets control back once the await below is reached and
        /// cannot wait for the context setup.
        /// </summary>
        protected override async void OnSelect(JsonEditor.TypeInstanceTracker tracker, GrabAndPlaceOperation value, List<JsonEditor.TypeInstanceTracker> selectedChildren)
        {
            TrackerInfo trackInfo = new TrackerInfo(tracker);
            // Only the first selected child decides the gizmo. With no child selected, or an
            // unlisted field, the base tracker info is passed on unchanged.
            if (selectedChildren.Count > 0)
            {
                var selected = selectedChildren[0];
                switch (selected.LocalId)
                {
                    case "HighlightOffset":
                        // The child info moves the HighlightOffset position and draws the
                        // highlight while it is edited.
                        TrackerInfo childInfo = new TrackerInfo(tracker, false);
                        childInfo.SetPosition(selected.LocalId);
                        childInfo.ShowHighlight = true;
                        trackInfo.SetCustomChild(childInfo);
                        break;

                    case "LeftGrabPoints":
                    case "RightGrabPoints":
                        // Both hands share one path, and SetGrabPoint receives the whole
                        // selected-children list.
                        trackInfo.SetGrabPoint(tracker, selectedChildren);
                        break;

                    case "SocketOffsetPosition":
                    case "SocketOffsetRotation":
                        // Selecting either socket field edits position and rotation together.
                        // SocketSize is drawn as a collider that cannot be resized in this case.
                        TrackerInfo childInfo2 = new TrackerInfo(tracker, false);
                        childInfo2.SetPosition("SocketOffsetPosition");
                        childInfo2.SetRotation("SocketOffsetRotation", null, false, null);
                        childInfo2.SetColliderSize("SocketSize");
                        childInfo2.ReadOnlyColliderSize = true;
                        trackInfo.SetCustomChild(childInfo2);
                        break;

                    case "SocketSize":
                        TrackerInfo childInfo3 = new TrackerInfo(tracker, false);
                        childInfo3.SetPosition("SocketOffsetPosition");
                        childInfo3.SetRotation("SocketOffsetRotation", null, false, null);
                        childInfo3.SetColliderSize("SocketSize");
                        // Same socket setup as above, but the collider size is left editable and
                        // the filter zeroes every position, rotation and scale axis, so no move,
                        // rotate or scale handle is shown.
                        childInfo3.SetHandleFilterFunc(delegate (TrackerInfo info, JsonEditor.TypeInstanceTracker instanceTracker, out Vector3 filter, out Vector3 rotFilter, out Vector3 scaleFilter)
                        {
                            filter = rotFilter = scaleFilter = Vector3.zero;
                        });
                        trackInfo.SetCustomChild(childInfo3);
                        break;

                    case "NonVrRotation":
                        TrackerInfo childInfo4 = new TrackerInfo(tracker, false);
                        var viewerRoot = Sync.Editor.CurrentLivePlayer.GetViewerRootTransform();

                        // The rotation is edited relative to the viewer root transform, with the
                        // names "Rotation" and "Destination" passed along, and it is drawn as an
                        // outline.
                        childInfo4.SetRotation(selected.LocalId, null, false, viewerRoot, "Rotation", "Destination");
                        childInfo4.ShowAsOutline = true;
                        trackInfo.SetCustomChild(childInfo4);
                        break;

                }
            }
            await Sync.SetTransformManipulationContext(trackInfo);

        }

        public override string Validate(JsonEditor.TypeInstanceTracker displayTracker)
        {
            var op = displayTracker.Value as GrabAndPlaceOperation;
            GameObject targetGO;
            // Target is checked first, and its error text is returned as soon as there is one.
            string errorMessageString = ValidateReferenceField(displayTracker, "Target", out targetGO);
            if (errorMessageString != null)
                return errorMessageString;

            GameObject destinationGO;
            errorMessageString = ValidateReferenceField(displayTracker, "Destination", out destinationGO, false);
            if (errorMessageString != null)
                return errorMessageString;
            // A resolved Destination combined with PlaceAtOriginalPosition is reported, because
            // the new parent is ignored in that case.
            if (op.PlaceAtOriginalPosition == true && destinationGO != null)
                return "New parent is ignored when Place at original position is enabled";

            return null;
        }

        public override ActionRecord UpgradeSetAction(ActionRecord oldRecord, List<string> handledNames, object handledObject, object newValue, List<string> childNames)
        {
            if (childNames.Count != 1)
                return null;
            // Only one-level edits of Target or Destination are upgraded. The flag tells
            // KeepPositionOfTarget which of the two fields receives newValue.
            switch (childNames[0])
            {
                case "Target":
                    return KeepPositionOfTarget(oldRecord, handledNames, handledObject, newValue, true);
                case "Destination":
                    return KeepPositionOfTarget(oldRecord, handledNames, handledObject, newValue, false);
            }
            return null;
        }

        /// <summary>
        /// Builds a record that replaces the whole operation with a clone holding the new Target
        /// and Destination pair. The clone's Position is the target's current world position in the
        /// destination's local space. Returns null when either name is empty, when either object
        /// cannot be found, or when a new Target comes with a Position already set.
        /// </summary>
        private ActionRecord KeepPositionOfTarget(ActionRecord oldRecord, List<string> handledNames, object handledObject, object newValue, bool targetChanged)
        {
            GrabAndPlaceOperation op = handledObject as GrabAndPlaceOperation;
            if (op == null)
            {
                Debug.LogError("HandledObject should be a GrabAndPlaceOperation. Something has gone very wrong.");
                return null;
            }

            // One side takes newValue and the other keeps the operation's current value; for
            // example, a Destination edit pairs op.Target with the new destination name.
            string newTarget = targetChanged ? (newValue as string) : op.Target;
            string newDest = targetChanged ? op.Destination : (newValue as string);

            if (string.IsNullOrEmpty(newTarget) || string.IsNullOrEmpty(newDest))
                return null;

            var refManager = Sync.Editor.CurrentLivePlayer.ReferenceManager;
            // Both lookups call GetGameObject with false, and a missing object is logged as a
            // warning.
            var newDestGameObject = refManager.GetGameObject(newDest, false);
            if (newDestGameObject == null)
            {
                Debug.LogWarning("Parent not found: " + newDest);
                return null;
            }

            var targetGameObject = refManager.GetGameObject(newTarget, false);
            if (targetGameObject == null)
            {
                Debug.LogWarning($"Target not found: {newTarget}");
                return null;
            }

            // Changing Target keeps an existing Position. Position is recomputed only when it is
            // null or when Destination changes.
            if (targetChanged && op.Position != null)
                return null;

            // InverseTransformPoint converts the target's world position into the destination's
            // local space. For example, a target at world (1,0,0) under an unrotated, unscaled
            // parent at (1,0,0) gets Position (0,0,0).
            var PosOfTargetRelativeToNewParent = newDestGameObject.transform.InverseTransformPoint(targetGameObject.transform.position);

            // op itself stays unchanged; the clone carries the new Target, Destination and
            // Position into the record.
            GrabAndPlaceOperation newOp = op.Clone();
            newOp.Target = newTarget;
            newOp.Destination = newDest;
            newOp.Position = PosOfTargetRelativeToNewParent;

            List<string> deeperNames = handledNames.ToList();
            deeperNames.Add(targetChanged ? "Target" : "Destination");
            // The record sets the whole cloned operation at handledNames, and deeperNames, which
            // ends in the changed field's name, is passed as the extra path argument.
            return new JsonEditor.SetActionRecord(Sync.Editor.UndoStack, handledNames, newOp, typeof(GrabAndPlaceOperation), oldRecord.Window, deeperNames);
        }
    }
}
