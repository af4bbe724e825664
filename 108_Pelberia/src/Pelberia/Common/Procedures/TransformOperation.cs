/*
 * Declares the editable, JSON-serialized settings of a move-or-rotate procedure step: target,
 * mode, axis and distance, plus optional advanced values such as dead zone, completion timing and
 * progress actions. Enum fields are written as their names through StringEnumConverter, and the
 * attributes set how the editor labels, hides and limits each field. GetHandler names
 * TransformOperationHandler as the runtime type. The rotate handler also uses the nested enums for
 * axis and rotation mode.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Pelberia.Common.Highlighting;
using Pelberia.Common.JsonEditor;
using Pelberia.Common.Multiplayer.Avatars;
using Pelberia.Common.Procedures;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Pelberia.Common.Procedures
{
    [DisplayTitle("Move or Rotate Object", "MoveOrRotate")]
    public class TransformOperation : Operation
    {
        [Tooltip("The target object to turn or move; turn a key or pull a drawer.")]
        [DisplayTitle("Object")]
        [HideNullOption]

        public string Target = "";

        [Tooltip("Choose if moving or turning")]
        [JsonConverter(typeof(StringEnumConverter))]
        public TransformMode Mode = default;

        [Tooltip("Choose if rotation around wrist(VR) like a key, or dragging something like a wheel.")]
        [DisplayTitle("Rotation type")]
        [JsonConverter(typeof(StringEnumConverter))]
        public TransformRotateMode? RotateMode;

        [Tooltip("Choose which axis to move or rotate on.")]
        [JsonConverter(typeof(StringEnumConverter))]
        public TransformAxis Axis = default;

        [Tooltip("How far to move or turn. Degrees if turning. Meters if moving.")]
        public float Distance = default;

        /// <summary>
        /// Nullable fields keep "not set" apart from an explicit value, including zero.
        /// </summary>
        [Tooltip("Buffer distance for how soon the system will accept and automatically complete the operation.")]
        [Advanced]
        public float? DeadZone;

        [Tooltip("Guidance offset from target.")]
        [Advanced]
        public Vector3? HighlightOffset;

        [Tooltip("The amount of time it will take to complete the operation on a non-VR platform.")]
        [DisplayTitle("Non-VR completion duration")]
        [RangeAndChange(min: 0, max: float.MaxValue)]
        [Advanced]
        public float? NonVRCompletionDuration;

        [Tooltip("Should the shortest possible rotation be used when completing on a non-VR platform?")]
        [Advanced]
        [BoolDefaults(false)]
        public bool? IsShortestDistanceRotation;

        [Tooltip("The hand pose for VR hands when interacting.")]
        [Advanced]
        [JsonConverter(typeof(StringEnumConverter))]
        public HandPose HandPoseType = HandPose.Grab;

        /// <summary>
        /// Starts empty so that a new operation has a list to add actions to.
        /// </summary>
        [Tooltip("As the user completes the operation from 0 to 100%, so will any of the these actions progress.")]
        [ChildAddLabel("Progress action", "Add an action to be executed gradually while this operation progresses")]
        [HideNullOption]
        [Advanced]
        public List<ConfigurationAction> OnProgressActions = new List<ConfigurationAction>();

        /// <summary>
        /// Builds a new settings object on every call, so a caller changing the result does not
        /// affect later calls.
        /// </summary>
        protected override HighlightOverrideSettings GetRelevantOverrides()
        {
            return new HighlightOverrideSettings
            {
                ShowHighlight = true,
                ShowPlacementIndicator = true,
                ShowDirectionalArrows = true,
                ShowThroughGeometry = true
            };
        }

        /// <summary>
        /// Returns the handler type rather than an instance, so the caller decides how and when to
        /// construct it.
        /// </summary>
        public override Type GetHandler() => typeof(TransformOperationHandler);

        public enum TransformMode
        {
            Move,
            Rotate
        }

        /// <summary>
        /// In the rotate handler a null RotateMode falls back to Wrist.
        /// </summary>
        public enum TransformRotateMode
        {
            Wrist,
            Drag,
            Controller
        }

        /// <summary>
        /// The rotate handler maps X, Y and Z to local right, up and forward and throws on any
        /// other value.
        /// </summary>
        public enum TransformAxis
        {
            X,
            Y,
            Z
        }
    }
}
