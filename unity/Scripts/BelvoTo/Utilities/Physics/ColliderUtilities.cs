/*
 * Gives a collider's centre in its own transform's space, read directly for box, sphere and
 * capsule colliders.
 */
using UnityEngine;

namespace BelvoTo.Utilities.Physics
{
    public static class ColliderUtilities
    {
        /// <summary>The centre of the collider's shape in its transform's space.</summary>
        public static Vector3 GetColliderCenter(Collider collider)
        {
            switch (collider)
            {
                case BoxCollider box:
                    return box.center;
                case SphereCollider sphere:
                    return sphere.center;
                case CapsuleCollider capsule:
                    return capsule.center;
                default:
                    // Other colliders go through the world bounds box, so this is that box's
                    // centre mapped back, not the shape's own centre.
                    return collider.transform.InverseTransformPoint(collider.bounds.center);
            }
        }
    }
}
