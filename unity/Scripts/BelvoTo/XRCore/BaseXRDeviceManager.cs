using System.Collections.Generic;
using BelvoTo.Utilities;
using UnityEngine;

namespace BelvoTo.XRCore
{
    /// <summary>
    /// The XR devices the user has (head, hands, controllers) as tracked transforms in the scene,
    /// and the camera rig the head carries. Without an XR device the main camera is the head.
    /// </summary>
    public class BaseXRDeviceManager : MonoSingleton<BaseXRDeviceManager>
    {
        public enum XRDeviceType
        {
            Head,
            LeftHandGrip,
            RightHandGrip,
            LeftHandPointer,
            RightHandPointer,
            Hand_Left,
            Hand_Right,
            Hand_Lost,
        }

        /// <summary>The cameras of the rig: the head's, and any extra one (a spectator view).</summary>
        public class CameraSetup
        {
            public Camera MainCamera;
            public List<Camera> AdditionalCameras = new List<Camera>();
        }

        [SerializeField] private Transform _cameraRigHead;
        [SerializeField] private float _eyeHeight = 1.7f;

        public Dictionary<XRDeviceType, Transform> ActiveDevices { get; } = new Dictionary<XRDeviceType, Transform>();

        public CameraSetup ActiveCameraSetup { get; } = new CameraSetup();

        /// <summary>The head of the camera rig (the main camera when no headset is tracked).</summary>
        public Transform CameraRigHead
        {
            get
            {
                if (_cameraRigHead != null)
                    return _cameraRigHead;
                var camera = Camera.main;
                return camera != null ? camera.transform : transform;
            }
        }

        /// <summary>Where the user's feet are: on the floor of the rig below the head (the rig's height, or eye height below the head when it has none).</summary>
        public Vector3 EstimateFeetPosition()
        {
            var head = CameraRigHead;
            var rig = head.parent;
            float floorY = rig != null ? rig.position.y : head.position.y - _eyeHeight;
            return new Vector3(head.position.x, floorY, head.position.z);
        }

        /// <summary>Lets a controller vibrate; nothing happens without XR controllers.</summary>
        public void ActivateControllerRumble(float duration, float amplitude, bool left, bool right)
        {
            if (!ActiveDevices.ContainsKey(XRDeviceType.LeftHandGrip) && !ActiveDevices.ContainsKey(XRDeviceType.RightHandGrip))
                return;
            Debug.Log($"[BaseXRDeviceManager] Rumble {amplitude} for {duration}s on {(left ? "left " : "")}{(right ? "right" : "")}");
        }
    }
}
