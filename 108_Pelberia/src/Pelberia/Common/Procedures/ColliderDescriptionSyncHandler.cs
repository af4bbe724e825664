/*
 * Keeps a ColliderDescription being edited in the JSON editor in step with a temporary collider
 * shown on the content model in the photo booth. OnSelect adds the matching hierarchy collider as
 * a secondary selection, then OnRefreshSelect builds a fresh child GameObject holding a Box,
 * Sphere or Capsule collider plus a center marker. It hands both to the sync as a TrackerInfo for
 * the transform manipulation context. TrackerInfo carries two callbacks: UpdateTracker turns gizmo
 * edits into undoable set actions on the description's field trackers, and UpdateComponent copies
 * field edits onto the temporary collider and any matching hierarchy collider. A change of Type,
 * or of Direction on a capsule, is instead turned by UpgradeSetAction into a set of the whole
 * description, so the dependent fields are rebuilt together.
 */
using RTG;
using Pelberia.Common.JsonEditor;
using Pelberia.Common.Undo;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Pelberia.Common.Procedures
{
    public class ColliderDescriptionSyncHandler : TypeSyncHandler<ColliderDescription>
    {
        // Transform nested under a hierarchy object content for a created Collider
        public const string ColliderObjectName = "NEVERNAME_Colliders_temp";

        /// <summary>
        /// This encapsulates the center of where we are displaying the collider's Center property
        /// The colliderObject is sized and centered based on the ContentObject that its target refers to.
        /// The centerObject is allows us to offset this, and show the relative offset for 'Center'.
        /// It's parent will be an object at the same orientation as the colliderObject
        /// </summary>
        public const string ColliderCenterTransformName = "NEVERNAME_ColliderCenter_temp";

        public ColliderDescriptionSyncHandler(ProcedureEditViewSync sync) : base(sync)
        {
        }

        /// <summary>
        /// Only two single-field edits are upgraded: Type on any collider, and Direction when the
        /// current description is a Capsule. Each becomes a SetActionRecord that replaces the whole
        /// ColliderDescription at handledNames. Any other edit, including a multi-field one,
        /// returns null.
        /// </summary>
        public override ActionRecord UpgradeSetAction(ActionRecord oldRecord, List<string> handledNames, object handledObject, object newValue, List<string> childNames)
        {
            ColliderDescription handledValue = handledObject as ColliderDescription;
            if (childNames.Count == 1 && childNames[0] == "Type")
            {
                // newValue is cast straight to ColliderType, so it must arrive as that enum boxed.
                ColliderDescription newDescription = BuildNewColliderDescription(handledValue, (ColliderDescription.ColliderType)newValue);
                return new Pelberia.Common.JsonEditor.SetActionRecord(Sync.Editor.UndoStack, handledNames, newDescription, typeof(ColliderDescription),
                    Sync.Editor.GetContentConfigurationWindow());
            }
            else if(childNames.Count == 1 && childNames[0] == "Direction" && handledValue.Type == ColliderDescription.ColliderType.Capsule)
            {
                // Direction is unboxed as int and then converted to CapsuleDirection. This matches
                // the int that UpdateCapsuleCollider and Unity's CapsuleCollider.direction use.
                ColliderDescription newDescription = CloneCapsuleDescription(handledValue, (ColliderDescription.CapsuleDirection)(int)newValue);
                return new Pelberia.Common.JsonEditor.SetActionRecord(Sync.Editor.UndoStack, handledNames, newDescription, typeof(ColliderDescription),
                    Sync.Editor.GetContentConfigurationWindow());
            }
            return null;
        }

        /// <summary>
        /// Runs on every refresh as well as from OnSelect, and rebuilds the temporary collider
        /// object each time. Both callbacks are registered on the TrackerInfo before the scene
        /// objects exist, so the gizmo context receives a complete info object.
        /// </summary>
        protected override async void OnRefreshSelect(TypeInstanceTracker tracker, ColliderDescription colliderDescription, List<TypeInstanceTracker> selectedChildren)
        {
            base.OnRefreshSelect(tracker, colliderDescription, selectedChildren);

            /**
            * This function creates gizmos for setting the Transform, based on the model of the selected content object
            * It also sets up the colliderObject with our collider and sets up the relevant gizmos.
            */
            TrackerInfo info = new TrackerInfo(tracker);
            info.SetUpdateColliderTrackerFunc(UpdateTracker);
            info.SetUpdateColliderComponentFunc(UpdateComponent);
            // When a hierarchy-window collider matches this description, it becomes the
            // SpecificCollider. The Update*Collider methods then edit it alongside the temporary
            // collider, so both show the same shape.
            TypeInstanceTracker hierarchyColliderTracker = HierarchyColliderTarget.FindColliderInHierarchyWindow(tracker.Window.Manager, colliderDescription);
            if(hierarchyColliderTracker != null)
            {
                Collider collider = (hierarchyColliderTracker.Value as HierarchyColliderTarget).Collider;
                info.SetSpecificCollider(collider);
            }

            GameObject contentObject = Sync.Editor.ContentPhotoBooth.GetModelObject();
            // With no model loaded there is nothing to parent the collider to, so the method
            // returns without setting a manipulation context.
            if(contentObject == null)
            {
                return;
            }

            SetupColliderObject(tracker, colliderDescription, contentObject, info, out GameObject colliderObject, out GameObject colliderCenterObject);
            // Center is the field driven by moving the gizmo. Size or Radius were already
            // registered as the scale field inside SetupColliderObject.
            info.SetPosition("Center", null);
            info.SetColliderDescription(tracker, colliderObject, colliderCenterObject, colliderDescription.Type);
            await Sync.SetTransformManipulationContext(info);
        }

        /// <summary>
        /// Adds the hierarchy collider to the selection, then does the same setup as a refresh.
        /// OnRefreshSelect repeats the hierarchy lookup on its own.
        /// </summary>
        protected override async void OnSelect(TypeInstanceTracker tracker, ColliderDescription colliderDescription, List<TypeInstanceTracker> selectedChildren)
        {
            Debug.Log("Colliderdescriptionsynchandler onselect");
            JsonEditorManager manager = tracker.Window.Manager;
            TypeInstanceTracker hierarchyColliderTracker = HierarchyColliderTarget.FindColliderInHierarchyWindow(manager, colliderDescription);
            if (hierarchyColliderTracker != null)
            {
                manager.AddSecondarySelection(hierarchyColliderTracker);
            }
            else{
                Debug.Log("Could not find a hierarchyCollider for " + colliderDescription.Target);
            }
            OnRefreshSelect(tracker, colliderDescription, selectedChildren);
        }

        /// <summary>
        /// Resolves the content object the description targets, replaces any earlier temporary
        /// collider under it, and creates or reuses the center marker. Both out objects are
        /// children of the same target with identity local rotation, so they share one orientation.
        /// </summary>
        private void SetupColliderObject(TypeInstanceTracker tracker, ColliderDescription colliderDescription, 
            GameObject contentObject, TrackerInfo trackerInfo,
            out GameObject colliderObject, out GameObject colliderCenterObject)
        {
            GameObject contentTarget = null;
            // A Target not starting with '/' is resolved relative to the model root, as the third
            // argument is true in that case. An empty or unresolved Target falls back to the model
            // root itself.
            if (!String.IsNullOrEmpty(colliderDescription.Target))
            {
                contentTarget = ContentBehaviour.SetupAndGetTargetObject(contentObject.transform, colliderDescription.Target,
                    colliderDescription.Target[0] != '/');
            }

            if (contentTarget == null)
            {
                contentTarget = contentObject;
            }
            
            /* Set up the object that will show all the relevant Widgets for each type */
           
            colliderObject = contentTarget.transform.Find(ColliderObjectName)?.gameObject;

            // The old object is detached before Destroy. Unity defers destruction to the end of
            // the frame, and detaching first keeps a later Find under this parent from returning
            // the dying object.
            if (colliderObject != null)
            {
                colliderObject.transform.SetParent(null);
                UnityEngine.Object.Destroy(colliderObject);
            }

            // The identity local transform means the collider's center and size are expressed in
            // contentTarget's local space, the same space the description stores.
            colliderObject = new GameObject(ColliderObjectName);
            colliderObject.transform.SetParent(contentTarget.transform);
            colliderObject.transform.localPosition = Vector3.zero;
            colliderObject.transform.localRotation = Quaternion.identity;
            colliderObject.transform.localScale = Vector3.one;
            switch (colliderDescription.Type)
            {
                case ColliderDescription.ColliderType.Box:
                    BoxCollider boxCollider = colliderObject.AddComponent<BoxCollider>();
                    // A box with no Size gets defaults from the target's bounds. These are written
                    // straight into the description object, not through a set action.
                    if (!colliderDescription.Size.HasValue)
                    {
                        Bounds boundsOfTarget = ProcedureContentObjectUtility.GetDefaultBoxBounds(contentTarget, null);
                        colliderDescription.Center = boundsOfTarget.center;
                        colliderDescription.Size = boundsOfTarget.size;
                    }
                    boxCollider.center = colliderDescription.Center;
                    boxCollider.size = colliderDescription.Size ?? Vector3.one;
                    trackerInfo.SetScale(nameof(ColliderDescription.Size));
                    break;
                case ColliderDescription.ColliderType.Sphere:
                    SphereCollider sphereCollider = colliderObject.AddComponent<SphereCollider>();
                    sphereCollider.center = colliderDescription.Center;
                    // Missing sphere and capsule values fall back to radius 1, height 1 and
                    // direction Y. Unlike the box default, they are not written back into the
                    // description.
                    sphereCollider.radius = colliderDescription.Radius ?? 1;
                    trackerInfo.SetUniformScale(nameof(ColliderDescription.Radius));
                    break;
                case ColliderDescription.ColliderType.Capsule:
                    CapsuleCollider capsuleCollider = colliderObject.AddComponent<CapsuleCollider>();
                    capsuleCollider.center = colliderDescription.Center;
                    capsuleCollider.radius = colliderDescription.Radius ?? 1;
                    capsuleCollider.height = colliderDescription.Height ?? 1;
                    capsuleCollider.direction = (int)(colliderDescription.Direction ?? ColliderDescription.CapsuleDirection.Y);
                    // Capsules share the sphere's uniform scale bound to Radius, so scaling the
                    // gizmo changes the radius only. Height is edited through its own field.
                    trackerInfo.SetUniformScale(nameof(ColliderDescription.Radius));
                    break;
                default:
                // Reached after the new collider object has already been created and parented
                // under the target.
                throw new NotImplementedException($"ColliderDescriptionSyncHandler.SetupColliderObject: Collider type '{colliderDescription.Type}' is not supported");
            }


            // Unlike the collider object, the center marker is reused when it already exists. Its
            // local position is set to Center, so the gizmo sits at the collider's offset within
            // contentTarget.
            colliderCenterObject = contentTarget.transform.Find(ColliderCenterTransformName)?.gameObject;
            if (colliderCenterObject == null)
            {
                colliderCenterObject = new GameObject(ColliderCenterTransformName);
                colliderCenterObject.transform.SetParent(contentTarget.transform);
            }
            colliderCenterObject.transform.localPosition = colliderDescription.Center;
            colliderCenterObject.transform.localRotation = Quaternion.identity;
            colliderCenterObject.transform.localScale = Vector3.one;
        }

        /// <summary>
        /// Called when a value based on the collider gizmo is updated, to copy it to the appropriate trackers for the other values
        /// </summary>
        private void UpdateTracker(TypeInstanceTracker tracker, Gizmo colliderGizmo, ColliderValueSet startValues, ColliderValueSet endValues,
            GameObject colliderObject, Action<TypeInstanceTracker, object> aggregateUpdateFunc = null)
        {
            /* Handle collider transform to other gizmos */
            foreach (TypeInstanceTracker child in tracker.NestedTrackers)
            {
                // Only fields that actually changed between startValues and endValues are
                // recorded, so one gizmo drag yields a set action just for the values it moved.
                // aggregateUpdateFunc, when given, sees each value before its set action runs.
                // Vector3 != uses Unity's approximate comparison. Floats use a 0.001 threshold: a
                // radius going from 0.5 to 0.5004 records nothing. Trackers with other ids, such
                // as Type and Target, are skipped.
                switch (child.LocalId)
                {
                    case nameof(ColliderDescription.Center):
                        if (endValues.Center != startValues.Center)
                        {
                            if(aggregateUpdateFunc != null)
                            {
                                aggregateUpdateFunc(child, endValues.Center);
                            }
                            child.RecordAndPerformSetAction(endValues.Center);
                        }
                        break;
                    case nameof(ColliderDescription.Size):
                        if (endValues.BoxSize != startValues.BoxSize)
                        {
                            if (aggregateUpdateFunc != null)
                            {
                                aggregateUpdateFunc(child, endValues.BoxSize);
                            }
                            child.RecordAndPerformSetAction(endValues.BoxSize);
                        }
                        break;
                    case nameof(ColliderDescription.Radius):
                        if (Math.Abs(endValues.SphereCapsuleRadius - startValues.SphereCapsuleRadius) > 0.001f)
                        {
                            if (aggregateUpdateFunc != null)
                            {
                                aggregateUpdateFunc(child, endValues.SphereCapsuleRadius);
                            }
                            child.RecordAndPerformSetAction(endValues.SphereCapsuleRadius);
                        }
                        break;
                    case nameof(ColliderDescription.Height):
                        if (Math.Abs(endValues.CapsuleHeight - startValues.CapsuleHeight) > 0.001f)
                        {
                            if (aggregateUpdateFunc != null)
                            {
                                aggregateUpdateFunc(child, endValues.CapsuleHeight);
                            }
                            child.RecordAndPerformSetAction(endValues.CapsuleHeight);
                        }
                        break;
                    case nameof(ColliderDescription.Direction):
                        if(endValues.CapsuleDirection != startValues.CapsuleDirection)
                        {
                            if (aggregateUpdateFunc != null)
                            {
                                aggregateUpdateFunc(child, endValues.CapsuleDirection);
                            }
                            child.RecordAndPerformSetAction(endValues.CapsuleDirection);
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Called when a value on the collider description is updated to update the collider's properties
        /// </summary>
        private void UpdateComponent(TrackerInfo info, TypeInstanceTracker valueTracker, Gizmo colliderGizmo, GameObject colliderObject, GameObject colliderCenterObject, object newValue)
        {
            // Type changes are refused here, because UpgradeSetAction replaces the whole
            // description for them and the temporary object is rebuilt on the next refresh.
            TypeInstanceTracker colliderTracker = info.ColliderTracker;
            if (valueTracker.LocalId == nameof(ColliderDescription.Type))
            {
                Debug.LogError("Asked to update type in colliderDescription. Should have been handled by an upgraded ColliderDescription SetAction");
                return;
            }

            // The current type is read from the live Type tracker rather than from the description
            // captured at selection, so it reflects the latest edit.
            TypeInstanceTracker typeTracker = colliderTracker.FindChildNamed(nameof(ColliderDescription.Type)); // We need to find the current state
            if(typeTracker == null)
            {
                Debug.LogError("ColliderDescriptionSyncHandler: Couldn't find the Type tracker");
                return;
            }


            // The value is cast directly, so the Type tracker must hold a boxed ColliderType.
            ColliderDescription.ColliderType type = (ColliderDescription.ColliderType)typeTracker.Value;
            switch (type)
            {
                case ColliderDescription.ColliderType.Box:
                    UpdateBoxCollider(info, colliderObject, colliderCenterObject, valueTracker.LocalId, newValue);
                    break;
                case ColliderDescription.ColliderType.Sphere:
                    UpdateSphereCollider(info, colliderObject, colliderCenterObject, valueTracker.LocalId, newValue);
                    break;
                case ColliderDescription.ColliderType.Capsule:
                    UpdateCapsuleCollider(info, colliderObject, colliderCenterObject, valueTracker.LocalId, newValue);
                    break;
                default:
                    throw new NotImplementedException($"ColliderDescriptionSyncHandler.UpdateComponent: Collider type '{type}' is not supported");
            }
        }

        private void UpdateBoxCollider(TrackerInfo info, GameObject colliderObject, GameObject colliderCenterObject, string valueLocalId, object newValue)
        {
            // The `as` cast yields null when the hierarchy collider has a different shape, and
            // then only the temporary collider is changed. Each case applies a value only when its
            // boxed type matches. Ids this shape does not use are ignored.
            BoxCollider collider = colliderObject.GetComponent<BoxCollider>();
            BoxCollider specificCollider = info.SpecificCollider as BoxCollider;
            switch (valueLocalId)
            {
                case nameof(ColliderDescription.Center):
                    if (newValue is Vector3)
                    {
                        Vector3 center = (Vector3)newValue;
                        collider.center = center;
                        if (specificCollider != null)
                        {
                            specificCollider.center = center;
                        }
                        // Moving the center also moves the marker object, keeping the position
                        // gizmo on the collider's center.
                        colliderCenterObject.transform.localPosition = collider.center;
                    }
                    break;
                case nameof(ColliderDescription.Size):
                    if (newValue is Vector3)
                    {
                        Vector3 size = (Vector3)newValue;
                        if(specificCollider != null)
                        {
                            specificCollider.size = size;
                        }
                        collider.size = size;
                    }
                    break;
            }
        }

        private void UpdateSphereCollider(TrackerInfo info, GameObject colliderObject, GameObject colliderCenterObject, string valueLocalId, object newValue)
        {
            SphereCollider collider = colliderObject.GetComponent<SphereCollider>();
            SphereCollider specificCollider = info.SpecificCollider as SphereCollider;
            switch (valueLocalId)
            {
                case nameof(ColliderDescription.Center):
                    if (newValue is Vector3)
                    {
                        Vector3 center = (Vector3)newValue;
                        collider.center = center;
                        if (specificCollider != null)
                        {
                            specificCollider.center = center;
                        }
                        colliderCenterObject.transform.localPosition = collider.center;
                    }
                    break;
                case nameof(ColliderDescription.Radius):
                    // Only a boxed float is applied. A boxed double or int is silently ignored.
                    if (newValue is float)
                    {
                        float radius = (float)newValue;
                        collider.radius = radius;
                        if (specificCollider != null)
                        {
                            specificCollider.radius = radius;
                        }
                    }
                    break;
            }
        }

        private void UpdateCapsuleCollider(TrackerInfo info, GameObject colliderObject, GameObject colliderCenterObject, string valueLocalId, object newValue)
        {
            CapsuleCollider collider = colliderObject.GetComponent<CapsuleCollider>();
            CapsuleCollider specificCollider = info.SpecificCollider as CapsuleCollider;
            switch (valueLocalId)
            {
                case nameof(ColliderDescription.Center):
                    if (newValue is Vector3)
                    {
                        Vector3 center = (Vector3)newValue;
                        collider.center = center;
                        if (specificCollider != null)
                        {
                            specificCollider.center = center;
                        }
                        colliderCenterObject.transform.localPosition = collider.center;
                    }
                break;
                case nameof(ColliderDescription.Radius):
                    if (newValue is float)
                    {
                        float radius = (float)newValue;
                        collider.radius = radius;
                        if (specificCollider != null)
                        {
                            specificCollider.radius = radius;
                        }
                    }
                break;
                case nameof(ColliderDescription.Height):
                    if (newValue is float)
                    {
                        float height = (float)newValue;
                        collider.height = height;
                        if (specificCollider != null)
                        {
                            specificCollider.height = height;
                        }
                    }
                break;
                case nameof(ColliderDescription.Direction):
                    // Only a boxed int is applied, matching Unity's int axis index for
                    // CapsuleCollider.direction.
                    if (newValue is int)
                    {
                        int direction = (int)newValue;
                        collider.direction = direction;
                        if (specificCollider != null)
                        {
                            specificCollider.direction = direction;
                        }
                    }
                break;
            }
        }

        private ColliderDescription CloneCapsuleDescription(ColliderDescription oldC, ColliderDescription.CapsuleDirection direction)
        {
           // Copies every capsule field except the new direction. Size is dropped because a
           // capsule does not use it.
           return  new ColliderDescription { Type = ColliderDescription.ColliderType.Capsule, Target = oldC.Target, Direction = direction,
                Center = oldC.Center, Height = oldC.Height, Radius = oldC.Radius};
        }

        /// <summary>
        /// Builds a replacement description for a type change, keeping Center and Target and
        /// deriving the new shape's sizes from the old one. For example, a sphere of radius 0.75
        /// becomes a box of size (1.5, 1.5, 1.5), and a missing radius gives (2, 2, 2). Box to box
        /// keeps Size, or uses one when it is missing.
        /// </summary>
        private ColliderDescription BuildNewColliderDescription(ColliderDescription oldC, ColliderDescription.ColliderType newValue)
        {
            ColliderDescription newDescription = new ColliderDescription();
            newDescription.Type = newValue;
            newDescription.Target = oldC.Target;
            
            // Set defaults for resizing the collider between types
            switch (newDescription.Type)
            {
                case ColliderDescription.ColliderType.Box:
                    newDescription.Center = oldC.Center;
                    if (oldC.Type == ColliderDescription.ColliderType.Sphere)
                    {
                        newDescription.Size = (oldC.Radius ?? 1) * Vector3.one * 2;
                    }
                    else if (oldC.Type == ColliderDescription.ColliderType.Capsule)
                    {
                        float radius = oldC.Radius ?? 0.5f;
                        float height = oldC.Height ?? 2;
                        // A capsule missing values is treated as radius 0.5, height 2 and
                        // direction Y before the box size is worked out.
                        ProcedureContentObjectUtility.GetBoxPropertiesFromCapsule(oldC.Direction ?? ColliderDescription.CapsuleDirection.Y, radius, height, out Vector3 boxSize);
                        newDescription.Size = boxSize;
                    }
                    else
                    {
                        newDescription.Size = oldC.Size ?? Vector3.one;
                    }
                        break;
                case ColliderDescription.ColliderType.Sphere:
                    newDescription.Center = oldC.Center;
                    if (oldC.Type == ColliderDescription.ColliderType.Capsule)
                    {                     
                        float radius = oldC.Radius ?? 0.5f;
                        // The sphere must cover the capsule's longest extent. For example, radius
                        // 0.5 and height 3 give max(0.5, 1.5) = 1.5.
                        float calculatedSphereRadius = Mathf.Max(radius, (oldC.Height ?? 1) * 0.5f);
                        newDescription.Radius = calculatedSphereRadius;
                    }
                    else
                    {
                        // Any non-capsule source, including a sphere, is measured from its Size,
                        // which falls back to (1, 1, 1) when unset.
                        newDescription.Radius = ProcedureContentObjectUtility.GetSphereRadiusFromBoxSize(oldC.Size ?? Vector3.one);
                    }
                    break;
                case ColliderDescription.ColliderType.Capsule:
                    newDescription.Center = oldC.Center;
                    // Only the size of this Bounds is used. Direction, radius and height come from
                    // the old Size, or from one when it is unset.
                    Bounds targetBox = new Bounds(oldC.Center, oldC.Size ?? Vector3.one);
                    ProcedureContentObjectUtility.GetCapsulePropertiesFromBoxSize(targetBox.size, out ColliderDescription.CapsuleDirection direction,
                        out float capRadius, out float capHeight);
                    newDescription.Direction = direction;
                    newDescription.Radius = capRadius;
                    newDescription.Height = capHeight;
                    // A sphere has no Size, so its radius is kept and the height set to twice
                    // that, e.g. radius 1 gives height 2. The direction taken from the box helper
                    // is kept.
                    if (oldC.Type == ColliderDescription.ColliderType.Sphere)
                    {
                        float radius = oldC.Radius ?? 1;
                        newDescription.Radius = radius;
                        newDescription.Height = radius * 2;
                    }
                    break;
            }

            return newDescription;
        }
    }
}
