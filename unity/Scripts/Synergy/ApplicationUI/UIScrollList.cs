/*
 * Builds the rows as buttons under _content, or under this object when that is unset. Each row
 * comes from the prefab or, without one, is a bare button with a TextMeshPro label child. A row's
 * GameObject name and label both hold the item name, and Items reads the names back from the
 * GameObjects in the order they were added.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Synergy.ApplicationUI
{
    /// <summary>A scrolling list of named items (buttons made from the item prefab); a click reports the item's name.</summary>
    public class UIScrollList : MonoBehaviour
    {
        [SerializeField] private Button _itemPrefab;
        [SerializeField] private Transform _content;

        private readonly List<Button> _items = new List<Button>();

        public event Action<string> ItemClicked;

        public IEnumerable<string> Items
        {
            get
            {
                foreach (var item in _items)
                {
                    yield return item.name;
                }
            }
        }

        public void AddItem(string itemName)
        {
            var parent = _content != null ? _content : transform;
            Button item;
            if (_itemPrefab != null)
            {
                item = Instantiate(_itemPrefab, parent);
            }
            else
            {
                var go = new GameObject(itemName, typeof(RectTransform));
                go.transform.SetParent(parent, false);
                item = go.AddComponent<Button>();
                var label = new GameObject("Label", typeof(RectTransform));
                label.transform.SetParent(go.transform, false);
                label.AddComponent<TextMeshProUGUI>();
            }
            item.name = itemName;
            var text = item.GetComponentInChildren<TMP_Text>();
            if (text != null)
            {
                text.text = itemName;
            }
            // The lambda keeps the name given here, so renaming the button later does not change
            // what a click reports. Two rows with the same name report the same thing.
            item.onClick.AddListener(() => ItemClicked?.Invoke(itemName));
            _items.Add(item);
        }

        public void RemoveAllItems()
        {
            foreach (var item in _items)
            {
                if (item != null)
                {
                    // Destroy takes effect at the end of the frame, but the list is cleared at
                    // once, so Items is empty right away.
                    Destroy(item.gameObject);
                }
            }
            _items.Clear();
        }
    }
}
