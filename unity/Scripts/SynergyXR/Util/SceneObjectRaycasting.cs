using System.Collections.Generic;
using System.Linq;
using BelvoTo.Utilities;
using UnityEngine;

namespace SynergyXR.Util
{
    /// <summary>Which scene object lies under a screen point: the editor picks procedure objects with the mouse this way.</summary>
    public class SceneObjectRaycasting : MonoSingleton<SceneObjectRaycasting>
    {
        /// <summary>
        /// The nearest object the ray from the camera through the screen point hits, skipping the
        /// ignored objects (and what lies under them) and the editor's gizmos. hitChild is the
        /// collider hit when colliders are picked, else its transform; hitRoot is the top of its
        /// hierarchy. A component picked before is passed over while another hit lies behind it,
        /// so clicking again reaches what it covers.
        /// </summary>
        public bool RaycastSceneObject(Camera camera, Vector3 screenPosition, HashSet<GameObject> ignored, HashSet<Component> previouslySelected,
            HashSet<string> gizmoNames, bool pickColliders, out GameObject hitRoot, out Component hitChild)
        {
            hitRoot = null;
            hitChild = null;
            if (camera == null)
                return false;

            var hits = Physics.RaycastAll(camera.ScreenPointToRay(screenPosition))
                .OrderBy(h => h.distance)
                .Where(h => h.collider != null && !IsIgnored(h.collider.transform, ignored, gizmoNames))
                .ToList();
            if (hits.Count == 0)
                return false;

            var candidates = hits.Select(h => pickColliders ? (Component)h.collider : h.collider.transform).ToList();
            var chosen = candidates.FirstOrDefault(c => previouslySelected == null || !previouslySelected.Contains(c)) ?? candidates[0];
            hitChild = chosen;
            hitRoot = chosen.transform.root.gameObject;
            return true;
        }

        private static bool IsIgnored(Transform transform, HashSet<GameObject> ignored, HashSet<string> gizmoNames)
        {
            for (var t = transform; t != null; t = t.parent)
            {
                if ((ignored != null && ignored.Contains(t.gameObject)) || (gizmoNames != null && gizmoNames.Contains(t.name)))
                    return true;
            }
            return false;
        }
    }
}
