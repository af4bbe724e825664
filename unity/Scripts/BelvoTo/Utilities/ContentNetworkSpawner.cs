using System;
using System.Collections.Generic;
using BelvoTo.ContentSystem;
using BelvoTo.ContentSystem.Viewers;
using Newtonsoft.Json;
using Photon.Pun;
using UnityEngine;

namespace BelvoTo.Utilities
{
    /// <summary>
    /// Spawns viewers in the open space for everyone in the session: the master of the session
    /// gives each new viewer its id (the one its asker gave it, if no viewer has it yet) and every
    /// user's space spawns it where it was asked for (under a parent viewer when one is named;
    /// users joining later get it too). Outside a session the
    /// viewer is spawned here only. The asker gets the new viewer's id once its content is loaded.
    /// </summary>
    [RequireComponent(typeof(PhotonView))]
    public class ContentNetworkSpawner : MonoSingleton<ContentNetworkSpawner>
    {
        [SerializeField, Tooltip("How far a copy is put beside the viewer it copies.")] private float _duplicateOffset = 0.3f;

        private readonly Dictionary<int, Action<string>> _pending = new Dictionary<int, Action<string>>();
        private PhotonView _photonView;
        private int _nextRequest;

        /// <summary>A viewer this user asked for was spawned and has its content (its id).</summary>
        public event Action<string> OnSpawnSuccessEvent;

        private PhotonView View => _photonView != null ? _photonView : _photonView = GetComponent<PhotonView>();

        public void RequestSpawnContent(ContentViewerSetup setup, Vector3 position, Quaternion rotation, string parentId, Action<string> onViewerSpawned)
        {
            var manager = ContentSpaceManager.SafeInstance;
            if (manager?.ActiveContentSpace == null || setup == null)
            {
                Debug.LogWarning("[ContentNetworkSpawner] No open space to spawn " + setup?.Title + " in");
                return;
            }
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
                Spawn(json, IdFor(setup.UniqueId), parentId, PhotonNetwork.LocalPlayer.ActorNumber, request);
            }
        }

        /// <summary>A copy of the viewer (its content, a little beside it), spawned like any other.</summary>
        public void DuplicateViewer(string viewerId)
        {
            var original = ContentSpaceManager.SafeInstance?.GetViewer(viewerId);
            if (original == null)
            {
                return;
            }
            var setup = JsonConvert.DeserializeObject<ContentViewerSetup>(
                JsonConvert.SerializeObject(original.ContentViewerSetup, typeof(ContentViewerSetup), ContentSpaceSetup.RestrictedJsonTypes),
                ContentSpaceSetup.RestrictedJsonTypes);
            setup.UniqueId = null;
            RequestSpawnContent(setup, original.transform.position + original.transform.right * _duplicateOffset, original.transform.rotation, null, null);
        }

        [PunRPC]
        private void RpcRequestSpawn(string setupJson, string parentId, int requester, int request)
        {
            var id = IdFor(JsonConvert.DeserializeObject<ContentViewerSetup>(setupJson, ContentSpaceSetup.RestrictedJsonTypes).UniqueId);
            View.RPC(nameof(RpcSpawn), RpcTarget.AllBuffered, setupJson, id, parentId, requester, request);
        }

        /// <summary>The id the asker gave the viewer (others may name it by that id) unless a viewer has it; else a new one.</summary>
        private static string IdFor(string askedId) =>
            !string.IsNullOrEmpty(askedId) && ContentSpaceManager.Instance.GetViewer(askedId) == null ? askedId : ContentSpaceManager.Instance.GetAvailableViewerId();

        [PunRPC]
        private void RpcSpawn(string setupJson, string id, string parentId, int requester, int request)
        {
            Spawn(setupJson, id, parentId, requester, request);
        }

        private async void Spawn(string setupJson, string id, string parentId, int requester, int request)
        {
            var manager = ContentSpaceManager.SafeInstance;
            if (manager == null)
            {
                return;
            }
            var setup = JsonConvert.DeserializeObject<ContentViewerSetup>(setupJson, ContentSpaceSetup.RestrictedJsonTypes);
            setup.UniqueId = id;
            var root = manager.SpawnViewer(setup);
            var parent = string.IsNullOrEmpty(parentId) ? null : manager.GetViewer(parentId);
            if (parent != null)
            {
                root.transform.SetParent(parent.transform, true);
            }
            root.transform.SetPositionAndRotation(setup.Position, Quaternion.Euler(setup.Rotation));
            setup.Position = root.transform.localPosition;
            setup.Rotation = root.transform.localRotation.eulerAngles;
            if (!await manager.LoadSpawnedViewerAsync(root))
            {
                Debug.LogWarning($"[ContentNetworkSpawner] The content of {setup.Title} could not be loaded");
            }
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
