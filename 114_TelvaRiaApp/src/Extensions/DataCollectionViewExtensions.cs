/*
 * Wraps any non-generic sequence in a new Avalonia DataGridCollectionView for data grids.
 */
using Avalonia.Collections;
using System.Collections;

namespace TelvaRia.App.Extensions;

public static class DataCollectionViewExtensions
{
    public static DataGridCollectionView ToDataGridCollectionView(this IEnumerable enumerable) => new(enumerable);
}
