using System.Collections.Generic;
using System.Linq;
using Pelberia.Common.Procedures;
using UnityEngine;

namespace Pelberia.Common
{
    /// <summary>
    /// Dresses the copy of a model that the content configuration window shows the way a played
    /// instance is dressed (ContentBehaviour): the model root, its named parts (target references)
    /// and colliders, plus placeholder references for each part of the model that has none, so
    /// every part can be picked in the hierarchy. Also the box, sphere and capsule sizes that a
    /// collider keeps when its shape changes.
    /// </summary>
    public static class ProcedureContentObjectUtility
    {
        private const string ModelRootName = ProcedureReferenceManager.ModelPivotName;

        /// <summary>The model under the copy becomes "ModelRoot" as in a played instance; skinned meshes follow the configuration's off-screen setting.</summary>
        public static void SetupContentConfigurationObject(GameObject contentObject, ContentConfiguration configuration)
        {
            if (contentObject == null || configuration == null)
                return;
            if (contentObject.transform.Find(ModelRootName) == null)
                ContentBehaviour.SetupModelRoot(contentObject.transform, configuration);
            foreach (var renderer in contentObject.GetComponentsInChildren<SkinnedMeshRenderer>())
                renderer.updateWhenOffscreen = configuration.UpdateWhenOffscreen ?? true;
        }

        /// <summary>
        /// A target as the hierarchy names it: without the model root ("ModelRoot/A/B" or "/A/B"
        /// is "A/B").
        /// </summary>
        public static string NormalizeTargetValue(this string target)
        {
            if (string.IsNullOrEmpty(target))
                return target;
            var trimmed = target.TrimStart('/');
            if (trimmed == ModelRootName)
                return "";
            if (trimmed.StartsWith(ModelRootName + "/"))
                trimmed = trimmed.Substring(ModelRootName.Length + 1);
            return trimmed;
        }

        /// <summary>
        /// Every part of the model goes into modelTransforms (by its normalized path), and each
        /// part no target reference names gets a placeholder reference.
        /// </summary>
        public static void AddTempTargetReferences(GameObject contentObject, ContentConfiguration configuration, HashSet<string> modelTransforms)
        {
            if (contentObject == null || configuration == null)
                return;
            modelTransforms.Clear();
            configuration.TempTargetReferences.Clear();
            var root = contentObject.transform.Find(ModelRootName) ?? contentObject.transform;
            foreach (var path in PartPaths(root, ""))
            {
                modelTransforms.Add(path);
                AddPlaceholder(configuration, path);
            }
        }

        /// <summary>Parts that target references created (not in the model) get placeholders too, once the references are placed.</summary>
        public static void AddInbetweenTempTargetReferences(GameObject contentObject, ContentConfiguration configuration, HashSet<string> modelTransforms)
        {
            if (contentObject == null || configuration == null)
                return;
            var root = contentObject.transform.Find(ModelRootName) ?? contentObject.transform;
            foreach (var path in PartPaths(root, ""))
            {
                if (modelTransforms.Add(path))
                    AddPlaceholder(configuration, path);
            }
        }

        private static void AddPlaceholder(ContentConfiguration configuration, string path)
        {
            bool named = configuration.TargetReferences?.Any(r => NormalizeTargetValue(r.Target) == path) ?? false;
            if (!named && configuration.TempTargetReferences.All(r => r.Target != "/" + path))
                configuration.TempTargetReferences.Add(new TargetReference { Target = "/" + path, IsTempPlaceHolder = true });
        }

        private static IEnumerable<string> PartPaths(Transform parent, string prefix)
        {
            foreach (Transform child in parent)
            {
                if (ProcedureEditViewSync.IsGizmoObject(child))
                    continue;
                var path = prefix + child.name;
                yield return path;
                foreach (var sub in PartPaths(child, path + "/"))
                    yield return sub;
            }
        }

        /// <summary>Places each target reference's part (made where the model lacks it) with its pose, as a played instance does.</summary>
        public static void AddTargetReferences(GameObject contentObject, ContentConfiguration configuration)
        {
            if (contentObject == null || configuration?.TargetReferences == null)
                return;
            foreach (var targetReference in configuration.TargetReferences)
            {
                var target = GetTarget(contentObject, targetReference.Target);
                if (target.GetComponent<TargetReferenceComponent>() == null)
                    target.AddComponent<TargetReferenceComponent>();
                target.transform.localPosition = targetReference.Position ?? Vector3.zero;
                target.transform.localRotation = Quaternion.Euler(targetReference.Rotation ?? Vector3.zero);
                target.transform.localScale = targetReference.Scale ?? Vector3.one;
            }
        }

