/*
 * Builds search-panel column entries by running each current playlist column through
 * PlaylistViewColumnFilterFactory with one shared filter collection, options provider and optional
 * segment edit callback.
 */
using System;
using System.Collections.Generic;
using Pelberia.Controls;
using Pelberia.Controls.ViewModels;
using Pelberia.Editor.Model;
using Pelberia.Editor.ViewModel.Interfaces;
using Pelberia.Editor.ViewModel.Panels;
using Pelberia.Data;

namespace Pelberia.Editor.ViewModel.Services.SearchPanelFilters;

/// <summary>
/// Implementation of ISearchPanelFilterColumnProvider for playlist view columns.
/// Bridges the ViewModel layer with the Model layer column definitions.
/// </summary>
public sealed class PlaylistViewSearchPanelFilterColumnProvider : ISearchPanelFilterColumnProvider
{
    /// <summary>
    /// Invoked on every GetSearchPanelFilterColumnItems call, so entries follow the column set at
    /// that time rather than at construction.
    /// </summary>
    private readonly Func<IEnumerable<BasePlaylistViewColumn>> _getColumns;
    private readonly FilterViewModelCollection _filters;
    private readonly IFilterOptionsProvider _filterOptionsProvider;
    private readonly Func<CustomerEditState>? _getEditForSegmentFilter;

    public PlaylistViewSearchPanelFilterColumnProvider(
        Func<IEnumerable<BasePlaylistViewColumn>> getColumns,
        FilterViewModelCollection filters,
        IFilterOptionsProvider filterOptionsProvider,
        Func<CustomerEditState>? getEditForSegmentFilter = null)
    {
        _getColumns = getColumns ?? throw new ArgumentNullException(nameof(getColumns));
        _filters = filters ?? throw new ArgumentNullException(nameof(filters));
        _filterOptionsProvider = filterOptionsProvider ?? throw new ArgumentNullException(nameof(filterOptionsProvider));
        // May be null, in which case segment filters are not given an edit state by this provider.
        _getEditForSegmentFilter = getEditForSegmentFilter;
    }

    public IReadOnlyList<SearchPanelFilterColumnItem> GetSearchPanelFilterColumnItems()
    {
        var result = new List<SearchPanelFilterColumnItem>();

        // A null column sequence is treated as empty, giving an empty list instead of an
        // exception.
        foreach (var column in _getColumns() ?? Array.Empty<BasePlaylistViewColumn>())
        {
            var filterProperty = PlaylistViewColumnFilterFactory.GetOrCreateFilter(
                column,
                _filters,
                _filterOptionsProvider,
                _getEditForSegmentFilter);

            // Columns the factory rejects are skipped, so the result can be shorter than the
            // column list; order follows the columns.
            if (filterProperty != null)
            {
                result.Add(new SearchPanelFilterColumnItem(
                    column.Header,
                    filterProperty));
            }
        }

        return result;
    }
}
