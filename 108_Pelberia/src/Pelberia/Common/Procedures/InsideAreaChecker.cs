/*
 * Each frame, checks whether the points returned by a callback lie inside the colliders of a
 * target hierarchy, and raises entered or exited callbacks only when that state flips. Setup
 * stores the callbacks, subscribes to the target's HierarchyChangedNotifier and collects its
 * colliders. Each notification marks the collider list dirty, and RefreshColliders rebuilds it at
 * the next test. In inverted mode a point counts as inside only when it is outside every active
 * collider. If the target disappears, the checker destroys its own GameObject.
 */
using System;
using System.Collections.Generic;
using Common.Procedures.Utility;
using Pelberia.Common.JsonEditor;
using UnityEngine;
using UnityEngine.Serialization;

namespace Pelberia.Common.Procedures
{
    public class InsideAreaChecker : MonoBehaviour
    {
        private bool _invertCollider;
        private bool _allContactPointsMustEnter;
        private Func<List<Vector3>> _getContactPointsCallback;
        private Action _areaEntered;
        private Action _areaExited;
        private List<Collider> _colliders = new List<Collider>();
        private bool _isInsideArea;

        private bool _targetHierarchyDirty;
        private HierarchyChangedNotifier _targetHierarchyChangedNotifier;
        private GameObject _targetGameObject;
        private bool _testDisabledAreas;

        public void Setup(GameObject targetGameObject, ProcedurePlayer player, bool invertCollider, bool allContactPointsMustEnter, Func<List<Vector3>> getContactPointsCallback, Action areaEntered, Action areaExited)
        {
            // The procedure's versioning decides whether areas are still tested while the target
            // is inactive in the hierarchy.
            _testDisabledAreas = ProcedureVersioningUtils.SupportsBehaviour(ProcedureVersioningUtils.ProcedureBehaviourType.TestOnDeactivatedAreas, player);
            
            _allContactPointsMustEnter = allContactPointsMustEnter;
            _invertCollider = invertCollider;
            _getContactPointsCallback = getContactPointsCallback;
            _areaEntered = areaEntered;
            _areaExited = areaExited;
            _targetGameObject = targetGameObject;

            // Called here to set the dirty flag and make the first subscription, so that
            // RefreshColliders below really collects the colliders.
            OnTargetHierarchyChanged(_targetGameObject);
            _isInsideArea = false;

            RefreshColliders();

            if (_colliders.Count == 0)
                Debug.LogWarning("Object " + _targetGameObject.name + " does not have any colliders ");
        }

        /// <summary>
        /// The parent argument is ignored, and the notifier is always read again from
        /// _targetGameObject. Unsubscribing first keeps repeated notifications from stacking
        /// duplicate handlers.
        /// </summary>
        private void OnTargetHierarchyChanged(GameObject parent)
        {
            _targetHierarchyDirty = true;
            UnsubscribeFromTargetHierarchyChanges();
            _targetHierarchyChangedNotifier = _targetGameObject ? _targetGameObject.GetComponent<HierarchyChangedNotifier>() : null;
            if (_targetHierarchyChangedNotifier != null)
            {
                _targetHierarchyChangedNotifier.OnChildHierarchyChanged += OnTargetHierarchyChanged;
            }
        }

        private void UnsubscribeFromTargetHierarchyChanges()
        {
            if (_targetHierarchyChangedNotifier != null)
            {
                _targetHierarchyChangedNotifier.OnChildHierarchyChanged -= OnTargetHierarchyChanged;
            }

            _targetHierarchyChangedNotifier = null;
        }

        private void OnDestroy()
        {
            UnsubscribeFromTargetHierarchyChanges();
        }

        private void RefreshColliders()
        {
            if (_targetHierarchyDirty)
            {
                _colliders.Clear();
                // Inactive children are included here, because inactive or disabled colliders are
                // filtered out at test time instead.
                _targetGameObject.GetComponentsInChildren(true, _colliders);
                _targetHierarchyDirty = false;
            }
        }

        private void Update()
        {
            if (_targetGameObject == null)
            {
                Destroy(gameObject);
                return;
            }

            // ClosestPoint returns the point itself when the point is inside a collider, so the
            // distance is 0 and passes this tiny threshold.
            float eps = Mathf.Epsilon;
            
            List<Vector3> contactPoints = _getContactPointsCallback?.Invoke();
            // With no points, inverted mode counts as inside, because nothing is in any collider.
            // In normal mode the state is left as it is, and no exit is raised.
            if (contactPoints == null || contactPoints.Count == 0)
            {
                if (_invertCollider)
                {
                    bool wasInside = _isInsideArea;
                    _isInsideArea = true;
                    if (!wasInside)
                        _areaEntered?.Invoke();
                }
                return;
            }
            
            if (!_testDisabledAreas && !_targetGameObject.activeInHierarchy)
                return;
            
            RefreshColliders();
            bool isColliding = false;
            bool areContactsAllColliding = true;

            for (int i = 0; i < contactPoints.Count; i++)
            {
                // Inverted mode starts at true and ANDs "outside this collider", so it stays true
                // only when the point is outside all colliders. Normal mode starts at false and
                // ORs "inside", so one collider is enough. Example with two colliders and the
                // point inside the second: normal gives false|false|true = true, and inverted
                // gives true&true&false = false.
                bool isContactColliding = _invertCollider;
                for (var c = 0; c < _colliders.Count; c++)
                {
                    Collider collider = _colliders[c];
                    // If no collider is active, every point keeps its seed value: inside when
                    // inverted, outside otherwise.
                    if (collider.enabled && collider.gameObject.activeInHierarchy)
                    {
                        float collisionDistance = (collider.ClosestPoint(contactPoints[i]) - contactPoints[i]).magnitude;
                        if (_invertCollider)
                            isContactColliding &= collisionDistance > eps;
                        else
                            isContactColliding |= collisionDistance <= eps;
                    }
                }
                
                isColliding |= isContactColliding;
                areContactsAllColliding &= isContactColliding;
            }

            bool wasAbove = _isInsideArea;
            // Example with three points, two of them inside: all-points mode gives false, because
            // areContactsAllColliding is false, and any-point mode gives true.
            _isInsideArea = (_allContactPointsMustEnter && areContactsAllColliding) ||
                           (!_allContactPointsMustEnter && isColliding);
            // The callbacks fire only on a transition, not on every frame spent inside.
            if (_isInsideArea && !wasAbove)
                _areaEntered?.Invoke();
            
            if (!_isInsideArea && wasAbove)
                _areaExited?.Invoke();
        }
    }
}
