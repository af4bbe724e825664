/*
 * Holds the current session's type, whether the user authored its space, and its spatial audio
 * falloff. Starting, joining and leaving sessions is left to the handler. The falloff fields start
 * from the environment audio defaults, so a session begins with falloff on at a distance of 10.
 */
using System;
using System.Collections.Generic;
using BelvoTo.InternalBackend;
using Modules.BackendConnection;
using Synergy.StateManager;

namespace Synergy.SynergyAppState
{
    /// <summary>
    /// The shared space session the user is in (or starts, joins and leaves through its
    /// CallbackHandler, the multiplayer session code).
    /// </summary>
    public class SynergySessionState : StateHolder<SynergySessionState>
    {
        public interface ICallbackHandler
        {
            /// <summary>
            /// Only the space is required; the session name and password default to empty, with up
            /// to 25 players.
            /// </summary>
            void StartExistingContentSpaceSession(BackendFileInfo space, string sessionName = "", string password = "",
                int maxPlayers = 25, bool isPhysicalSpace = false, Dictionary<string, string> properties = null);
            void StartNewContentSpaceSession(BackendFileInfo environment, string sessionName, string password, int maxPlayers,
                bool isPhysicalSpace = false, bool openEditor = false);
            /// <summary>
            /// Joins a live room by its name; onFailed is the caller's hook for a join that does
            /// not succeed.
            /// </summary>
            void JoinLiveContentSpaceSession(string roomName, int maxPlayers, int currentPlayers, DateTime refreshed,
                string password, Dictionary<string, string> lobbyProperties, Action onFailed);
            void StartNewSynergyMeeting(BackendFileInfo space, SynergyMeeting meeting);
            void LeaveCurrentSpace();
        }

        public enum SpaceType
        {
            PUBLIC,
            PRIVATE,
        }

        public ICallbackHandler CallbackHandler;

        public StateField<SpaceType> CurrentSpaceType = new StateField<SpaceType>(SpaceType.PUBLIC);
        /// <summary>
        /// The user authored the space of the session (and may change it).
        /// </summary>
        public StateField<bool> AuthorInSession = new StateField<bool>(false);
        /// <summary>
        /// Each read of DefaultEnvironmentSettings builds a new instance, so these initializers
        /// share no defaults object.
        /// </summary>
        public StateField<bool> SpatialFalloffEnabled = new StateField<bool>(EnvironmentSettings.DefaultEnvironmentSettings.SpatialFalloffEnabled);
        public StateField<float> SpatialFalloff = new StateField<float>(EnvironmentSettings.DefaultEnvironmentSettings.SpatialFalloffDistance);
    }
}
