using System;
using UnityEngine;

namespace BelvoTo.ContentSystem
{
    /// <summary>Whether the user may manipulate this content now; listeners hear each change.</summary>
    public class InteractionController : MonoBehaviour
    {
        private bool _interactionAllowed = true;

        public event Action<bool> InteractionAllowedChanged;

        public bool InteractionAllowed
        {
            get => _interactionAllowed;
            set
            {
                if (_interactionAllowed == value) return;
                _interactionAllowed = value;
                InteractionAllowedChanged?.Invoke(value);
            }
        }
    }
}
