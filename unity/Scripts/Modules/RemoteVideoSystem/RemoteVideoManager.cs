using System;
using Photon.Pun;
using UnityEngine;

namespace Modules.RemoteVideoSystem
{
    /// <summary>
    /// The video link between two users of a session: one asks to connect, the other accepts or
    /// declines, and either may disconnect. The remote user's frames arrive in RemoteTexture.
    /// </summary>
    [RequireComponent(typeof(PhotonView))]
    public class RemoteVideoManager : MonoBehaviour
    {
        private const float DefaultAspectRatio = 16f / 9f;

        private PhotonView _photonView;

        /// <summary>The actor number of the user the link is with, or -1.</summary>
        public int ConnectedActor { get; private set; } = -1;

        /// <summary>The actor number of the user a connect request was sent to and not yet answered, or -1.</summary>
        public int PendingActor { get; private set; } = -1;

        /// <summary>The last frame of the remote user's video.</summary>
        public Texture RemoteTexture { get; set; }

        /// <summary>A package arrived: its type, the sender and its content (a request or a response).</summary>
        public event Action<RemoteVideoPackageType, int, int> PackageReceived;

        private void Awake()
        {
            _photonView = GetComponent<PhotonView>();
        }

        /// <summary>Width over height of the remote video (16:9 until a frame arrives).</summary>
        public float GetRemoteVideoAspectRatio()
        {
            if (RemoteTexture == null || RemoteTexture.height == 0)
            {
                return DefaultAspectRatio;
            }
            return (float)RemoteTexture.width / RemoteTexture.height;
        }

        /// <summary>Asks a user of the session for a video link; false when they are not in the session.</summary>
        public bool RequestConnect(int actorNumber)
        {
            if (!Send(actorNumber, RemoteVideoPackageType.Request, (int)RemoteVideoRequest.Connect))
            {
                return false;
            }
            PendingActor = actorNumber;
            return true;
        }

        public void Disconnect()
        {
            int other = ConnectedActor >= 0 ? ConnectedActor : PendingActor;
            ConnectedActor = -1;
            PendingActor = -1;
            RemoteTexture = null;
            if (other >= 0)
            {
                Send(other, RemoteVideoPackageType.Request, (int)RemoteVideoRequest.Disconnect);
            }
        }

        public void Respond(int actorNumber, bool accept)
        {
            if (accept)
            {
                ConnectedActor = actorNumber;
            }
            Send(actorNumber, RemoteVideoPackageType.Response, (int)(accept ? RemoteVideoResponse.Accept : RemoteVideoResponse.Decline));
        }

        private bool Send(int actorNumber, RemoteVideoPackageType type, int content)
        {
            var player = PhotonNetwork.CurrentRoom?.GetPlayer(actorNumber);
            if (player == null || _photonView == null)
            {
                Debug.LogWarning($"[RemoteVideoManager] No user {actorNumber} in the session to send the {type} to");
                return false;
            }
            _photonView.RPC(nameof(RpcReceivePackage), player, (int)type, PhotonNetwork.LocalPlayer.ActorNumber, content);
            return true;
        }

        [PunRPC]
        private void RpcReceivePackage(int type, int sender, int content)
        {
            var packageType = (RemoteVideoPackageType)type;
            if (packageType == RemoteVideoPackageType.Response && sender == PendingActor)
            {
                PendingActor = -1;
                if ((RemoteVideoResponse)content == RemoteVideoResponse.Accept)
                {
                    ConnectedActor = sender;
                }
            }
            else if (packageType == RemoteVideoPackageType.Request && (RemoteVideoRequest)content == RemoteVideoRequest.Disconnect && sender == ConnectedActor)
            {
                ConnectedActor = -1;
                RemoteTexture = null;
            }
            PackageReceived?.Invoke(packageType, sender, content);
        }
    }
}
