/*
 * Captures the shape values of a Unity box, sphere or capsule collider into one flat record tagged
 * with its kind. Each constructor fills only the fields its collider has, and the rest keep their
 * defaults: zero center, unit box size, and radius, height and direction of 1, 1 and 0.
 */
using System;
using UnityEngine;

namespace Pelberia.Common.Procedures
{
    public class ColliderValueSet
    {
        public ColliderDescription.ColliderType Type;
        /// <summary>
        /// Copied raw from CapsuleCollider.direction, Unity's axis index: 0 for X, 1 for Y, 2 for
        /// Z.
        /// </summary>
        public int CapsuleDirection;
        public Vector3 Center = Vector3.zero;
        public Vector3 BoxSize = Vector3.one;
        /// <summary>
        /// Shared by the sphere and capsule constructors; for a box it stays 1.
        /// </summary>
        public float SphereCapsuleRadius = 1;
        public float CapsuleHeight = 1f;
        
        public ColliderValueSet(BoxCollider boxCollider)
        {
            Type = ColliderDescription.ColliderType.Box;
            Center = boxCollider.center;
            BoxSize = boxCollider.size;
        }
        
        public ColliderValueSet(SphereCollider sphereCollider)
        {
            Type = ColliderDescription.ColliderType.Sphere;
            Center = sphereCollider.center;
            SphereCapsuleRadius = sphereCollider.radius;
        }
        
        public ColliderValueSet(CapsuleCollider capsuleCollider)
        {
            Type = ColliderDescription.ColliderType.Capsule;
            Center = capsuleCollider.center;
            SphereCapsuleRadius = capsuleCollider.radius;
            CapsuleHeight = capsuleCollider.height;
            CapsuleDirection = capsuleCollider.direction;
        }
        
        /// <summary>
        /// With this private, other classes can only build one from a collider.
        /// </summary>
        private ColliderValueSet(){}
        
        public override string ToString()
        {
            // Enum.GetName yields null for an undefined value, which interpolates as empty text.
            string typeName = Enum.GetName(typeof(ColliderDescription.ColliderType), Type);
            return $"ColliderValueSet: Type={typeName} Center={Center} Size={BoxSize} Radius={SphereCapsuleRadius} Height={CapsuleHeight} Direction={CapsuleDirection}";
        }
    }
}
