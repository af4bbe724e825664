using Photon.Pun;
using Photon.Realtime;
using UnityEngine;

namespace Synergy.ApplicationUI
{
    /// <summary>The avatar of a user as other scripts see it: where it is.</summary>
    public interface IPlayerAvatar
    {
        Transform GetTransform();
    }

    /// <summary>A user's object in the session: whose it is, and the avatar that tracks them.</summary>
    [RequireComponent(typeof(PhotonView))]
    public class NetworkedPlayer : MonoBehaviour
    {
        public Player PhotonPlayer => GetComponent<PhotonView>().Owner;

        public IPlayerAvatar GetTrackedPlayer()
        {
            return GetComponentInChildren<IPlayerAvatar>();
        }
    }
}
