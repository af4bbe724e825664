using BelvoTo.ContentSystem.Viewers;
using Microsoft.MixedReality.Toolkit.Input;
using UnityEngine;

namespace BelvoTo.XRCore.Teleport
{
    /// <summary>
    /// In VR the selected object's menu opens from a handle beside the object: pointing and
    /// clicking the handle opens the menu, which collapses again when the user teleports or the
    /// object goes away, and is turned to face the user after a teleport.
    /// </summary>
    public class ActiveObjectMenuVRTrigger : MonoBehaviour, IMixedRealityPointerHandler
    {
        [SerializeField] private ActiveObjectMenu _menu;
        [SerializeField] private Transform _menuAnchor;

        public bool IsExpanded { get; private set; }

        public void ExpandMenu()
        {
            IsExpanded = true;
            AlignMenuAfterTeleport();
            if (_menu != null)
            {
                _menu.SetMenuActive(true);
            }
        }

        public void CollapseMenu()
        {
            IsExpanded = false;
            if (_menu != null)
            {
                _menu.SetMenuActive(false);
            }
        }

        /// <summary>Turns the menu to face the user where they now stand.</summary>
        public void AlignMenuAfterTeleport()
        {
            var camera = Camera.main;
            var anchor = _menuAnchor != null ? _menuAnchor : transform;
            if (camera == null)
            {
                return;
            }
            var away = anchor.position - camera.transform.position;
            away.y = 0f;
            if (away.sqrMagnitude > 1e-6f)
            {
                anchor.rotation = Quaternion.LookRotation(away.normalized, Vector3.up);
            }
        }

        public void OnObjectDestroyed(IContentViewer viewer)
        {
            CollapseMenu();
        }

        public void OnPointerClicked(MixedRealityPointerEventData eventData)
        {
            if (IsExpanded)
            {
                CollapseMenu();
            }
            else
            {
                ExpandMenu();
            }
        }

        public void OnPointerDown(MixedRealityPointerEventData eventData)
        {
        }

        public void OnPointerDragged(MixedRealityPointerEventData eventData)
        {
        }

        public void OnPointerUp(MixedRealityPointerEventData eventData)
        {
        }
    }
}
