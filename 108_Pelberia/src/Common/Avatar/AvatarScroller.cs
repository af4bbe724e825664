/*
 * Turns movement of the linear drives into rotation of the avatar spinner around its local Y axis.
 * Initialize must run first, because it hooks every drive in _linearDrive. All drives share one
 * previous value. The first update after Initialize, or after any interaction ends, only records
 * that value as a baseline, so a reset or a fresh grab never makes the spinner jump.
 */
using System.Collections.Generic;
using Pelberia;
using Pelberia.Common.Multiplayer.Avatars;
using UnityEngine;
using BelvoTo.XRCore;

namespace Common.Avatar
{
    public class AvatarScroller : MonoBehaviour
    {
        [Header("Scroll Settings")]
        [SerializeField] private LinearDrive[] _linearDrive;
        [SerializeField] private Transform _avatarSpinner;
        [SerializeField] private float _rotationSpeedModifier = 1f;
        
        private List<SynergyAvatar> _avatars;
        private int _angleIncrement;
        private int _clothesTypeCount;

        private bool _readjustingLinearDrive;
        private float _prevDriveValue;

        public void Initialize()
        {
            // Allow us some time to readjust
            _readjustingLinearDrive = true;
            foreach (var linearDrive in _linearDrive)
            {
                linearDrive.OnLinearMappingUpdated += OnLinearDriveUpdated;
                linearDrive.OnInteractionStarted += OnLinearDriveInteractionStarted;
                linearDrive.OnInteractionEnded += OnLinearDriveInteractionEnded;
            }
        }

        private void OnLinearDriveUpdated(float linearMapping)
        {
            // Readjust our reference value after we interacted with the linear drive
            if (_readjustingLinearDrive)
            {
                _prevDriveValue = linearMapping;
                _readjustingLinearDrive = false;
                return;
            }
            
            // The change in mapping since the last update sets the turn, which is added to the
            // current rotation rather than replacing it. For example, a move from 0.25 to 0.30
            // with a modifier of 1 gives 0.05 * 360 = 18 degrees.
            var angular = (linearMapping - _prevDriveValue) * 360f * _rotationSpeedModifier;
            _avatarSpinner.localRotation *= Quaternion.Euler(new Vector3(0, angular, 0));
            _prevDriveValue = linearMapping;
        }

        private void OnLinearDriveInteractionStarted()
        {
        }
        
        private void OnLinearDriveInteractionEnded()
        {
            // Resetting the drives moves their mapping back. The flag makes the next update take
            // that value as the new baseline instead of spinning the avatar back.
            _readjustingLinearDrive = true;
            foreach (var linearDrive in _linearDrive)
            {
                linearDrive.ResetToOriginalState();
            }
        }
    }
}
