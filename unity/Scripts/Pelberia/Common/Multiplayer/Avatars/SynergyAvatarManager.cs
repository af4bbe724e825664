using System.Collections.Generic;
using BelvoTo.ContentSystem;
using BelvoTo.Multiplayer;
using Photon.Pun;
using UnityEngine;

namespace Pelberia.Common.Multiplayer.Avatars
{
    /// <summary>
    /// The users' avatars in a session: when the user joins one, their avatar is spawned for
    /// everyone from the avatar prefab at where the user stands, and it follows the user from then
    /// on (its controller); leaving the session takes it away with the user's other objects.
    /// </summary>
    public class SynergyAvatarManager : MonoBehaviour
    {
        [SerializeField, Tooltip("Resource path of the networked avatar prefab.")] private string _avatarResource = "NetworkedAvatar";

        private IMatchMaker _matchMaker;
        private StorageManager _storageManager;
        private SynergyMultiplayerManager _multiplayer;

        /// <summary>The local user's avatar in the session, or null outside one.</summary>
        public GameObject LocalAvatar { get; private set; }

        public void Initialize(IMatchMaker matchMaker, StorageManager storageManager, SynergyMultiplayerManager multiplayer)
        {
            if (_matchMaker != null)
            {
                _matchMaker.EventJoinRoomSucceeded -= OnJoinedRoom;
                _matchMaker.EventLeftRoom -= OnLeftRoom;
            }
            _matchMaker = matchMaker;
            _storageManager = storageManager;
            _multiplayer = multiplayer;
            if (_matchMaker != null)
            {
                _matchMaker.EventJoinRoomSucceeded += OnJoinedRoom;
                _matchMaker.EventLeftRoom += OnLeftRoom;
            }
        }

        private void OnDestroy()
        {
            if (_matchMaker != null)
            {
                _matchMaker.EventJoinRoomSucceeded -= OnJoinedRoom;
                _matchMaker.EventLeftRoom -= OnLeftRoom;
            }
        }

        private void OnJoinedRoom()
        {
            var camera = Camera.main;
            var position = camera != null ? camera.transform.position : Vector3.zero;
            LocalAvatar = PhotonNetwork.Instantiate(_avatarResource, position, Quaternion.identity);
            if (LocalAvatar == null)
            {
                Debug.LogWarning("[SynergyAvatarManager] The avatar could not be spawned for the session");
            }
        }

        private void OnLeftRoom()
        {
            LocalAvatar = null;
        }

        /// <summary>The equipment a procedure has put on the local user (by equipment id).</summary>
        public HashSet<string> ProcedureEquipment { get; } = new HashSet<string>();

        public void AddProcedureEquipment(string equipmentId)
        {
            ProcedureEquipment.Add(equipmentId);
        }

        public void RemoveProcedureEquipment(string equipmentId)
        {
            ProcedureEquipment.Remove(equipmentId);
        }
    }
}
