using System;
using BelvoTo.ContentSystem;
using BelvoTo.ContentSystem.Viewers;
using UnityEngine;

namespace BelvoTo.Utilities
{
    /// <summary>
    /// Spawns viewers in the open space for everyone in the session: the viewer is placed where it
    /// was asked for (under a parent viewer when one is named), its content loads, and the asker
    /// gets the new viewer's id.
    /// </summary>
    public class ContentNetworkSpawner : MonoSingleton<ContentNetworkSpawner>
    {
        /// <summary>A viewer was spawned and has its content (its id).</summary>
        public event Action<string> OnSpawnSuccessEvent;

        public async void RequestSpawnContent(ContentViewerSetup setup, Vector3 position, Quaternion rotation, string parentId, Action<string> onViewerSpawned)
        {
            var manager = ContentSpaceManager.SafeInstance;
            if (manager?.ActiveContentSpace == null || setup == null)
            {
                Debug.LogWarning("[ContentNetworkSpawner] No open space to spawn " + setup?.Title + " in");
                return;
            }
            var root = manager.SpawnViewer(setup);
            var parent = string.IsNullOrEmpty(parentId) ? null : manager.GetViewer(parentId);
            if (parent != null)
                root.transform.SetParent(parent.transform, true);
            root.transform.SetPositionAndRotation(position, rotation);
            setup.Position = root.transform.localPosition;
            setup.Rotation = root.transform.localRotation.eulerAngles;
            if (!await root.LoadContentAsync())
            {
                Debug.LogWarning($"[ContentNetworkSpawner] The content of {setup.Title} could not be loaded");
            }
            onViewerSpawned?.Invoke(root.UniqueID);
            OnSpawnSuccessEvent?.Invoke(root.UniqueID);
        }

        /// <summary>A copy of the viewer (its content, a little beside it), spawned like any other.</summary>
        public void DuplicateViewer(string viewerId)
        {
            var original = ContentSpaceManager.SafeInstance?.GetViewer(viewerId);
            if (original == null)
                return;
            var setup = Newtonsoft.Json.JsonConvert.DeserializeObject<ContentViewerSetup>(
                Newtonsoft.Json.JsonConvert.SerializeObject(original.ContentViewerSetup, typeof(ContentViewerSetup), ContentSpaceSetup.RestrictedJsonTypes),
                ContentSpaceSetup.RestrictedJsonTypes);
            setup.UniqueId = null;
            RequestSpawnContent(setup, original.transform.position + original.transform.right * 0.3f, original.transform.rotation, null, null);
        }
    }
}
