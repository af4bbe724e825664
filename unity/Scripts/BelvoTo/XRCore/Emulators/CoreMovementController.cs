using Synergy.StateManager;
using Synergy.SynergyAppState;
using UnityEngine;

namespace BelvoTo.XRCore.Emulators
{
    /// <summary>
    /// Moves the user's rig without a headset: the keys walk the feet (W/S forward and back, A/D
    /// sideways, Q/E turn) at the walking speed, and the head looks around on the rig. The keys do
    /// nothing while the movement input is locked.
    /// </summary>
    public class CoreMovementController : MonoBehaviour
    {
        /// <summary>Where the rig stands and how the head is turned on it.</summary>
        public class Pose
        {
            public Vector3 FootPosition;
            public Quaternion FootRotation;
            public Quaternion HeadLocalRotation;
        }

        [SerializeField] private Transform _footTransform;
        [SerializeField] private Transform _headTransform;
        [SerializeField, Tooltip("Metres per second.")] private float _walkSpeed = 1.5f;
        [SerializeField, Tooltip("Degrees per second.")] private float _turnSpeed = 90f;

        private float _customSpeed = -1f;

        /// <summary>The rig's root on the floor.</summary>
        public Transform FootTransform => _footTransform != null ? _footTransform : transform;

        /// <summary>The head (camera) on the rig.</summary>
        public Transform HeadTransform
        {
            get
            {
                if (_headTransform != null)
                {
                    return _headTransform;
                }
                var camera = Camera.main;
                return camera != null ? camera.transform : transform;
            }
        }

        private float Speed => _customSpeed > 0f ? _customSpeed : _walkSpeed;

        public Pose GetCurrentPose()
        {
            return new Pose
            {
                FootPosition = FootTransform.position,
                FootRotation = FootTransform.rotation,
                HeadLocalRotation = HeadTransform.localRotation,
            };
        }

        public void RestorePose(Pose pose)
        {
            FootTransform.SetPositionAndRotation(pose.FootPosition, pose.FootRotation);
            HeadTransform.localRotation = pose.HeadLocalRotation;
        }

        /// <summary>A walking speed of its own (a recording's camera path); zero or less goes back to the normal speed.</summary>
        public void SetCustomSpeed(float speed)
        {
            _customSpeed = speed;
        }

        private void Update()
        {
            if (SynergyStateManager.GetSingleton<NavigationInputState>(false)?.MovementLock.Value == true)
            {
                return;
            }
            var foot = FootTransform;
            float forward = Axis(KeyCode.W, KeyCode.UpArrow) - Axis(KeyCode.S, KeyCode.DownArrow);
            float sideways = Axis(KeyCode.D, KeyCode.RightArrow) - Axis(KeyCode.A, KeyCode.LeftArrow);
            float turn = Axis(KeyCode.E) - Axis(KeyCode.Q);
            if (forward == 0f && sideways == 0f && turn == 0f)
            {
                return;
            }
            // Walking follows where the head looks, level with the floor.
            var look = HeadTransform.forward;
            var level = new Vector3(look.x, 0f, look.z);
            level = level.sqrMagnitude < 1e-6f ? foot.forward : level.normalized;
            var right = Vector3.Cross(Vector3.up, level);
            foot.position += (level * forward + right * sideways) * (Speed * Time.deltaTime);
            foot.rotation = Quaternion.Euler(0f, turn * _turnSpeed * Time.deltaTime, 0f) * foot.rotation;
        }

        private static float Axis(params KeyCode[] keys)
        {
            foreach (var key in keys)
            {
                if (Input.GetKey(key))
                {
                    return 1f;
                }
            }
            return 0f;
        }
    }
}
