using System;
using UnityEngine;
using UnityEngine.UI;

namespace BelvoTo.ContentSystem.PermissionSystem
{
    /// <summary>
    /// Makes the control beside it usable only while the user has the permission: it follows the
    /// user's role as the selected workspace changes, and tells its listeners each time.
    /// </summary>
    public class PermissionInteractable : MonoBehaviour
    {
        [SerializeField] private SynergyPermission _permission;

        private Selectable _managed;

        public event Action InteractableStateUpdated;

        /// <summary>The control whose interactable flag follows the permission.</summary>
        public Selectable GetManagedComponent => _managed != null ? _managed : _managed = GetComponent<Selectable>();

        private void Start()
        {
            if (_permission != null)
            {
                _permission.Initialize();
                _permission.PermissionStateChanged += OnPermissionStateChanged;
            }
            OnPermissionStateChanged(PermissionManager.HasPermission(_permission));
        }

        private void OnDestroy()
        {
            if (_permission != null)
            {
                _permission.PermissionStateChanged -= OnPermissionStateChanged;
            }
        }

        private void OnPermissionStateChanged(bool hasPermission)
        {
            if (GetManagedComponent != null)
            {
                GetManagedComponent.interactable = hasPermission;
            }
            InteractableStateUpdated?.Invoke();
        }
    }
}
