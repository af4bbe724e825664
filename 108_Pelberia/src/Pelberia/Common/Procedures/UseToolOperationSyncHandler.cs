/*
 * Sets up editor gizmos and timing for tool-use operations. Modifying time with HighlightOffset
 * selected moves the phase into the main operation. Selection builds a main TrackerInfo bound to
 * the Tool, Position and Rotation fields, then attaches one custom child chosen by the first
 * selected field. That child can be the moving socket, a highlight, a progress indicator, the
 * socket offset or size, grab points, or a viewer-relative rotation. The result goes to
 * Sync.SetTransformManipulationContext, and Validate requires both the Tool and Target references
 * to resolve.
 */
using System.Collections.Generic;
using Pelberia.Common.Highlighting;
using Pelberia.Common.JsonEditor;
using UnityEngine;

namespace Pelberia.Common.Procedures
{
    public class UseToolOperationSyncHandler : OperationSyncHandler<UseToolOperation>
    {
        public UseToolOperationSyncHandler(ProcedureEditViewSync sync) : base(sync) { }

        /// <summary>
        /// Pre-time gives MainOperationStarting, otherwise MainOperationReady, and this is applied
        /// only when the first selected child is HighlightOffset.
        /// </summary>
        protected override void OnModifyTime(DetailedStateTarget targetTime, List<string> childNames, bool preTime)
        {
            base.OnModifyTime(targetTime, childNames, preTime);

            if (childNames.Count > 0 && childNames[0] == "HighlightOffset")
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

        protected override async void OnSelect(TypeInstanceTracker tracker, UseToolOperation value,
            List<TypeInstanceTracker> selectedChildren)
        {

            var tInfo = new TrackerInfo(tracker, false);
            tInfo.SetTarget("Tool");
            tInfo.SetPosition("Position");
            tInfo.SetRotation("Rotation");
            
            if (selectedChildren.Count > 0)
            {
                var childName = selectedChildren[0].LocalId;
                // Only the first selected child chooses the setup; unlisted names and an empty
                // selection fall back to the moving socket.
                switch (childName)
                {
                    case "Tool":
                    case "Target":
                    case "Position":
                    case "Rotation":
                        SetupMovingSocket(tracker, tInfo);
                        break;
                    case "HighlightOffset":
                        Debug.Log($"Setting up useTool Highlight child");
                        var highLightChild = new TrackerInfo(tracker, false);
                        highLightChild.SetPosition(childName);
                        highLightChild.ShowHighlight = true;
                        tInfo.SetCustomChild(highLightChild);
                        break;
                    case "ProgressIndicatorOffset":
                    case "ProgressIndicatorHeightOffset":
                    case "ProgressIndicatorIcon":
                    case "Duration":
                        Debug.Log($"Setting up useTool Highlight child");
                        var piChild = new TrackerInfo(tracker, false);
                        piChild.SetPosition("HighlightOffset");
                        // Every progress-related field builds the same child, anchored at
                        // HighlightOffset and reading the offset, height, icon and duration
                        // fields.
                        piChild.SetProgressIndicatorData("HighlightOffset",
                            "ProgressIndicatorOffset",
                            "ProgressIndicatorHeightOffset",
                            "ProgressIndicatorIcon",
                            "Duration", 1f, false, ProgressIndicatorIcon.Eye);
                        tInfo.SetCustomChild(piChild);
                        break;
                    case "SocketOffsetPosition":
                    case "SocketOffsetRotation":
                        Debug.Log($"Setting up useTool Socket child");
                        var socketChild = new TrackerInfo(tracker, false);
                        socketChild.SetPosition("SocketOffsetPosition");
                        socketChild.SetRotation("SocketOffsetRotation");
                        socketChild.SetColliderSize("SocketSize");
                        // The collider size is shown read-only here; it becomes editable only when
                        // SocketSize itself is selected.
                        socketChild.ReadOnlyColliderSize = true;
                        tInfo.SetCustomChild(socketChild);
                        break;
                    case "SocketSize":
                        Debug.Log($"Setting up useTool Socket child");
                        var socketChild2 = new TrackerInfo(tracker, false);
                        socketChild2.SetPosition("SocketOffsetPosition");
                        socketChild2.SetRotation("SocketOffsetRotation");
                        // An all-zero filter hides every move, rotate and scale handle, while the
                        // collider size stays editable.
                        socketChild2.SetHandleFilterFunc((TrackerInfo info, TypeInstanceTracker instanceTracker, out Vector3 filter, out Vector3 rotFilter, out Vector3 scaleFilter) =>
                        {
                            filter = rotFilter = scaleFilter = Vector3.zero;
                        });
                        socketChild2.SetColliderSize("SocketSize");
                        tInfo.SetCustomChild(socketChild2);
                        break;
                    case "LeftGrabPoints":
                    case "RightGrabPoints":
                        tInfo.SetGrabPoint(tracker, selectedChildren);
                        break;
                    case "NonVrRotation":
                        // this is a local rotation, it does not belong into the hierarchy of the object
                        var nonVrRotationTracker = new TrackerInfo(tracker, false);
                        var viewerRootTransform = Sync.Editor.CurrentLivePlayer.GetViewerRootTransform();
                        nonVrRotationTracker.SetRotation(childName, null, false, viewerRootTransform, "Rotation", "Target");
                        nonVrRotationTracker.ShowAsOutline = true;
                        tInfo.SetCustomChild(nonVrRotationTracker);
                        break;
                    default:
                        SetupMovingSocket(tracker, tInfo);
                        break;
                }
            }
            else
            {
                SetupMovingSocket(tracker, tInfo);
            }

            await Sync.SetTransformManipulationContext(tInfo);
        }

        public override string Validate(TypeInstanceTracker displayTracker)
        {
            // The ?? keeps the first error: Tool is checked first, and Target is validated only
            // when Tool passes. Both fields are mandatory.
            var referenceCheck = ValidateReferenceField(displayTracker, "Tool", out var _) ?? ValidateReferenceField(displayTracker, "Target", out var _);
            return referenceCheck;
        }

        /// <summary>
        /// Builds a child at Position and Rotation, parented under the Target object, with both
        /// position and rotation kept in sync.
        /// </summary>
        private static void SetupMovingSocket(TypeInstanceTracker tracker, TrackerInfo tInfo)
        {
            var socketChild3 = new TrackerInfo(tracker, false);
            socketChild3.SetPosition("Position");
            socketChild3.SetRotation("Rotation");
            socketChild3.SetCustomParent("Target");
            socketChild3.KeepPositionInSync = true;
            socketChild3.KeepRotationInSync = true;
            
            tInfo.SetCustomChild(socketChild3);
        }
    }
    
    
}
