/*
 * Sits on each grab point and keeps it, and any hand model attached to it, locked to the
 * HandEmulator's active object. The point's pose is held as GrabPointData relative to that object.
 * Each LateUpdate either recomputes that data, when the point was moved since the last frame, or
 * moves the point to follow the object from the stored data. Selection events from the shared
 * listener decide whether this point holds a visible hand controller. SetupGrabPoint has to run
 * before LateUpdate does anything, and SetupGrabPointData then places the point.
 */
using System;
using Pelberia.Common.Multiplayer.Avatars;
using UnityEngine;

namespace Pelberia.Common.Procedures.HandEmulation
{
    public class HandEmulatorGrabPoint : MonoBehaviour
    {
        [SerializeField] private HandEmulatorHandController _emulatorHandController;
        [SerializeField] private HandPose _handPose;
        public HandPose HandPose
        {
            get { return _handPose; }
            set { _handPose = value; }
        }

        [SerializeField] private bool _mirrorToOtherHand;
        public bool MirrorToOtherHand
        {
            get { return _mirrorToOtherHand; }
            set { _mirrorToOtherHand = value; }
        }

        
        private GrabPointData _grabPointData;
        /// <summary>
        /// Local pose recorded at the end of the last update, used to tell a user drag apart from
        /// the object moving.
        /// </summary>
        private (Vector3 position, Quaternion rotation) _latestTransform;
        private HandEmulator _handEmulator;
        private bool _right;
        private ISelectionListener _selectionListener;

        private event Action _grabPointSelected;
        private event Action _grabPointRemoved;

        /// <summary>
        /// Compares the local pose because HandEmulator creates each point as its child; Unity's
        /// Vector3 and Quaternion equality is approximate, so tiny drift doesn't count as a move. A
        /// changed pose, or no data yet, means the point was dragged, so its data is recomputed.
        /// Otherwise the point follows the object. The new local pose is recorded either way, so
        /// the next frame doesn't mistake that follow for a drag.
        /// </summary>
        private void LateUpdate()
        {
            if (_handEmulator == null)
            {
                return;
            }

            if (_grabPointData == null || _latestTransform.position != transform.localPosition || _latestTransform.rotation != transform.localRotation)
            {
                _grabPointData = _handEmulator.GetGrabPointData(this);
                _latestTransform.position = transform.localPosition;
                _latestTransform.rotation = transform.localRotation;
            }
            else
            {
                (Vector3 newPosition, Quaternion newRotation) = _handEmulator.GetGrabPointTransform(_grabPointData.Position, _grabPointData.Rotation);
                transform.position = newPosition;
                transform.rotation = newRotation;

                _latestTransform.position = transform.localPosition;
                _latestTransform.rotation = transform.localRotation;
            }

            // The hand is copied onto the point in world space every frame.
            if (_emulatorHandController != null)
            {
                _emulatorHandController.transform.position = transform.position;
                _emulatorHandController.transform.rotation = transform.rotation;
            }
        }

        /// <summary>
        /// Applies pose edits made in the inspector to the attached hand, with instant set to
        /// false.
        /// </summary>
        private void OnValidate()
        {
            if (_emulatorHandController != null)
                _emulatorHandController.SetHandPose(_handPose, false);
        }

        /// <summary>
        /// Unsubscribes before firing the removal callback, which lets HandEmulator drop this point
        /// from its list and hide the hand.
        /// </summary>
        private void OnDestroy()
        {
            if (_selectionListener != null)
            {
                _selectionListener.ObjectSelected -= SelectionChanged;
            }
            
            _grabPointRemoved?.Invoke();
        }

        /// <summary>
        /// The handler added to selectionListener's event here is removed again in OnDestroy.
        /// </summary>
        public void SetupGrabPoint(HandEmulator handEmulator, ISelectionListener selectionListener, bool right, Action grabPointSelected, Action grabPointRemoved)
        {
            _handEmulator = handEmulator;
            _right = right;
            _grabPointSelected = grabPointSelected;
            _grabPointRemoved = grabPointRemoved;
            _selectionListener = selectionListener;
            selectionListener.ObjectSelected += SelectionChanged;
        }

        /// <summary>
        /// Stores the data, positions the point from it, then records the local pose, so the next
        /// LateUpdate follows the object instead of treating the placement as a drag.
        /// </summary>
        public void SetupGrabPointData(GrabPointData grabPointData)
        {
            _grabPointData = grabPointData;
            
            (Vector3 newPosition, Quaternion newRotation) = _handEmulator.GetGrabPointTransform(grabPointData.Position, grabPointData.Rotation);
            transform.position = newPosition;
            transform.rotation = newRotation;

            _latestTransform.position = transform.localPosition;
            _latestTransform.rotation = transform.localRotation;

            _handPose = grabPointData.HandPoseType;
            _mirrorToOtherHand = grabPointData.MirrorToOtherHand;
        }

        public void SetHandController(HandEmulatorHandController handController)
        {
            _emulatorHandController = handController;
            _emulatorHandController.SetHandPose(_handPose, true);
        }

        /// <summary>
        /// Editor context-menu action that creates a selected grab point for the other hand,
        /// mirrored across the object's local YZ plane. The position's x flips, and negating the
        /// quaternion's y and z components reflects the rotation. Example: position (0.1, 0, 0.2)
        /// becomes (-0.1, 0, 0.2). The hand pose and mirror flag are copied.
        /// </summary>
        [ContextMenu("Mirror grab point")]
        private void MirrorGrabPoint()
        {
            HandEmulatorGrabPoint newGrabPoint = _handEmulator.SetupGrabPoint(!_right);

            GrabPointData sourceGrabPointData = _handEmulator.GetGrabPointData(this);

            Vector3 newPosition = new Vector3(sourceGrabPointData.Position.x * -1f, sourceGrabPointData.Position.y, sourceGrabPointData.Position.z);

            Quaternion eulerRotation = Quaternion.Euler(sourceGrabPointData.Rotation);
            Quaternion newEula = new Quaternion(eulerRotation.x, eulerRotation.y * -1, eulerRotation.z * -1, eulerRotation.w);

            var mirrorGrabPointData = new GrabPointData()
            {
                Position = newPosition,
                Rotation = newEula.eulerAngles,
                HandPoseType = _handPose,
                MirrorToOtherHand = _mirrorToOtherHand,
            };

            newGrabPoint.SetupGrabPointData(mirrorGrabPointData);
        }

        /// <summary>
        /// When another object is selected, the hand is hidden only if its parent reference still
        /// points at this grab point. If the newly selected point has already claimed the hand, it
        /// is left alone. The reference is dropped either way.
        /// </summary>
        private void SelectionChanged(GameObject activeGameObject)
        {
            if (activeGameObject == gameObject)
            {
                _grabPointSelected?.Invoke();
            }
            else
            {
                if (_emulatorHandController != null)
                {
                    if (_emulatorHandController.GrabPointParent == transform)
                    {
                        _emulatorHandController.gameObject.SetActive(false);
                        _emulatorHandController.GrabPointParent = null;
                    }

                    _emulatorHandController = null;
                }
            }
        }
    }
}
