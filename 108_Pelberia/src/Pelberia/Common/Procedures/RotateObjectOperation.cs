/*
 * Declares the editable, JSON-serialized data of a rotate-object step; GetHandler names
 * RotateOperationHandler to perform it. Enum fields are written as their names through
 * StringEnumConverter, and nullable fields stay null when the author leaves them unset, so the
 * consumer of this data decides the fallback. The attributes supply editor titles, tooltips,
 * ranges, advanced grouping and labels for child lists.
 */
using System.Collections.Generic;
using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.Input;
using Microsoft.MixedReality.Toolkit.UI;
using Microsoft.MixedReality.Toolkit.UI.BoundsControl;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Pelberia.Common.Highlighting;
using Pelberia.Common.JsonEditor;
using Pelberia.Common.Multiplayer.Avatars;
using Pelberia.Common.Multiplayer.Planning;
using Synergy.SynergyAppState;
using UnityEngine;
using BelvoTo.Synergy.Common.MRTKIntegration;
using Object = UnityEngine.Object;

namespace Pelberia.Common.Procedures
{
    [DisplayTitle("Rotate Object", "MoveOrRotate")]
    public class RotateObjectOperation : Operation
    {
        [Tooltip("The target object to rotate")]
        [HideNullOption]
        [DisplayTitle("Object")]
        public string Target = "";
        [Tooltip("Choose if rotation around wrist(VR) like a key, or dragging something like a wheel.")]
        [DisplayTitle("Rotation type")]
        [JsonConverter(typeof(StringEnumConverter))]
        public TransformOperation.TransformRotateMode? RotateMode;
        [Tooltip("Choose which axis to rotate on.")]
        [JsonConverter(typeof(StringEnumConverter))]
        public TransformOperation.TransformAxis Axis;
        [Tooltip("How many degrees to rotate.")]
        public float Degrees;
        /// <summary>
        /// DeadZone and DeadZoneDuration are limited by their attribute to non-negative values,
        /// with 1 passed as the last argument.
        /// </summary>
        [RangeAndChange(0f, float.MaxValue, 1f)]
        [Tooltip("Buffer distance in degrees for when the operation is automatically completed. Defaults to 5 degrees.")]
        [Advanced]
        public float? DeadZone;
        [RangeAndChange(0f, float.MaxValue, 1f)]
        [Tooltip("Duration of the automatic deadzone animation. Default is 0.25 seconds")]
        [Advanced]
        public float? DeadZoneDuration;
        [Tooltip("The hand pose for VR hands when interacting.")]
        [JsonConverter(typeof(StringEnumConverter))]
        public HandPose HandPoseType = HandPose.Pinch;
        [Tooltip("Guidance offset from target.")]
        [Advanced]
        public Vector3? HighlightOffset;
        [Tooltip("As the user completes the operation from 0 to 100%, so will any of the these actions progress.")]
        [ChildAddLabel("Progress action", "Add an action to be executed gradually while this operation progresses")]
        [HideNullOption]
        [Advanced]
        public List<ConfigurationAction> OnProgressActions = new List<ConfigurationAction>();
        [RangeAndChange(0f, float.MaxValue, 0.1f)]
        [Tooltip("The amount of time it will take to complete the operation on a non-VR platform.")]
        [DisplayTitle("Non-VR completion duration")]
        [Advanced]
        public float? NonVRCompletionDuration;
        /// <summary>
        /// Nullable like the other advanced options, so an unset value stays null in the data.
        /// </summary>
        [BoolDefaults(false,false, "True", "False")]
        [Tooltip("Should the shortest possible rotation be used when completing on a non-VR platform?")]
        [Advanced]
        public bool? IsShortestDistanceRotation;

        /// <summary>
        /// Always turns on the highlight, placement indicator, directional arrows and
        /// show-through-geometry overrides for this operation type.
        /// </summary>
        protected override HighlightOverrideSettings GetRelevantOverrides()
        {
            return new HighlightOverrideSettings {ShowHighlight = true, ShowPlacementIndicator = true, ShowDirectionalArrows = true, ShowThroughGeometry = true};
        }

        /// <summary>
        /// Returns the handler type that runs this operation.
        /// </summary>
        public override System.Type GetHandler()
        {
            return typeof(RotateOperationHandler);
        }
    }
}
