/*
 * A DataGrid subclass that adds tracked editing state, a reactive mirror of the selection,
 * built-in filtering and a grid-level event for cell pointer releases. The static constructor
 * registers class handlers that apply to every instance: one focuses the grid on a press, one
 * swallows Left and Right, and one turns each DataGridCell release into a CellPointerReleased
 * event on the owning GridView. The instance constructor routes ItemsSource changes to
 * OnItemsSourceChanged. That method validates the source, installs a throttled reset for ListProxy
 * move notifications and rebuilds the filter source through UpdateFilterViewModel. EditingElement
 * is set by PreparingCellForEdit and cleared by CellEditEnded, and IsEditing is derived from it.
 * Setting EditingItem selects that item and begins an edit, or cancels the edit when the item is
 * null.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Serilog;
using Pelberia.Client;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Reactive.Linq;
using Avalonia.Collections;
using ReactiveUI;
using DynamicData.Binding;
using Pelberia.Controls;
using DataGrid = Avalonia.Controls.DataGrid;
using DataGridCell = Avalonia.Controls.DataGridCell;
using DataGridRow = Avalonia.Controls.DataGridRow;
using DataGridColumn = Avalonia.Controls.DataGridColumn;
using Pelberia.Controls.ViewModels;


namespace Pelberia.Themes.Avalonia.Controls
{
    public class GridView : DataGrid
    {
        /// <summary>
        /// Turns Move notifications from the current ListProxy into Reset notifications. It is
        /// disposed and replaced each time ItemsSource changes.
        /// </summary>
        private IDisposable _moveItemsWorkaroundSubscription;

        public static readonly StyledProperty<bool> UseCustomFiltersProperty
            = AvaloniaProperty.Register<GridView, bool>(nameof(UseCustomFilters));

        public static readonly StyledProperty<FilterViewModelCollection> FiltersProperty
            = AvaloniaProperty.Register<GridView, FilterViewModelCollection>(nameof(Filters));

        public static readonly StyledProperty<IFilterOptionsProvider> FilterOptionsProperty
            = AvaloniaProperty.Register<GridView, IFilterOptionsProvider>(nameof(FilterOptions));

        private Control _editingElement;
        /// <summary>
        /// A direct property registered with a getter only, so bindings can read it but only the
        /// edit events can set it.
        /// </summary>
        public static readonly DirectProperty<GridView, Control> EditingElementProperty =
            AvaloniaProperty.RegisterDirect<GridView, Control>(nameof(EditingElement),
                g => g.EditingElement);

        private bool _isEditing;
        /// <summary>
        /// Kept equal to "EditingElement is not null" by the subscription in the constructor.
        /// </summary>
        public static readonly DirectProperty<GridView, bool> IsEditingProperty =
            AvaloniaProperty.RegisterDirect<GridView, bool>(nameof(IsEditing),
                o => o.IsEditing);

        /// <summary>
        /// The one editing property with a public setter. Changing it drives OnEditingItemChanged.
        /// </summary>
        public static readonly DirectProperty<GridView, object> EditingItemProperty =
            AvaloniaProperty.RegisterDirect<GridView, object>(nameof(EditingItem),
                o => o.EditingItem, (o, v) => o.EditingItem = v);

        private object _editingItem;

        public static readonly StyledProperty<bool> AllowItemsSourceOfAnyTypeProperty
            = AvaloniaProperty.Register<GridView, bool>(nameof(AllowItemsSourceOfAnyType));

        public event EventHandler<DataGridCellPointerReleasedEventArgs> CellPointerReleased;
        public Tuple<GridViewDataColumnBase, ListSortDirection?> InitialSorting;

        private void OnCellPointerReleased(DataGridCellPointerReleasedEventArgs e) =>
            CellPointerReleased?.Invoke(this, e);

        /// <summary>
        /// Because this is a class handler, it runs for cells in any DataGrid. Only cells whose
        /// OwningGrid is a GridView raise the event; cells in a plain DataGrid are ignored.
        /// </summary>
        private static void DataGridCell_PointerReleased(DataGridCell cell, PointerReleasedEventArgs e)
        {
            if (cell.GetPrivatePropertyValue<DataGrid>("OwningGrid") is GridView owningGrid)
            {
                var owningRow = cell.GetPrivatePropertyValue<DataGridRow>("OwningRow");
                var owningColumn = cell.GetPrivatePropertyValue<DataGridColumn>("OwningColumn");
                owningGrid.OnCellPointerReleased(new DataGridCellPointerReleasedEventArgs(cell, owningRow, owningColumn, e));
            }
        }

        /// <summary>
        /// Derived grids can return false to skip the RebuildColumnMinWidths call on Initialized.
        /// </summary>
        protected virtual bool ApplyColumnMinWidthOnLoaded => true;
        /// <summary>
        /// Tells the DataGrid to use the Style for <seealso cref="DataGrid"/> even when inheriting from this class
        /// </summary>
        /// <remarks>Otherwise, no style would be found, since it would look for a Style with the derived class type</remarks>
        protected override Type StyleKeyOverride => typeof(DataGrid);

        static GridView()
        {
            // Every pointer press moves focus to the grid, so the key handling below applies after
            // a click.
            InputElement.PointerPressedEvent.AddClassHandler<GridView>((GridView grid, PointerPressedEventArgs e) => grid.Focus());
            // Left and Right are marked handled, so handlers that ignore handled events skip
            // horizontal arrow navigation.
            InputElement.KeyDownEvent.AddClassHandler<GridView>((grid, e) =>
            {
                switch (e.Key)
                {
                    case Key.Left:
                    case Key.Right:
                        e.Handled = true;
                        break;
                }
            });
            // Passing true for handledEventsToo means a release still reaches this handler when
            // the cell or one of its children has already handled it. Bubble routing also catches
            // releases that start on the cell's children.
            InputElement.PointerReleasedEvent.AddClassHandler<DataGridCell>(DataGridCell_PointerReleased, RoutingStrategies.Direct | RoutingStrategies.Bubble, true);
        }

        public bool UseCustomFilters
        {
            get => GetValue(UseCustomFiltersProperty);
            set => SetValue(UseCustomFiltersProperty, value);
        }

        public FilterViewModelCollection Filters
        {
            get => GetValue(FiltersProperty);
            set => SetValue(FiltersProperty, value);
        }

        public IFilterOptionsProvider FilterOptions
        {
            get => GetValue(FilterOptionsProperty);
            set => SetValue(FilterOptionsProperty, value);
        }

        public Control EditingElement
        {
            get => _editingElement;
            private set => SetAndRaise(EditingElementProperty, ref _editingElement, value);
        }

        public bool IsEditing
        {
            get => _isEditing;
            private set => SetAndRaise(IsEditingProperty, ref _isEditing, value);
        }

        public object EditingItem
        {
            get => _editingItem;
            set => SetAndRaise(EditingItemProperty, ref _editingItem, value);
        }

        public bool AllowItemsSourceOfAnyType
        {
            get => GetValue(AllowItemsSourceOfAnyTypeProperty);
            set => SetValue(AllowItemsSourceOfAnyTypeProperty, value);
        }

        public ObservableCollectionExtended<object> SelectedItemsReactive { get; } = new ObservableCollectionExtended<object>();

        public GridView()
        {
            // Copying rows to the clipboard includes the column header text.
            ClipboardCopyMode = DataGridClipboardCopyMode.IncludeHeader;

            // Null is not a ListProxy, so Filters starts out backed by a GridViewFilterableSource
            // over this grid. This does not happen when UseCustomFilters is already true.
            UpdateFilterViewModel(null);

            Initialized += GridView_Loaded;

            // WhenAnyValue emits the current value immediately, which is null at construction.
            // OnItemsSourceChanged returns early on that value.
            this.WhenAnyValue(p => p.ItemsSource).Subscribe(OnItemsSourceChanged);
            SelectionChanged += OnSelectionChanged;
            Columns.CollectionChanged += Columns_CollectionChanged;
            CellEditEnded += (_, __) => EditingElement = null;
            PreparingCellForEdit += (_, args) => EditingElement = args.EditingElement;

            LayoutUpdated += OnLayoutUpdated;

            this.GetObservable(EditingElementProperty).Subscribe(e => IsEditing = e is not null);
            // Skip(1) drops the initial emission, so constructing the grid does not call
            // CancelEdit.
            this.WhenAnyValue(x => x.EditingItem).Skip(1)
                .Subscribe(OnEditingItemChanged);
        }

        /// <summary>
        /// Runs after every layout pass. Suppose an Auto column is measured at 420 and has
        /// AutoResizeMaxWidth 300: its width becomes a fixed 300 and it stops auto-sizing. Columns
        /// without a maximum are left unchanged.
        /// </summary>
        private void OnLayoutUpdated(object sender, EventArgs e)
        {
            foreach (var column in Columns)
            {
                if (column is GridViewDataColumnBase gridColumn && gridColumn.AutoResizeMaxWidth is double autoResizeMaxWidth)
                {
                    if (column.Width.IsAuto && column.ActualWidth > autoResizeMaxWidth)
                        column.Width = new DataGridLength(autoResizeMaxWidth);
                }
            }
        }

        private void OnEditingItemChanged(object editingItem)
        {
            // Null cancels any running edit. A non-null item is selected first so that BeginEdit
            // opens the editor on that row.
            if (editingItem == null)
            {
                CancelEdit();
            }
            else
            {
                SelectedItem = editingItem;
                BeginEdit();
            }
        }

        private void Columns_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Each change to the collection reassigns GridView on every GridViewDataColumnBase
            // column, not only on added ones. Reassigning the same grid is repeated harmlessly.
            foreach (GridViewDataColumnBase column in Columns.OfType<GridViewDataColumnBase>())
            {
                column.GridView = this;
            }
        }

        protected override void OnPropertyChanged(AvaloniaPropertyChangedEventArgs change)
        {
            // When UseCustomFilters turns false, the built-in filter is rebuilt for the current
            // ItemsSource. Turning it true leaves the existing Filters untouched.
            if (change.Property == UseCustomFiltersProperty && !(bool)change.NewValue)
                UpdateFilterViewModel(ItemsSource);

            base.OnPropertyChanged(change);
        }

        private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            using (SelectedItemsReactive.SuspendNotifications()) // Avoids events from being thrown until it is released
            {
                // Removals run before additions, so an item that is both removed and added in one
                // change ends up in the list.
                foreach (var item in e.RemovedItems) SelectedItemsReactive.Remove(item);
                foreach (var item in e.AddedItems) SelectedItemsReactive.Add(item);
            }
        }

        private void GridView_Loaded(object sender, EventArgs e)
        {
            if (ApplyColumnMinWidthOnLoaded)
                RebuildColumnMinWidths();
        }

        internal void RebuildColumnMinWidths()
        {
        }

        protected void OnItemsSourceChanged(IEnumerable newValue)
        {
            // The old subscription is dropped first, even when the new source is null, so the
            // previous ListProxy no longer triggers resets.
            _moveItemsWorkaroundSubscription?.Dispose();

            if (newValue == null)
                return;

            // Any source other than ListProxy is rejected unless AllowItemsSourceOfAnyType is set.
            if (!AllowItemsSourceOfAnyType && !(newValue is ListProxy))
                throw new NotImplementedException("ItemsSource must be of ListProxy type or AllowItemsSourceOfAnyType must be true");

            if (newValue is ListProxy newItems)
            {
                // Throttle collapses a burst of moves into one Reset. For example, five moves 20
                // ms apart produce a single Reset about 100 ms after the fifth. The Reset is
                // raised on the UI thread through RxApp.MainThreadScheduler.
                _moveItemsWorkaroundSubscription = Observable.FromEventPattern<NotifyCollectionChangedEventHandler, NotifyCollectionChangedEventArgs>(
                        h => newItems.CollectionChanged += h, h => newItems.CollectionChanged -= h)
                    .Where(x => x.EventArgs.Action == NotifyCollectionChangedAction.Move)
                    .Throttle(TimeSpan.FromMilliseconds(100))
                    .ObserveOn(RxApp.MainThreadScheduler)
                    .Subscribe(args =>
                    {
                        newItems.RaiseCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
                    });
            }

            // The filter source is rebuilt only after the new source has passed validation.
            UpdateFilterViewModel(newValue);
        }

        private void UpdateFilterViewModel(IEnumerable itemsSource)
        {
            // If custom filters are used on this grid, we can't do anything.
            if (UseCustomFilters)
                return;

            IFilterableSource filterableSource;
            // A ListProxy is filtered through a DelegateItemsSource that wraps the proxy. Any
            // other source is filtered through a DataGridCollectionView that
            // GridViewFilterableSource builds over this grid.
            if (itemsSource is ListProxy proxy)
                filterableSource = new DelegateItemsSource(() => proxy);
            else
                filterableSource = new GridViewFilterableSource(this);

            // An existing collection is Reset instead of replaced, so anything bound to Filters
            // keeps the same instance.
            if (Filters == null)
                Filters = new FilterViewModelCollection(filterableSource);
            else
                Filters.Reset(filterableSource);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Keys this switch does not handle still reach base.OnKeyDown, so Enter outside
            // editing and Up or Down in a non-TextBox editor keep DataGrid's behavior.
            switch (e.Key)
            {
                case Key.Enter:
                    if (IsEditing)
                        e.Handled = CommitEditSafe();

                    break;
                case Key.Up:
                    if (IsEditing && this.EditingElement is TextBox homeBox)
                    {
                        // Up jumps the caret to the start of the editing TextBox instead of moving
                        // to another row.
                        homeBox.CaretIndex = 0;
                        e.Handled = true;
                    }

                    break;
                case Key.Down:
                    if (IsEditing && this.EditingElement is TextBox endBox)
                    {
                        // Down jumps the caret to the end; for example, Text "abc" gives index 3,
                        // and a null Text gives 0.
                        endBox.CaretIndex = endBox.Text?.Length ?? 0;
                        e.Handled = true;
                    }
                    break;
            }

            if (!e.Handled)
                base.OnKeyDown(e);
        }

        /// <summary>
        /// Returns CommitEdit's result. If CommitEdit throws, the exception is dropped and true is
        /// returned, so Enter is still treated as handled.
        /// </summary>
        private bool CommitEditSafe()
        {
            try
            {
                return CommitEdit();
            }
            catch (global::System.Exception)
            {
            }

            return true;
        }

        protected override void OnBeginningEdit(DataGridBeginningEditEventArgs e)
        {
            // When clicking with a modifier key pressed, don't allow to open editor.
            if (e.EditingEventArgs is PointerPressedEventArgs p &&
                p.KeyModifiers != KeyModifiers.None)
            {
                // A cancelled begin skips base.OnBeginningEdit. Keyboard-started edits and
                // unmodified clicks go through base.
                e.Cancel = true;
            }
            else
            {
                base.OnBeginningEdit(e);
            }
        }
    }
}
