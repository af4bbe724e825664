/*
 * Stores one hand grab point: a position relative to its parent snap point, a rotation, and a hand
 * pose that JSON writes by name and that defaults to Holding.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using UnityEngine;
using Pelberia.Common.Multiplayer.Avatars;
using Pelberia.Common.JsonEditor;


namespace Pelberia.Common.Procedures
{
    public class GrabPointData
    {
        // This is relative in the parent SnapPointData
        public Vector3 Position;
        public Vector3 Rotation;
        [JsonConverter(typeof(StringEnumConverter))]
        public HandPose HandPoseType = HandPose.Holding;
        [HideInEditor]
        [Obsolete("MirrorToOtherHand is just copied around. Not really used for anything anymore")]
        public bool MirrorToOtherHand = true;
    }
}
