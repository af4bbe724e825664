using System;
using BelvoTo.InternalBackend;
using Synergy.StateManager;
using Synergy.SynergyAppState;
using UnityEngine;

namespace BelvoTo.ContentSystem.PermissionSystem
{
    /// <summary>
    /// A permission some UI needs (featuring a space, moving content): the least workspace role that has it.
    /// Once initialised, its listeners hear when the user gains or loses it as the selected workspace changes.
    /// </summary>
    [CreateAssetMenu(fileName = "SynergyPermission", menuName = "ScriptableObjects/SynergyPermission")]
    public class SynergyPermission : ScriptableObject
    {
        [SerializeField] private SynergyRole _minimumRole = SynergyRole.Member;

        private SynergyUserState _userState;
        private bool _hadPermission;

        public event Action<bool> PermissionStateChanged;

        public SynergyRole MinimumRole => _minimumRole;

        public void Initialize()
        {
            if (_userState != null) return;
            SynergyStateManager.WaitForSingleton<SynergyUserState>(this, () =>
            {
                _userState = SynergyStateManager.GetSingleton<SynergyUserState>(false);
                if (_userState == null) return;
                _hadPermission = PermissionManager.HasPermission(this);
                SynergyStateManager.Subscribe(this, OnWorkspaceChanged, _userState.SelectedWorkSpace);
            });
        }

        private void OnWorkspaceChanged()
        {
            bool hasPermission = PermissionManager.HasPermission(this);
            if (hasPermission == _hadPermission) return;
            _hadPermission = hasPermission;
            PermissionStateChanged?.Invoke(hasPermission);
        }
    }
}
