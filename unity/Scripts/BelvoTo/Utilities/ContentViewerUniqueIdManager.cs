using System;
using System.Threading.Tasks;
using BelvoTo.ContentSystem;
using UnityEngine;

namespace BelvoTo.Utilities
{
    /// <summary>Viewer ids in the open space: a free one for a new viewer, and the scene object of a viewer by its id.</summary>
    public static class ContentViewerUniqueIdManager
    {
        public static string GetAvailable() => ContentSpaceManager.Instance.GetAvailableViewerId();

        public static GameObject GetGameObjectImmediately(string viewerId)
        {
            var viewer = ContentSpaceManager.SafeInstance?.GetViewer(viewerId);
            return viewer != null ? viewer.gameObject : null;
        }

        /// <summary>The viewer's object once a viewer with the id is in the space (it may be on its way over the network); gives up after ten seconds.</summary>
        public static async void GetGameObject(string viewerId, Action<GameObject> onFound)
        {
            var deadline = DateTime.UtcNow.AddSeconds(10);
            GameObject found;
            while ((found = GetGameObjectImmediately(viewerId)) == null && DateTime.UtcNow < deadline)
            {
                await Task.Yield();
            }
            if (found != null)
                onFound?.Invoke(found);
            else
                Debug.LogWarning("[ContentViewerUniqueIdManager] No viewer " + viewerId + " appeared");
        }
    }
}
