/*
 * Builds and configures the Unity objects for one piece of procedure content, either as a hidden
 * prefab template or as a live instance. InitializePrefab stores the cache, configuration and file
 * path, then deactivates the template. InitializeInstance then prepares each copy by content type:
 * it enables video, wires up image controllers, or restructures model hierarchies. For models it
 * stops any animation and adds target references, colliders and grab points, in that order. Both
 * paths end with ReflectInstanceConfig applying the instance's transform, alias and enabled state.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.MixedReality.Toolkit;
using UnityEngine;
using BelvoTo.ContentSystem;
using BelvoTo.ContentSystem.Viewers;
using BelvoTo.Synergy.Common.MRTKIntegration;
using Pelberia.Common.Procedures;
using Pelberia.Common.Procedures.HandEmulation;
using Synergy.StateManager;

namespace Pelberia.Common.Procedures
{
    public class ContentBehaviour : MonoBehaviour
    {
        /// <summary>
        /// Starts true and is cleared only by InitializeInstance, so any object never initialized
        /// as an instance counts as a prefab.
        /// </summary>
        private bool _isPrefab = true;
        private ContentCache _contentCache;
        private ContentConfiguration _contentConfiguration;
        private string _filePath;
        private Dictionary<GameObject, string> _targetReferences = new Dictionary<GameObject, string>();
        private List<string> _targetReferencePaths = new List<string>();
        private ProcedureViewer _procedureViewer;

        private ImageController _imageController;
        /// <summary>
        /// Source template for this instance, read later when image controllers are set up from the
        /// prefab's own ImageController.
        /// </summary>
        private ContentBehaviour _prefab;

        public string FilePath => _filePath;

        public bool IsPrefab => _isPrefab;

        /// <summary>
        /// True only when the object has left the prefab state but holds no content cache
        /// reference.
        /// </summary>
        public bool IsCloned => !IsPrefab && _contentCache == null;

        public ContentConfiguration Configuration => _contentConfiguration;

        internal void InitializePrefab(ContentCache contentCache, ContentSetup setup,
            ContentConfiguration contentConfiguration)
        {
            _contentCache = contentCache;
            _contentConfiguration = contentConfiguration;
            _filePath = setup.LocalFilePath;

            // Prefab disabled at startup.
            gameObject.SetActive(false);
            // By default, Unity does not update the mesh points of SkinnedMeshRenderers when the world isn't actually rendering it.
            // Because some applications build, bake and move stuff in the same world, the renderer might not have correctly computed
            // its points.
            // While this might cause no harm, it's much easier to find these issues beforehand.
            foreach (var renderer in setup.Model.GetComponentsInChildren<SkinnedMeshRenderer>())
            {
                // A missing UpdateWhenOffscreen setting counts as true, so skinned meshes keep
                // updating unless the configuration turns it off.
                renderer.updateWhenOffscreen = contentConfiguration.UpdateWhenOffscreen ?? true;
            }
            SetupPrefabRoot(transform, _contentConfiguration);
        }
        
        public static void SetupPrefabRoot(Transform mainTransform, ContentConfiguration contentConfiguration)
        {
        }

        public static void SetupModelRoot(Transform mainTransform, ContentConfiguration contentConfiguration)
        {
            // Content with no children is left untouched.
            if (mainTransform.childCount > 0)
            {
                //adding parent to prefabs for equipRecommended behaviour so the prefab can be rotated without rotating the interactable holder
                if (contentConfiguration.EquipmentCategories != null && contentConfiguration.EquipmentCategories.Count > 0)
                {
                    var tempChild = mainTransform.GetChild(0);

                    var parent = new GameObject().transform;
                    // The empty wrapper keeps identity local values because worldPositionStays is
                    // false, and it is appended after the existing children.
                    parent.SetParent(mainTransform, false);
                    
                    // Passing true keeps the model's world pose while it moves under the wrapper.
                    // If the model was the only child, the wrapper becomes child 0 and is renamed
                    // below.
                    tempChild.SetParent(parent, true);
                }
                
                var model = mainTransform.GetChild(0);
                model.name = "ModelRoot";
                // Only position is reset. Rotation and scale of the model root are kept.
                model.localPosition = Vector3.zero;
            }
        }

        internal void InitializeInstance(ContentCache contentCache, ContentConfiguration contentConfiguration,
            ContentInstance contentInstance, ProcedureViewer procedureViewer, ContentBehaviour prefab)
        {
            _prefab = prefab;

            // Once initialized, isPrefab is always false.
            _isPrefab = false;

            _contentCache = contentCache;
            _contentConfiguration = contentConfiguration;
            _procedureViewer = procedureViewer;

            // Content types without a case here get no extra setup but still receive the instance
            // transform below.
            switch (contentConfiguration.ContentType)
            {
                case ContentType.Video:
                    var videoController = GetComponentInChildren<AbstractVideoController>();
                    videoController.enabled = true;
                    break;
                case ContentType.Model:
                    // Runs on the instance rather than the prefab, so the ModelRoot renaming and
                    // wrapping happen per copy.
                    SetupModelRoot(transform, _contentConfiguration); //need to always run so content with animations can play them
                    var childObj = transform.Find("ModelRoot");
                    if (childObj != null)
                    {
                        var anim = childObj.GetComponent<Animation>();
                        // With equipment categories, ModelRoot is the wrapper added by
                        // SetupModelRoot, so the Animation sits on its first child instead.
                        if (anim == null && _contentConfiguration.EquipmentCategories != null && _contentConfiguration.EquipmentCategories.Count > 0 && childObj.childCount > 0)
                            anim = childObj.GetChild(0).GetComponent<Animation>();
                        if (anim != null)
                        {
                            // Stopping and disabling autoplay leaves playback to whatever reads
                            // the AnimationReference added next.
                            anim.Stop();
                            anim.playAutomatically = false;
                            gameObject.AddComponent<AnimationReference>().Animation = anim;
                        }
                    }
                    // Order matters: AddColliders reads the target layer, which
                    // AddTargetReferences may already have set to ProcedureIgnoreCollisions, to
                    // decide whether a collider is a trigger.
                    AddTargetReferences();
                    AddColliders();
                    AddGrabPoints();
                    break;
                case ContentType.Image:
                    _imageController = GetComponent<ImageController>();
                    _imageController.Setup(contentInstance, prefab.GetComponent<ImageController>());
                    break;
            }

            // Must follow the assignment of _prefab, because ReflectInstanceConfig reads the
            // prefab's ImageController for image content.
            ReflectInstanceConfig(contentInstance);
        }

        public void ReflectInstanceConfig(ContentInstance realInstance)
        {
            // Apply position & rotation contained in ContentInstance config
            transform.localPosition = realInstance.Position;
            // Rotation is stored as Euler angles in degrees.
            transform.localRotation = Quaternion.Euler(realInstance.Rotation);
            if (realInstance.Scale != null)
            {
                // A missing scale resets to one, so a copy never keeps a stale scale.
                transform.localScale = (Vector3) realInstance.Scale;
            }
            else
            {
                transform.localScale = Vector3.one;
            }

            //Set the gameObject (instance) to the alias in procedure.json 
            if (!string.IsNullOrEmpty(realInstance.Alias))
                name = realInstance.Alias;

            // Set the enabled state using the flag or defaulting to true if missing, false if just false.
            gameObject.SetActive(realInstance.Enabled == null || (bool) realInstance.Enabled);

            // _imageController is set only for Image content, so other types skip this call.
            _imageController?.Setup(realInstance, _prefab.GetComponent<ImageController>());
        }

        public void AddTargetReferences()
        {
            List<TargetReference> targetReferences = _contentConfiguration.TargetReferences;

            if (targetReferences == null || targetReferences.Count == 0) return;

            foreach (var targetReference in targetReferences)
            {
                // A leading slash makes the lookup pass false to SetupAndGetTargetObject. That
                // strips the empty first segment and lets the search pass through ModelRoot. Paths
                // without a slash are matched literally from the root.
                bool preStrip = !string.IsNullOrEmpty(targetReference.Target) && targetReference.Target[0] == '/';
                GameObject target = string.IsNullOrEmpty(targetReference.Target)
                    ? gameObject
                    : SetupAndGetTargetObject(transform, targetReference.Target, !preStrip);

                target.AddComponent<TargetReferenceComponent>();
                // Each unset transform value falls back to identity, overwriting whatever the
                // target object already had.
                target.transform.localPosition = targetReference.Position ?? Vector3.zero;
                target.transform.localRotation = Quaternion.Euler(targetReference.Rotation ?? Vector3.zero);
                target.transform.localScale = targetReference.Scale ?? Vector3.one;

                if (targetReference.Layer != null)
                {
                    if (targetReference.Layer == LayerType.Teleport)
                    {
                        // The teleport layer is set on the target alone, while IgnoreCollisions
                        // below is applied to its whole subtree.
                        target.layer = LayerMask.NameToLayer("TeleportSurface");
                    }

                    if (targetReference.Layer == LayerType.IgnoreCollisions)
                    {
                        target.SetLayerRecursively(LayerMask.NameToLayer("ProcedureIgnoreCollisions"));
                    }
                }
            }
        }

        /// <summary>
        /// Walks targetPath one segment at a time beneath parent and creates any missing segment as
        /// an empty GameObject, so the call always returns an object. For example, with "/Arm/Hand"
        /// and preStrip false, the split gives ["", "Arm", "Hand"]. The empty segment is removed, a
        /// child named Arm is sought, and the call recurses with "Hand".
        /// </summary>
        public static GameObject SetupAndGetTargetObject(Transform parent, string targetPath, bool preStrip)
        {
            if (string.IsNullOrEmpty(targetPath)) return parent.gameObject;

            var pathSplit = targetPath.Split('/').ToList();
            if (!preStrip && string.IsNullOrEmpty(pathSplit[0]))
            {
                pathSplit.RemoveAt(0);
            }

            var currentPath = pathSplit[0];
            pathSplit.RemoveAt(0);
            var newPath = string.Join("/", pathSplit);

            // Children are checked in order, and the first one that either matches the segment or
            // is named ModelRoot decides the path. That means a ModelRoot listed before a match
            // redirects the whole search.
            foreach (Transform child in parent)
            {
                if (child.name == currentPath)
                {
                    if (pathSplit.Count == 0)
                        return child.gameObject;

                    return SetupAndGetTargetObject(child, newPath, preStrip);
                }

                if (!preStrip && child.name == "ModelRoot")
                {
                    // The full original path is passed on, so ModelRoot is searched as if it were
                    // the root.
                    return SetupAndGetTargetObject(child, targetPath, preStrip);
                }
            }

            var newObj = new GameObject(currentPath);
            newObj.transform.SetParent(parent, false);
            // New path objects inherit the ignore-collisions layer, so colliders added to them
            // later become triggers.
            if (parent.gameObject.layer == LayerMask.NameToLayer("ProcedureIgnoreCollisions"))
            {
                newObj.layer = parent.gameObject.layer;
            }

            if (pathSplit.Count == 0)
            {
                return newObj;
            }

            return SetupAndGetTargetObject(newObj.transform, newPath, preStrip);
        }
        /// <summary>
        /// Previously created path GameObjects are not removed, so rebuilding finds and reuses them
        /// rather than adding duplicates.
        /// </summary>
        public void RefreshCollidersAndTargetReferences()
        {
            foreach (var preExistingReference in GetComponentsInChildren<TargetReferenceComponent>())
            {
                // Unity's Destroy takes effect at the end of the frame, so the old components
                // still exist while the new ones are added below.
                Destroy(preExistingReference);
            }
            foreach (var preExistingCollider in GetComponentsInChildren<Collider>())
            {
                Destroy(preExistingCollider);
            }
            AddTargetReferences();
            AddColliders();
        }

        public void AddColliders()
        {
            List<ColliderDescription> colliderDescriptions = _contentConfiguration.ColliderDescriptions;

            if (colliderDescriptions == null || colliderDescriptions.Count == 0) return;

            foreach (var colliderDescription in colliderDescriptions)
            {
                bool preStrip = !string.IsNullOrEmpty(colliderDescription.Target) && colliderDescription.Target[0] == '/';
                GameObject target = string.IsNullOrEmpty(colliderDescription.Target)
                    ? gameObject
                    : SetupAndGetTargetObject(transform, colliderDescription.Target, !preStrip);

                Collider collider;

                // Defaults mirror Unity's own collider defaults. Capsules get height 2, radius 0.5
                // and the Y axis, and any type other than Capsule or Sphere becomes a box of size
                // one.
                if (colliderDescription.Type == ColliderDescription.ColliderType.Capsule)
                {
                    var capCollider = target.AddComponent<CapsuleCollider>();

                    capCollider.center = colliderDescription.Center;
                    capCollider.height = colliderDescription.Height ?? 2;
                    capCollider.radius = colliderDescription.Radius ?? .5f;
                    capCollider.direction = (int) (colliderDescription.Direction ??
                                                   ColliderDescription.CapsuleDirection.Y);

                    collider = capCollider;
                }
                else if (colliderDescription.Type == ColliderDescription.ColliderType.Sphere)
                {
                    var sphereCollider = target.AddComponent<SphereCollider>();

                    sphereCollider.center = colliderDescription.Center;
                    sphereCollider.radius = colliderDescription.Radius ?? .5f;

                    collider = sphereCollider;
                }
                else
                {
                    var boxCollider = target.AddComponent<BoxCollider>();

                    boxCollider.center = colliderDescription.Center;
                    boxCollider.size = colliderDescription.Size ?? Vector3.one;

                    collider = boxCollider;
                }
                
                // Targets on the ignore-collisions layer get trigger colliders, which keep overlap
                // events but no physical collision response.
                if (target.layer == LayerMask.NameToLayer("ProcedureIgnoreCollisions"))
                {
                    collider.isTrigger = true;
                }
            }
        }

        public void AddGrabPoints()
        {
            // Content with neither grab points nor a NonVrRotation gets no constraint at all.
            if (_contentConfiguration.RightGrabPoints.IsNullOrEmpty() && _contentConfiguration.LeftGrabPoints.IsNullOrEmpty() && !_contentConfiguration.NonVrRotation.HasValue)
            {
                return;
            }

            // EnsureComponent reuses an existing constraint, so repeated calls do not stack
            // components.
            var constraint = transform.EnsureComponent<OffsetTransformConstraint>();
            
            var parentRoot = _procedureViewer.GetViewerRootTransform();

            // The NonVrRotation is offset by the viewer root's current world angles. For example,
            // a root at (0, 90, 0) with a NonVrRotation of (0, 45, 0) yields (0, 135, 0).
            constraint.SetGrabPointData(_contentConfiguration.RightGrabPoints,
                _contentConfiguration.LeftGrabPoints, 
                _contentConfiguration.NonVrRotation != null ? (Vector3?)(parentRoot.eulerAngles + (Vector3)_contentConfiguration.NonVrRotation) : null, 
                ProcedureVersioningUtils.SupportsBehaviour(ProcedureVersioningUtils.ProcedureBehaviourType.ScaleGrabPointPositionsWithObject, _procedureViewer.GetProcedurePlayer()), true);
            
            // The constraint is configured but left disabled until something enables it.
            constraint.DisableConstraint();
        }

        public HandEmulator SetupHandEmulator(Transform handEmulatorTransform)
        {
            // Only instances have a viewer, so prefabs and uninitialized objects get null here.
            if (_procedureViewer == null)
                return null;
            
            var emulator = Instantiate(_procedureViewer.GetProcedurePlayer().HandEmulatorPrefab, handEmulatorTransform);

            // Grab points come from the constraint on the passed transform, not from this object,
            // and the emulator gets no grab setup if that transform has none.
            var constraint = handEmulatorTransform.GetComponent<OffsetTransformConstraint>();
            if (constraint != null)
            {
                var (rightPoints, leftPoints) = constraint.GetGrabPoints();
                emulator.SetActiveObject(handEmulatorTransform);
                emulator.SetupGrabPoints(rightPoints, leftPoints, ProcedureVersioningUtils.SupportsBehaviour(ProcedureVersioningUtils.ProcedureBehaviourType.ScaleGrabPointPositionsWithObject, _procedureViewer.GetProcedurePlayer()));
            }

            return emulator;
        }
        
        private Procedure GetProcedure()
        {
            // Reads the viewer from the state manager singleton instead of the stored
            // _procedureViewer, so it reflects whichever viewer is current.
            return SynergyStateManager.GetSingleton<ProcedureManagerState>(false).CurrentProcedureViewer.GetProcedure();
        }
        
        public void ProcedureSavingToWorkspace()
        {
            AbstractVideoController videoController = null;
            //check for video controller
            if (transform.childCount > 0)
            {
                // Only the first child is checked, unlike InitializeInstance, which searches all
                // descendants for the video controller.
                videoController = transform.GetChild(0).GetComponent<AbstractVideoController>();
            }

            if (videoController != null)
            {
                videoController.Unload();
            }
        }
    }
}
