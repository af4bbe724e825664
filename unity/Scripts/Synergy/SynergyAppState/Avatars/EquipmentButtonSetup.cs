using System;
using UnityEngine;

namespace Synergy.SynergyAppState.Avatars
{
    /// <summary>The equipment button of the menu: while it is switched off, the equipment browser it opened closes.</summary>
    public class EquipmentButtonSetup : MonoBehaviour
    {
        public static event Action OnEquipmentButtonDeactivated;

        private void OnDisable()
        {
            OnEquipmentButtonDeactivated?.Invoke();
        }
    }
}
