using System;
using UnityEngine;

namespace BelvoTo.Synergy.Shared.WristMenu
{
    /// <summary>
    /// A page of the wrist menu (the main page, the drawing tools, the beacons...): one is open at
    /// a time, and the default one opens when the menu is reset.
    /// </summary>
    public class WristMenuGroup : MonoBehaviour
    {
        [SerializeField] private bool _isDefault;

        public bool IsDefault => _isDefault;

        public bool IsOpen => gameObject.activeSelf;

        public event Action<WristMenuGroup> Closed;

        public void Open()
        {
            gameObject.SetActive(true);
        }

        public void Close()
        {
            if (!gameObject.activeSelf)
            {
                return;
            }
            gameObject.SetActive(false);
            Closed?.Invoke(this);
        }
    }
}
