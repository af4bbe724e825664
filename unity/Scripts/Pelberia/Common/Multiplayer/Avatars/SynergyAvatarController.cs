using BelvoTo.Multiplayer;
using BelvoTo.XRCore;
using Photon.Pun;
using UnityEngine;

namespace Pelberia.Common.Multiplayer.Avatars
{
    /// <summary>
    /// Moves a user's avatar with them: the local user's avatar follows their head and hands every
    /// frame (the network carries the pose to the others), and every avatar is known to the match
    /// maker as its user's object in the session.
    /// </summary>
    public class SynergyAvatarController : MonoBehaviour
    {
        [SerializeField] private SynergyAvatar _avatar;
        [SerializeField, Tooltip("How far below the eyes the avatar's body root is.")] private float _eyeHeight = 1.7f;

        private PhotonView _photonView;

        public SynergyAvatar Avatar => _avatar != null ? _avatar : _avatar = GetComponentInChildren<SynergyAvatar>();

        private bool IsLocal => _photonView == null || _photonView.IsMine;

        private void Start()
        {
            _photonView = GetComponent<PhotonView>();
            if (_photonView != null && MatchMakerReference.Implementation is PhotonMatchMaker matchMaker)
            {
                matchMaker.RegisterNetworkedPlayer(_photonView.IsRoomView ? PhotonNetwork.MasterClient?.ActorNumber ?? 0 : _photonView.OwnerActorNr, gameObject);
            }
        }

        private void LateUpdate()
        {
            if (!IsLocal || Avatar == null)
            {
                return;
            }
            var devices = BaseXRDeviceManager.SafeInstance;
            var head = devices != null ? devices.CameraRigHead : Camera.main != null ? Camera.main.transform : null;
            if (head == null)
            {
                return;
            }
            // The body stands under the head, turned as the head is turned about the vertical.
            var level = new Vector3(head.forward.x, 0f, head.forward.z);
            var facing = level.sqrMagnitude < 1e-6f ? transform.rotation : Quaternion.LookRotation(level.normalized, Vector3.up);
            transform.SetPositionAndRotation(head.position - Vector3.up * _eyeHeight, facing);
            var avatarHead = Avatar.GetHeadTransform();
            if (avatarHead != transform)
            {
                avatarHead.rotation = head.rotation;
            }
            if (devices != null)
            {
                Follow(Avatar.LeftHandTrackerObject, devices, BaseXRDeviceManager.XRDeviceType.LeftHandGrip);
                Follow(Avatar.RightHandTrackerObject, devices, BaseXRDeviceManager.XRDeviceType.RightHandGrip);
            }
        }

        private static void Follow(GameObject tracker, BaseXRDeviceManager devices, BaseXRDeviceManager.XRDeviceType device)
        {
            if (tracker != null && devices.ActiveDevices.TryGetValue(device, out var hand) && hand != null)
            {
                tracker.transform.SetPositionAndRotation(hand.position, hand.rotation);
            }
        }
    }
}
