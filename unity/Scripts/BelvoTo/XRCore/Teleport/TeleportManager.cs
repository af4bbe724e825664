using System;
using BelvoTo.Utilities;
using BelvoTo.XRCore.Emulators;
using UnityEngine;

namespace BelvoTo.XRCore.Teleport
{
    /// <summary>
    /// Moves the user's rig to a point: at once, or over a short glide. Menus listen for the ray
    /// being aimed and for a teleport starting so they can get out of the way.
    /// </summary>
    public class TeleportManager : MonoSingleton<TeleportManager>
    {
        [SerializeField, Tooltip("Seconds a teleport that is not instant takes.")]
        private float _glideDuration = 0.25f;

        [SerializeField] private CoreMovementController _movementController;

        /// <summary>A teleport ray is being aimed.</summary>
        public event Action OnTeleportRayActive;

        /// <summary>A teleport starts towards this point.</summary>
        public event Action<Vector3> OnTeleportStarted;

        private Coroutine _glide;

        private Transform Rig
        {
            get
            {
                if (_movementController == null)
                {
                    _movementController = FindObjectOfType<CoreMovementController>();
                }
                if (_movementController != null)
                {
                    return _movementController.FootTransform;
                }
                var camera = Camera.main;
                return camera != null ? (camera.transform.parent != null ? camera.transform.parent : camera.transform) : null;
            }
        }

        internal void RayActivated()
        {
            OnTeleportRayActive?.Invoke();
        }

        /// <summary>Puts the rig's feet on the target, facing as the rotation faces.</summary>
        public void TeleportAction(Vector3 targetPosition, Quaternion worldRotation, bool instant) =>
            TeleportAction(targetPosition, worldRotation * Vector3.forward, instant);

        /// <summary>
        /// Puts the rig's feet on the target, facing the direction (level with the floor; a zero
        /// direction keeps the facing).
        /// </summary>
        public void TeleportAction(Vector3 targetPosition, Vector3 worldDirection, bool instant)
        {
            var rig = Rig;
            if (rig == null)
            {
                Debug.LogWarning("[TeleportManager] No rig to teleport");
                return;
            }
            OnTeleportStarted?.Invoke(targetPosition);
            var level = new Vector3(worldDirection.x, 0f, worldDirection.z);
            var rotation = level.sqrMagnitude < 1e-6f ? rig.rotation : Quaternion.LookRotation(level.normalized, Vector3.up);
            if (_glide != null)
            {
                StopCoroutine(_glide);
                _glide = null;
            }
            if (instant || _glideDuration <= 0f || !isActiveAndEnabled)
            {
                rig.SetPositionAndRotation(targetPosition, rotation);
                return;
            }
            _glide = StartCoroutine(Glide(rig, targetPosition, rotation));
        }

        private System.Collections.IEnumerator Glide(Transform rig, Vector3 target, Quaternion rotation)
        {
            var start = rig.position;
            var startRotation = rig.rotation;
            for (float t = 0f; t < _glideDuration; t += Time.deltaTime)
            {
                float k = t / _glideDuration;
                rig.SetPositionAndRotation(Vector3.Lerp(start, target, k), Quaternion.Slerp(startRotation, rotation, k));
                yield return null;
            }
            rig.SetPositionAndRotation(target, rotation);
            _glide = null;
        }
    }
}
