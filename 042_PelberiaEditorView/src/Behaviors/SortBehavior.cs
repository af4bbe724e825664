using System;
using System.ComponentModel;
using System.Linq;
using Avalonia.Controls;
using Pelberia.Controls;
using Pelberia.Themes.Avalonia.Controls;

namespace Pelberia.Editor.View.Behaviors;

/// <summary>
/// Sorts a grid whose item source is a ListProxy&lt;T&gt;: a click on a column header makes the
/// column's sort properties the proxy's primary sort keys (the default direction first, then
/// toggling), and the columns' sort arrows follow the proxy's primary sort key.
/// </summary>
internal class SortBehavior<T> : ISortBehavior
{
    private GridView? _gridView;
    private ListProxy<T>? _proxy;

    public void Attach(GridView gridView)
    {
        _gridView = gridView;
        _proxy = gridView.ItemsSource as ListProxy<T>;
        gridView.Sorting += OnSorting;
        if (_proxy != null)
        {
            _proxy.SortingChanged += OnProxySortingChanged;
        }
    }

    public void Detach()
    {
        if (_gridView != null)
        {
            _gridView.Sorting -= OnSorting;
        }

        if (_proxy != null)
        {
            _proxy.SortingChanged -= OnProxySortingChanged;
        }

        _gridView = null;
        _proxy = null;
    }

    public void TrySynchronizeSortFromListProxy()
    {
        if (_gridView == null || _proxy == null)
        {
            return;
        }

        var sorted = _proxy.GetSortedProperties().ToArray();
        foreach (var column in _gridView.Columns.OfType<GridViewDataColumnBase>())
        {
            var items = column.GetSortDescriptor().Items;
            ListSortDirection? direction = null;
            // A column is the sorted one when its first key is the proxy's primary key; its arrow
            // shows the direction of its key that is not forced.
            if (sorted.Length > 0 && items.Count > 0 && items[0].PropertyName == sorted[0].PropertyName)
            {
                var key = items.FirstOrDefault(i => i.ForcedSortDirection == null) ?? items[0];
                var match = sorted.FirstOrDefault(s => s.PropertyName == key.PropertyName);
                direction = match.PropertyName == null || match.IsAscending ? ListSortDirection.Ascending : ListSortDirection.Descending;
            }

            column.SortDirection = direction;
        }
    }

    private void OnSorting(object? sender, DataGridColumnEventArgs e)
    {
        if (_proxy == null || e.Column is not GridViewDataColumnBase column)
        {
            return;
        }

        // The proxy sorts; the grid's own sorting (which needs a collection view) stays off.
        e.Handled = true;
        var items = column.GetSortDescriptor().Items;
        if (items.Count == 0)
        {
            return;
        }

        var direction = column.SortDirection switch
        {
            null => column.DefaultSortDirection,
            ListSortDirection.Ascending => ListSortDirection.Descending,
            _ => ListSortDirection.Ascending
        };

        // UpdateSorting puts each key first, so the descriptor's keys go in from last to first.
        foreach (var item in items.Reverse())
        {
            _proxy.UpdateSorting(item.PropertyName, (item.ForcedSortDirection ?? direction) == ListSortDirection.Ascending);
        }

        TrySynchronizeSortFromListProxy();
    }

    private void OnProxySortingChanged(object? sender, EventArgs e) => TrySynchronizeSortFromListProxy();
}
