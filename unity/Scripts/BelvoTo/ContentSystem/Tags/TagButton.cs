/*
 * Binds a button to one TagContainer: Setup shows the tag on the label and routes each click, with
 * the button itself, to the callback, so the owner knows which tag was pressed.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace BelvoTo.ContentSystem.Tags
{
    /// <summary>A button showing one tag; pressing it tells its collection.</summary>
    public class TagButton : MonoBehaviour
    {
        [SerializeField] private Button _button;
        [SerializeField] private TMP_Text _label;

        private Action<TagButton> _onPressed;

        public TagContainer Container { get; private set; }
        public string Tag => Container?.Tag;

        public void Setup(TagContainer container, Action<TagButton> onPressed)
        {
            Container = container;
            _onPressed = onPressed;
            if (_label == null) _label = GetComponentInChildren<TMP_Text>(true);
            if (_label != null) _label.text = container.Tag;
            if (_button == null) _button = GetComponent<Button>();
            if (_button != null)
            {
                // Setup can run again on the same button; clearing listeners first keeps one click
                // from calling old callbacks.
                _button.onClick.RemoveAllListeners();
                _button.onClick.AddListener(() => _onPressed?.Invoke(this));
            }
        }
    }
}
