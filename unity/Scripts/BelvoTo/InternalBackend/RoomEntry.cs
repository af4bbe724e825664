using System;
using System.Collections.Generic;

namespace BelvoTo.InternalBackend
{
    /// <summary>A live session (room) as the matchmaker lists it: its name, how full it is, its password and the properties it was opened with.</summary>
    public struct RoomEntry
    {
        public string Name;
        public int CurrentPlayers;
        public int MaxPlayers;
        /// <summary>The password's hash (empty for an open session).</summary>
        public string Password;
        public DateTime Refreshed;
        public Dictionary<string, object> LobbyProperties;
    }
}
