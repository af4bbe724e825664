// Stand-in for Photon PUN 2 (namespace Photon.Pun): PhotonNetwork, PhotonView, [PunRPC] and the PUN callback interfaces.
// There is no Photon server: connecting puts the client in offline mode, and creating or joining a room enters an
// offline room of the local player alone (actor 1, the master client), raising the connection and matchmaking callbacks.
// Instantiate copies the prefab from Resources locally; an RPC runs the [PunRPC] methods on the view's object at once
// when its target includes the local player, and reaches nobody otherwise.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Photon.Realtime;
using UnityEngine;

namespace Photon.Pun
{
    [AttributeUsage(AttributeTargets.Method)]
    public class PunRPC : Attribute
    {
    }

    public enum RpcTarget
    {
        All,
        Others,
        MasterClient,
        AllBuffered,
        OthersBuffered,
        AllViaServer,
        AllBufferedViaServer,
    }

    /// <summary>
    /// Holds only the sender and the view; PUN's PhotonMessageInfo also carries the server time the
    /// message was sent at, which this stub has no member for.
    /// </summary>
    public struct PhotonMessageInfo
    {
        public PhotonMessageInfo(Player player, PhotonView view)
        {
            Sender = player;
            photonView = view;
        }

        public Player Sender { get; }

        public PhotonView photonView { get; }
    }

    /// <summary>The stream of a view's observed state; offline nothing is serialized.</summary>
    public class PhotonStream
    {
    }

