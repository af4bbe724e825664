/*
 * Keeps the items it creates in a list so single entries can be rewritten while the list is open,
 * and rebuilds the open list on RefreshAll. After each opening it scrolls the list to show the
 * selected value. The scroll is deferred: CreateDropdownList stores the list and value, and the
 * next LateUpdate uses them once.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Pelberia.Common.UI
{
    /// <summary>
    /// It provides additional methods to update options after creation.
    /// </summary>
    public class UpdatableDropdown : SynergyFilteredDropdown
    {
        /// <summary>
        /// Holds items in creation order and is cleared whenever a list is built or destroyed;
        /// UpdateItem indexes it by option index.
        /// </summary>
        private readonly List<DropdownItem> _dropdownItems = new List<DropdownItem>();
        private GameObject _pendingScrollDropdownList;
        private int _pendingScrollValue = -1;

        protected override DropdownItem CreateItem(DropdownItem itemTemplate)
        {
            // saves created items
            DropdownItem item = base.CreateItem(itemTemplate);
            _dropdownItems.Add(item);

            return item;
        }

        protected override void DestroyItem(DropdownItem item)
        {
            // removes saved items
            _dropdownItems.Remove(item);
            base.DestroyItem(item);
        }

        /// <summary>
        /// Does nothing while the list is closed. The index must be valid for both options and the
        /// created items, or the list indexers throw.
        /// </summary>
        public void UpdateItem(int index)
        {
            if (!IsExpanded) { return; }

            OptionData data = options[index];
            DropdownItem item = _dropdownItems[index];

            if (item.text)
            {
                item.text.text = data.text;
            }

            if (item.image)
            {
                item.image.sprite = data.image;
                item.image.color = data.color;
                // The image is hidden when there is no sprite or the colour is fully transparent.
                item.image.enabled = item.image.sprite != null && data.color.a > 0;
            }
        }

        public void RefreshAll()
        {
            RefreshShownValue();

            if (IsExpanded)
            {
                // Save State
                float afs = alphaFadeSpeed;

                // Re-create
                alphaFadeSpeed = 0;
                // With a fade speed of zero, the close and reopen happen at once before the
                // original speed is restored.
                Hide(); Show();

                // Load State
                alphaFadeSpeed = afs;
            }
        }

        protected override GameObject CreateDropdownList(GameObject template)
        {
            _dropdownItems.Clear();
            GameObject list = base.CreateDropdownList(template);
            _pendingScrollDropdownList = list;
            // Scrolling waits for the next LateUpdate rather than happening here.
            _pendingScrollValue = value;
            return list;
        }

        protected override void DestroyDropdownList(GameObject dropdownList)
        {
            _dropdownItems.Clear();
            base.DestroyDropdownList(dropdownList);
        }

        public void ClearAll()
        {
            _dropdownItems.Clear();
            base.ClearOptions();
        }

        /// <summary>
        /// The pending fields are cleared before scrolling, so each opening scrolls only once.
        /// </summary>
        private void LateUpdate()
        {
            if (_pendingScrollDropdownList == null)
            {
                return;
            }

            GameObject dropdownList = _pendingScrollDropdownList;
            int index = _pendingScrollValue;
            _pendingScrollDropdownList = null;
            _pendingScrollValue = -1;
            ScrollToIndex(dropdownList, index);
        }

        private void ScrollToIndex(GameObject dropdownList, int index)
        {
            if (dropdownList == null)
            {
                return;
            }

            ScrollRect scrollRect = dropdownList.GetComponentInChildren<ScrollRect>(true);
            if (scrollRect == null || scrollRect.content == null)
            {
                return;
            }

            // Option i is taken to be content child i + 1, so the first child is never scrolled
            // to.
            if (index < 0 || index + 1 >= scrollRect.content.childCount)
            {
                return;
            }

            RectTransform selectedItem = scrollRect.content.GetChild(index + 1) as RectTransform;
            if (selectedItem == null)
            {
                return;
            }

            float contentHeight = scrollRect.content.rect.height;
            float viewportHeight = scrollRect.viewport.rect.height;
            // Content that fits in the viewport needs no scrolling.
            if (contentHeight <= viewportHeight)
            {
                return;
            }

            // Centres the item in the viewport where possible; for example with content 400,
            // viewport 100 and item y -250, the target is 1 - (250 - 50) / 300 ≈ 0.33, as 0 is the bottom.
            float normalizedScrollTarget = 1f - Mathf.Clamp01((Mathf.Abs(selectedItem.anchoredPosition.y) - viewportHeight / 2f) / (contentHeight - viewportHeight));
            scrollRect.verticalNormalizedPosition = normalizedScrollTarget;
        }
    }
}
