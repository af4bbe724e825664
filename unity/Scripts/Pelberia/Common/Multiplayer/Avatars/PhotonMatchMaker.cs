/*
 * Connects to Photon as one step of the app login, keeps a small table of the sessions this client
 * entered, and joins or leaves their rooms while reporting its own network state. Awake makes it
 * the match maker and, once the user state exists, follows the login state. OnLoginStateChanged
 * starts the connection, and OnConnectedToMaster then marks the user state connected and lets the
 * login move on. JoinOrCreateSession remembers which state to return to, and OnJoinedRoom and
 * OnLeftRoom switch between the room state and that remembered state. Photon callbacks arrive only
 * while the component is enabled, because OnEnable and OnDisable add and remove it as a callback
 * target.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BelvoTo.InternalBackend;
using BelvoTo.Multiplayer;
using Photon.Pun;
using Photon.Realtime;
using Synergy.StateManager;
using Synergy.SynergyAppState;
using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;

namespace Pelberia.Common.Multiplayer.Avatars
{
    /// <summary>
    /// The matchmaker over Photon: connects (offline when no Photon server is reachable, as here),
    /// lists the live sessions, and enters and leaves a session's room, telling the user state
    /// how connected the app is.
    /// </summary>
    public class PhotonMatchMaker : MonoBehaviour, IMatchMaker, IConnectionCallbacks, IMatchmakingCallbacks
    {
        /// <summary>
        /// Starts at Unknown; SetState reports only real changes to it.
        /// </summary>
        private SynergyUserState.NetworkState _state = SynergyUserState.NetworkState.Unknown;
        /// <summary>
        /// Restored on leaving a room. JoinOrCreateSession overwrites it only from states ordered
        /// below JoiningOrCreatingServerRoom, so a room-level state is never saved here.
        /// </summary>
        private SynergyUserState.NetworkState _stateOutsideRoom = SynergyUserState.NetworkState.LoggedInAndSynched;
        /// <summary>
        /// Sessions entered by this client, keyed by session name; only JoinOrCreateSession adds
        /// entries, so a second join under the same name replaces the first.
        /// </summary>
        private readonly Dictionary<string, RoomEntry> _rooms = new Dictionary<string, RoomEntry>();
        /// <summary>
        /// Session objects by actor number; entries for destroyed objects stay until
        /// GetNetworkedPlayersObjects prunes them, and leaving the room or disconnecting empties
        /// it.
        /// </summary>
        private readonly Dictionary<int, GameObject> _networkedPlayers = new Dictionary<int, GameObject>();
        private SynergyUserState _userState;

        /// <summary>
        /// Arguments are the new state first, then the previous one.
        /// </summary>
        public event Action<SynergyUserState.NetworkState, SynergyUserState.NetworkState> ConnectionStateChanged;
        public event Action EventJoinRoomSucceeded;
        public event Action EventLeftRoom;
        public event Action<RoomEntry[]> EventRoomListUpdated;

        public SynergyUserState.NetworkState State => _state;
        public bool DidUpdateSessions { get; private set; }

        /// <summary>
        /// Picks the backend display name when it is non-empty, else the login name, else an empty
        /// string; either lookup may give null, which falls through to the next choice.
        /// </summary>
        public string UserDisplayName =>
            SynergyStateManager.GetSingleton<SynergyBackendUserSettings>(false)?.UserDisplayName.Value is { Length: > 0 } name
                ? name
                : SynergyStateManager.GetSingleton<SynergyUserState>(false)?.UserLoginName.Value ?? "";

        private void Awake()
        {
            MatchMakerReference.Implementation = this;
            // Until the user state exists, _userState stays null and OnConnectedToMaster skips its
            // user-state updates.
            SynergyStateManager.WaitForSingleton<SynergyUserState>(this, () =>
            {
                _userState = SynergyStateManager.GetSingleton<SynergyUserState>();
                SynergyStateManager.Subscribe(this, OnLoginStateChanged, _userState.UserLoginState);
            });
        }

        private void OnDestroy()
        {
            SynergyStateManager.ClearAllSubscriptions(this);
        }

        /// <summary>
        /// The Photon step of the login: once the workspace is ready the app connects under the
        /// user's name (if it is not connected yet), and the login moves on when the connection stands. Logging out disconnects.
        /// </summary>
        private void OnLoginStateChanged()
        {
            var loginState = _userState.UserLoginState.Value;
            if (loginState == SynergyUserState.LoginState.Ready && !PhotonNetwork.IsConnected)
            {
                // The login waits in PhotonSyncWait; OnConnectedToMaster later calls
                // PhotonParametersUnpacked to move it on.
                _userState.UserLoginState.Set(SynergyUserState.LoginState.PhotonSyncWait);
                // The name is set before connecting, so it is in place when the connection is
                // made.
                PhotonNetwork.NickName = UserDisplayName;
                SetState(SynergyUserState.NetworkState.Connecting);
                _userState.PhotonState.Set(SynergyUserState.PhotonConnectionState.Connecting);
                PhotonNetwork.ConnectUsingSettings();
            }
            else if (loginState == SynergyUserState.LoginState.Ready)
            {
                // Another workspace picked while connected: the connection stands, so the login moves on at once.
                _userState.UserLoginState.Set(SynergyUserState.LoginState.PhotonSyncWait);
                // Already connected, so no OnConnectedToMaster will follow; this call takes its
                // place.
                _userState.CallbackHandler?.PhotonParametersUnpacked();
            }
            else if (loginState <= SynergyUserState.LoginState.NotLoggedIn && PhotonNetwork.IsConnected)
            {
                // Relies on the enum order: every login state at or below NotLoggedIn counts as
                // logged out.
                PhotonNetwork.Disconnect();
            }
        }

        /// <summary>Registers the object that stands for a user in the session (their avatar).</summary>
        public void RegisterNetworkedPlayer(int actorNumber, GameObject playerObject)
        {
            _networkedPlayers[actorNumber] = playerObject;
        }

        /// <summary>The objects of the users in the session, by actor number.</summary>
        public Dictionary<int, GameObject> GetNetworkedPlayersObjects()
        {
            // The list is materialised first so the dictionary is not changed while it is being
            // enumerated; Unity's null check also catches destroyed objects.
            foreach (var gone in _networkedPlayers.Where(p => p.Value == null).Select(p => p.Key).ToList())
                _networkedPlayers.Remove(gone);
            // A copy, so callers cannot change the registry.
            return new Dictionary<int, GameObject>(_networkedPlayers);
        }

        private void OnEnable() => PhotonNetwork.AddCallbackTarget(this);

        private void OnDisable() => PhotonNetwork.RemoveCallbackTarget(this);

        public IEnumerable<RoomEntry> GetLatestRoomList() => _rooms.Values.ToList();

        /// <summary>Enters the session's room (made when nobody is in it), with its properties for those who list it.</summary>
        public bool JoinOrCreateSession(string sessionName, int maxPlayers, string password, Dictionary<string, object> properties)
        {
            // The join below is sent straight away, without waiting for this connection to finish.
            if (!PhotonNetwork.IsConnected)
                PhotonNetwork.ConnectUsingSettings();
            if (PhotonNetwork.InRoom)
                PhotonNetwork.LeaveRoom();
            // A null properties argument is treated as empty.
            var roomProperties = new Hashtable();
            foreach (var property in properties ?? new Dictionary<string, object>())
                roomProperties[property.Key] = property.Value;
            // The state to go back to on leaving is this match maker's own (the user state only mirrors it).
            if (_state < SynergyUserState.NetworkState.JoiningOrCreatingServerRoom)
                _stateOutsideRoom = _state;
            // Reported before the request, so listeners see the joining state even when the
            // request fails.
            SetState(SynergyUserState.NetworkState.JoiningOrCreatingServerRoom);
            // On failure the saved state comes back and the session table is left unchanged.
            if (!PhotonNetwork.JoinOrCreateRoom(sessionName, new RoomOptions { CustomRoomProperties = roomProperties }, TypedLobby.Default))
            {
                SetState(_stateOutsideRoom);
                return false;
            }
            // Usually recorded before the room is actually joined, so CurrentPlayers falls back to
            // 1; property values are stored as their ToString text.
            _rooms[sessionName] = new RoomEntry
            {
                Name = sessionName,
                MaxPlayers = maxPlayers,
                CurrentPlayers = PhotonNetwork.CurrentRoom?.PlayerCount ?? 1,
                Password = password ?? "",
                Refreshed = DateTime.UtcNow,
                LobbyProperties = (properties ?? new Dictionary<string, object>()).ToDictionary(p => p.Key, p => p.Value?.ToString()),
            };
            UpdateRoomList();
            return true;
        }

        /// <summary>
        /// Outside a room nothing happens; OnLeftRoom does the cleanup.
        /// </summary>
        public void LeaveSession()
        {
            if (PhotonNetwork.InRoom)
                PhotonNetwork.LeaveRoom();
        }

        private void SetState(SynergyUserState.NetworkState state)
        {
            if (state == _state)
                return;
            var old = _state;
            _state = state;
            ConnectionStateChanged?.Invoke(state, old);
        }

        private void UpdateRoomList()
        {
            // Stays true once set.
            DidUpdateSessions = true;
            EventRoomListUpdated?.Invoke(_rooms.Values.ToArray());
        }

        public void OnConnected() { }

        /// <summary>
        /// Listeners see two changes in a row: ConnectedToMasterServer, then LoggedInAndSynched
        /// after the login callback and the session list.
        /// </summary>
        public void OnConnectedToMaster()
        {
            SetState(SynergyUserState.NetworkState.ConnectedToMasterServer);
            if (_userState != null)
            {
                _userState.PhotonState.Set(SynergyUserState.PhotonConnectionState.Connected);
                _userState.CallbackHandler?.PhotonParametersUnpacked();
            }
            UpdateRoomList();
            SetState(SynergyUserState.NetworkState.LoggedInAndSynched);
        }

        public void OnDisconnected(DisconnectCause cause)
        {
            // The session table and the state to go back to are kept; only the avatars and the
            // state are reset.
            _networkedPlayers.Clear();
            _userState?.PhotonState.Set(SynergyUserState.PhotonConnectionState.Disconnected);
            SetState(SynergyUserState.NetworkState.Disconnected);
        }

        public void OnCreatedRoom() { }

        public void OnJoinedRoom()
        {
            SetState(SynergyUserState.NetworkState.Connected);
            EventJoinRoomSucceeded?.Invoke();
        }

        public void OnLeftRoom()
        {
            _networkedPlayers.Clear();
            // Removes the first session the table yields.
            var roomName = _rooms.Keys.FirstOrDefault();
            if (roomName != null)
                _rooms.Remove(roomName);
            // Returns to the state saved by JoinOrCreateSession.
            SetState(_stateOutsideRoom);
            EventLeftRoom?.Invoke();
            // EventLeftRoom is raised before the list update.
            UpdateRoomList();
        }
    }
}
