/*
 * Describes one configured grab-and-place step: which object to move, where it goes, how it is
 * placed, the drop zone, and the grab points. The attributes feed editor titles, defaults and
 * tooltips. Nullable fields let a setting stay unset rather than take a value. GetHandler pairs
 * this configuration with GrabAndPlaceOperationHandler, and Clone gives a shallow copy.
 */
using Pelberia.Common.Highlighting;
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Pelberia.Common.Procedures
{
    [Pelberia.Common.JsonEditor.DisplayTitle("Grab and Place", "GrabAndPlace")]
    public class GrabAndPlaceOperation : Operation
    {
        [JsonEditor.DisplayTitle("Object")]
        [UnityEngine.Tooltip("The object to be moved")]
        [JsonEditor.HideNullOption]
        public string Target = "";
        [JsonEditor.DisplayTitle("New parent")]
        [UnityEngine.Tooltip("Attach the object to another")]
        public string Destination;
        /// <summary>
        /// Null means the setting was left unset, which differs from an explicit false; the other
        /// bool? fields here work the same way.
        /// </summary>
        [JsonEditor.BoolDefaults(true, false, "True", "False")]
        [UnityEngine.Tooltip("Place back in the original position")]
        public bool? PlaceAtOriginalPosition = null;
        [JsonEditor.Advanced]
        [JsonEditor.BoolDefaults(true, false, "True", "False")]
        [UnityEngine.Tooltip("Complete operation when object is released anywhere; location is irrelevant")]
        public bool? ReleaseAnywhere = null;
        [JsonEditor.Advanced]
        [JsonEditor.BoolDefaults(true, false, "True", "False")]
        [UnityEngine.Tooltip("Instantly place the object at its destination on release. Useful for e.g. equipment where you want to hide it instantly on release combined with release anywhere")]
        public bool? SkipSmoothPlacement = null;

        [UnityEngine.Tooltip("Final position of the object relative to the destination. Will be in the center of the origin if not defined.")]
        public Vector3? Position = null;
        [UnityEngine.Tooltip("Final rotation of the object, relative to the destination")]
        public Vector3? Rotation = null;
        [JsonEditor.Advanced]
        [UnityEngine.Tooltip("Drop zone dimensions; defines the maximum allowed distance from destination for successful completion.")]
        public Vector3? SocketSize = null;
        [JsonEditor.Advanced]
        [UnityEngine.Tooltip("Local position offset for the drop zone relative to the target.")]
        public Vector3? SocketOffsetPosition = null;
        [JsonEditor.Advanced]
        [UnityEngine.Tooltip("Local rotation offset for the drop zone relative to the target.")]
        public Vector3? SocketOffsetRotation = null;
        [JsonEditor.Advanced]
        [UnityEngine.Tooltip("Guidance highlight offset from socket. This includes placement indicators, line renderers etc.")]
        public Vector3? HighlightOffset = null;
        [UnityEngine.Tooltip("Right hand grab points for VR")]
        [JsonEditor.ChildAddLabel("Grab point", "Add a grab point to the Right grab points list")]
        public List<GrabPointData> RightGrabPoints = null;
        [UnityEngine.Tooltip("Left hand grab points for VR")]
        [JsonEditor.ChildAddLabel("Grab point", "Add a grab point to the Left grab points list")]
        public List<GrabPointData> LeftGrabPoints = null;
        [JsonEditor.Advanced]
        [JsonEditor.DisplayTitle("Non-VR rotation")]
        [UnityEngine.Tooltip("Set a rotation for the object while held by non-VR platforms")]
        public Vector3? NonVrRotation = null;

        /// <summary>
        /// Turns on all five highlight elements for this operation: highlight, placement indicator,
        /// line, socket, and drawing through geometry.
        /// </summary>
        protected override HighlightOverrideSettings GetRelevantOverrides()
        {
            return new HighlightOverrideSettings() { ShowHighlight = true, ShowPlacementIndicator = true, ShowHighlightLine = true, ShowHighlightSocket = true, ShowThroughGeometry = true };
        }

        /// <summary>
        /// Returns the handler type paired with this operation.
        /// </summary>
        public override Type GetHandler()
        {
            return typeof(GrabAndPlaceOperationHandler);
        }

        /// <summary>
        /// MemberwiseClone is shallow: the clone shares the RightGrabPoints and LeftGrabPoints list
        /// objects, so edits to their contents show in both. Nullable Vector3 values are copied.
        /// </summary>
        public GrabAndPlaceOperation Clone()
        {
            return (GrabAndPlaceOperation)this.MemberwiseClone();
        }
    }
}
