/*
 * Grab loads the tip prefab from Resources by path, creates it at the holder's pose (or the tool's
 * own when no holder is set), parents it there, then calls OnToolSpawned and ToolGrabbed; Release
 * runs the reverse. Whether a tip exists is the held state, so a second Grab while held, or a
 * Release while empty, does nothing.
 */
using BelvoTo.Synergy.Shared.Tools;
using UnityEngine;

namespace BelvoTo.DrawingSynchronization
{
    /// <summary>
    /// A drawing tool the user picks up: grabbing it spawns its tip (from the resources) at the
    /// tool, letting go takes the tip away again; subclasses hear both.
    /// </summary>
    public class DrawingToolBase : ToolWrapperBase
    {
        [SerializeField, Tooltip("Resource path of the tip this tool spawns while held.")] private string _tipResource = "DrawingPenTip";
        [SerializeField, Tooltip("Where the tip sits on the tool.")] private Transform _tipHolder;

        private GameObject _tip;

        public bool IsHeld => _tip != null;

        protected virtual void Awake()
        {
        }

        public void Grab()
        {
            if (_tip != null)
            {
                return;
            }
            var prefab = Resources.Load<GameObject>(_tipResource);
            if (prefab == null)
            {
                Debug.LogError($"[DrawingToolBase] No tip prefab at {_tipResource}");
                return;
            }
            var holder = _tipHolder != null ? _tipHolder : transform;
            _tip = Instantiate(prefab, holder.position, holder.rotation);
            _tip.transform.SetParent(holder, true);
            OnToolSpawned(_tip);
            ToolGrabbed();
        }

        public void Release()
        {
            if (_tip == null)
            {
                return;
            }
            // The field is cleared before the hook and Destroy run, so IsHeld is already false
            // inside OnToolDespawned and a nested Release returns at once.
            var tip = _tip;
            _tip = null;
            OnToolDespawned(tip);
            Destroy(tip);
            ToolReleased();
        }

        protected virtual void OnToolSpawned(GameObject obj)
        {
        }

        protected virtual void OnToolDespawned(GameObject obj)
        {
        }

        protected virtual void OnDestroy()
        {
            // Destroying the tool while held still runs the despawn hook and ToolReleased.
            Release();
        }
    }
}
