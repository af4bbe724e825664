/*
 * Turns a playlist view column into a search-panel filter view model held in a shared filter
 * collection. The member path comes from GetMemberPath. A column with a display path gets a
 * custom-display filter; otherwise AddOrGetFilter maps its custom filter type to a concrete filter
 * type. Each rejection returns null instead of throwing, so callers must check the result. A
 * returned filter is labelled with the column header, and a segment filter also gets the edit
 * state from the optional callback.
 */
using Pelberia.Controls.ViewModels;
using Pelberia.Controls;
using Pelberia.Editor.Model;
using Pelberia.Editor.Model.Model.Playlist;
using Pelberia.Editor.ViewModel.Panels.Rows.Filters;
using Pelberia.Data;
using System;

namespace Pelberia.Editor.ViewModel.Services.SearchPanelFilters;

public static class PlaylistViewColumnFilterFactory
{
    public static PropertyFilterViewModel GetOrCreateFilter(
        BasePlaylistViewColumn column,
        FilterViewModelCollection filters,
        IFilterOptionsProvider filterOptionsProvider,
        Func<CustomerEditState>? getEditForSegmentFilter = null)
    {
        // Null inputs and columns that are not filterable yield no filter; the null-forgiving
        // return hides that null from the non-nullable signature.
        if (column == null || filters == null || filterOptionsProvider == null || !column.IsFilterable)
        {
            return null!;
        }

        var memberPath = GetMemberPath(column);

        // DataPropertyName may be null when neither other path is set, so a null or empty path
        // also yields no filter.
        if (string.IsNullOrEmpty(memberPath))
        {
            return null!;
        }

        PropertyFilterViewModel filterProperty;

        // When a display path is present, CustomFilterType is ignored.
        if (string.IsNullOrEmpty(column.DisplayInFilterColumnPath))
        {
            filterProperty = AddOrGetFilter(filters, column.CustomFilterType, memberPath, filterOptionsProvider);
        }
        else
        {
            filterProperty = filters.AddOrGetPropertyForCustomDisplaySimplePropertyFilterViewModel(memberPath, column.DisplayInFilterColumnPath, filterOptionsProvider);
        }

        if (filterProperty == null)
        {
            return null!;
        }

        filterProperty.ColumnHeaderName = column.Header;

        // The callback runs on every call, so the segment filter receives the edit state current
        // at that moment; without a callback Edit is not assigned here.
        if (filterProperty is SegmentFilterViewModel segmentFilter && getEditForSegmentFilter != null)
        {
            segmentFilter.Edit = getEditForSegmentFilter();
        }

        return filterProperty;
    }

    private static PropertyFilterViewModel AddOrGetFilter(
        FilterViewModelCollection filters,
        PlaylistCustomFilterType customFilterType,
        string memberPath,
        IFilterOptionsProvider options)
    {
        // Each enum value selects one filter view model type; an unlisted value falls to the
        // discard arm and returns null, which GetOrCreateFilter passes on.
        return customFilterType switch
        {
            PlaylistCustomFilterType.None => filters.AddOrGetProperty(memberPath, options),
            PlaylistCustomFilterType.TagsAll => filters.AddOrGetProperty<AllTagsFilterViewModel>(memberPath, options),
            PlaylistCustomFilterType.TagsTeamsOnly => filters.AddOrGetProperty<TeamsOnlyFilterViewModel>(memberPath, options),
            PlaylistCustomFilterType.TagsPlayersOnly => filters.AddOrGetProperty<PlayersOnlyFilterViewModel>(memberPath, options),
            PlaylistCustomFilterType.TagsExcludingTeamsAndPlayers => filters.AddOrGetProperty<EventTagFilterViewModel>(memberPath, options),
            PlaylistCustomFilterType.TagsSportExcludingPlayTypesAndPlayCalls => filters.AddOrGetProperty<PelberiaEventTagFilterViewModel>(memberPath, options),
            PlaylistCustomFilterType.TagsNonSportExcludingPlayTypesAndPlayCalls => filters.AddOrGetProperty<UserEventTagFilterViewModel>(memberPath, options),
            PlaylistCustomFilterType.TagsUserTagCategory => filters.AddOrGetProperty<UserTagCategoryColumnFilterViewModel>(memberPath, options),
            PlaylistCustomFilterType.Flags => filters.AddOrGetProperty<FlagsFilterViewModel>(memberPath, options),
            PlaylistCustomFilterType.TagsPlayType => filters.AddOrGetProperty<PlayTypeFilterViewModel>(memberPath, options),
            PlaylistCustomFilterType.TagsPlayCall => filters.AddOrGetProperty<PlayCallFilterViewModel>(memberPath, options),
            PlaylistCustomFilterType.Segment => filters.AddOrGetProperty<SegmentFilterViewModel>(memberPath, options),
            _ => null!
        };
    }

    /// <summary>
    /// Precedence is SortingColumnPath, then DataPath, then DataPropertyName: with
    /// SortingColumnPath empty and DataPath set, DataPath is returned. The column is not
    /// null-checked here, so callers must check it first.
    /// </summary>
    internal static string GetMemberPath(BasePlaylistViewColumn column)
    {
        if (string.IsNullOrEmpty(column.SortingColumnPath))
        {
            if (string.IsNullOrEmpty(column.DataPath))
            {
                return column.DataPropertyName!;
            }

            return column.DataPath!;
        }

        return column.SortingColumnPath!;
    }
}