        /// <summary>Adds the configuration's colliders to their parts, with the played instance's defaults.</summary>
        public static void AddColliders(GameObject contentObject, ContentConfiguration configuration)
        {
            if (contentObject == null || configuration?.ColliderDescriptions == null)
                return;
            foreach (var description in configuration.ColliderDescriptions)
            {
                var target = GetTarget(contentObject, description.Target);
                switch (description.Type)
                {
                    case ColliderDescription.ColliderType.Capsule:
                        var capsule = target.AddComponent<CapsuleCollider>();
                        capsule.center = description.Center;
                        capsule.height = description.Height ?? 2;
                        capsule.radius = description.Radius ?? .5f;
                        capsule.direction = (int)(description.Direction ?? ColliderDescription.CapsuleDirection.Y);
                        break;
                    case ColliderDescription.ColliderType.Sphere:
                        var sphere = target.AddComponent<SphereCollider>();
                        sphere.center = description.Center;
                        sphere.radius = description.Radius ?? .5f;
                        break;
                    default:
                        var box = target.AddComponent<BoxCollider>();
                        box.center = description.Center;
                        box.size = description.Size ?? Vector3.one;
                        break;
                }
            }
        }

        private static GameObject GetTarget(GameObject contentObject, string target)
        {
            if (string.IsNullOrEmpty(target))
                return contentObject;
            bool preStrip = target[0] == '/';
            return ContentBehaviour.SetupAndGetTargetObject(contentObject.transform, target, !preStrip);
        }

        /// <summary>
        /// The box a new collider on target starts with: the bounds of the renderers under it, in
        /// its own space. A target without renderers is measured by those under boundsSource (an
        /// ancestor that has some); with none at all it is a unit box.
        /// </summary>
        public static Bounds GetDefaultBoxBounds(GameObject target, GameObject boundsSource)
        {
            var renderers = target.GetComponentsInChildren<Renderer>();
            if (renderers.Length == 0 && boundsSource != null)
                renderers = boundsSource.GetComponentsInChildren<Renderer>();
            if (renderers.Length == 0)
                return new Bounds(Vector3.zero, Vector3.one);

            var toLocal = target.transform.worldToLocalMatrix;
            bool first = true;
            var bounds = new Bounds();
            foreach (var renderer in renderers)
            {
                var world = renderer.bounds;
                for (int corner = 0; corner < 8; corner++)
                {
                    var point = world.center + Vector3.Scale(world.extents,
                        new Vector3((corner & 1) == 0 ? -1 : 1, (corner & 2) == 0 ? -1 : 1, (corner & 4) == 0 ? -1 : 1));
                    var local = toLocal.MultiplyPoint3x4(point);
                    if (first)
                    {
                        bounds = new Bounds(local, Vector3.zero);
                        first = false;
                    }
                    else
                    {
                        bounds.Encapsulate(local);
                    }
                }
            }
            return bounds;
        }

        /// <summary>The box enclosing a capsule: its height along its axis (at least its width), its diameter across.</summary>
        public static void GetBoxPropertiesFromCapsule(ColliderDescription.CapsuleDirection direction, float radius, float height, out Vector3 boxSize)
        {
            float across = radius * 2f;
            float along = Mathf.Max(height, across);
            switch (direction)
            {
                case ColliderDescription.CapsuleDirection.X:
                    boxSize = new Vector3(along, across, across);
                    break;
                case ColliderDescription.CapsuleDirection.Z:
                    boxSize = new Vector3(across, across, along);
                    break;
                default:
                    boxSize = new Vector3(across, along, across);
                    break;
            }
        }

        /// <summary>The capsule filling a box: along the box's longest side, as wide as the wider of the other two.</summary>
        public static void GetCapsulePropertiesFromBoxSize(Vector3 size, out ColliderDescription.CapsuleDirection direction, out float radius,
            out float height)
        {
            if (size.x >= size.y && size.x >= size.z)
            {
                direction = ColliderDescription.CapsuleDirection.X;
                height = size.x;
                radius = Mathf.Max(size.y, size.z) * 0.5f;
            }
            else if (size.z >= size.y)
            {
                direction = ColliderDescription.CapsuleDirection.Z;
                height = size.z;
                radius = Mathf.Max(size.x, size.y) * 0.5f;
            }
            else
            {
                direction = ColliderDescription.CapsuleDirection.Y;
                height = size.y;
                radius = Mathf.Max(size.x, size.z) * 0.5f;
            }
        }

        /// <summary>The sphere covering a box's longest side (a unit box gives 0.5).</summary>
        public static float GetSphereRadiusFromBoxSize(Vector3 size)
        {
            return Mathf.Max(size.x, Mathf.Max(size.y, size.z)) * 0.5f;
        }
    }
}
