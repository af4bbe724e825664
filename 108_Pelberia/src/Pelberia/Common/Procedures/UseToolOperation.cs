/*
 * Serialised description of a procedure step in which a tool object has to be brought to a target.
 * It stores tool and target references, the tool's final pose relative to the target, socket and
 * highlight offsets, grab points and progress indicator options, with editor attributes that
 * control display. GetHandler maps it to UseToolOperationHandler, and GetRelevantOverrides makes
 * every highlight feature overridable for this step.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Pelberia.Common.Highlighting;
using Pelberia.Common.JsonEditor;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Pelberia.Common.Procedures
{
    [DisplayTitle("Use Tool", "UseTool")]
    public class UseToolOperation : Operation
    {
        [HideNullOption]
        [Tooltip("Insert tool object here")]
        public string Tool = "";

        [Tooltip("Insert object for the tool to be used on")]
        public string Target = "";

        /// <summary>
        /// Read as a local point in the target's space by
        /// UseToolOperationHandler.SetEndPositionAndRotation, with null treated as Vector3.zero.
        /// </summary>
        [Tooltip("Final position of the tool relative to the target. Defaults to origin.")]
        public Vector3? Position;

        /// <summary>
        /// Euler angles applied after the target's rotation when the end pose is set; null means no
        /// extra rotation.
        /// </summary>
        [Tooltip("Final rotation of the tool relative to the target.")]
        public Vector3? Rotation;

        [Tooltip("Choose an icon for the progress indicator")]
        [JsonConverter(typeof(StringEnumConverter))]
        public ProgressIndicatorIcon ProgressIndicatorIcon = ProgressIndicatorIcon.Screwdriver;

        [DisplayTitle("Progress indicator offset")]
        [Tooltip("Height offset for the progress indicator.")]
        public float? ProgressIndicatorHeightOffset;

        [Tooltip("Amount of time to hold the tool by the target to complete.")]
        public float? Duration;

        [HideInEditor]
        public string ToolHead;

        [HideInEditor]
        public float? ToolHeadDiameter;

        [HideInEditor]
        public Vector3? HandlePosition;

        [HideInEditor]
        public Vector3? HandleRotation;

        [Advanced]
        [Tooltip("Size of the socket collider, used to register when the tool is in acceptable proximity.")]
        public Vector3? SocketSize;

        [Advanced]
        [Tooltip("Position offset of the socket. Any highlighting will still show to the regular target.")]
        public Vector3? SocketOffsetPosition;

        [Advanced]
        [Tooltip("Rotation offset of the socket.")]
        public Vector3? SocketOffsetRotation;

        [Advanced]
        [Tooltip("Offset position for any highlighting related to the tool.")]
        public Vector3? HighlightOffset;

        /// <summary>
        /// Kept only so older serialised data still has somewhere to load; it is hidden in the
        /// editor.
        /// </summary>
        [System.Obsolete("Offset has been replaced with a more simple float in ProgressIndicatorHeightOffset. This was done both for simplicity and to address an issue with the progress indicator offset being applied in an unintuitive way.")]
        [HideInEditor]
        public Vector3? ProgressIndicatorOffset;

        [HideInEditor]
        public ActionType Action;
        
        [ChildAddLabel("Grab point", "Add a grab point to the Right grab points list")]
        [Tooltip("Grab points for the right hand. Only first instance will be used.")] 
        public List<GrabPointData> RightGrabPoints;

        [ChildAddLabel("Grab point", "Add a grab point to the Left grab points list")]
        [Tooltip("Grab points for the left hand. Only first instance will be used.")] 
        public List<GrabPointData> LeftGrabPoints;

        [Advanced]
        [DisplayTitle("Non-VR rotation")]
        [Tooltip("Rotation to force the tool to be set to, while being held on a non-VR platform.")]
        public Vector3? NonVrRotation;

        /// <summary>
        /// Kind of tool use to perform; it is hidden in the editor and defaults to Hold, the first
        /// member.
        /// </summary>
        public enum ActionType
        {
            Hold,
            Screw,
            Hammer,
            Draw,
            Drill,
        }

        /// <summary>
        /// Lists the highlight features (highlight, placement indicator, line, socket, progress
        /// indicator, show-through-geometry) that this step's settings may override, all switched
        /// on.
        /// </summary>
        protected override HighlightOverrideSettings GetRelevantOverrides()
        {
            return new HighlightOverrideSettings()
            {
                ShowHighlight = true,
                ShowPlacementIndicator = true,
                ShowHighlightLine = true,
                ShowHighlightSocket = true,
                ShowProgressIndicator = true,
                ShowThroughGeometry = true
            };
        }


        
        /// <summary>
        /// The procedure player creates this handler type to run the step.
        /// </summary>
        public override Type GetHandler()
        {
            return typeof(UseToolOperationHandler);
        }
    }
}
