/*
 * Rebuilds the tag buttons whenever the manager's tags or the search text change. Each refresh
 * destroys every button, then makes one per picked tag and one per offered or temporary-filter tag
 * whose name holds the search text, ignoring case. A press reports the button through
 * ContentSelected and then moves its tag, which raises TagsChanged and so refreshes again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;

namespace BelvoTo.ContentSystem.Tags
{
    /// <summary>
    /// The tags on offer as buttons, narrowed to those holding what is typed in the search field,
    /// and the picked ones beside them: pressing an offered tag picks it, a picked one puts it back.
    /// </summary>
    public class TagSearchButtonCollection : MonoBehaviour
    {
        [SerializeField] private TagButton _buttonPrefab;
        [SerializeField] private RectTransform _offeredParent;
        [SerializeField] private RectTransform _selectedParent;

        private readonly List<TagButton> _buttons = new List<TagButton>();
        private TMP_InputField _inputField;
        private TagCollectionManager _tags;

        /// <summary>A tag button was pressed.</summary>
        public event Action<TagButton> ContentSelected;

        /// <summary>The tag buttons shown now.</summary>
        public IReadOnlyList<TagButton> CurrentContent => _buttons;

        private void OnEnable()
        {
            // The manager is fetched on each enable and unsubscribed on disable, so a hidden panel
            // stops rebuilding.
            _tags = ContentSystemManager.SafeInstance != null ? ContentSystemManager.SafeInstance.TagCollection : null;
            if (_tags != null) _tags.TagsChanged += Refresh;
            Refresh();
        }

        private void OnDisable()
        {
            if (_tags != null) _tags.TagsChanged -= Refresh;
        }

        public void SetInputField(TMP_InputField inputField)
        {
            // Detaching from the previous field keeps its edits from refreshing this list.
            if (_inputField != null) _inputField.onValueChanged.RemoveListener(OnSearchChanged);
            _inputField = inputField;
            if (_inputField != null) _inputField.onValueChanged.AddListener(OnSearchChanged);
            Refresh();
        }

        public void ClearCallback()
        {
            ContentSelected = null;
        }

        private void OnSearchChanged(string text) => Refresh();

        private void Refresh()
        {
            foreach (var button in _buttons)
            {
                if (button != null) Destroy(button.gameObject);
            }
            _buttons.Clear();
            // With no manager or prefab, the list stays empty once the old buttons are gone.
            if (_tags == null || _buttonPrefab == null) return;

            string search = _inputField != null ? _inputField.text.Trim() : "";
            // Picked tags are never narrowed by the search; for "ca", offered "Cable" and
            // "Scanner" stay while "Pump" goes.
            var offered = _tags.GetTags(TagCollection.List).Concat(_tags.GetTags(TagCollection.TEMP_FILTER_TAGS))
                .Where(t => search.Length == 0 || t.Tag.IndexOf(search, StringComparison.OrdinalIgnoreCase) >= 0);
            foreach (var tag in _tags.GetTags(TagCollection.Selected).Concat(offered))
            {
                // A picked tag goes under the selected parent if set, otherwise the offered
                // parent, otherwise this object.
                var parent = tag.Collection == TagCollection.Selected && _selectedParent != null ? _selectedParent : _offeredParent != null ? _offeredParent : transform;
                var button = Instantiate(_buttonPrefab, parent);
                button.name = tag.Tag;
                button.gameObject.SetActive(true);
                button.Setup(tag, OnPressed);
                _buttons.Add(button);
            }
        }

        private void OnPressed(TagButton button)
        {
            var container = button.Container;
            // Listeners run before the move and still see the old collection; a picked tag goes
            // back to those offered, any other (temporary filter too) becomes picked.
            ContentSelected?.Invoke(button);
            container.SetTagState(container.Collection == TagCollection.Selected ? TagCollection.List : TagCollection.Selected);
        }
    }
}
