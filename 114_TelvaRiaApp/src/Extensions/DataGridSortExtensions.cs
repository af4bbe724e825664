/*
 * Keeps a DataGrid's active sort valid after its columns' sort paths are rebuilt:
 * UpdateSortMemberPaths rewrites the paths and returns an old-to-new map, which
 * UpdateSortDescriptions uses to rewrite the collection view's sort descriptions.
 */
using System.Collections;
using Avalonia.Collections;
using Avalonia.Controls;
using TelvaRia.App.Views.Shared;

namespace TelvaRia.App.Extensions;

public static class DataGridSortExtensions
{
    public static Dictionary<string, string> UpdateSortMemberPaths(this DataGrid dataGrid, Func<string, string> buildSortMemberPath)
    {
        Dictionary<string, string> sortMapping = new();

        // Only columns whose sort base path attached value is set are rebuilt.
        IEnumerable<DataGridColumn> sortableColumns = dataGrid.Columns.Where(c => DataGridColumnExtensions.GetSortMemberBasePath(c) != null);
        foreach (DataGridColumn sortableColumn in sortableColumns)
        {
            string? previousSortMemberPath = sortableColumn.SortMemberPath;
            string sortMemberBasePath = DataGridColumnExtensions.GetSortMemberBasePath(sortableColumn)!;
            sortableColumn.SortMemberPath = buildSortMemberPath(sortMemberBasePath);

            // Columns with no previous path get no mapping entry; two columns sharing a previous
            // path make Add throw.
            if (previousSortMemberPath != null)
            {
                sortMapping.Add(previousSortMemberPath, sortableColumn.SortMemberPath);
            }
        }

        return sortMapping;
    }

    public static void UpdateSortDescriptions(this DataGridCollectionView items, Dictionary<string, string> sortMapping)
    {
        // The snapshot is taken before Clear so the loop still sees the old descriptions. Order
        // and direction are kept: a descending sort on a mapped path A.X becomes a descending sort
        // on its new path, and unmapped paths are re-added unchanged.
        List<DataGridSortDescription> oldSortDescriptions = items.SortDescriptions.ToList();
        items.SortDescriptions.Clear();

        foreach (DataGridSortDescription sortDescription in oldSortDescriptions)
        {
            if (sortMapping.ContainsKey(sortDescription.PropertyPath))
            {
                DataGridSortDescription newDescriptiom = DataGridSortDescription.FromPath(sortMapping[sortDescription.PropertyPath], sortDescription.Direction, items.Culture);
                items.SortDescriptions.Add(newDescriptiom);
            }
            else
            {
                items.SortDescriptions.Add(sortDescription);
            }
        }
    }

    public static bool IsSortingApplied(this DataGridCollectionView collection)
    {
        return collection.SortDescriptions?.Any() == true;
    }
}
