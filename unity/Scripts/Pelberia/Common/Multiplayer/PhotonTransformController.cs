/*
 * Keeps one transform's local pose in step across a session. Holder changes go through
 * HolderControl.SetHolderClientID to every client, then each frame only the holder sends its pose,
 * throttled and skipped while unchanged, and RpcSetPose applies it on the others' copies.
 * ControlledTransform must be set before anything is sent or applied.
 */
using Photon.Pun;
using UnityEngine;

namespace Pelberia.Common.Multiplayer
{
    /// <summary>
    /// Shares the pose of a transform in the session: the user holding it sends its pose as it
    /// moves, and everyone else's copy follows. Nobody holds it (-1) until someone grabs it.
    /// </summary>
    [RequireComponent(typeof(PhotonView))]
    public class PhotonTransformController : MonoBehaviour
    {
        /// <summary>Who holds the transform: the actor number of the user, or -1.</summary>
        public class HolderControl
        {
            private readonly PhotonTransformController _owner;

            internal HolderControl(PhotonTransformController owner)
            {
                _owner = owner;
            }

            public int HolderClientID { get; internal set; } = -1;

            /// <summary>
            /// With -1 (nobody) this is always false, so no one sends poses until a real actor
            /// number is set.
            /// </summary>
            public bool LocalIsHolder => HolderClientID >= 0 && PhotonNetwork.LocalPlayer.ActorNumber == HolderClientID;

            /// <summary>Hands the transform to a user (-1 lets go of it), for everyone in the session.</summary>
            public void SetHolderClientID(int actorNumber)
            {
                _owner.SendHolder(actorNumber);
            }
        }

        [SerializeField, Tooltip("Poses sent per second while held.")] private float _sendRate = 10f;

        private PhotonView _photonView;
        private float _nextSend;
        private Vector3 _lastPosition;
        private Quaternion _lastRotation;

        public Transform ControlledTransform { get; set; }

        public HolderControl HolderClientIDControl { get; private set; }

        private void Awake()
        {
            _photonView = GetComponent<PhotonView>();
            HolderClientIDControl = new HolderControl(this);
        }

        private void SendHolder(int actorNumber)
        {
            if (PhotonNetwork.InRoom && _photonView != null)
            {
                // AllBuffered includes the sender, so this client sets the id through RpcSetHolder
                // like every other, and Photon replays the call to users who join later.
                _photonView.RPC(nameof(RpcSetHolder), RpcTarget.AllBuffered, actorNumber);
            }
            else
            {
                RpcSetHolder(actorNumber);
            }
        }

        [PunRPC]
        private void RpcSetHolder(int actorNumber)
        {
            HolderClientIDControl.HolderClientID = actorNumber;
        }

        private void Update()
        {
            if (ControlledTransform == null || !HolderClientIDControl.LocalIsHolder || !PhotonNetwork.InRoom)
            {
                return;
            }
            if (Time.time < _nextSend)
            {
                return;
            }
            var position = ControlledTransform.localPosition;
            var rotation = ControlledTransform.localRotation;
            // An unmoved transform sends nothing and leaves _nextSend as it was, so the first move
            // after a pause goes out at once.
            if (position == _lastPosition && rotation == _lastRotation)
            {
                return;
            }
            // A _sendRate of 10 gives one send per 0.1 s; rates below 1 count as 1, so a zero rate
            // never divides by zero.
            _nextSend = Time.time + 1f / Mathf.Max(1f, _sendRate);
            _lastPosition = position;
            _lastRotation = rotation;
            _photonView.RPC(nameof(RpcSetPose), RpcTarget.Others, position, rotation);
        }

        [PunRPC]
        private void RpcSetPose(Vector3 localPosition, Quaternion localRotation)
        {
            // The holder ignores incoming poses, so poses still arriving from a previous holder
            // cannot override its own movement.
            if (ControlledTransform != null && !HolderClientIDControl.LocalIsHolder)
            {
                ControlledTransform.localPosition = localPosition;
                ControlledTransform.localRotation = localRotation;
            }
        }
    }
}
