/*
 * Opens and closes shared spaces together with their rooms. Each Start or Join method first enters
 * a room named by MakeSessionId through the Photon matchmaker, then sets the published session
 * state's author flag, then loads or creates the space; a space that fails to open leaves again
 * through LeaveCurrentSpace. Init must run first, since it supplies the matchmaker and creates the
 * session state with this instance as its callback handler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BelvoTo.ContentSystem;
using BelvoTo.InternalBackend;
using BelvoTo.Multiplayer;
using BelvoTo.Utilities;
using Modules.BackendConnection;
using Pelberia.Common.Multiplayer.Avatars;
using Synergy.SynergyAppState;
using UnityEngine;

namespace Pelberia.Common.Multiplayer
{
    /// <summary>
    /// Shared space sessions: a session is a room named after its space, and starting, joining or
    /// leaving one opens or closes the space for the user (the session state's callbacks).
    /// </summary>
    public class SynergyMultiplayerManager : MonoSingleton<SynergyMultiplayerManager>, SynergySessionState.ICallbackHandler
    {
        /// <summary>Sessions of a saved space, of a new space (its environment) and of a meeting.</summary>
        public const string SpaceSessionType = "S";
        public const string EnvironmentSessionType = "E";
        public const string MeetingSessionType = "M";
        /// <summary>
        /// MakeSessionId turns this character into a space inside the name, so the name is always
        /// the first part when split.
        /// </summary>
        private const char SessionIdSeparator = '|';

        private IMatchMaker _matchMaker;
        private SynergySessionState _sessionState;

        public event Action<BackendFileInfo> OnJumpFailed;
        public event Action OnLeaveSession;

        public void Init(IMatchMaker matchMaker, MultiplayerStateManager multiplayerStateManager, MultiplayerManager multiplayerManager)
        {
            _matchMaker = matchMaker;
            // The session state is created and published only once; later Init calls only replace
            // the matchmaker.
            if (_sessionState == null)
            {
                _sessionState = new SynergySessionState { CallbackHandler = this };
                _sessionState.Publish();
            }
        }

        /// <summary>"name|type|id", the room name of a session: what users see, what kind of session it is, and the id of its space or meeting.</summary>
        public static string MakeSessionId(string name, string type, string id) =>
            $"{(name ?? "").Replace(SessionIdSeparator, ' ')}{SessionIdSeparator}{type}{SessionIdSeparator}{id}";

        /// <summary>
        /// "Lab|S|42" gives name "Lab", type "S", id "42"; "Lab" gives empty type and id, and null
        /// gives an empty name.
        /// </summary>
        public static void SplitSessionId(string sessionId, out string name, out string type, out string id)
        {
            var parts = (sessionId ?? "").Split(SessionIdSeparator);
            name = parts[0];
            type = parts.Length > 1 ? parts[1] : "";
            id = parts.Length > 2 ? parts[2] : "";
        }

        public async void StartExistingContentSpaceSession(BackendFileInfo space, string sessionName = "", string password = "", int maxPlayers = 25,
            bool isPhysicalSpace = false, Dictionary<string, string> properties = null)
        {
            // An empty session name falls back to the space's title. If the room cannot be
            // entered, nothing else happens: no author flag, no loading.
            if (!EnterRoom(MakeSessionId(string.IsNullOrEmpty(sessionName) ? space?.GetDisplayTitle() : sessionName, SpaceSessionType, space?.id),
                    maxPlayers, password, properties?.ToDictionary(p => p.Key, p => (object)p.Value)))
                return;
            _sessionState.AuthorInSession.Set(true);
            // A space that fails to load leaves the room again and is reported through
            // OnJumpFailed.
            if (!await MonoSingleton<ContentSpaceManager>.Instance.LoadContentSpace(space))
            {
                LeaveCurrentSpace();
                OnJumpFailed?.Invoke(space);
            }
        }

        public async void StartNewContentSpaceSession(BackendFileInfo environment, string sessionName, string password, int maxPlayers,
            bool isPhysicalSpace = false, bool openEditor = false)
        {
            if (!EnterRoom(MakeSessionId(sessionName, EnvironmentSessionType, environment?.id), maxPlayers, password, null))
                return;
            _sessionState.AuthorInSession.Set(true);
            // Unlike the existing-space start, a failed creation raises no OnJumpFailed.
            if (!await MonoSingleton<ContentSpaceManager>.Instance.CreateContentSpace(environment, sessionName, isPhysicalSpace))
                LeaveCurrentSpace();
        }

        public async void JoinLiveContentSpaceSession(string roomName, int maxPlayers, int currentPlayers, DateTime refreshed, string password,
            Dictionary<string, string> lobbyProperties, Action onFailed)
        {
            // The room name tells the joiner what to open: its id names the file, and type "E"
            // creates a space from that environment while any other type loads it as a saved
            // space.
            SplitSessionId(roomName, out _, out var type, out var id);
            var storage = MonoSingleton<ContentSpaceManager>.Instance.StorageManager;
            var (file, _) = await storage.GetNewestFileInfoAsync(id);
            // A missing file fails before any room is entered; both failures go through onFailed,
            // and the joiner is then not marked as author.
            if (file == null || !EnterRoom(roomName, maxPlayers, password, lobbyProperties?.ToDictionary(p => p.Key, p => (object)p.Value)))
            {
                onFailed?.Invoke();
                return;
            }
            _sessionState.AuthorInSession.Set(false);
            bool loaded = type == EnvironmentSessionType
                ? await MonoSingleton<ContentSpaceManager>.Instance.CreateContentSpace(file, roomName)
                : await MonoSingleton<ContentSpaceManager>.Instance.LoadContentSpace(file);
            if (!loaded)
            {
                LeaveCurrentSpace();
                onFailed?.Invoke();
            }
        }

        /// <summary>
        /// The meeting's session in its space; its room carries the meeting's title as its "DisplayName", by which the
        /// screenshots taken in it (the meeting's minutes) are described.
        /// </summary>
        public void StartNewSynergyMeeting(BackendFileInfo space, SynergyMeeting meeting)
        {
            string title = meeting?.title ?? space?.GetDisplayTitle();
            // The built id becomes the session name and is nested again: title "Review", meeting 7
            // and space 3 give the room "Review M 7|S|3".
            StartExistingContentSpaceSession(space, MakeSessionId(title, MeetingSessionType, meeting?.id),
                properties: new Dictionary<string, string> { { "DisplayName", title } });
        }

        public void LeaveCurrentSpace()
        {
            // Unloads the space, leaves the room only when the matchmaker is Photon's, then raises
            // OnLeaveSession.
            MonoSingleton<ContentSpaceManager>.SafeInstance?.UnloadContentSpace();
            (_matchMaker as PhotonMatchMaker)?.LeaveSession();
            OnLeaveSession?.Invoke();
        }

        /// <summary>Leaves this session's space for another (a portal's): the new space's session starts.</summary>
        public void JumpToNewContentSpace(BackendFileInfo space)
        {
            if (space == null)
            {
                OnJumpFailed?.Invoke(null);
                return;
            }
            // The old space and room are left first; the new session is named after the new
            // space's title.
            LeaveCurrentSpace();
            StartExistingContentSpaceSession(space);
        }

        private bool EnterRoom(string sessionId, int maxPlayers, string password, Dictionary<string, object> properties)
        {
            // Any other matchmaker, or a refused join, logs the error and returns false.
            if (_matchMaker is PhotonMatchMaker photon && photon.JoinOrCreateSession(sessionId, maxPlayers, password, properties))
                return true;
            Debug.LogError("[SynergyMultiplayerManager] Could not enter the session " + sessionId);
            return false;
        }
    }
}
