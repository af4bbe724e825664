/*
 * Watches two GameObject hierarchies every frame and reports through callbacks whether any
 * collider under the source penetrates any collider under the target, or the reverse when the
 * inverted flag is set. Setup stores the objects and callbacks and runs both hierarchy handlers,
 * which mark the collider caches dirty and subscribe to a HierarchyChangedNotifier on each object
 * if one exists. Update asks GetCollidingChild, which refills dirty caches, rejects early on the
 * combined bounds of each side, then checks pairwise bounds and finally
 * Physics.ComputePenetration. Setup must run before the first Update, because a null source or
 * target makes GetCollidingChild destroy this checker's GameObject.
 */
using System;
using System.Collections.Generic;
using Common.Procedures.Utility;
using UnityEngine;

namespace Pelberia.Common.Procedures
{
    public class ObjectCollisionChecker : MonoBehaviour
    {
        /// <summary>
        /// Trigger when target is not colliding instead of when it is
        /// </summary>
        private bool _triggerWhenNotColliding;

        private GameObject _sourceGameObject;
        private GameObject _targetGameObject;

        /// <summary>
        /// Cached colliders of each hierarchy, inactive children included; refilled only when the
        /// side is dirty or a cached collider has been destroyed.
        /// </summary>
        private readonly List<Collider> _sourceColliders = new();
        private readonly List<Collider> _targetColliders = new();

        /// <summary>
        /// Looked up on the watched object itself, not its children, and re-resolved on every
        /// hierarchy change.
        /// </summary>
        private HierarchyChangedNotifier _sourceHierarchyChangedNotifier;
        private HierarchyChangedNotifier _targetHierarchyChangedNotifier;

        /// <summary>
        /// Receives the first penetrating target collider, or null when inverted mode fires because
        /// nothing collides.
        /// </summary>
        private Action<Collider> _onCollision;
        private Action _onNoCollision;

        /// <summary>
        /// Source GameObject's collider list needs refresh because hierarchy has changed
        /// </summary>
        private bool _sourceHierarchyDirty;

        /// <summary>
        /// Target game object's collider list needs refresh because hierarchy has changed
        /// </summary>
        private bool _targetHierarchyDirty;

        /// <summary>
        /// Unsubscribes so the notifiers stop calling into this destroyed component.
        /// </summary>
        private void OnDestroy()
        {
            if (_sourceHierarchyChangedNotifier != null)
            {
                _sourceHierarchyChangedNotifier.OnChildHierarchyChanged -= OnSourceHierarchyChanged;
            }

            if (_targetHierarchyChangedNotifier != null)
            {
                _targetHierarchyChangedNotifier.OnChildHierarchyChanged -= OnTargetHierarchyChanged;
            }
        }

        /// <summary>
        /// Calling Setup again rebinds cleanly, since each handler drops its old notifier
        /// subscription before adding a new one.
        /// </summary>
        public void Setup(GameObject sourceGameObject, GameObject targetGameObject, bool triggerWhenNotColliding, Action<Collider> onCollision, Action onNoCollision)
        {
            _sourceGameObject = sourceGameObject;
            _targetGameObject = targetGameObject;
            _triggerWhenNotColliding = triggerWhenNotColliding;
            _onCollision = onCollision;
            _onNoCollision = onNoCollision;

            OnSourceHierarchyChanged(_sourceGameObject);
            OnTargetHierarchyChanged(_targetGameObject);
        }

        /// <summary>
        /// Serves both the initial call from Setup and notifier events; the parent argument is
        /// ignored and _sourceGameObject is always read again. Unsubscribing before subscribing
        /// keeps repeated calls from stacking duplicate handlers.
        /// </summary>
        private void OnSourceHierarchyChanged(GameObject parent)
        {
            _sourceHierarchyDirty = true;

            if (_sourceHierarchyChangedNotifier != null)
            {
                _sourceHierarchyChangedNotifier.OnChildHierarchyChanged -= OnSourceHierarchyChanged;
            }

            _sourceHierarchyChangedNotifier = _sourceGameObject != null ? _sourceGameObject.GetComponent<HierarchyChangedNotifier>() : null;

            if (_sourceHierarchyChangedNotifier != null)
            {
                _sourceHierarchyChangedNotifier.OnChildHierarchyChanged += OnSourceHierarchyChanged;
            }
        }

        /// <summary>
        /// Mirror of OnSourceHierarchyChanged for the target side.
        /// </summary>
        private void OnTargetHierarchyChanged(GameObject parent)
        {
            _targetHierarchyDirty = true;

            if (_targetHierarchyChangedNotifier != null)
            {
                _targetHierarchyChangedNotifier.OnChildHierarchyChanged -= OnTargetHierarchyChanged;
            }

            _targetHierarchyChangedNotifier = _targetGameObject != null ? _targetGameObject.GetComponent<HierarchyChangedNotifier>() : null;

            if (_targetHierarchyChangedNotifier != null)
            {
                _targetHierarchyChangedNotifier.OnChildHierarchyChanged += OnTargetHierarchyChanged;
            }
        }

