/*
 * Supplies a single button to the base provider: the constructor builds one SingleButtonData sized
 * from the prefab and adds it to _entries, and ChangeInteractableState later toggles that same
 * entry.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Pelberia.Common
{
    public class SingleButtonProvider : SingleUIElementProvider<SingleButtonData, SingleButtonDisplay>
    {
        private SingleButtonData _entry;

        public SingleButtonProvider(RectTransform prefab, string title, UnityAction callback, bool interactable = true) : base(prefab)
        {
            _entry = new SingleButtonData();
            _entry.Init(prefab.sizeDelta, title, callback, interactable);
            _entries.Add(_entry);
        }

        public void ChangeInteractableState(bool interactable)
        {
            if (_entry == null) return;
            _entry.Interactable = interactable;
        }
    }
}
