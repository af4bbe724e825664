/*
 * Adds type-to-search to a SelectingItemsControl through an attached TextSearch instance. Setting
 * the property disposes the previous instance and initializes the new one, which listens to the
 * control's TextInput and KeyUp events, its ItemsSource and its detachment from the logical tree.
 * Typed text is buffered, and each KeyUp appends it to the current query. The query is matched
 * against a lazily built map from each item's lowercased text to its first index. The match is
 * scrolled into view, focused and, when allowed, selected.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Data.Converters;
using Avalonia.Input;
using Avalonia.LogicalTree;
using Avalonia.Utilities;
using ReactiveUI;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;

namespace Pelberia.Controls
{
    public class TextSearch : AvaloniaObject
    {
        public static readonly AttachedProperty<TextSearch> TextSearchProperty = AvaloniaProperty.RegisterAttached<TextSearch, SelectingItemsControl, TextSearch>("TextSearch");

        /// <summary>
        /// The accumulated lowercased query, reset after a failed match or a second without key
        /// presses.
        /// </summary>
        private string _currentSearch = "";
        /// <summary>
        /// The last query that found an item; Enter, Right and Tab search with it again and force
        /// selection.
        /// </summary>
        private string _lastValidSearch = "";
        /// <summary>
        /// Text from TextInput events not yet consumed by a KeyUp.
        /// </summary>
        private string? _lastText;
        /// <summary>
        /// Maps lowercased item text to the index of the first item with that text; rebuilt on
        /// demand while _itemsDirty is set.
        /// </summary>
        private Dictionary<string, int> _items = new();
        private bool _itemsDirty = true;

        /// <summary>
        /// A cached selector for PropertyPath, rebuilt whenever the path changes.
        /// </summary>
        private MemberSelector _selector;
        private CompositeDisposable? _subscriptions;
        private SelectingItemsControl? _target;

        /// <summary>
        /// When false, ordinary typing only scrolls to and focuses the match; the apply-selection
        /// keys still select.
        /// </summary>
        public bool ApplySelection { get; set; } = true;
        public IValueConverter? Converter { get; set; }
        public object? ConverterParameter { get; set; }
        public string? PropertyPath { get; set; }

        public TextSearchType TextSearchType { get; set; } = TextSearchType.Mixed;

        private static readonly HashSet<Key> _applySelectionKeys = new HashSet<Key>
        {
            Key.Enter,
            Key.Right,
            Key.Tab
        };

        static TextSearch()
        {
            // Routes every change of the attached property, on any control, to TextSearchChanged.
            TextSearchProperty.Changed.Subscribe((v) => TextSearchChanged(v));
        }

        public static TextSearch? GetTextSearch(SelectingItemsControl obj) => obj.GetValue(TextSearchProperty);

        public static void SetTextSearch(SelectingItemsControl obj, TextSearch value) => obj.SetValue(TextSearchProperty, value);
        
        private static void TextSearchChanged(AvaloniaPropertyChangedEventArgs v)
        {
            var control = v.Sender as SelectingItemsControl;
            var oldValue = v.OldValue as TextSearch;
            var newValue = v.NewValue as TextSearch;
            // The old instance drops its subscriptions before the new one subscribes, so the old
            // one stops reacting to this control's events.
            oldValue?.Dispose();

            newValue?.Initialize(control);
        }

        private void Dispose()
        {
            _subscriptions?.Dispose();
            _subscriptions = null;
        }

        private object? ItemAtIndex(int index)
        {
            // Lists are indexed directly; other sequences are enumerated up to the index.
            if (_target.Items is IList list)
            {
                return list[index];
            }
            else
            {
                return _target.Items?.Cast<object>().ElementAt(index);
            }
        }

        private IReadOnlyDictionary<string, int> GetCurrentItems()
        {
            if (_itemsDirty)
            {
                _itemsDirty = false;
                // The index counts every item, duplicates included, so it stays aligned with the
                // control's item positions.
                int index = 0;
                foreach (var item in _target.Items)
                {
                    var text = GetItemSearchValue(item);
                    // Duplicate texts keep the first index: items "Apple" and "apple" both become
                    // "apple", mapped to 0.
                    if (!_items.ContainsKey(text))
                    {
                        _items[text] = index;
                    }
                    ++index;
                }
            }
            return _items;
        }

        private string GetItemSearchValue(object dataItem)
        {
            object? value = dataItem;
            // A non-empty PropertyPath wins, and a null one falls back to the control's own member
            // selector. An empty string uses the item itself.
            if (!string.IsNullOrEmpty(PropertyPath))
            {
                if (_selector is null || _selector.MemberName != PropertyPath)
                {
                    _selector = new MemberSelector
                    {
                        MemberName = PropertyPath
                    };
                }
                value = _selector.Select(dataItem);
            }
            else if (PropertyPath is null && (_target as ISupportMemberSelector)?.MemberSelector != null)
            {
                value = (_target as ISupportMemberSelector)!.MemberSelector.Select(dataItem);

            }

            if (Converter != null)
            {
                // The converter sees the selected member rather than the raw item, and is asked
                // for a string in the current UI culture.
                value = Converter.Convert(value, typeof(string), ConverterParameter, System.Globalization.CultureInfo.CurrentUICulture);
            }

            var text = (value != null && value is string) ? (string)value : value?.ToString();
            if (!string.IsNullOrEmpty(text))
            {
                // always ignore case
                text = text.ToLower();
            }
            // Null values end up as the empty string, which MatchesSearch never matches.
            return text ?? "";
        }
        private void Initialize(SelectingItemsControl sender)
        {
            _target = sender;
            _subscriptions = new CompositeDisposable();

            var detachments = Observable
                .FromEventPattern<LogicalTreeAttachmentEventArgs>(_target, nameof(SelectingItemsControl.DetachedFromLogicalTree));

            // Detaching from the logical tree disposes everything, including this subscription, so
            // it fires once; the next attach initializes again while this instance is still set.
            _subscriptions.Add(detachments.Take(1).Subscribe(_ =>
            {
                Dispose();
                var target = _target;
                Observable
                    .FromEventPattern<LogicalTreeAttachmentEventArgs>(target, nameof(SelectingItemsControl.AttachedToLogicalTree))
                    .Take(1)
                    .Subscribe(__ =>
                    {
                        // Reinitializes only if this instance is still the one attached and
                        // nothing has initialized it meanwhile.
                        if (ReferenceEquals(GetTextSearch(target), this) && _subscriptions == null)
                        {
                            Initialize(target);
                        }
                    });
            }));

            IDisposable? colChanged = null;

            // Each ItemsSource change drops the previous collection's change subscription and
            // subscribes to the new Items if they notify. It then marks the map stale.
            _subscriptions.Add(_target.GetObservable(ItemsControl.ItemsSourceProperty).Subscribe(_ =>
            {
                if (colChanged != null)
                {
                    _subscriptions.Remove(colChanged);
                    colChanged?.Dispose();
                    colChanged = null;
                }
                var newCol = _target.Items as System.Collections.Specialized.INotifyCollectionChanged;
                if (newCol != null)
                {
                    colChanged = Observable.FromEventPattern(newCol, nameof(System.Collections.Specialized.INotifyCollectionChanged.CollectionChanged))
                        .Subscribe(__ => ItemsChanged());
                    _subscriptions.Add(colChanged);
                }
                ItemsChanged();
            }));

            var keyups = Observable
                .FromEventPattern<KeyEventArgs>(_target, nameof(SelectingItemsControl.KeyUp))
                .Select(e => e.EventArgs);

            // Publish shares one KeyUp subscription between the idle timer and the search
            // pipeline; disposing the connection stops both.
            var published = keyups.Publish();
            _subscriptions.Add(published.Connect());

            // if there is no new key pressed in "long-time" first we want to clear current search
            // instead on every key press
            published.Throttle(TimeSpan.FromMilliseconds(1000), RxApp.MainThreadScheduler)
                     .Subscribe(_ => { _currentSearch = ""; _lastValidSearch = ""; });
            // A KeyUp triggers a search when typed text is pending or a query is in progress. It
            // also does so when an apply-selection key can reuse the last successful query.
            published.Where(_ => !string.IsNullOrEmpty(_currentSearch) || !string.IsNullOrEmpty(_lastText)
                                 || (_applySelectionKeys.Contains(_.Key) && !string.IsNullOrEmpty(_lastValidSearch)))
                     .Subscribe(v =>
                     {
                         OnKeyPressed(v, _lastText!);
                         // Clears the buffer so each KeyUp consumes only the text typed since the
                         // previous one.
                         _lastText = "";
                     });

            var textInputs = Observable
                .FromEventPattern<TextInputEventArgs>(_target, nameof(SelectingItemsControl.TextInput))
                .Select(e => e.EventArgs.Text);
            // TextInput arrives separately from KeyUp, so typed characters are collected here
            // until the next KeyUp.
            _subscriptions.Add(textInputs.Subscribe(v => _lastText += v));
        }

        private void ItemsChanged()
        {
            // The map is rebuilt on the next search, not now.
            _items.Clear();
            _itemsDirty = true;
        }

        private static bool MatchesSearch(bool useStartWith, string value, string search)
        {
            if (string.IsNullOrEmpty(value))
                return false;
            if (useStartWith)
            {
                return value.StartsWith(search);
            }
            return value.Contains(search);
        }

        private KeyValuePair<string, int> FindMatchingItem(string search)
        {
            // A default pair, whose Key is null, means no match.
            var item = new KeyValuePair<string, int>();
            if (string.IsNullOrEmpty(search))
                return item;

            switch (TextSearchType)
            {
                case TextSearchType.StartsWith:
                    item = _items.FirstOrDefault(it => MatchesSearch(true, it.Key, search));
                    break;
                case TextSearchType.Contains:
                    item = _items.FirstOrDefault(it => MatchesSearch(false, it.Key, search));
                    break;
                case TextSearchType.Mixed:
                    item = _items.FirstOrDefault(it => MatchesSearch(true, it.Key, search));
                    // Mixed falls back to substring matching only for queries of two or more
                    // characters: "a" against "banana" finds nothing, while "an" finds it.
                    if (item.Equals(default(KeyValuePair<string, int>)) && search.Length > 1)
                    {
                        item = _items.FirstOrDefault(it => MatchesSearch(false, it.Key, search));
                    }
                    break;
            }

            return item;
        }

        private void OnKeyPressed(KeyEventArgs e, string text)
        {
            Search(e, text);
        }

        private void Search(KeyEventArgs e, string text)
        {
            var items = GetCurrentItems();
            var selected = ApplySelection;
            string searchText;

            // Enter, Right or Tab repeat the last valid query and always select, ignoring typed
            // text.
            if (_applySelectionKeys.Contains(e.Key))
            {
                selected = true;
                searchText = _lastValidSearch;
            }
            else
            {
                // Keys that produced no text do nothing here.
                if (string.IsNullOrEmpty(text))
                    return;
                // Example: typing "B" then "a" within a second gives the query "ba".
                _currentSearch += text.ToLower();
                searchText = _currentSearch;
            }
            var item = FindMatchingItem(searchText);
            // Without a match, the current SelectedIndex is used, so the present selection is
            // scrolled to and focused again.
            int index = _target.SelectedIndex;
            if (item.Key != null)
            {
                index = item.Value;
                _lastValidSearch = searchText;
            }
            else
            {
                // A failed query restarts, so the next character begins a fresh search.
                _currentSearch = "";
            }

            // With no match and SelectedIndex -1, nothing happens.
            if (index >= 0)
            {
                var dataItem = ItemAtIndex(index);
                if (dataItem != null)
                {
                    _target.ScrollIntoView(dataItem);
                }

                // The container can be null when the item has no realized container; focus is then
                // skipped, but selection can still be set.
                var container = _target.ItemContainerGenerator.ContainerFromIndex(index);
                if (container != null)
                {
                    SetMatched(container, index, dataItem);
                }

                if (selected)
                {
                    SetSelected(container, index, dataItem);
                }
            }
        }

        private void SetMatched(Control control, int index, object dataItem)
        {
            // Focusing the item container moves keyboard focus onto the match.
            control.Focus();
        }

        private void SetSelected(Control control, int index, object dataItem)
        {
            if (index >= 0)
            {
                _target.SelectedIndex = index;
            }
        }
    }
}
