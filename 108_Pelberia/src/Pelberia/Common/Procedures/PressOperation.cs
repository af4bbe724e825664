using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Pelberia.Common.Highlighting;
using Pelberia.Common.JsonEditor;
using Pelberia.Common.Multiplayer.Avatars;
using UnityEngine;

namespace Pelberia.Common.Procedures {
    /// <summary>
    /// An operation that requires the learner to press, touch or grab a specific gameObject.
    /// </summary>
    [DisplayTitle("Press", "Press")]
    public class PressOperation : Operation
    {
        /// <summary>
        /// The object to press or touch 
        /// </summary>
        [HideNullOption]
        [Tooltip("The object to press")]
        public string Target = "";

        /// <summary>
        /// Stored as the enum name in JSON, so renaming a HandPose member breaks saved procedures.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        [Tooltip("Pose of VR hands when nearing the interaction point")]
        public HandPose HandPoseType = HandPose.Open;

        /// <summary>
        /// General kind of interaction learners must perform
        /// </summary>
        public enum PressInteractionType
        {
            /// <summary>
            /// Must press the object like a button
            /// </summary>
            Press,
            /// <summary>
            /// Requires just a touch on the object
            /// </summary>
            Touch,
            /// <summary>
            /// Either press or touch works on this object
            /// </summary>
            [DisplayTitle("Press or touch")] PressOrTouch,
            /// <summary>
            /// A grab pose is used before the object can be pressed
            /// </summary>
            Grab,
            /// <summary>
            /// Pressing at a distance
            /// </summary>
            [DisplayTitle("Distance press")] DistancePress
        }
        
        /// <summary>
        /// Period of time that the object must be pressed for. Will be instant if not set.
        /// </summary>
        [Advanced]
        [Tooltip("Period of time that the object must be pressed for. Will be instant if not set.")]
        public float? Duration;
        /// <summary>
        /// Distance that the object will be pushed after being pressed. Must also set axis.
        /// </summary>
        [Advanced]
        [Tooltip("Distance that the object will be pushed after being pressed. Must also set axis.")]
        public float? Distance;
        /// <summary>
        /// Local axis that the object will be pushed along after being pressed. Used with 'Distance'.
        /// </summary>
        [Advanced]
        [Tooltip("Local axis that the object will be pushed along after being pressed. Used with 'Distance'.")]
        public Vector3? Axis;
        /// <summary>
        /// The type of press interaction
        /// </summary>
        [DisplayTitle("Press type")]
        [JsonConverter(typeof(StringEnumConverter))]
        [Tooltip("The type of press interaction")]
        public PressInteractionType? PressType;
        /// <summary>
        /// Offset position for placement indicator, used to show the user where to press.
        /// </summary>
        [Advanced]
        [Tooltip("Offset position for placement indicator, used to show the user where to press.")]
        public Vector3? HighlightOffset;
        /// <summary>
        /// Offset for progress indicator
        /// </summary>
        [Obsolete("Offset has been replaced with a more simple float in ProgressIndicatorHeightOffset. " +
                  "This was done both for simplicity and to address an issue with the progress " +
                  "indicator offset being applied in an unintuitive way.")]
        [HideInEditor]
        public Vector3? ProgressIndicatorOffset;
        /// <summary>
        /// Vertical offset for the progress indicator
        /// </summary>
        [Advanced]
        [Tooltip("Vertical offset for the progress indicator")]
        public float? ProgressIndicatorHeightOffset;

        

        /// <summary>
        /// Press steps turn on highlight, placement and progress indicators by default and show
        /// them through other geometry.
        /// </summary>
        protected override HighlightOverrideSettings GetRelevantOverrides() => new HighlightOverrideSettings()
        {
            ShowHighlight = true,
            ShowPlacementIndicator = true,
            ShowProgressIndicator = true,
            ShowThroughGeometry = true
        };

        /// <summary>
        /// Gets the handler for this type of ProcedureOperation.
        /// </summary>
        /// <returns></returns>
        public override Type GetHandler() => typeof(PressOperationHandler);
    }
}
