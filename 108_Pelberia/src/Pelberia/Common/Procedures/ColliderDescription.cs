/*
 * Serializable description of a collider on a named target: its shape, its center, and an optional
 * size, radius, height and capsule axis, with the enums written to JSON as names.
 */
using System;
using Pelberia.Common.JsonEditor;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json;

namespace Pelberia.Common.Procedures
{
    public class ColliderDescription
    {
        public enum ColliderType
        {
            Box, Sphere, Capsule
        }
        public enum CapsuleDirection
        {
            /// <summary>
            /// The explicit values fix X, Y and Z at 0, 1 and 2, although JSON stores the names.
            /// </summary>
            X = 0, Y = 1, Z = 2
        }
        
        [CustomReadOnly(CustomReadOnlyFormat.None)]
        public string Target;
        [JsonConverter(typeof(StringEnumConverter))] public ColliderType Type;
        public UnityEngine.Vector3 Center;
        public UnityEngine.Vector3? Size;
        public float? Radius;
        public float? Height;
        [JsonConverter(typeof(StringEnumConverter))] public CapsuleDirection? Direction;
    }
}
