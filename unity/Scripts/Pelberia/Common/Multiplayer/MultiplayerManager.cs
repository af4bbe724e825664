using System;
using System.Collections.Generic;
using System.Linq;
using Photon.Pun;
using Photon.Realtime;
using Synergy.SynergyAppState;
using UnityEngine;

namespace Pelberia.Common.Multiplayer
{
    /// <summary>
    /// The session (Photon room) the user is in: who is in it, and when the user joins or leaves it
    /// or someone else leaves. Follows the room through Photon's callbacks.
    /// </summary>
    public class MultiplayerManager : MonoBehaviour, IMatchmakingCallbacks, IInRoomCallbacks
    {
        /// <summary>A user in the session as the others see them.</summary>
        public struct SessionUser
        {
            public int ActorNumber;
            public string UserName;
            public string UserEmailName;
            public PlatformState.Type Platform;
        }

        public event Action JoinedSession;
        public event Action LeftSession;
        /// <summary>The user's id and name.</summary>
        public event Action<string, string> UserLeftSession;
        public event Action PlayerPropsChanged;

        /// <summary>This user in the session, when in one.</summary>
        public SessionUser? localSessionUser => InSession() ? ToSessionUser(PhotonNetwork.LocalPlayer) : (SessionUser?)null;

        private void OnEnable() => PhotonNetwork.AddCallbackTarget(this);

        private void OnDisable() => PhotonNetwork.RemoveCallbackTarget(this);

        public bool InSession() => PhotonNetwork.InRoom;

        public IReadOnlyList<SessionUser> GetActiveSessionUsers() =>
            PhotonNetwork.InRoom ? PhotonNetwork.PlayerList.Select(ToSessionUser).ToList() : new List<SessionUser>();

        /// <summary>Takes an object spawned for the session out of it (for everyone).</summary>
        public void DeleteObject(GameObject obj)
        {
            if (obj == null)
                return;
            if (obj.GetComponent<PhotonView>() != null && PhotonNetwork.InRoom)
                PhotonNetwork.Destroy(obj);
            else
                Destroy(obj);
        }

        /// <summary>The local user carries their own sign-in name and platform; others are known by their number.</summary>
        private static SessionUser ToSessionUser(Player player)
        {
            bool local = player == PhotonNetwork.LocalPlayer;
            var userState = local ? Synergy.StateManager.SynergyStateManager.GetSingleton<SynergyUserState>(false) : null;
            var platform = local ? Synergy.StateManager.SynergyStateManager.GetSingleton<PlatformState>(false) : null;
            return new SessionUser
            {
                ActorNumber = player.ActorNumber,
                UserName = userState?.UserLoginName.Value ?? player.ToString(),
                UserEmailName = userState?.UserLoginName.Value,
                Platform = platform?.PlatformType ?? PlatformState.Type.DESKTOP,
            };
        }

        public void OnJoinedRoom() => JoinedSession?.Invoke();
        public void OnLeftRoom() => LeftSession?.Invoke();
        public void OnCreatedRoom() { }

        public void OnPlayerEnteredRoom(Player newPlayer) => PlayerPropsChanged?.Invoke();

        public void OnPlayerLeftRoom(Player otherPlayer)
        {
            var user = ToSessionUser(otherPlayer);
            UserLeftSession?.Invoke(otherPlayer.ActorNumber.ToString(), user.UserName);
        }

        public void OnRoomPropertiesUpdate(ExitGames.Client.Photon.Hashtable propertiesThatChanged) { }
        public void OnPlayerPropertiesUpdate(Player targetPlayer, ExitGames.Client.Photon.Hashtable changedProps) => PlayerPropsChanged?.Invoke();
        public void OnMasterClientSwitched(Player newMasterClient) { }
    }
}
