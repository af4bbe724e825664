/*
 * Turns one menu entry into a labelled button. Its RightClicker closes the owning ContextMenu and
 * then runs the entry's callback, and both the text and the button are optional.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;
using UnityEngine.Events;

namespace Pelberia.Common.JsonEditor
{
    public class ContextMenuItem : SelfResizer
    {
        public TMP_Text ItemText;
        public Button ItemButton;

        private ContextMenu _menu;
        private UnityAction _action;

        public void Init(ContextMenu menu, string text, UnityAction action)
        {
            _menu = menu;
            _action = action;
            if (ItemText != null)
                ItemText.text = text;
            if (ItemButton != null)
                ItemButton.gameObject.AddComponent<RightClicker>().Init(OnClick);
        }

        private void OnClick()
        {
            // Destroy is deferred to the end of the frame, so the callback still runs after the
            // close.
            _menu.CloseAll();
            _action();
        }
    }
}
