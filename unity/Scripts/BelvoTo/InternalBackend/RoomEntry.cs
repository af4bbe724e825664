using System;
using System.Collections.Generic;

namespace BelvoTo.InternalBackend
{
    /// <summary>
    /// A live multi-user session (a room of the match maker) as the session lists show it: its
    /// name, players, password, lobby properties and when it was last seen.
    /// </summary>
    public struct RoomEntry
    {
        public string Name;
        public int CurrentPlayers;
        public int MaxPlayers;
        public string Password;
        public Dictionary<string, string> LobbyProperties;
        public DateTime Refreshed;
    }
}
