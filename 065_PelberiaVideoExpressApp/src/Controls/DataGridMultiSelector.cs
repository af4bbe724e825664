/*
 * Keeps a DataGrid's selection and a bound list in step in both directions through an attached
 * property. Setting the property checks the new value and moves one per-grid collection handler
 * from the old list to the new one. It also replaces the grid's SelectionChanged handler and makes
 * the grid select exactly the new list's items. After that, list changes are applied to the grid's
 * SelectedItems, and grid selection changes are copied back into the list. Handlers are kept in
 * weak tables keyed by grid, so the tables do not keep a grid alive.
 */
namespace Pelberia.VideoExpress.App.Controls
{
    using Avalonia;
    using Avalonia.Controls;
    using System;
    using System.Collections;
    using System.Collections.Specialized;
    using System.Linq;
    using System.Runtime.CompilerServices;

    /// <summary>
    /// This class can be used to have support for multi-selection in a datagrid using the SelectedItems property.
    /// <see cref="https://github.com/AvaloniaUI/Avalonia/issues/872#issuecomment-330455240"/>
    /// </summary>
    public sealed class DataGridMultiSelector
    {
        /// <summary>
        /// The property is declared as INotifyCollectionChanged, but the change handler also
        /// requires an IList, because the grid-to-list direction adds and removes items on it.
        /// </summary>
        public static readonly AttachedProperty<INotifyCollectionChanged> SelectedItemsProperty =
            AvaloniaProperty.RegisterAttached<DataGridMultiSelector, DataGrid, INotifyCollectionChanged>("SelectedItems", default);

        private static readonly ConditionalWeakTable<DataGrid, NotifyCollectionChangedEventHandler> SourceHandlers =
            new ConditionalWeakTable<DataGrid, NotifyCollectionChangedEventHandler>();

        /// <summary>
        /// Holds the current SelectionChanged handler for each grid; it is removed and replaced on
        /// every property change.
        /// </summary>
        private static readonly ConditionalWeakTable<DataGrid, EventHandler<SelectionChangedEventArgs>> GridHandlers =
            new ConditionalWeakTable<DataGrid, EventHandler<SelectionChangedEventArgs>>();

        static DataGridMultiSelector()
        {
            // Runs OnSelectedItemsPropertyChanged for every grid whose SelectedItems value
            // changes.
            SelectedItemsProperty.Changed.Subscribe(OnSelectedItemsPropertyChanged);
        }

        public static INotifyCollectionChanged GetSelectedItems(DataGrid element)
        {
            return element.GetValue(SelectedItemsProperty);

        }

        public static void SetSelectedItems(DataGrid element, INotifyCollectionChanged value)
        {
            element.SetValue(SelectedItemsProperty, value);
        }

        private static void OnSelectedItemsPropertyChanged(AvaloniaPropertyChangedEventArgs e)
        {
            // Setting null throws, so the property cannot be cleared through this path.
            if (e.NewValue == null)
            {
                throw new ArgumentNullException(e.Property.ToString());
            }

            if (e.NewValue is IList && e.NewValue is INotifyCollectionChanged)
            {
            }
            else
            {
                throw new InvalidOperationException($"{e.Property} value must implement INotifyCollectionChanged and IList.");
            }

            var dg = (DataGrid)e.Sender;

            // The first handler created for a grid is kept per grid, so the unsubscribe below
            // detaches the old collection.
            void DataGridSelectedItems_CollectionChanged(object _, NotifyCollectionChangedEventArgs e2)
            {
                ProcessSourceSelectionChanged(dg, e2);
            }

            var sourceHandler = SourceHandlers.GetValue(dg, _ => DataGridSelectedItems_CollectionChanged);

            if (e.OldValue is INotifyCollectionChanged sourceObservable)
            {
                sourceObservable.CollectionChanged -= sourceHandler;
            }

            if (e.NewValue is INotifyCollectionChanged newSource)
            {
                newSource.CollectionChanged += sourceHandler;
            }

            if (GridHandlers.TryGetValue(dg, out var oldGridHandler))
            {
                dg.SelectionChanged -= oldGridHandler;
                GridHandlers.Remove(dg);
            }

            var newList = (IList)e.NewValue;

            // Reset clears the grid's selection, then Add with the whole list selects each of its
            // items; the Add branch skips items that are already selected.
            ProcessSourceSelectionChanged(dg, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            ProcessSourceSelectionChanged(dg, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, newList));

            // The previous SelectionChanged handler was removed above, so only the new list is synced.
            EventHandler<SelectionChangedEventArgs> gridHandler = (__, e3) => ProcessDataGridSelectionChanged(dg, newList);
            GridHandlers.Add(dg, gridHandler);
            dg.SelectionChanged += gridHandler;

        }

        /// <summary>
        /// Applies list changes to the grid; Replace and Move actions fall through the switch with
        /// no effect.
        /// </summary>
        private static void ProcessSourceSelectionChanged(DataGrid dg, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    foreach (var o in e.NewItems)
                        if (!dg.SelectedItems.Contains(o))
                            dg.SelectedItems.Add(o);

                    break;
                case NotifyCollectionChangedAction.Remove:
                    foreach (var o in e.OldItems)
                        dg.SelectedItems.Remove(o);

                    break;
                case NotifyCollectionChangedAction.Reset:
                    dg.SelectedItems.Clear();

                    break;
            }
        }

        /// <summary>
        /// Makes the list match the grid. It first removes list items the grid no longer selects,
        /// then appends grid-selected items the list lacks, so a change that echoes back adds
        /// nothing twice.
        /// </summary>
        private static void ProcessDataGridSelectionChanged(DataGrid dg, IList observableList)
        {
            // ToArray snapshots the items to remove, because removing from the list while
            // enumerating it would break the enumeration.
            foreach (var i in observableList.Cast<object>().Where(i => !dg.SelectedItems.Contains(i)).ToArray())
                observableList.Remove(i);

            foreach (var i in dg.SelectedItems.Cast<object>().Where(i => !observableList.Contains(i)))
                observableList.Add(i);
        }
    }
}
