using System;
using System.Collections.Generic;
using System.Linq;
using BelvoTo.ContentSystem;
using BelvoTo.InternalBackend;
using BelvoTo.Multiplayer;
using BelvoTo.Utilities;
using Photon.Pun;
using Synergy.StateManager;
using Synergy.SynergyAppState;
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
        /// <summary>A group of equipment the equipment browser shows under its name: the files tagged with one of its tags.</summary>
        [Serializable]
        public class EquipmentCategory
        {
            public string CategoryName;
            public List<string> CategoryTags = new List<string>();
        }

        [SerializeField, Tooltip("Resource path of the networked avatar prefab.")] private string _avatarResource = "NetworkedAvatar";
        [SerializeField, Tooltip("Resource path of the avatar model the menus preview.")] private string _avatarModelResource = "AvatarModel";
        [SerializeField] private AvatarCameraBox _cameraBox;
        [SerializeField] private List<EquipmentCategory> _equipmentMap = new List<EquipmentCategory>();

        private AvatarState _avatarState;

        private IMatchMaker _matchMaker;
        private StorageManager _storageManager;
        private SynergyMultiplayerManager _multiplayer;

        /// <summary>The local user's avatar in the session, or null outside one.</summary>
        public GameObject LocalAvatar { get; private set; }

        public AvatarCameraBox CameraBox => _cameraBox;

        public List<EquipmentCategory> EquipmentMap => _equipmentMap;

        /// <summary>The settings the local avatar wears, changed by the avatar menus until saved or reverted.</summary>
        public AvatarSettings CurrentSettings => MonoSingleton<CurrentPlayerSettings>.Instance.AvatarSettings;

        private void Awake()
        {
            _avatarState = new AvatarState();
            _avatarState.Manager.Set(this);
            _avatarState.Publish();
            // The avatar wears the user's saved settings once they are read, and again each time they are saved.
            SynergyStateManager.WaitForSingleton<SynergyBackendUserSettings>(this, () =>
                this.Subscribe(RevertCurrentSettings, SynergyStateManager.GetSingleton<SynergyBackendUserSettings>().AvatarSettings));
        }

        /// <summary>The equipment category tag among a file's tags, or null.</summary>
        public string GetCategoryTag(IEnumerable<string> tags)
        {
            return tags?.FirstOrDefault(tag => _equipmentMap.Any(category => category.CategoryTags.Contains(tag)));
        }

        /// <summary>Spawns an avatar model (not shared with the session) dressed in the settings.</summary>
        public bool TrySpawnAvatarModel(AvatarSettings settings, out SynergyAvatar avatar, Transform parent = null, List<string> equipmentIds = null)
        {
            avatar = null;
            var prefab = Resources.Load<GameObject>(_avatarModelResource);
            if (prefab == null)
            {
                Debug.LogWarning($"[SynergyAvatarManager] No avatar model at {_avatarModelResource}");
                return false;
            }
            avatar = Instantiate(prefab, parent).GetComponent<SynergyAvatar>();
            if (avatar == null)
            {
                return false;
            }
            avatar.SetAvatarSettings(settings);
            if (equipmentIds != null)
            {
                _ = avatar.UpdateEquipment(equipmentIds);
            }
            return true;
        }

        /// <summary>Puts a piece of equipment a procedure hands out on the local avatar.</summary>
        public void AddProcedureEquipment(string equipmentId)
        {
            var avatar = LocalAvatar != null ? LocalAvatar.GetComponent<SynergyAvatar>() : null;
            if (avatar != null && !avatar.EquipmentIds.Contains(equipmentId))
            {
                _ = avatar.UpdateEquipment(avatar.EquipmentIds.Append(equipmentId).ToList());
            }
        }

        /// <summary>Takes a piece of equipment a procedure handed out off the local avatar.</summary>
        public void RemoveProcedureEquipment(string equipmentId)
        {
            var avatar = LocalAvatar != null ? LocalAvatar.GetComponent<SynergyAvatar>() : null;
            if (avatar != null && avatar.EquipmentIds.Contains(equipmentId))
            {
                _ = avatar.UpdateEquipment(avatar.EquipmentIds.Where(id => id != equipmentId).ToList());
            }
        }

        /// <summary>Keeps what the avatar menus changed as the user's avatar settings.</summary>
        public void SaveCurrentSettings()
        {
            SynergyStateManager.GetSingleton<SynergyBackendUserSettings>()?.AvatarSettings.Set(CurrentSettings.Clone());
        }

        /// <summary>Drops what the avatar menus changed: the avatar wears the user's saved settings again.</summary>
        public void RevertCurrentSettings()
        {
            var saved = SynergyStateManager.GetSingleton<SynergyBackendUserSettings>()?.AvatarSettings.Value;
            MonoSingleton<CurrentPlayerSettings>.Instance.AvatarSettings = saved != null ? saved.Clone() : new AvatarSettings();
        }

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
            SynergyStateManager.ClearAllSubscriptions(this);
            _avatarState?.UnPublish();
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
    }
}
