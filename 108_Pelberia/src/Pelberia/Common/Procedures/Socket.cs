/*
 * Turns a GameObject into a trigger zone that tracks whether one specific object, matched through
 * its parent ObjectManipulator, overlaps it, and can then move that object into the socket's pose.
 * Setup places the socket parent and this offset transform, adds and sizes a trigger BoxCollider
 * and stores the hover callbacks, so it has to run before the other members are used. Trigger
 * events and IsAlreadyInsideCollider keep a set of overlapping colliders, and SetBlock withholds
 * the hover callbacks while it is set. SetParentAndAnimateTransform animates the object to the
 * socket parent's local pose through TransformController.
 */
using Pelberia.Common.Setup;
using Synergy.SynergyAppState;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.MixedReality.Toolkit.UI;
using UnityEngine;

namespace Pelberia.Common.Procedures
{
    public class Socket : MonoBehaviour
    {
        public const float DefaultSocketColliderSize = 0.15f;

        private GameObject _objectToSocket;
        private Action _hoverEntered;
        private Action _hoverExited;
        private BoxCollider _collider;
        private ProcedurePlayer _procedurePlayer;
        private Transform _socketParent;
        private Vector3 _size = Vector3.one;
        private bool _block;
        private HashSet<Collider> _enteredColliders = new HashSet<Collider>();

        public void Setup(GameObject objectToSocket,
            Vector3? position,
            Vector3? rotation,
            Transform socketParent,
            Vector3? socketOffsetPosition,
            Vector3? socketOffsetRotation,
            Vector3? socketSize,
            Action hoverEntered,
            Action hoverExited,
            ProcedurePlayer procedurePlayer)
        {
            _procedurePlayer = procedurePlayer;
            _socketParent = socketParent;
            _socketParent.localPosition = position ?? Vector3.zero;
            _socketParent.localRotation = rotation == null ? Quaternion.identity : Quaternion.Euler(rotation.Value);
            transform.localPosition = socketOffsetPosition ?? Vector3.zero;
            transform.localRotation = socketOffsetRotation == null ? Quaternion.identity : Quaternion.Euler(socketOffsetRotation.Value);
            _collider = gameObject.AddComponent<BoxCollider>();
            _collider.isTrigger = true;
            _procedurePlayer.VisualizeColliderIfEditor(_collider);
            // Under UseSocketSizeBugFix the default size is divided by the lossy scale so the box
            // measures 0.15 in world space. For example, a lossyScale of 0.5 gives a local size of
            // 0.3. Otherwise the 0.15 is applied in local units and grows or shrinks with scale.
            if (ProcedureVersioningUtils.SupportsBehaviour(ProcedureVersioningUtils.ProcedureBehaviourType.UseSocketSizeBugFix, procedurePlayer))
            {
                _size = socketSize ?? new Vector3(DefaultSocketColliderSize / transform.lossyScale.x, DefaultSocketColliderSize / transform.lossyScale.y, DefaultSocketColliderSize / transform.lossyScale.z);
            }
            else
            {
                _size = socketSize ?? Vector3.one * DefaultSocketColliderSize;
            }
            // On any platform other than desktop the box is doubled, so a default 0.15 becomes
            // 0.3.
            if (PlatformSpecificSetup.Instance.PlatformType != PlatformState.Type.Desktop)
            {
                _size *= 2;
            }
            _collider.size = _size;
            _objectToSocket = objectToSocket;
            _hoverEntered = hoverEntered;
            _hoverExited = hoverExited;
        }

        /// <summary>
        /// Lifting the block reports the current state at once, entered if any tracked collider is
        /// inside and exited otherwise, because callbacks were withheld while blocked.
        /// </summary>
        public void SetBlock(bool block)
        {
            _block = block;
            if (!block)
            {
                if (_enteredColliders.Count == 0)
                {
                    _hoverExited();
                }
                else
                {
                    _hoverEntered();
                }
            }
        }

        /// <summary>
        /// Replaces the tracked set with a fresh physics query instead of relying on trigger
        /// events. With UseSocketSizeBugFix the box uses the collider's world centre and
        /// lossy-scaled half-extents; otherwise it uses the transform position and unscaled half of
        /// _size. Only colliders whose parent ObjectManipulator belongs to the socketed object
        /// count.
        /// </summary>
        public bool IsAlreadyInsideCollider()
        {
            List<Collider> enteredColliders = (ProcedureVersioningUtils.SupportsBehaviour(ProcedureVersioningUtils.ProcedureBehaviourType.UseSocketSizeBugFix, _procedurePlayer)
                ? Physics.OverlapBox(transform.TransformPoint(_collider.center), Vector3.Scale(transform.lossyScale, _collider.size * 0.5f), transform.rotation)
                : Physics.OverlapBox(transform.position, _size * 0.5f, transform.rotation)).Where(collider =>
            {
                var objectManipulator = collider.GetComponentInParent<ObjectManipulator>();
                return objectManipulator != null && objectManipulator.gameObject == _objectToSocket;
            }).ToList();
            _enteredColliders = new HashSet<Collider>(enteredColliders);
            if (_enteredColliders.Count > 0)
            {
                return true;
            }

            return false;
        }

        private void OnTriggerEnter(Collider other)
        {
            var otherObjectManipulator = other.GetComponentInParent<ObjectManipulator>();
            if (otherObjectManipulator != null && otherObjectManipulator.gameObject == _objectToSocket)
            {
                // Entered fires only for the first tracked collider, so an object with several
                // colliders reports a single hover.
                if (_enteredColliders.Count == 0 && !_block)
                {
                    _hoverEntered();
                }

                _enteredColliders.Add(other);
            }
        }

        private void OnTriggerExit(Collider other)
        {
            var otherObjectManipulator = other.GetComponentInParent<ObjectManipulator>();
            if (otherObjectManipulator != null && otherObjectManipulator.gameObject == _objectToSocket)
            {
                // Exited fires only when the last tracked collider leaves, and the HashSet keeps a
                // repeated enter from being counted twice.
                _enteredColliders.Remove(other);
                if (_enteredColliders.Count == 0 && !_block)
                {
                    _hoverExited();
                }
            }
        }

        public async Task SetParentAndAnimateTransform(CancellationToken finishQuickly, bool skipInterpolation = false, Vector3? position = null, Vector3? rotation = null)
        {
            // The target pose defaults to the socket parent's local position and rotation, and
            // skipping interpolation passes a zero duration.
            var transformAction = new TransformConfigurationAction
            {
                Position = position ?? _socketParent.localPosition,
                Rotation = rotation ?? _socketParent.localRotation.eulerAngles,
                IsShortestDistanceRotation = true,
                Duration = skipInterpolation ? 0 : _procedurePlayer.CurrentAutoPlaySpeed
            };
            bool done = false;
            TransformController.Setup(_objectToSocket, _socketParent.parent.gameObject, transformAction, _procedurePlayer, finishQuickly, false, () => done = true);
            // Yields repeatedly until TransformController reports completion; cancelling
            // finishQuickly ends the wait without waiting for that callback.
            while (!done && !finishQuickly.IsCancellationRequested)
            {
                await Task.Yield();
            }
        }

        private void OnDestroy()
        {
            _procedurePlayer?.DeVisualizeColliderIfEditor(_collider);
            // Also removes the socket parent object supplied to Setup.
            Destroy(_socketParent.gameObject);
        }
    }
}
