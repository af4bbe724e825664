/*
 * Sizes, adds, removes and describes colliders on Unity transform hierarchies. A single box
 * collider can be fitted to a piece's combined renderer bounds, which are measured with the piece
 * temporarily detached and reset to identity so its own placement and scale do not change the
 * result. Alternatively, one box collider can be added per mesh, up to a fixed cap. Existing
 * colliders can be destroyed or turned into descriptions tagged with their hierarchy path.
 */
using System.Collections.Generic;
using Pelberia.Common.Highlighting;
using UnityEngine;

namespace Pelberia.Common.Procedures
{
    public static class ProcedureColliderUtility
    {
        #region Constants

        /// <summary>
        /// Cap on meshes AddAutoColliders may handle; above it no collider is added at all.
        /// </summary>
        private const int MaxAutoColliders = 100;

        #endregion

        #region Public API

        public static (BoxCollider newCollider, Bounds bounds) AddBoxCollider(Transform target)
        {
            // Bounds come back in the target's own local frame, so they can be assigned directly
            // to the collider's local center and size.
            var bounds = GetBounds(target);
            // Add a box collider as the piece to be placed
            var boxCollider = target.gameObject.AddComponent<BoxCollider>();
            boxCollider.center = bounds.center;
            boxCollider.size = bounds.size;
            return (boxCollider, bounds);
        }

        /// Collect the renderers that make up the encapsulating bounds
        private static void GetRenderers(Transform transform, ref List<Renderer> renderers)
        {
            // GetComponentInParent also checks this object itself, so a renderer is skipped if it
            // or any ancestor carries a highlight placement indicator.
            if (transform.TryGetComponent(out Renderer renderer))
            {
                if (renderer.gameObject.GetComponentInParent<IHighlightPlacementIndicator>() == null)
                    renderers.Add(renderer);
            }

            // A child holding a ContentBehaviour is skipped along with its whole subtree; the
            // starting transform itself is never checked for one.
            foreach (Transform child in transform)
            {
                // DO NOT collect renderers under child content behaviours!
                // These are detached models and would mess up the bounds.
                if (!child.TryGetComponent(out ContentBehaviour _))
                    GetRenderers(child, ref renderers);
            }
        }

        public static (bool anySuccess, int numberOfFoundNonUiMeshes) AddAutoColliders(Transform root)
        {
            var meshes = new List<(Mesh mesh, Transform parent)>();

            void CollectMeshesRecursively(Transform t)
            {
                // Objects that already have any collider get none added, but their children are
                // still visited.
                if (t.GetComponent<Collider>() == null)
                {
                    var renderer = t.GetComponent<Renderer>();
                    // Only MeshRenderer with a MeshFilter or SkinnedMeshRenderer yields a mesh;
                    // any other renderer gives null and is ignored.
                    var mesh = (renderer as MeshRenderer)?.GetComponent<MeshFilter>()?.sharedMesh
                            ?? (renderer as SkinnedMeshRenderer)?.sharedMesh;

                    if (mesh != null)
                        meshes.Add((mesh, t));
                }

                foreach (Transform child in t)
                    CollectMeshesRecursively(child);
            }

            CollectMeshesRecursively(root);

            // The count is checked before anything is added, so with 101 meshes the call returns
            // (false, 101) and leaves the hierarchy unchanged.
            if (meshes.Count > MaxAutoColliders)
            {
                Debug.LogError($"Too many colliders to add automatically: {meshes.Count}");
                return (false, meshes.Count);
            }

            foreach (var (mesh, parent) in meshes)
            {
                var boxCollider = parent.gameObject.AddComponent<BoxCollider>();
                // Mesh bounds are in the mesh's local space, which matches the local space of a
                // collider on the same object.
                boxCollider.center = mesh.bounds.center;
                boxCollider.size = mesh.bounds.size;
            }

            return (true, meshes.Count);
        }

        public static void RemoveAllColliders(Transform root)
        {
            // Inactive objects are included; Destroy takes effect at the end of the frame, so the
            // colliders still exist until then.
            foreach (Collider collider in root.GetComponentsInChildren<Collider>(true))
                Object.Destroy(collider);
        }