        /// <summary>
        /// One of the two callbacks runs each frame.
        /// </summary>
        private void Update()
        {
            var collider = GetCollidingChild();

            // Acts as an XOR of "found" and the flag: with the flag set and no hit, _onCollision
            // gets null; with the flag set and a hit, _onNoCollision runs.
            if ((collider != null && !_triggerWhenNotColliding) || (collider == null && _triggerWhenNotColliding))
            {
                _onCollision?.Invoke(collider);
            }
            else
            {
                _onNoCollision?.Invoke();
            }
        }

        /// <summary>
        /// Returns the first target collider that penetrates an active, enabled source collider, or
        /// null.
        /// </summary>
        private Collider GetCollidingChild()
        {
            // not sure why, but this https://forum.unity.com/threads/local-functions.1244242/#post-7945487
            void UpdateSourceCollidersList()
            {
                _sourceColliders.Clear();
                _sourceGameObject.GetComponentsInChildren(true, _sourceColliders);
                _sourceHierarchyDirty = false;
            }
            void UpdateTargetColliderList()
            {
                _targetColliders.Clear();
                _targetGameObject.GetComponentsInChildren(true, _targetColliders);
                _targetHierarchyDirty = false;
            }

            // Unity's null check also catches destroyed objects; Destroy is deferred, so this
            // frame still finishes with a null result.
            if (_sourceGameObject == null || _targetGameObject == null)
            {
                Destroy(gameObject);
                return null;
            }

            // avoiding GetComponentsInChildren due to performance
            if (_sourceHierarchyDirty)
            {
                UpdateSourceCollidersList();
            }

            if (_targetHierarchyDirty)
            {
                UpdateTargetColliderList();
            }

            // if update because, for instance, a child was destroyed and a collider is now null
            // recalculate bounds without input
            if (!CalculateBounds(_sourceColliders, out var sourceBounds))
            {
                UpdateSourceCollidersList();
                CalculateBounds(_sourceColliders, out sourceBounds);
            }

            if (!CalculateBounds(_targetColliders, out var targetBounds))
            {
                UpdateTargetColliderList();
                CalculateBounds(_targetColliders, out targetBounds);
            }

            // calculate total bounds of source and target hierarchy
            // this is done to reduce checks later
            if (!sourceBounds.Intersects(targetBounds))
            {
                return null;
            }

            // check precise penetration for all colliders
            foreach (var sourceCollider in _sourceColliders)
            {
                if (!sourceCollider.gameObject.activeInHierarchy || !sourceCollider.enabled)
                {
                    continue;
                }

                foreach (var targetCollider in _targetColliders)
                {
                    if (!targetCollider.gameObject.activeInHierarchy || !targetCollider.enabled)
                    {
                        continue;
                    }
                    // The same collider can appear in both lists when one hierarchy is nested
                    // inside the other.
                    if (sourceCollider == targetCollider) // avoid self intersections
                    {
                        continue;
                    }

                    // Cheap world AABB test before the costlier exact penetration query.
                    if (sourceCollider.bounds.Intersects(targetCollider.bounds))
                    {
                        var sourcePosition = sourceCollider.transform.position;
                        var sourceRotation = sourceCollider.transform.rotation;

                        var targetPosition = targetCollider.transform.position;
                        var targetRotation = targetCollider.transform.rotation;

                        // Uses each collider's current world pose; the separation direction and
                        // distance are discarded because only the yes/no answer matters.
                        if (Physics.ComputePenetration(
                                sourceCollider,
                                sourcePosition,
                                sourceRotation,
                                targetCollider,
                                targetPosition,
                                targetRotation,
                                out _,
                                out _))
                        {
                            return targetCollider;
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Returns false as soon as it meets a destroyed collider; inactive or disabled colliders
        /// are skipped.
        /// </summary>
        private bool CalculateBounds(List<Collider> colliders, out Bounds bounds)
        {
            bounds = new Bounds(Vector3.zero, Vector3.zero);
            var first = true;

            foreach (var collider in colliders)
            {
                if (collider == null)
                {
                    return false;
                }

                if (!collider.gameObject.activeInHierarchy || !collider.enabled)
                {
                    continue;
                }

                // Seeding from the first included collider keeps the origin of the default box out
                // of the union.
                if (first)
                {
                    bounds = collider.bounds;
                }
                else
                {
                    bounds.Encapsulate(collider.bounds);
                }

                first = false;
            }

            return true;
        }
    }
}
