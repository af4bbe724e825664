using System;
using System.Collections.Generic;
using BelvoTo.InternalBackend;
using Synergy.SynergyAppState;

namespace BelvoTo.Multiplayer
{
    /// <summary>
    /// The connection to the sessions service: whether the app is connected, the live sessions
    /// it lists, and joining and leaving one.
    /// </summary>
    public interface IMatchMaker
    {
        /// <summary>The new and the old state.</summary>
        event Action<SynergyUserState.NetworkState, SynergyUserState.NetworkState> ConnectionStateChanged;
        event Action EventJoinRoomSucceeded;
        event Action EventLeftRoom;
        event Action<RoomEntry[]> EventRoomListUpdated;

        SynergyUserState.NetworkState State { get; }

        /// <summary>Set once the list of live sessions has come in.</summary>
        bool DidUpdateSessions { get; }

        /// <summary>The name others see for this user.</summary>
        string UserDisplayName { get; }

        IEnumerable<RoomEntry> GetLatestRoomList();
    }
}
