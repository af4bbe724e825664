using System;
using System.Collections.Generic;
using BelvoTo.ContentSystem.Viewers;
using BelvoTo.Utilities;
using Newtonsoft.Json;
using Photon.Pun;
using UnityEngine;

namespace BelvoTo.ContentSystem
{
    /// <summary>
    /// Puts new viewers into the shared space: the master of the session gives each its id and
    /// every user's space spawns it (users joining later get it too); outside a session the viewer
    /// is spawned here only. The user who asked hears the viewer's id once it stands.
    /// </summary>
    [RequireComponent(typeof(PhotonView))]
    public class ContentNetworkSpawner : MonoSingleton<ContentNetworkSpawner>
    {
        [SerializeField, Tooltip("How far a copy is put beside the viewer it copies.")] private Vector3 _duplicateOffset = new Vector3(0.3f, 0f, 0f);

        private readonly Dictionary<int, Action<string>> _pending = new Dictionary<int, Action<string>>();
        private PhotonView _photonView;
        private int _nextRequest;

        /// <summary>A viewer this user asked for stands, with its id.</summary>
        public event Action<string> OnSpawnSuccessEvent;

        private PhotonView View => _photonView != null ? _photonView : _photonView = GetComponent<PhotonView>();

        /// <summary>Asks for a viewer of the setup at the pose (under the viewer of parentId, when given).</summary>
        public void RequestSpawnContent(ContentViewerSetup setup, Vector3 position, Quaternion rotation, string parentId, Action<string> onViewerSpawned)
        {
            setup.Position = position;
            setup.Rotation = rotation.eulerAngles;
            int request = ++_nextRequest;
            _pending[request] = onViewerSpawned;
            var json = JsonConvert.SerializeObject(setup, typeof(ContentViewerSetup), ContentSpaceSetup.RestrictedJsonTypes);
            if (PhotonNetwork.InRoom && View != null)
            {
                View.RPC(nameof(RpcRequestSpawn), RpcTarget.MasterClient, json, parentId ?? "", PhotonNetwork.LocalPlayer.ActorNumber, request);
            }
            else
            {
                Spawn(json, ContentSpaceManager.Instance.GetAvailableViewerId(), parentId, PhotonNetwork.LocalPlayer.ActorNumber, request);
            }
        }

        /// <summary>Asks for a copy of the viewer beside it.</summary>
        public void DuplicateViewer(string uniqueId)
        {
            var viewer = ContentSpaceManager.Instance.GetViewer(uniqueId);
            if (viewer == null)
            {
                Debug.LogWarning("[ContentNetworkSpawner] No viewer " + uniqueId + " to copy");
                return;
            }
            var setup = viewer.GenerateSetupBasedOnInputFields();
            setup.UniqueId = null;
            var transform = viewer.transform;
            RequestSpawnContent(setup, transform.position + transform.rotation * _duplicateOffset, transform.rotation, "", null);
        }

        [PunRPC]
        private void RpcRequestSpawn(string setupJson, string parentId, int requester, int request)
        {
            var id = ContentSpaceManager.Instance.GetAvailableViewerId();
            View.RPC(nameof(RpcSpawn), RpcTarget.AllBuffered, setupJson, id, parentId, requester, request);
        }

        [PunRPC]
        private void RpcSpawn(string setupJson, string id, string parentId, int requester, int request)
        {
            Spawn(setupJson, id, parentId, requester, request);
        }

        private void Spawn(string setupJson, string id, string parentId, int requester, int request)
        {
            var setup = JsonConvert.DeserializeObject<ContentViewerSetup>(setupJson, ContentSpaceSetup.RestrictedJsonTypes);
            setup.UniqueId = id;
            var manager = ContentSpaceManager.Instance;
            var root = manager.SpawnViewer(setup);
            var parent = string.IsNullOrEmpty(parentId) ? null : manager.GetViewer(parentId);
            if (parent != null)
            {
                root.transform.SetParent(parent.transform, true);
            }
            root.transform.SetPositionAndRotation(setup.Position, Quaternion.Euler(setup.Rotation));
            _ = root.LoadContentAsync();
            if (requester != PhotonNetwork.LocalPlayer.ActorNumber || !_pending.TryGetValue(request, out var onSpawned))
            {
                return;
            }
            _pending.Remove(request);
            onSpawned?.Invoke(id);
            OnSpawnSuccessEvent?.Invoke(id);
        }
    }
}
