// Stand-in for Photon Realtime and Photon's common types (Photon PUN 2: namespaces Photon.Realtime and
// ExitGames.Client.Photon): the player, the room with its custom properties, the callback interfaces and the client
// that keeps the callback targets. There is no server: the client connects only in offline mode, and the room is a
// room of the local player alone (see PhotonNetwork).
using System;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;

namespace ExitGames.Client.Photon
{
    /// <summary>Photon's Hashtable: a dictionary whose indexer answers null for a missing key.</summary>
    public class Hashtable : Dictionary<object, object>
    {
        public new object this[object key]
        {
            get => TryGetValue(key, out object value) ? value : null;
            set => base[key] = value;
        }
    }
}

namespace Photon.Realtime
{
    public class Player
    {
        internal Player(int actorNumber)
        {
            ActorNumber = actorNumber;
        }

        public int ActorNumber { get; internal set; }

        public string NickName { get; set; } = "";

        public Hashtable CustomProperties { get; } = new Hashtable();

        /// <summary>Merges the properties (a null value removes one) and tells the in-room callback targets.</summary>
        public bool SetCustomProperties(Hashtable propertiesToSet)
        {
            if (propertiesToSet == null || propertiesToSet.Count == 0)
                return false;
            foreach (KeyValuePair<object, object> property in propertiesToSet)
            {
                if (property.Value == null)
                    CustomProperties.Remove(property.Key);
                else
                    CustomProperties[property.Key] = property.Value;
            }
            if (Pun.PhotonNetwork.InRoom)
                Pun.PhotonNetwork.NetworkingClient.Raise<IInRoomCallbacks>(t => t.OnPlayerPropertiesUpdate(this, propertiesToSet));
            return true;
        }

        public override string ToString() => "#" + ActorNumber.ToString("00") + " '" + NickName + "'";
    }

    public class RoomOptions
    {
        public int MaxPlayers { get; set; }

        public Hashtable CustomRoomProperties { get; set; }
    }

    public class TypedLobby
    {
        public static readonly TypedLobby Default = new TypedLobby();
    }

    public class Room
    {
        private readonly Dictionary<int, Player> m_Players = new Dictionary<int, Player>();

        internal Room(string name, RoomOptions options)
        {
            Name = name;
            MaxPlayers = options?.MaxPlayers ?? 0;
            if (options?.CustomRoomProperties != null)
                foreach (KeyValuePair<object, object> property in options.CustomRoomProperties)
                    CustomProperties[property.Key] = property.Value;
        }

        public string Name { get; }

        public int MaxPlayers { get; }

        public Hashtable CustomProperties { get; } = new Hashtable();

        public int MasterClientId { get; internal set; }

        public Dictionary<int, Player> Players => m_Players;

        public int PlayerCount => m_Players.Count;

        internal void AddPlayer(Player player) => m_Players[player.ActorNumber] = player;

        public Player GetPlayer(int id) => m_Players.TryGetValue(id, out Player player) ? player : null;

        /// <summary>Merges the properties (a null value removes one) and tells the in-room callback targets.</summary>
        public bool SetCustomProperties(Hashtable propertiesToSet)
        {
            if (propertiesToSet == null || propertiesToSet.Count == 0)
                return false;
            foreach (KeyValuePair<object, object> property in propertiesToSet)
            {
                if (property.Value == null)
                    CustomProperties.Remove(property.Key);
                else
                    CustomProperties[property.Key] = property.Value;
            }
            Pun.PhotonNetwork.NetworkingClient.Raise<IInRoomCallbacks>(t => t.OnRoomPropertiesUpdate(propertiesToSet));
            return true;
        }
    }

    public enum DisconnectCause
    {
        None,
        DisconnectByClientLogic = 12,
    }

    public interface IConnectionCallbacks
    {
        void OnConnected();
        void OnConnectedToMaster();
        void OnDisconnected(DisconnectCause cause);
    }

    public interface IMatchmakingCallbacks
    {
        void OnCreatedRoom();
        void OnJoinedRoom();
        void OnLeftRoom();
    }

    public interface IInRoomCallbacks
    {
        void OnPlayerEnteredRoom(Player newPlayer);
        void OnPlayerLeftRoom(Player otherPlayer);
        void OnRoomPropertiesUpdate(Hashtable propertiesThatChanged);
        void OnPlayerPropertiesUpdate(Player targetPlayer, Hashtable changedProps);
        void OnMasterClientSwitched(Player newMasterClient);
    }

    /// <summary>The client: the local player, the current room and the objects that get the callbacks.</summary>
    public class LoadBalancingClient
    {
        private readonly List<object> m_CallbackTargets = new List<object>();

        public Player LocalPlayer { get; } = new Player(-1);

        public Room CurrentRoom { get; internal set; }

        public void AddCallbackTarget(object target)
        {
            if (!m_CallbackTargets.Contains(target))
                m_CallbackTargets.Add(target);
        }

        public void RemoveCallbackTarget(object target) => m_CallbackTargets.Remove(target);

        internal void Raise<T>(Action<T> callback) where T : class
        {
            foreach (T target in m_CallbackTargets.OfType<T>().ToArray())
                callback(target);
        }
    }
}
