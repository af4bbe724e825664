/*
 * Sorts a ListProxy by one fixed property whenever the list is reset and has no sort of its own.
 * The constructor subscribes to the list's CollectionChanged, and a Reset while HasSort is false
 * calls ApplyDefaultSort, which sets the sort and rebuilds the list. IsApplyingInProgress stays
 * true only for the length of that call. Dispose removes the subscription.
 */
using System;
using System.Collections.Specialized;
using Pelberia.Controls;

namespace Pelberia.Editor.ViewModel
{
    public class DefaultSortApplier : IDisposable
    {
        private readonly ListProxy _items;
        private readonly string _propertyToSort;
        private readonly bool _ascending;
        public bool IsApplyingInProgress { get; set; }

        public DefaultSortApplier(
            ListProxy items,
            string propertyToSort,
            bool ascending = true)
        {
            // Both arguments are checked before the handler is attached, so a failed construction
            // leaves no subscription behind.
            _items = items ?? throw new ArgumentNullException(nameof(items));
            if (string.IsNullOrEmpty(propertyToSort))
            {
                throw new ArgumentException("Property name cannot be null or empty.", nameof(propertyToSort));
            }
            _propertyToSort = propertyToSort;
            _ascending = ascending;
            
            _items.CollectionChanged += Items_CollectionChanged;
        }

        public void ApplyDefaultSort()
        {
            IsApplyingInProgress = true;
            
            try
            {
                _items.UpdateSorting(_propertyToSort, _ascending);
                _items.BuildList(false);
            }
            finally
            {
                // The finally block clears the flag even when UpdateSorting or BuildList throws.
                IsApplyingInProgress = false;
            }
        }
        
        private void Items_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only a Reset on an unsorted list applies the default; adds, removes and resets after
            // a user sort are left alone.
            if (e.Action == NotifyCollectionChangedAction.Reset && !_items.HasSort)
            {
                ApplyDefaultSort();
            }
        }
        
        public void Dispose()
        {
            _items.CollectionChanged -= Items_CollectionChanged;
        }
    }
}
