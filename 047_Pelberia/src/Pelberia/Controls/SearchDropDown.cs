/*
 * SearchDropDown adds a search text box to a WatermarkDropDown so typed text filters the list.
 * When ItemsSource is set from outside, its items go to a TextSearchHelper, and ItemsSource is
 * replaced with the helper's ResultItems. Changes to Text are posted to the UI dispatcher, where
 * the helper runs the search and may open the dropdown. Opening the dropdown clears the search
 * text and, if nothing is selected, shows and focuses the search box; closing hides it.
 * OnApplyTemplate must find PART_Search and PART_Popup before focusing, line trimming and scroll
 * restoring can work.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Metadata;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Threading;
using Avalonia.VisualTree;
using System;
using System.Linq;

namespace Pelberia.Controls
{
    public class SearchDropDown : WatermarkDropDown
    {
        #region Private Properties

        private TextBox _searchTextBox = default;
        /// <summary>
        /// True only while the control swaps ItemsSource for the helper's results, so the handlers
        /// can tell that swap apart from an assignment made from outside.
        /// </summary>
        private bool _internalItemsSet = false;
        private bool _isSearchVisible = false;
        private TextSearchHelper _searchHelper = default;
        /// <summary>
        /// Kept so the Opened handler can be detached from the old popup when the template is
        /// applied again.
        /// </summary>
        private Popup _popup;
        #endregion

        #region Bindable Public Properties

        /// <summary>
        /// IMember it looks for in each item of the ItemsSource.
        /// </summary>
        public static readonly DirectProperty<SearchDropDown, IMemberSelector> SearchMemberProperty =
            AvaloniaProperty.RegisterDirect<SearchDropDown, IMemberSelector>(
                nameof(SearchMember),
                o => o.SearchMember,
                (o, v) => o.SearchMember = v);
        private IMemberSelector _searchMember;

        /// <summary>
        /// The Text that is entered to use for lookup.
        /// </summary>
        public static readonly DirectProperty<SearchDropDown, string> TextProperty =
             AvaloniaProperty.RegisterDirect<SearchDropDown, string>(
                nameof(Text),
                o => o.Text,
                (o, v) => o.Text = v);
        private string _text;

        /// <summary>
        /// Specifies how to Text is searched inside each member of the ItemsSource.
        /// If SearchMember is set then the search applies to the resolved Member of the Item.
        /// </summary>
        public static readonly StyledProperty<TextSearchType> TextSearchTypeProperty =
            AvaloniaProperty.Register<SearchDropDown, TextSearchType>(
                nameof(TextSearchType),
                TextSearchType.Contains);

        /// <summary>
        /// Specifies if the search text box is visible
        /// </summary>
        public static readonly DirectProperty<SearchDropDown, bool> IsSearchVisibleProperty =
            AvaloniaProperty.RegisterDirect<SearchDropDown, bool>(
                nameof(IsSearchVisible),
                o => o.IsSearchVisible);
    

        public static readonly StyledProperty<string> SearchWatermarkProperty =
            AvaloniaProperty.Register<SearchDropDown, string>(
                nameof(SearchWatermark));
        #endregion

        /// <summary>
        /// Creates an instance of a SearchDropDown.
        /// </summary>
        public SearchDropDown()
        {
            SetTextSearch = false; //turn of base text search.
            // The helper's TextSearchType is bound to this control's TextSearchTypeProperty, so
            // changing the property here also changes how the helper matches; Selector supplies
            // the string each item is matched on.
            _searchHelper = new TextSearchHelper(){Owner = this, Selector = Selector, [!TextSearchHelper.TextSearchTypeProperty] = this[!TextSearchTypeProperty] };
        }
        /// <summary>
        /// Picks the text to match for an item: SearchMember first, then MemberSelector, then the
        /// item's own ToString. For example, with no SearchMember and a MemberSelector returning
        /// the int 42, the result is "42"; a null item gives null.
        /// </summary>
        string Selector(object obj)
        {
            var sm = SearchMember ?? MemberSelector;
            if (sm != null)
            {
                var value = sm.Select(obj);
                return value is string str ? str : value?.ToString();
            }
            return obj?.ToString();
        }
        static SearchDropDown()
        {
            // Class handlers are registered once for the type and apply to every instance.
            TextProperty.Changed.AddClassHandler<SearchDropDown>((s, e) => s.TextChanged(e));
            IsDropDownOpenProperty.Changed.AddClassHandler<SearchDropDown>((d, e) => d.OnIsDropDownOpenChanged(e));
            SelectedItemProperty.Changed.AddClassHandler<SearchDropDown>((d, e) => d.OnSelectedItemChanged(e));
            ItemsSourceProperty.Changed.AddClassHandler<SearchDropDown>((d, e) => d.ItemsSourceChanged(e));
        }
        private void TextChanged(AvaloniaPropertyChangedEventArgs e)
        {
            // Both values are typed as object, so this skips only changes where old and new are
            // the same reference.
            if (e.NewValue == e.OldValue)
                return;
            // The search reads Text when the posted work runs, not e.NewValue, so each queued run
            // searches the latest text.
            Dispatcher.UIThread.Post(() =>
            {
                _searchHelper.Search(Text);
                if (!string.IsNullOrEmpty(Text) && IsSearchVisible)
                {
                    IsDropDownOpen = true;
                }
            });
        }
        void ItemsSourceChanged(AvaloniaPropertyChangedEventArgs e)
        {
            // An outside assignment gives the new items to the helper first, so ResultItems
            // reflects them before it becomes the ItemsSource.
            if (!_internalItemsSet)
            { 
                _searchHelper.InitItems(ItemsSource);
            }
            if (!_internalItemsSet)
            {
                // Setting ItemsSource here raises this handler again; with the flag set, both
                // blocks are skipped and the helper is not re-initialized with its own results.
                _internalItemsSet = true;
                ItemsSource = _searchHelper.ResultItems;
                _internalItemsSet = false;
            }
        }
        private void OnSelectedItemChanged(AvaloniaPropertyChangedEventArgs e)
        {
            // A non-null selection made while the dropdown is closed, and not caused by the
            // internal ItemsSource swap, hides the search box.
            if (e.NewValue != null && !_internalItemsSet && !IsDropDownOpen)
            {
                IsSearchVisible = false;
            }
            if(IsSearchVisible && _searchTextBox?.IsFocused==false)
            {
                SetFocusToSearchTextBox();
            }
        }

        private void OnIsDropDownOpenChanged(AvaloniaPropertyChangedEventArgs e)
        {
            // Runs on both open and close, and resets Text to empty without taking focus.
            ClearSearchText();
            if (IsDropDownOpen)
            {
                var selectedItem = SelectedItem;
                // With an existing selection the search box stays hidden; with no selection,
                // opening shows and focuses it.
                if (selectedItem != null)
                {
                    if (!Equals(SelectedItem, selectedItem))
                    {
                        SelectedItem= selectedItem;
                    }
                }
                else
                {
                    ActivateSearch();
                }
            }
            else
            {
                IsSearchVisible = false;
            }
        }

        #region Overridden Methods

        // Styled as itself, not as WatermarkDropDown's combo box: its template holds PART_Search.
        protected override Type StyleKeyOverride => typeof(SearchDropDown);

        /// <summary>
        /// Invoked when the control template is applied.
        /// </summary>
        protected override void OnApplyTemplate(TemplateAppliedEventArgs e)
        {
            base.OnApplyTemplate(e);
            // Detaching before the lookup stops a reapplied template from leaving a handler on the
            // old popup.
            if (_popup != null) _popup.Opened -= PopupOpened;
            _searchTextBox = e.NameScope.Find<TextBox>("PART_Search");
            // Each change to the search box's text is checked so only its first line is kept.
            _searchTextBox?.GetObservable(TextBox.TextProperty).Subscribe(KeepFirstLineOnly);
            _popup = e.NameScope.Find<Popup>("PART_Popup");
            _popup.Opened += PopupOpened;         
        }

        /// <summary>
        /// Example: with "abc" + Environment.NewLine + "def", firstLine is "abc". The reset is
        /// queued at DataBind priority instead of being set inside the observable callback.
        /// </summary>
        private void KeepFirstLineOnly(string text)
        {
            if (text != null && text.Contains(Environment.NewLine))
            {
                string firstLine = text.Substring(0, text.IndexOf(Environment.NewLine, StringComparison.Ordinal));
                Dispatcher.UIThread.InvokeAsync(() => _searchTextBox.SetValue(TextBox.TextProperty, firstLine), DispatcherPriority.DataBind);
            }
        }

        private void PopupOpened(object? sender, EventArgs e)
        {
            //FIX issue with PART_Popup closing after scrolling with unselection using mouse wheel.                         
            //FIX: by re-scrolling to the selected item on PopupOpened.
            //FIX: because this hides the unselection and preserves the selected value state/behaviour.
            if (SelectedItem != null)
            {
                // Queued so layout is updated for the newly opened popup before scrolling to the
                // selected item.
                Dispatcher.UIThread.InvokeAsync(() => {
                    UpdateLayout();
                    ScrollIntoView(SelectedItem);           
                });
            }
           
        }
        protected override void OnTextInput(TextInputEventArgs e)
        {
			// Base typing-to-select runs only for Mixed or StartsWith; with the default Contains,
			// typed characters are left to the search box.
			if(TextSearchType == TextSearchType.Mixed || TextSearchType == TextSearchType.StartsWith)
				base.OnTextInput(e);
            if (IsDropDownOpen && !e.Handled)
            {        
                if(string.IsNullOrEmpty(Text))
                {
                    SetFocusToSearchTextBox();
                }
                if (!IsSearchVisible)
                {
                    // The typed characters become the first search text. For example, typing "a"
                    // sets Text to "a" and puts the caret at 1.
                    ActivateSearch(e.Text);
                }
            }
        }

        private void ActivateSearch(string text = null)
        {
            IsDropDownOpen = true;
            IsSearchVisible = true;
            InitTextBoxSearch(text,true);
        }

        private void ClearSearchText() => InitTextBoxSearch(null,false);

        private void InitTextBoxSearch(string text,bool focus = true)
        {
            try
            {
                if (_searchTextBox is null)
                    return;
                // A null text is treated as empty, so ClearSearchText sets Text to "".
                text ??= string.Empty;
                // Avalonia's TextBox.InvalidateMeasure() will call ItemsControl.InvalidateMeasure() if the edit history isn't empty.
                // To avoid this, we must not call Measure()/Arrange() if that might be the case.
                if (!_searchTextBox.IsMeasureValid)
                    _searchTextBox.Measure(LayoutInformation.GetPreviousMeasureConstraint(_searchTextBox) ?? DesiredSize);
                if (!_searchTextBox.IsArrangeValid)
                    _searchTextBox.Arrange(LayoutInformation.GetPreviousArrangeBounds(_searchTextBox) ?? Bounds);
                // Text and caret change only when the value differs. The caret is set to -1 before
                // Text is assigned, then moved to the end of any non-empty text.
                if (!string.Equals(Text, text))
                {
                    _searchTextBox.CaretIndex = -1;
                    Text = text;
                    if (!string.IsNullOrEmpty(Text))
                    {
                        _searchTextBox.CaretIndex = Text.Length;
                    }
                }
                if (!_searchTextBox.IsFocused & focus)
                {
                    SetFocusToSearchTextBox();
                }
            }
            catch { }
        }
        
        private void SetFocusToSearchTextBox()
        {
            if (_searchTextBox is null)
                return;
            // Focus is only attempted once the box has visual children, meaning its own template
            // has been applied.
            var hasChilds = _searchTextBox.GetVisualChildren().Count() > 0;
            if (!hasChilds)
                return;
            try
            {
                if (_searchTextBox.Focusable && _searchTextBox.IsEnabled && _searchTextBox.IsVisible)
                    _searchTextBox.Focus(NavigationMethod.Unspecified, KeyModifiers.None);
            }
            catch { }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.Key != Key.Space) // disable open/close dropdown on space key press
            {
                base.OnKeyDown(e);
            }
        }
        protected override void OnLostFocus(global::Avalonia.Interactivity.RoutedEventArgs e)
        {
            base.OnLostFocus(e);
            // While the dropdown is open, losing focus changes nothing.
            if (IsDropDownOpen)
                return;
            var focusManager = TopLevel.GetTopLevel(this).FocusManager;
            var fe = focusManager.GetFocusedElement() as Control;
            // Counts as a click elsewhere when the newly focused element is not this control, nor
            // one of its templated parts, nor a direct child.
            var isClick = (fe != this && fe?.TemplatedParent != this && fe?.Parent != this);
            if (isClick)
            {
                IsSearchVisible = false;
            }
            // Leaving with search text but no selection picks the first entry of Items. For
            // example, if Items holds Apple and Apricot, Apple is selected.
            var defaultselection = isClick && SelectedItem is null && !string.IsNullOrEmpty(Text);
            if (defaultselection)
            {
                SelectedItem = Items?.Cast<object>()?.FirstOrDefault();
            }
        }

        #endregion

        #region Bindable Properties

        /// <summary>
        /// When set, it takes precedence over MemberSelector in Selector.
        /// </summary>
        public IMemberSelector SearchMember
        {
            get => _searchMember;
            set => SetAndRaise(SearchMemberProperty, ref _searchMember, value);
        }
        public string Text
        {
            get => _text;
            set => SetAndRaise(TextProperty, ref _text, value);
        }
        public TextSearchType TextSearchType
        {
            get => GetValue(TextSearchTypeProperty);
            set => SetValue(TextSearchTypeProperty, value);
        }
        /// <summary>
        /// The setter is private, so only the control's open, close, selection and focus logic
        /// changes whether the search box shows.
        /// </summary>
        public bool IsSearchVisible
        {
            get => _isSearchVisible;
            private set => SetAndRaise(IsSearchVisibleProperty, ref _isSearchVisible, value);
        }

        public string SearchWatermark
        {
            get => GetValue(SearchWatermarkProperty);
            set => SetValue(SearchWatermarkProperty, value);
        }
        #endregion
    }
}
