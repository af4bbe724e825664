/*
 * Keeps track of the participants in the current Photon room, using their player custom
 * properties. On joining, it publishes the local user's id, name, login name and platform as
 * properties, then rebuilds a table keyed by actor number from Photon's player list. Entering
 * players, property updates and leaving players keep that table current and raise events. The
 * table lets UserLeftSession still report a leaver's id and name from their last known properties.
 * Registration as a Photon callback target happens in Awake and is removed in OnDestroy, so
 * callbacks arrive for the object's whole lifetime, whether it is enabled or not.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using Photon.Pun;
using Photon.Realtime;
using Synergy.StateManager;
using Synergy.SynergyAppState;
using UnityEngine;

namespace Pelberia.Common.Multiplayer
{
    /// <summary>
    /// The users of the session the local user is in: each player's name, email and platform
    /// travel as player properties, so every participant sees who is there and on what device.
    /// </summary>
    public class MultiplayerManager : MonoBehaviour, IMatchmakingCallbacks, IInRoomCallbacks
    {
        /// <summary>
        /// Property keys that every participant reads and writes, so all clients must use the same
        /// strings.
        /// </summary>
        private const string UserIdKey = "UserId";
        private const string UserNameKey = "UserName";
        private const string UserEmailKey = "UserEmail";
        private const string PlatformKey = "Platform";

        /// <summary>A participant of the session as the player properties describe it.</summary>
        public struct SessionUser
        {
            public int ActorNumber;
            public string UserId;
            public string UserName;
            public string UserEmailName;
            /// <summary>
            /// NotSet when the property is missing or is not an int.
            /// </summary>
            public PlatformState.Type Platform;
            public Player PhotonPlayer;
        }

        public event Action JoinedSession;
        public event Action LeftSession;
        /// <summary>Another user left: their user id and name.</summary>
        public event Action<string, string> UserLeftSession;
        public event Action PlayerPropsChanged;

        /// <summary>
        /// Filled on joining, kept up to date by the room callbacks, and emptied on leaving.
        /// </summary>
        private readonly Dictionary<int, SessionUser> _usersByActor = new Dictionary<int, SessionUser>();
        private SynergyUserState _userState;
        private PlatformState _platformState;

        /// <summary>The local user while in a session.</summary>
        public SessionUser? localSessionUser { get; private set; }

        private void Awake()
        {
            PhotonNetwork.AddCallbackTarget(this);
            // Both states may still be null when properties are published; the values then fall
            // back to empty strings and NotSet.
            SynergyStateManager.WaitForSingleton<SynergyUserState>(this, () => _userState = SynergyStateManager.GetSingleton<SynergyUserState>());
            SynergyStateManager.WaitForSingleton<PlatformState>(this, () => _platformState = SynergyStateManager.GetSingleton<PlatformState>());
        }

        private void OnDestroy()
        {
            PhotonNetwork.RemoveCallbackTarget(this);
            SynergyStateManager.ClearAllSubscriptions(this);
        }

        public bool InSession()
        {
            return PhotonNetwork.InRoom;
        }

        /// <summary>The users of the session (the local one included), by actor number.</summary>
        public IReadOnlyList<SessionUser> GetActiveSessionUsers()
        {
            if (!PhotonNetwork.InRoom)
            {
                return Array.Empty<SessionUser>();
            }
            // Built fresh from Photon on each call, not from _usersByActor, so it includes users
            // whose properties have not arrived yet, with fallback values.
            return PhotonNetwork.PlayerList.Select(ToSessionUser).ToList();
        }

        /// <summary>
        /// Removes a networked object for everyone; only its owner may, so another user's object
        /// is handed to the local user first.
        /// </summary>
        public void DeleteObject(GameObject networkedObject)
        {
            if (networkedObject == null)
            {
                return;
            }
            var view = networkedObject.GetComponent<PhotonView>();
            // Without a view, or outside a session, the object is only removed locally.
            if (view == null || !InSession())
            {
                Destroy(networkedObject);
                return;
            }
            if (!view.IsMine)
            {
                // Ownership is taken first, because only the owner may destroy a networked object.
                view.TransferOwnership(PhotonNetwork.LocalPlayer);
            }
            PhotonNetwork.Destroy(networkedObject);
        }

        private static SessionUser ToSessionUser(Player player)
        {
            // A missing or non-string value falls back to an empty id and email, or to the
            // NickName for the name.
            var properties = player.CustomProperties;
            return new SessionUser
            {
                ActorNumber = player.ActorNumber,
                UserId = properties[UserIdKey] as string ?? "",
                UserName = properties[UserNameKey] as string ?? player.NickName,
                UserEmailName = properties[UserEmailKey] as string ?? "",
                Platform = properties[PlatformKey] is int platform ? (PlatformState.Type)platform : PlatformState.Type.NotSet,
                PhotonPlayer = player,
            };
        }

        /// <summary>Tells the other participants who the local user is.</summary>
        private void PublishLocalUser()
        {
            var local = PhotonNetwork.LocalPlayer;
            // Platform is stored as an int, which is what ToSessionUser's is-int check expects.
            local.SetCustomProperties(new Hashtable
            {
                { UserIdKey, _userState?.HashUserName.Value ?? "" },
                { UserNameKey, string.IsNullOrEmpty(local.NickName) ? _userState?.UserName.Value ?? "" : local.NickName },
                { UserEmailKey, _userState?.UserLoginName.Value ?? "" },
                { PlatformKey, (int)(_platformState?.PlatformType ?? PlatformState.Type.NotSet) },
            });
            // Set here at once; OnPlayerPropertiesUpdate refreshes it again when the update comes
            // back.
            localSessionUser = ToSessionUser(local);
        }

        void IMatchmakingCallbacks.OnCreatedRoom()
        {
        }

        void IMatchmakingCallbacks.OnJoinedRoom()
        {
            // The local user's properties are published first; then the table is rebuilt from
            // scratch with everyone present.
            PublishLocalUser();
            _usersByActor.Clear();
            foreach (var user in GetActiveSessionUsers())
            {
                _usersByActor[user.ActorNumber] = user;
            }
            JoinedSession?.Invoke();
        }

        void IMatchmakingCallbacks.OnLeftRoom()
        {
            _usersByActor.Clear();
            localSessionUser = null;
            LeftSession?.Invoke();
        }

        void IInRoomCallbacks.OnPlayerEnteredRoom(Player newPlayer)
        {
            // The newcomer's properties may still be incomplete; OnPlayerPropertiesUpdate
            // refreshes the entry later.
            _usersByActor[newPlayer.ActorNumber] = ToSessionUser(newPlayer);
            PlayerPropsChanged?.Invoke();
        }

        void IInRoomCallbacks.OnPlayerLeftRoom(Player otherPlayer)
        {
            // Prefers the last known entry and falls back to the leaving player's current
            // properties.
            var user = _usersByActor.TryGetValue(otherPlayer.ActorNumber, out var known) ? known : ToSessionUser(otherPlayer);
            _usersByActor.Remove(otherPlayer.ActorNumber);
            UserLeftSession?.Invoke(user.UserId, user.UserName);
        }

        void IInRoomCallbacks.OnRoomPropertiesUpdate(Hashtable propertiesThatChanged)
        {
        }

        void IInRoomCallbacks.OnPlayerPropertiesUpdate(Player targetPlayer, Hashtable changedProps)
        {
            // Each update rebuilds the whole entry from all of the player's properties, not just
            // the changed ones.
            _usersByActor[targetPlayer.ActorNumber] = ToSessionUser(targetPlayer);
            if (targetPlayer == PhotonNetwork.LocalPlayer)
            {
                localSessionUser = _usersByActor[targetPlayer.ActorNumber];
            }
            PlayerPropsChanged?.Invoke();
        }

        void IInRoomCallbacks.OnMasterClientSwitched(Player newMasterClient)
        {
        }
    }
}
