/*
 * Extends TMP_Dropdown with a filter text box laid over the closed dropdown while its list is
 * open. Opening the list records the list and its height, records the item template and parent for
 * each created item, and then runs OnShow as the blocker is built. OnShow snapshots layout sizes,
 * shows the filter and calls Refresh. Each text change re-runs Refresh, which hides non-matching
 * items, restacks the rest, shrinks the list and re-clamps the arrow highlight. Arrow keys and
 * Enter come from the filter input and map the highlighted visible item back to its position among
 * all items, which becomes the value.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using BelvoTo.ContentSystem;

namespace Pelberia.Common.UI
{
    public class SynergyFilteredDropdown : TMP_Dropdown
    {
        [SerializeField] private TMP_InputField _filterInputPrefab;

        private List<OptionData> _options;
        private List<OptionData> _filteredList = new List<OptionData>();
        private List<int> _filteredIndices = new List<int>();
        private string[] _searchWords;
        private SynergyFilteredInput _filterInput;
        private int _originalValue;
        /// <summary>
        /// Caret position saved on every edit, end of edit and hide; it is restored after Refresh
        /// and Reselect refocus the input.
        /// </summary>
        private int _lastStringPosition;
        private GameObject _liveDropdownTemplate;
        private Transform _itemParent;
        private DropdownItem _itemTemplate;
        private DropdownItem[] _allItems;
        private List<DropdownItem> _visibleItems = new List<DropdownItem>();
        /// <summary>
        /// Arrow cursor in layout terms: 1 to Count when the list lays out upward, 1-Count to 0
        /// when downward.
        /// </summary>
        private int _highlightIndex;
        private int _highlightDirection = 1;

        private RectTransform _dropdownRectTransform;
        private RectTransform _contentRectTransform;
        private Rect _dropdownContentRect;
        private Rect _itemTemplateRect;
        /// <summary>
        /// Sizes captured in OnShow before any filtering; RelayoutItems subtracts from these each
        /// time, so repeated filters do not compound.
        /// </summary>
        private Vector2 _contentSizeDelta = Vector2.zero;
        private Vector2 _dropdownSizeDelta = Vector2.zero;
        /// <summary>
        /// True when the content pivot is in its lower half; this selects which highlight range
        /// ArrowMovement uses.
        /// </summary>
        private bool _layoutDown;
        /// <summary>
        /// 1-based position of the highlighted item in _visibleItems. A value below 1 means nothing
        /// is highlighted, and 0 makes the next ArrowMovement start from the current value.
        /// </summary>
        private int _itemIndex;
        /// <summary>
        /// Height of the list as the base class built it; the filtered list never grows past this.
        /// </summary>
        private float _originalOuterRectHeight;

        public override void OnPointerClick(UnityEngine.EventSystems.PointerEventData eventData)
        {
            base.OnPointerClick(eventData);
        }

        public override void OnSubmit(UnityEngine.EventSystems.BaseEventData eventData)
        {
            base.OnSubmit(eventData);
        }

        /// <summary>
        /// By the time the blocker is built, CreateDropdownList and CreateItem have recorded the
        /// list and its items, which OnShow needs.
        /// </summary>
        protected override GameObject CreateBlocker(Canvas rootCanvas)
        {
            OnShow();
            return base.CreateBlocker(rootCanvas);
        }

        protected override void DestroyBlocker(GameObject blocker)
        {
            base.DestroyBlocker(blocker);
            OnHide();
        }

        /// <summary>
        /// Keeps the caret position so the next Reselect can restore it.
        /// </summary>
        private void OnHide()
        {
            if (_filterInput != null && _filterInput.gameObject.activeInHierarchy)
            {
                _lastStringPosition = _filterInput.stringPosition;
                _filterInput.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Escape closes the list only when the filter is empty; with text present it does nothing
        /// here, so the list stays open.
        /// </summary>
        public void HandleEscape()
        {
            if (_filterInput == null)
            {
                return;
            }

            if (string.IsNullOrEmpty(_filterInput.text))
            {
                Hide();
            }
        }

        /// <summary>
        /// Called with +1 for Up and -1 for Down by the filter input, and with 0 from Refresh to
        /// re-clamp after the visible count changes. With 5 visible items laid out downward, a
        /// highlight of -3 (item 2) moved by +1 becomes -2, so _itemIndex becomes 3.
        /// </summary>
        public void ArrowMovement(int direction)
        {
            if (_visibleItems == null || _allItems == null)
            {
                _highlightIndex = 0;
                return;
            }

            if (_itemIndex == 0)
            {// Initial arrow hit - check for current selection
                DropdownItem currentItem = null;
                if (_allItems != null && value >= 0 && value < _allItems.Length)
                {
                    currentItem = _allItems[value];
                }

                if (currentItem != null)
                {
                    _itemIndex = _visibleItems.IndexOf(currentItem);
                    if (_itemIndex >= 0)
                    {
                        _itemIndex += 1;
                    }
                }

                // Going down, the highlight counts from 1-Count to 0, so with 5 visible items,
                // item 2 gives -3.
                _highlightIndex = _layoutDown ? _itemIndex - _visibleItems.Count : _itemIndex;
                Debug.Log("Value " + value + " of " + _allItems.Length + " itemIndex " + _itemIndex + " of " + _visibleItems.Count + " highlight index " + _highlightIndex);
            }

            int visualMultiplier = _layoutDown ? 1 : -1; // If we are drawing up, the external gesture direction is reversed...
            _highlightIndex += direction * visualMultiplier;
            if (_layoutDown)
            {
                // Clamped so the highlight never leaves the visible list; with 5 items the range
                // is -4..0 and item index = 5 + highlight.
                _highlightIndex = Mathf.Clamp(_highlightIndex, 1 - _visibleItems.Count, 0);
                _itemIndex = _visibleItems.Count + _highlightIndex;
            }
            else
            {
                _highlightIndex = Mathf.Clamp(_highlightIndex, 1, _visibleItems.Count);
                _itemIndex = _highlightIndex;
            }

            UpdateHighlighting();
        }

        /// <summary>
        /// Recolours every visible item. Only the item at _itemIndex gets the input's highlight
        /// colours and is scrolled into view; the others revert to white and the template's text
        /// colour.
        /// </summary>
        private void UpdateHighlighting()
        {
            if (_filterInput == null || _visibleItems == null || _visibleItems.Count == 0)
            {
                return;
            }

            // highlight the item:
            for (int i = 0; i < _visibleItems.Count; ++i)
            {
                DropdownItem item = _visibleItems[i];
                bool isHighlighted = (i + 1 == _itemIndex);
                if (isHighlighted)
                {
                    KeepItemVisible(item);
                }

                // Relies on each item having a child named "Item Background".
                Image itemBG = item.transform.Find("Item Background")?.GetComponent<Image>();
                TMP_Text itemText = item.text;
                if (itemBG != null)
                {
                    itemBG.color = isHighlighted ? _filterInput.BackgroundHighlightColor : Color.white;
                }

                if (itemText != null)
                {
                    itemText.color = isHighlighted ? _filterInput.TextHighlightColor : _itemTemplate.text.color;
                }
            }
        }

        /// <summary>
        /// Treats the content's anchoredPosition.y as how far it is scrolled down from the top, and
        /// clamps it to 0 through contentHeight minus viewportHeight.
        /// </summary>
        private void KeepItemVisible(DropdownItem item)
        {
            if (item == null)
            {
                return;
            }

            RectTransform rect = item.rectTransform;
            ScrollRect scrollRect = _liveDropdownTemplate.GetComponentInChildren<ScrollRect>(true);
            if (scrollRect == null || scrollRect.content == null)
            {
                return;
            }

            float contentHeight = scrollRect.content.rect.height;
            float viewportHeight = scrollRect.viewport.rect.height;
            float scrollRange = contentHeight - viewportHeight;
            if (scrollRange <= 0f)
            {
                return;
            }

            float itemHeight = rect.rect.height;
            // Distance from the content top to the item top, since RelayoutItems anchors items to
            // the content bottom. With content 300, items 30 tall and pivot 0.5, item 5 of 10 sits
            // at y 135, giving 300 - 135 - 15 = 150.
            float itemTop = Mathf.Abs(contentHeight - rect.anchoredPosition.y) - itemHeight * rect.pivot.y;

            float minScroll = 0f;
            float maxScroll = scrollRange;
            float currentScroll = scrollRect.content.anchoredPosition.y;
            float itemBottom = itemTop + itemHeight;
            // Continuing the example with viewport 100 and scroll 0: the bottom 180 is past 100,
            // so the scroll becomes 80.
            if (itemBottom > viewportHeight + currentScroll)
            { // Item out of view at the bottom, so move up the scroll
                currentScroll = itemBottom - viewportHeight;
                currentScroll = Mathf.Clamp(currentScroll, minScroll, maxScroll);
                scrollRect.content.anchoredPosition = new Vector2(scrollRect.content.anchoredPosition.x, currentScroll);
            }
            else if (itemTop < currentScroll)
            { // Item out of view at the top, so move down the scroll
                currentScroll = itemTop;
                currentScroll = Mathf.Clamp(currentScroll, minScroll, maxScroll);
                scrollRect.content.anchoredPosition = new Vector2(scrollRect.content.anchoredPosition.x, currentScroll);
            }
        }
        /// <summary>
        /// Creates the filter input once from the prefab, as a child stretched over this dropdown's
        /// rect, and wires its events and arrow keys to this dropdown. Each call clears the text
        /// without firing onValueChanged and resets the input's alpha.
        /// </summary>
        private void Init()
        {
            if (_filterInput == null && _filterInputPrefab != null)
            {
                Debug.Log("Adding filterInput to " + name + ": " + GetInstanceID());
                _filterInput = Instantiate(_filterInputPrefab, transform) as SynergyFilteredInput;
                RectTransform rect = _filterInput.GetComponent<RectTransform>();
                rect.anchoredPosition = Vector2.zero;
                rect.sizeDelta = Vector2.zero;
                rect.anchorMin = Vector2.zero;
                rect.anchorMax = Vector2.one;
                _filterInput.onValueChanged.AddListener(OnFilterChanged);
                _filterInput.onEndEdit.AddListener(OnEndFilterEdit);
                _filterInput.onSubmit.AddListener(OnSubmitFilter);
                _filterInput.onSelect.AddListener(OnSelect);
                _filterInput.onTextSelection.AddListener(OnTextSelection);
                _filterInput.SetArrowKeyHandler(this);
            }

            if (_filterInput != null)
            {
                _filterInput.SetTextWithoutNotify("");
                _filterInput.SetInUse(false);
            }
        }

        /// <summary>
        /// Removes the listeners that Init added.
        /// </summary>
        protected override void OnDestroy()
        {
            if (_filterInput != null)
            {
                _filterInput.onValueChanged.RemoveListener(OnFilterChanged);
                _filterInput.onEndEdit.RemoveListener(OnEndFilterEdit);
                _filterInput.onSubmit.RemoveListener(OnSubmitFilter);
                _filterInput.onSelect.RemoveListener(OnSelect);
                _filterInput.onTextSelection.RemoveListener(OnTextSelection);
            }

            base.OnDestroy();
        }

        private void OnTextSelection(string arg0, int arg1, int arg2)
        {
            Debug.Log("OnTextSelection " + arg0 + ", " + arg1 + ", " + arg2);
        }

        private void OnSelect(string arg0)
        {
        }

        /// <summary>
        /// Enter in the filter box picks the highlighted visible item; if nothing is highlighted
        /// the list stays open.
        /// </summary>
        private void OnSubmitFilter(string arg0)
        {
            if (_visibleItems == null || _itemIndex < 1 || _itemIndex > _visibleItems.Count)
            {
                return;
            }

            DropdownItem selected = _visibleItems[_itemIndex - 1];
            // The position in _allItems is taken as the option index, as ArrowMovement does with
            // value.
            int selIndex = System.Array.IndexOf(_allItems, selected);
            if (selIndex >= 0)
            {
                value = selIndex;
                Hide();
            }
        }

        /// <summary>
        /// Returns early until CreateItem has recorded an item parent. Otherwise it snapshots the
        /// item list and the layout baselines, shows and focuses an empty filter, and rebuilds the
        /// list.
        /// </summary>
        private void OnShow()
        {
            Debug.Log("OnShow");
            if (_itemParent == null)
            {
                return;
            }

            Debug.Log("Init");
            Init(); // Sometimes OnShow is called before intiailization...

            _allItems = _itemParent.GetComponentsInChildren<DropdownItem>();

            _dropdownRectTransform = _liveDropdownTemplate.transform as RectTransform;
            _contentRectTransform = _itemTemplate.rectTransform.parent as RectTransform;
            // A content pivot below the middle marks the list as laid out downward.
            _layoutDown = _contentRectTransform.pivot.y < 0.5f;
            _dropdownContentRect = _contentRectTransform.rect;
            _itemTemplateRect = _itemTemplate.rectTransform.rect;
            _contentSizeDelta = _contentRectTransform.sizeDelta;
            _dropdownSizeDelta = _dropdownRectTransform.sizeDelta;

            if (_filterInput == null)
            {
                return;
            }

            _filterInput.gameObject.SetActive(true);
            _filterInput.ActivateInputField();
            _filterInput.SetTextWithoutNotify("");
            _lastStringPosition = 0;
            Debug.Log("CaretPos setting to " + _lastStringPosition);
            _filterInput.stringPosition = _lastStringPosition;
            Debug.Log("Show reset itemIndex");
            // Clears any highlight from a previous opening before Refresh re-clamps it.
            _itemIndex = -1;
            Refresh();
        }

        /// <summary>
        /// Keeps the built list and its unfiltered height for RelayoutItems and KeepItemVisible.
        /// </summary>
        protected override GameObject CreateDropdownList(GameObject template)
        {
            _liveDropdownTemplate = base.CreateDropdownList(template);
            RectTransform dropdownRectTransform = _liveDropdownTemplate.transform as RectTransform;
            _originalOuterRectHeight = dropdownRectTransform.rect.height;

            return _liveDropdownTemplate;
        }

        /// <summary>
        /// Remembers the template and its parent for OnShow. Every Graphic in the new item gets a
        /// FilteredDropdownEventBlocker, reusing one if present, pointed at this dropdown.
        /// </summary>
        protected override DropdownItem CreateItem(DropdownItem itemTemplate)
        {
            _itemTemplate = itemTemplate;
            _itemParent = itemTemplate.transform.parent;
            DropdownItem ret = base.CreateItem(itemTemplate);

            foreach (Graphic gr in ret.GetComponentsInChildren<Graphic>())
            {
                FilteredDropdownEventBlocker blocker = gr.GetComponent<FilteredDropdownEventBlocker>();
                if (blocker == null) blocker = gr.gameObject.AddComponent<FilteredDropdownEventBlocker>();
                blocker.SetResetDropdown(this);
            }

            return ret;
        }

        private void OnEndFilterEdit(string filter)
        {
            _lastStringPosition = _filterInput.stringPosition;
        }

        /// <summary>
        /// The caret is saved before Refresh, which refocuses the input and restores the caret from
        /// this value.
        /// </summary>
        private void OnFilterChanged(string newValue)
        {
            _lastStringPosition = _filterInput.stringPosition;
            Refresh(newValue);
        }

        /// <summary>
        /// Refocuses the filter input and puts the caret back where it was last recorded.
        /// </summary>
        public void Reselect()
        {
            if (_filterInput == null)
            {
                return;
            }
            _filterInput.Select();
            _filterInput.ActivateInputField();
            _filterInput.stringPosition = _lastStringPosition;
        }

        /// <summary>
        /// With no argument it uses the input's current text. Items are matched on their displayed
        /// label, not on the options data.
        /// </summary>
        private void Refresh(string filterText = null)
        {
            Debug.Log("Refresh " + filterText);
            if (_filterInput == null || options == null || options.Count == 0 || _itemParent == null)
            {
                return;
            }

            if (filterText == null)
            {
                filterText = _filterInput.text;
            }

            _filteredList.Clear();
            _filteredIndices.Clear();
            _searchWords = SearchUtility.GetActualSearchWords(filterText);
            Debug.Log("Used Filtertex " + filterText + " Searchwords " + _searchWords.ToStringList());

            // The input shows at full alpha only while it holds text.
            _filterInput.SetInUse(!string.IsNullOrEmpty(filterText));

            _visibleItems.Clear();
            for (int i = 0; i < _allItems.Length; ++i)
            {
                DropdownItem item = _allItems[i];
                string optionText = item.text.text;
                if (!MatchFilter(optionText))
                {
                    item.gameObject.SetActive(false);
                    continue;
                }

                item.gameObject.SetActive(true);
                _visibleItems.Add(item);
            }

            RelayoutItems();
            // A direction of 0 only clamps the highlight into the new visible count.
            ArrowMovement(0);
            UpdateHighlighting();
            // Disabled so refocusing after each keystroke does not select the typed text.
            _filterInput.onFocusSelectAll = false;
            _filterInput.Select();
            _filterInput.ActivateInputField();
            _filterInput.stringPosition = _lastStringPosition;
        }

        /// <summary>
        /// An item matches only if it contains every search word, ignoring case. For example, "red"
        /// and "car" match "Red Sports Car" but not "Red Bike"; an empty word list matches
        /// everything.
        /// </summary>
        private bool MatchFilter(string candidate)
        {
            candidate = candidate.ToLower();
            foreach (string searchWord in _searchWords)
            {
                if (!candidate.Contains(searchWord, System.StringComparison.InvariantCultureIgnoreCase))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Shared result buffer for GetComponentsInParent, reused by every instance.
        /// </summary>
        private static List<Canvas> _canvasList = new List<Canvas>();

        private void RelayoutItems()
        {
            List<Canvas> canvases = _canvasList;
            base.gameObject.GetComponentsInParent<Canvas>(false, canvases);
            if (canvases.Count == 0)
            {
                return;
            }

            Canvas rootCanvas = canvases[canvases.Count - 1];
            for (int i = 0; i < canvases.Count; ++i)
            {
                if (canvases[i].isRootCanvas)
                {
                    rootCanvas = canvases[i];
                    break;
                }
            }

            Vector2 itemsize = _itemTemplateRect.size;
            // The content shrinks by one item height per hidden item; with 10 items 30 tall and 4
            // visible, that is 180.
            float heightDelta = (_allItems.Length - _visibleItems.Count) * itemsize.y;
            _contentRectTransform.sizeDelta = _contentSizeDelta - Vector2.up * heightDelta;
            // The outer list's sizeDelta.y ends up as the smaller of its original height and the
            // new content height; for example, original 150 and content 120 give 120.
            float sizeDelta = _originalOuterRectHeight - _contentRectTransform.rect.height;
            if (sizeDelta < 0)
            {
                sizeDelta = 0;
            }

            _dropdownRectTransform.sizeDelta = new Vector2(_dropdownRectTransform.sizeDelta.x, _originalOuterRectHeight - sizeDelta);

            // Visible items are re-anchored to the content bottom and stacked so the first is
            // highest. With 4 items 30 tall and pivot 0.5, they sit at y 105, 75, 45 and 15.
            for (int i = 0; i < _visibleItems.Count; ++i)
            {
                RectTransform itemRt = _visibleItems[i].rectTransform;
                itemRt.anchorMin = new Vector2(itemRt.anchorMin.x, 0);
                itemRt.anchorMax = new Vector2(itemRt.anchorMax.x, 0);
                itemRt.anchoredPosition = new Vector2(itemRt.anchoredPosition.x, itemsize.y * (_visibleItems.Count - 1 - i) + itemsize.y * itemRt.pivot.y);
                itemRt.sizeDelta = new Vector2(itemRt.sizeDelta.x, itemsize.y);
            }
        }
    }
}