    public interface IPunObservable
    {
        void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info);
    }

    public interface IPunInstantiateMagicCallback
    {
        void OnPhotonInstantiate(PhotonMessageInfo info);
    }

    public interface IPunOwnershipCallbacks
    {
        void OnOwnershipRequest(PhotonView targetView, Player requestingPlayer);
        void OnOwnershipTransfered(PhotonView targetView, Player previousOwner);
        void OnOwnershipTransferFailed(PhotonView targetView, Player senderOfFailedRequest);
    }

    public static class PhotonNetwork
    {
        private const int OfflineActorNumber = 1;
        private static bool s_OfflineMode;
        private static int s_LastViewId;

        public static LoadBalancingClient NetworkingClient { get; } = new LoadBalancingClient();

        public static Player LocalPlayer => NetworkingClient.LocalPlayer;

        public static string NickName
        {
            get => LocalPlayer.NickName;
            set => LocalPlayer.NickName = value;
        }

        public static Room CurrentRoom => NetworkingClient.CurrentRoom;

        public static bool InRoom => CurrentRoom != null;

        public static bool IsConnected => s_OfflineMode;

        /// <summary>Offline the local client is the master client.</summary>
        public static bool IsMasterClient => s_OfflineMode || (CurrentRoom != null && CurrentRoom.MasterClientId == LocalPlayer.ActorNumber);

        public static Player MasterClient => CurrentRoom?.GetPlayer(CurrentRoom.MasterClientId);

        public static Player[] PlayerList =>
            CurrentRoom == null ? Array.Empty<Player>() : CurrentRoom.Players.Values.OrderBy(p => p.ActorNumber).ToArray();

        /// <summary>Switching it on connects to an offline master server; switching it off leaves the offline room.</summary>
        public static bool OfflineMode
        {
            get => s_OfflineMode;
            set
            {
                if (value == s_OfflineMode)
                    return;
                if (value)
                {
                    s_OfflineMode = true;
                    NetworkingClient.Raise<IConnectionCallbacks>(t => t.OnConnected());
                    NetworkingClient.Raise<IConnectionCallbacks>(t => t.OnConnectedToMaster());
                }
                else
                {
                    if (InRoom)
                        LeaveRoom();
                    s_OfflineMode = false;
                    NetworkingClient.Raise<IConnectionCallbacks>(t => t.OnDisconnected(DisconnectCause.DisconnectByClientLogic));
                }
            }
        }

        /// <summary>No server is reachable, so the client connects in offline mode.</summary>
        public static bool ConnectUsingSettings()
        {
            OfflineMode = true;
            return true;
        }

        public static void Disconnect() => OfflineMode = false;

        public static bool CreateRoom(string roomName, RoomOptions roomOptions = null, TypedLobby typedLobby = null, string[] expectedUsers = null)
            => EnterOfflineRoom(roomName, roomOptions);

        public static bool JoinOrCreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby, string[] expectedUsers = null)
            => EnterOfflineRoom(roomName, roomOptions);

        public static bool JoinRoom(string roomName, string[] expectedUsers = null) => EnterOfflineRoom(roomName, null);

        private static bool EnterOfflineRoom(string roomName, RoomOptions roomOptions)
        {
            if (!s_OfflineMode || InRoom)
            {
                Debug.LogError("CreateRoom/JoinRoom needs a client connected in offline mode and not in a room.");
                return false;
            }
            var room = new Room(roomName ?? "offline room", roomOptions);
            LocalPlayer.ActorNumber = OfflineActorNumber;
            room.AddPlayer(LocalPlayer);
            room.MasterClientId = OfflineActorNumber;
            NetworkingClient.CurrentRoom = room;
            NetworkingClient.Raise<IMatchmakingCallbacks>(t => t.OnCreatedRoom());
            NetworkingClient.Raise<IMatchmakingCallbacks>(t => t.OnJoinedRoom());
            return true;
        }

        public static bool LeaveRoom(bool becomeInactive = true)
        {
            if (!InRoom)
                return false;
            foreach (PhotonView view in UnityEngine.Object.FindObjectsOfType<PhotonView>())
                if (view.instantiated)
                    UnityEngine.Object.Destroy(view.gameObject);
            NetworkingClient.CurrentRoom = null;
            LocalPlayer.ActorNumber = -1;
            NetworkingClient.Raise<IMatchmakingCallbacks>(t => t.OnLeftRoom());
            return true;
        }

        public static void AddCallbackTarget(object target) => NetworkingClient.AddCallbackTarget(target);

        public static void RemoveCallbackTarget(object target) => NetworkingClient.RemoveCallbackTarget(target);

        /// <summary>Offline there is nothing to send.</summary>
        public static void SendAllOutgoingCommands()
        {
        }

        /// <summary>
        /// View IDs here count up from 1 across every view in the process. PUN builds an ID from
        /// the creating actor's number times 1000 plus a per-actor count, so an ID here says
        /// nothing about who created the view.
        /// </summary>
        internal static int AllocateViewId() => ++s_LastViewId;

        /// <summary>
        /// The group argument is ignored in this stub, while PUN assigns the instantiated object's
        /// view to that interest group.
        /// </summary>
        public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group = 0, object[] data = null)
            => NetworkInstantiate(prefabName, position, rotation, data, LocalPlayer.ActorNumber);

        /// <summary>A room object belongs to the room (its master client acts for it).</summary>
        public static GameObject InstantiateRoomObject(string prefabName, Vector3 position, Quaternion rotation, byte group = 0, object[] data = null)
            => NetworkInstantiate(prefabName, position, rotation, data, 0);

        private static GameObject NetworkInstantiate(string prefabName, Vector3 position, Quaternion rotation, object[] data, int ownerActorNr)
        {
            if (!InRoom)
            {
                Debug.LogError("Failed to Instantiate prefab: " + prefabName + ". Client should be in a room.");
                return null;
            }
            GameObject prefab = Resources.Load<GameObject>(prefabName);
            if (prefab == null)
            {
                Debug.LogError("Failed to Instantiate prefab: " + prefabName + ". Verify the Prefab is in a Resources folder.");
                return null;
            }
            GameObject instance = UnityEngine.Object.Instantiate(prefab, position, rotation);
            PhotonView[] views = instance.GetComponentsInChildren<PhotonView>(true);
            foreach (PhotonView view in views)
            {
                view.ViewID = AllocateViewId();
                view.OwnerActorNr = ownerActorNr;
                view.InstantiationData = data;
                view.instantiated = true;
            }
            var info = new PhotonMessageInfo(LocalPlayer, views.Length > 0 ? views[0] : null);
            foreach (IPunInstantiateMagicCallback callback in instance.GetComponents<IPunInstantiateMagicCallback>())
                callback.OnPhotonInstantiate(info);
            return instance;
        }

        public static void Destroy(PhotonView targetView)
        {
            if (targetView == null)
            {
                Debug.LogError("Destroy(targetPhotonView) failed, cause targetPhotonView is null.");
                return;
            }
            Destroy(targetView.gameObject);
        }

        /// <summary>Removes a networked object; in a room only its owner (or the master client for room objects) may.</summary>
        public static void Destroy(GameObject targetGo)
        {
            if (targetGo == null)
                return;
            PhotonView view = targetGo.GetComponent<PhotonView>();
            if (view == null)
            {
                Debug.LogError("Failed to 'network-remove' GameObject because has no PhotonView components: " + targetGo);
                return;
            }
            if (InRoom && !view.IsMine)
            {
                Debug.LogError("Failed to 'network-remove' GameObject. Client is neither owner nor MasterClient taking over for owner who left: " + view);
                return;
            }
            UnityEngine.Object.Destroy(targetGo);
        }
    }

    /// <summary>A networked object's identity and owner, and the RPCs sent through it.</summary>
    public class PhotonView : MonoBehaviour
    {
        [SerializeField] private int viewIdField;
        private int m_OwnerActorNr;

        internal bool instantiated;

        public int ViewID
        {
            get => viewIdField;
            set => viewIdField = value;
        }

        public object[] InstantiationData { get; set; }

        /// <summary>The owning actor, 0 for a room or scene object.</summary>
        public int OwnerActorNr
        {
            get => m_OwnerActorNr;
            set => m_OwnerActorNr = value;
        }

        public bool IsRoomView => m_OwnerActorNr == 0;

        /// <summary>A room object belongs to the master client.</summary>
        public Player Owner => IsRoomView ? PhotonNetwork.MasterClient : PhotonNetwork.CurrentRoom?.GetPlayer(m_OwnerActorNr);

        public bool IsMine => IsRoomView ? PhotonNetwork.IsMasterClient : m_OwnerActorNr == PhotonNetwork.LocalPlayer.ActorNumber;

        private void Awake()
        {
            if (viewIdField == 0)
                viewIdField = PhotonNetwork.AllocateViewId();
        }

        public void TransferOwnership(Player newOwner) => TransferOwnership(newOwner?.ActorNumber ?? 0);

        public void TransferOwnership(int newOwnerId)
        {
            Player previousOwner = Owner;
            m_OwnerActorNr = newOwnerId;
            PhotonNetwork.NetworkingClient.Raise<IPunOwnershipCallbacks>(t => t.OnOwnershipTransfered(this, previousOwner));
        }

        public void RPC(string methodName, RpcTarget target, params object[] parameters)
        {
            if (target == RpcTarget.Others || target == RpcTarget.OthersBuffered)
                return;
            if (target == RpcTarget.MasterClient && !PhotonNetwork.IsMasterClient)
                return;
            ExecuteRpc(methodName, parameters);
        }

        public void RPC(string methodName, Player targetPlayer, params object[] parameters)
        {
            if (targetPlayer == PhotonNetwork.LocalPlayer)
                ExecuteRpc(methodName, parameters);
        }

        /// <summary>Calls the [PunRPC] methods of that name on this object's components that take these arguments.</summary>
        private void ExecuteRpc(string methodName, object[] parameters)
        {
            parameters ??= Array.Empty<object>();
            var info = new PhotonMessageInfo(PhotonNetwork.LocalPlayer, this);
            bool found = false;
            foreach (MonoBehaviour component in GetComponents<MonoBehaviour>())
            {
                if (component == null)
                    continue;
                const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
                for (Type type = component.GetType(); type != null && type != typeof(MonoBehaviour); type = type.BaseType)
                {
                    foreach (MethodInfo method in type.GetMethods(flags | BindingFlags.DeclaredOnly))
                    {
                        if (method.Name != methodName || method.GetCustomAttribute<PunRPC>() == null)
                            continue;
                        object[] arguments = MatchArguments(method.GetParameters(), parameters, info);
                        if (arguments == null)
                            continue;
                        found = true;
                        // The return value is dropped, so an RPC method that returns IEnumerator
                        // is not started as a coroutine here, unlike PUN, which starts it.
                        method.Invoke(component, arguments);
                    }
                }
            }
            if (!found)
                Debug.LogError($"PhotonView with ID {ViewID} has no method \"{methodName}\" marked with the [PunRPC] property that takes {parameters.Length} argument(s).");
        }

        private static object[] MatchArguments(ParameterInfo[] methodParameters, object[] parameters, PhotonMessageInfo info)
        {
            bool takesInfo = methodParameters.Length == parameters.Length + 1 &&
                             methodParameters[methodParameters.Length - 1].ParameterType == typeof(PhotonMessageInfo);
            if (methodParameters.Length != parameters.Length && !takesInfo)
                return null;
            for (int i = 0; i < parameters.Length; i++)
            {
                Type parameterType = methodParameters[i].ParameterType;
                if (parameters[i] == null ? parameterType.IsValueType && Nullable.GetUnderlyingType(parameterType) == null
                        : !parameterType.IsInstanceOfType(parameters[i]))
                    return null;
            }
            if (!takesInfo)
                return parameters;
            var arguments = new object[methodParameters.Length];
            Array.Copy(parameters, arguments, parameters.Length);
            arguments[arguments.Length - 1] = info;
            return arguments;
        }

        public override string ToString() => $"View {ViewID} on {(this != null ? gameObject.name : "destroyed")}";
    }
}

namespace Photon.Pun.UtilityScripts
{
    // PUN's utility scripts; the scripts import the namespace but use none of its types.
    internal static class NamespacePlaceholder
    {
    }
}
