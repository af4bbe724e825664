using System;
using System.Collections;
using System.Collections.Generic;
using Avalonia.Collections;
using Avalonia.Controls;
using ReactiveUI;
using Pelberia.Controls;
using DataGrid = Avalonia.Controls.DataGrid;
using DataGridCell = Avalonia.Controls.DataGridCell;

namespace Pelberia.Themes.Avalonia.Controls;

/// <summary>
/// Filters the grid through a fresh DataGridCollectionView made for each new ItemsSource.
/// </summary>
public class GridViewFilterableSource : IFilterableSource
{
    private readonly DataGrid _grid;

    public IEnumerable AllItems => _grid.ItemsSource;

    public DataGridCollectionView CollectionView { get; private set; }

    public ItemFilter Filter { get; } = new ItemFilter();

    /// <param name="grid">The grid to interface using the filter. This can't be <code>null</code>.</param>
    public GridViewFilterableSource(DataGrid grid)
    {
        _grid = grid ?? throw new ArgumentNullException(nameof(grid));

        // A new ItemsSource replaces the view, and the current filter is applied to the new view.
        _grid.WhenAnyValue(p => p.ItemsSource).Subscribe(items =>
        {
            if (items is not null)
                CollectionView = new DataGridCollectionView(items);
            else
                CollectionView = null;
            UpdateGridFilter();
        });

        Filter.Changed += (a, b) => UpdateGridFilter();
    }

    private void UpdateGridFilter()
    {
        if (CollectionView is not null)
            CollectionView.Filter = x => Filter.IsConform(x);
    }

    /// <summary>
    /// Enumerates ItemsSource directly, not the collection view, testing each item against Filter.
    /// </summary>
    public IEnumerator GetEnumerator()
    {
        return new DataGridEnumerator(this);
    }

    /// <summary>
    /// Enumerates the grid's items that are conform with the current filter.
    /// </summary>
    public class DataGridEnumerator : IEnumerator
    {
        private readonly IEnumerator _enumerator;
        private GridViewFilterableSource _source;

        public object Current => _enumerator.Current;

        public DataGridEnumerator(GridViewFilterableSource source)
        {
            _source = source ?? throw new ArgumentNullException(nameof(source));
            _enumerator = source._grid.ItemsSource.GetEnumerator();
        }

        public bool MoveNext()
        {
            // After the base enumerator advances, non-conforming items are skipped until a match
            // or the end.
            return _enumerator.MoveNext() && VerifyCurrent();
        }

        public void Reset()
        {
            // Reset returns to the position before the first item; MoveNext finds the first conforming item.
            _enumerator.Reset();
        }

        private bool VerifyCurrent()
        {
            while (!_source.Filter.IsConform(Current))
            {
                if (!_enumerator.MoveNext())
                    return false;
            }

            return true;
        }
    }
}
