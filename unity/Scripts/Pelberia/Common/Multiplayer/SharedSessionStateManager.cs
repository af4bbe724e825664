using System;
using ExitGames.Client.Photon;
using Newtonsoft.Json;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;

namespace Pelberia.Common.Multiplayer
{
    /// <summary>
    /// Settings of the session that hold for everyone in it (whether drawing in the air is
    /// allowed). The state is kept with the room, so users joining later get it too.
    /// </summary>
    public class SharedSessionStateManager : MonoBehaviour, IInRoomCallbacks, IMatchmakingCallbacks
    {
        private const string RoomPropertyKey = "SharedSessionState";

        [Serializable]
        public class SharedSessionState
        {
            public bool ThreeDeeDrawingAllowed = true;
        }

        /// <summary>The state as this user sees it; change it, then broadcast it.</summary>
        public SharedSessionState State { get; private set; } = new SharedSessionState();

        /// <summary>The state arrived from the session (this user's broadcast included).</summary>
        public event Action<SharedSessionState> StateChanged;

        private void OnEnable() => PhotonNetwork.AddCallbackTarget(this);

        private void OnDisable() => PhotonNetwork.RemoveCallbackTarget(this);

        /// <summary>Sends the state to the session; outside a session it applies here only.</summary>
        public void BroadcastState()
        {
            var json = JsonConvert.SerializeObject(State);
            if (PhotonNetwork.InRoom)
            {
                PhotonNetwork.CurrentRoom.SetCustomProperties(new Hashtable { { RoomPropertyKey, json } });
            }
            else
            {
                Apply(json);
            }
        }

        private void Apply(string json)
        {
            State = JsonConvert.DeserializeObject<SharedSessionState>(json) ?? new SharedSessionState();
            StateChanged?.Invoke(State);
        }

        void IInRoomCallbacks.OnRoomPropertiesUpdate(Hashtable propertiesThatChanged)
        {
            if (propertiesThatChanged[RoomPropertyKey] is string json)
            {
                Apply(json);
            }
        }

        void IMatchmakingCallbacks.OnJoinedRoom()
        {
            if (PhotonNetwork.CurrentRoom.CustomProperties[RoomPropertyKey] is string json)
            {
                Apply(json);
            }
        }

        void IMatchmakingCallbacks.OnLeftRoom()
        {
            State = new SharedSessionState();
            StateChanged?.Invoke(State);
        }

        void IMatchmakingCallbacks.OnCreatedRoom() { }
        void IInRoomCallbacks.OnPlayerEnteredRoom(Player newPlayer) { }
        void IInRoomCallbacks.OnPlayerLeftRoom(Player otherPlayer) { }
        void IInRoomCallbacks.OnPlayerPropertiesUpdate(Player targetPlayer, Hashtable changedProps) { }
        void IInRoomCallbacks.OnMasterClientSwitched(Player newMasterClient) { }
    }
}
