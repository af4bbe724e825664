/*
 * Button data that adds a click callback and an interactable flag to the title and size kept by
 * its base, raising InteractableChanged whenever the flag is assigned.
 */
#region Usings

using System;
using System.Runtime.InteropServices.ComTypes;
using UnityEngine;
using UnityEngine.Events;

#endregion

namespace Pelberia.Common
{
    public class SingleButtonData : SingleElementData
    {
        public UnityAction Callback;

        public event Action InteractableChanged;

        private bool _interactable;

        public bool Interactable
        {
            get => _interactable;
            // Raises the event on every assignment, even when the value is unchanged.
            set
            {
                _interactable = value;
                InteractableChanged?.Invoke();
            }
        }

        public virtual void Init(Vector2 size, string title, UnityAction callback, bool interactable)
        {
            base.Init(size, title);
            Callback = callback;
            Interactable = interactable;
        }
    }
}