        public static List<ColliderDescription> GetColliderDescriptions(Transform root, bool correctForModelRoot)
        {
            // Paths are built by appending "/" plus each child name, starting from "" at the root:
            // root > Body > Wheel gives "", "/Body" and "/Body/Wheel". With correctForModelRoot,
            // every direct child of the root is named "ModelRoot" without a slash, giving
            // "ModelRoot/Wheel".
            void CollectColliderDescriptionsRecursively(List<ColliderDescription> descriptions, string pathSoFar, Transform t, int level)
            {
                foreach (var collider in t.GetComponents<Collider>())
                {
                    var description = new ColliderDescription();
                    var handled = false;

                    switch (collider)
                    {
                        case BoxCollider boxCollider:
                            description.Type = ColliderDescription.ColliderType.Box;
                            description.Center = boxCollider.center;
                            description.Size = boxCollider.size;
                            handled = true;
                            break;
                        case SphereCollider sphereCollider:
                            description.Type = ColliderDescription.ColliderType.Sphere;
                            description.Center = sphereCollider.center;
                            description.Radius = sphereCollider.radius;
                            handled = true;
                            break;
                        case CapsuleCollider capsuleCollider:
                            description.Type = ColliderDescription.ColliderType.Capsule;
                            description.Center = capsuleCollider.center;
                            description.Radius = capsuleCollider.radius;
                            // The capsule's integer axis is cast straight to the enum, so the
                            // enum's values must line up with Unity's direction numbering.
                            description.Direction = (ColliderDescription.CapsuleDirection)capsuleCollider.direction;
                            description.Height = capsuleCollider.height;
                            handled = true;
                            break;
                        // Unhandled types such as mesh colliders are only logged, because handled
                        // stays false and the description is dropped.
                        default:
                            Debug.LogError("Unknown collider type " + collider.GetType());
                            description.Type = ColliderDescription.ColliderType.Box;
                            break;
                    }

                    if (handled)
                    {
                        description.Target = pathSoFar;
                        descriptions.Add(description);
                    }
                }

                foreach (Transform child in t)
                {
                    var childName = "/" + child.name;

                    if (correctForModelRoot && level == 0)
                    {
                        // The new object model does not have a layer for the object yet,
                        // we identify the proper child by name ModelRoot
                        childName = "ModelRoot";
                    }

                    var childPath = pathSoFar + childName;

                    CollectColliderDescriptionsRecursively(descriptions, childPath, child, level + 1);
                }
            }

            var descriptions = new List<ColliderDescription>();

            Debug.Log("Collect collider descriptions on " + root.name);

            CollectColliderDescriptionsRecursively(descriptions, "", root, 0);

            return descriptions;
        }

        public static Bounds GetBounds(Transform target)
        {
            var parent = target.parent;
            var localPosition = target.localPosition;
            var localRotation = target.localRotation;
            var localScale = target.localScale;

            // Calculate bounds at origin with unit scale, to avoid having scaling affect
            // the bounds.
            target.parent = null;
            target.localPosition = Vector3.zero;
            target.localRotation = Quaternion.identity;
            target.localScale = Vector3.one;

            var hasBounds = false;
            // If no renderer is found, the result is this zero-size box at the origin.
            var bounds = new Bounds(Vector3.zero, Vector3.zero);

            // WORKAROUND / HACK:
            // Assume that renderer bounds should always contain all colliders.
            // Otherwise, the XR inspection not be able to close part outlines correctly.
            var renderers = new List<Renderer>();
            GetRenderers(target, ref renderers);

            foreach (var renderer in renderers)
            {
                // The first renderer replaces the starting box instead of being encapsulated into
                // it, otherwise the origin would always be pulled into the bounds.
                if (hasBounds)
                    bounds.Encapsulate(renderer.bounds);
                else
                {
                    bounds = renderer.bounds;
                    hasBounds = true;
                }
            }

            // Reset transform
            target.parent = parent;
            // The parent is restored first because assigning a parent preserves the world pose;
            // the saved local values are then reapplied to return the piece exactly to where it
            // was.
            target.localPosition = localPosition;
            target.localRotation = localRotation;
            target.localScale = localScale;
            return bounds;
        }

        #endregion
    }
}
