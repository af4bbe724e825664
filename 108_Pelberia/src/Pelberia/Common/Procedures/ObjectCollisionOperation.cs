/*
 * Editor-facing data for an operation that becomes ready when the colliders of two referenced
 * objects touch, or, with InvertCollider, when they don't. GetHandler ties it to
 * ObjectCollisionOperationHandler.
 */
using Pelberia.Common.JsonEditor;
using System;

namespace Pelberia.Common.Procedures
{
    [DisplayTitle("Object Collision", "ObjectCollision")]
    public class ObjectCollisionOperation : Operation
    {
        public override Type GetHandler() => typeof(ObjectCollisionOperationHandler);

        [DisplayTitle("Object 1")]
        [UnityEngine.Tooltip("Object 1 containing the colliders.")]
        [HideNullOption]
        public string Source = "";
        
        [DisplayTitle("Object 2")]
        [UnityEngine.Tooltip("Object 2 containing the colliders.")]
        [HideNullOption]
        public string Target = "";
        
        [DisplayTitle("Trigger if not colliding")]
        [UnityEngine.Tooltip("Triggers when source colliders are outside target colliders; that is, if they are not colliding.")]
        [BoolDefaults(false, true, "True", "False")]
        [Advanced]
        [SortOrder(-3)]
        public bool? InvertCollider;
    }
}
