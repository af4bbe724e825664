/*
 * Merges the fixed playlist columns with one column per user tag category, and stores per-sport
 * settings for column visibility and pinned category positions. MergeColumns takes headers first
 * from existing category columns, then from categories found in data. It creates columns for any
 * missing headers, orders them, applies saved visibility, and inserts them right after the
 * "UserTags" column, or at the end if there is none. Settings keys join a storage prefix, the
 * user's default sport name, the grid name, the context identifier and the placement. Without a
 * sport name, reads return empty dictionaries and writes do nothing. Header matching is
 * case-insensitive in the current culture.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.Immutable;
using Pelberia.Data;
using Pelberia.Editor.Model;
using Pelberia.Editor.Model.Configuration;
using Pelberia.Editor.Model.Content.Interfaces;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.Services.Interfaces;
using Pelberia.Editor.ViewModel.Extensions;
using Pelberia.Editor.ViewModel.Panels;
using static Pelberia.Editor.Model.Constants.Storage;

namespace Pelberia.Editor.ViewModel.Playlist;

/// <summary>
/// Merges dynamic user tag category columns into the playlist column layout and persists column settings.
/// </summary>
public class PlaylistUserTagCategoryColumnCoordinator
{
    /// <summary>
    /// Fixed segment of both settings keys, between the sport name and the context identifier.
    /// </summary>
    private const string PlaylistGridName = "Playlist";
    private readonly ISettings _settings;
    private readonly IUserContext _userContext;
    private readonly ITagsInfoProvider _tagsInfoProvider;

    public PlaylistUserTagCategoryColumnCoordinator(
        ISettings settings,
        IUserContext userContext,
        ITagsInfoProvider tagsInfoProvider)
    {
        _settings = settings ?? throw new ArgumentNullException(nameof(settings));
        _userContext = userContext ?? throw new ArgumentNullException(nameof(userContext));
        _tagsInfoProvider = tagsInfoProvider ?? throw new ArgumentNullException(nameof(tagsInfoProvider));
    }

    internal List<BasePlaylistViewColumn> MergeColumns(
        IReadOnlyList<BasePlaylistViewColumn> baseColumns,
        PanelPlacement placement,
        string contextIdentifier,
        IReadOnlyList<PlaylistUserTagCategoryViewColumn>? materializedCategoryColumns,
        IReadOnlyCollection<string>? categoriesPresentInData,
        bool applyPersistedVisibility = true)
    {
        List<BasePlaylistViewColumn> mergedColumns = baseColumns.ToList();
        // Saved visibility is loaded before any columns are built, so it can be applied to reused
        // and new columns alike.
        Dictionary<string, bool> visibilityByHeader = GetVisibilityByHeader(placement, contextIdentifier);
        List<string> categoryOrderHeaders = [];

        if (materializedCategoryColumns is not null)
        {
            // Existing columns set the order first, and data categories are appended only if no
            // header matches ignoring case. For example, existing ["Tactics"] plus data
            // ["tactics", "Set Pieces"] gives ["Tactics", "Set Pieces"].
            categoryOrderHeaders.AddRange(materializedCategoryColumns.Select(c => c.Header));
        }

        if (categoriesPresentInData is not null)
        {
            foreach (string category in categoriesPresentInData)
            {
                if (!categoryOrderHeaders.Any(h => string.Equals(h, category, StringComparison.CurrentCultureIgnoreCase)))
                {
                    categoryOrderHeaders.Add(category);
                }
            }
        }

        List<PlaylistUserTagCategoryViewColumn> orderedCategoryColumns = [];

        if (materializedCategoryColumns is not null)
        {
            orderedCategoryColumns.AddRange(materializedCategoryColumns);
        }

        foreach (var header in categoryOrderHeaders)
        {
            // Existing column instances are reused as they are; a new column is created only for
            // headers that no column covers yet.
            if (!orderedCategoryColumns.Any(c => string.Equals(c.Header, header, StringComparison.CurrentCultureIgnoreCase)))
            {
                orderedCategoryColumns.Add(CreateCategoryColumn(header));
            }
        }

        orderedCategoryColumns = OrderCategoryColumns(orderedCategoryColumns, categoryOrderHeaders);

        if (applyPersistedVisibility)
        {
            foreach (PlaylistUserTagCategoryViewColumn column in orderedCategoryColumns)
            {
                // A header with no saved entry defaults to visible.
                column.IsVisible = visibilityByHeader.GetValueOrDefault(column.Header, true);
            }
        }

        // Any category columns already among the base columns are dropped here, so that only the
        // ordered list is inserted and none appears twice.
        List<BasePlaylistViewColumn> columnsWithoutUserTagCategories = mergedColumns
            .Where(c => !PlaylistUserTagCategoryColumnIds.IsUserTagCategoryColumnId(c.Id))
            .ToList();

        // Ordinal, case-sensitive match on the id of the user tags column.
        int userTagsIndex = columnsWithoutUserTagCategories.FindIndex(c => c.Id == "UserTags");

        if (userTagsIndex < 0)
        {
            columnsWithoutUserTagCategories.AddRange(orderedCategoryColumns);
            return columnsWithoutUserTagCategories;
        }

        List<BasePlaylistViewColumn> result = [];
        // With base [A, UserTags, B], userTagsIndex is 1, so the result is [A, UserTags,
        // categories..., B].
        result.AddRange(columnsWithoutUserTagCategories.Take(userTagsIndex + 1));
        result.AddRange(orderedCategoryColumns);
        result.AddRange(columnsWithoutUserTagCategories.Skip(userTagsIndex + 1));
        return result;
    }

    /// <summary>
    /// Reads all pins, updates this header's entry, and writes the whole set back. An empty header
    /// is ignored, and without a sport name the save is skipped.
    /// </summary>
    internal void PinCategoryColumnPosition(PanelPlacement placement, string contextIdentifier, string categoryHeader, int displayIndex)
    {
        if (string.IsNullOrEmpty(categoryHeader))
        {
            return;
        }

        Dictionary<string, int> pinnedByHeader = GetPinnedCategoryColumnPositions(placement, contextIdentifier);
        pinnedByHeader[categoryHeader] = displayIndex;
        SavePinnedCategoryColumnPositions(placement, contextIdentifier, pinnedByHeader);
    }

    /// <summary>
    /// The out value is 0 whenever this returns false.
    /// </summary>
    internal bool TryGetPinnedCategoryColumnDisplayIndex(PanelPlacement placement, string contextIdentifier, string categoryHeader, out int displayIndex)
    {
        displayIndex = 0;

        if (string.IsNullOrEmpty(categoryHeader))
        {
            return false;
        }

        return GetPinnedCategoryColumnPositions(placement, contextIdentifier)
            .TryGetValue(categoryHeader, out displayIndex);
    }

    private static List<PlaylistUserTagCategoryViewColumn> OrderCategoryColumns(
        List<PlaylistUserTagCategoryViewColumn> columns,
        IReadOnlyList<string> preferredHeaderOrder)
    {
        // If the preferred order holds headers that differ only in case, the first index wins.
        // Columns missing from it get int.MaxValue and sort after the rest alphabetically. For
        // example, order ["B", "A"] with columns [A, C, B] gives [B, A, C].
        Dictionary<string, int> orderLookup = preferredHeaderOrder
            .Select((header, index) => (header, index))
            .GroupBy(x => x.header, StringComparer.CurrentCultureIgnoreCase)
            .ToDictionary(g => g.Key, g => g.First().index, StringComparer.CurrentCultureIgnoreCase);

        return columns
            .OrderBy(c => orderLookup.GetValueOrDefault(c.Header, int.MaxValue))
            .ThenBy(c => c.Header, StringComparer.CurrentCultureIgnoreCase)
            .ToList();
    }

    private Dictionary<string, int> GetPinnedCategoryColumnPositions(PanelPlacement placement, string contextIdentifier)
    {
        string? sportName = _userContext.Current.DefaultSport?.Name;
        string key = GetCategoryColumnPositionPersistenceKey(sportName, contextIdentifier, placement);

        if (string.IsNullOrEmpty(sportName)
            || !_settings.TryGetValue<ConfigurationGridColumns>(key, out ConfigurationGridColumns? configuration)
            || configuration?.Columns is null)
        {
            return new Dictionary<string, int>(StringComparer.CurrentCultureIgnoreCase);
        }

        // Header is converted with ToString. When saved entries repeat a header ignoring case, the
        // first one's DisplayIndex is kept.
        return configuration.Columns
            .Where(c => c.Header is not null)
            .GroupBy(c => c.Header!.ToString()!, StringComparer.CurrentCultureIgnoreCase)
            .ToDictionary(g => g.Key, g => g.First().DisplayIndex, StringComparer.CurrentCultureIgnoreCase);
    }

    private void SavePinnedCategoryColumnPositions(
        PanelPlacement placement,
        string contextIdentifier,
        Dictionary<string, int> pinnedByHeader)
    {
        string? sportName = _userContext.Current.DefaultSport?.Name;

        if (string.IsNullOrEmpty(sportName))
        {
            return;
        }

        // Entries are stored by ascending display index, and only Header and DisplayIndex are set.
        // The array replaces whatever was saved under the key.
        ColumnConfig[] columns = pinnedByHeader
            .OrderBy(pair => pair.Value)
            .Select(pair => new ColumnConfig
            {
                Header = pair.Key,
                DisplayIndex = pair.Value
            })
            .ToArray();

        _settings.Set(
            GetCategoryColumnPositionPersistenceKey(sportName, contextIdentifier, placement),
            new ConfigurationGridColumns { Columns = columns });
    }

    /// <summary>
    /// Gets categories that appear in the clips but whose column is absent or hidden, sorted
    /// case-insensitively.
    /// </summary>
    internal IReadOnlyList<string> GetCategoriesAvailableToUnhide(
        IEnumerable<CustomerClipRowBaseViewModel> clips,
        IEnumerable<BasePlaylistViewColumn> playlistColumns)
    {
        return UserTagPlaylistTagsHelper.GetDistinctCategoriesInClips(clips, _tagsInfoProvider)
            .Where(category => !IsCategoryColumnVisible(category, playlistColumns))
            .OrderBy(c => c, StringComparer.CurrentCultureIgnoreCase)
            .ToArray();
    }

    internal static IReadOnlyCollection<string> GetVisibleCategoryColumnHeaders(IEnumerable<BasePlaylistViewColumn> playlistColumns)
    {
        return playlistColumns
            .Where(c => PlaylistUserTagCategoryColumnIds.IsUserTagCategoryColumnId(c.Id) && c.IsVisible)
            .Select(c => c.Header)
            .ToArray();
    }

    internal PlaylistUserTagCategoryViewColumn CreateCategoryColumn(string categoryName)
    {
        return new PlaylistUserTagCategoryViewColumn(categoryName, _tagsInfoProvider);
    }

    /// <summary>
    /// Matches on CategoryName rather than Header and returns the first match. The out value is
    /// null when nothing matches.
    /// </summary>
    internal static bool TryGetCategoryColumn(
        IEnumerable<BasePlaylistViewColumn> playlistColumns,
        string categoryName,
        out PlaylistUserTagCategoryViewColumn? column)
    {
        column = playlistColumns
            .OfType<PlaylistUserTagCategoryViewColumn>()
            .FirstOrDefault(c => string.Equals(c.CategoryName, categoryName, StringComparison.CurrentCultureIgnoreCase));

        return column is not null;
    }

    internal void PersistPlaylistColumnVisibility(
        PanelPlacement placement,
        string contextIdentifier,
        IEnumerable<BasePlaylistViewColumn> playlistColumns)
    {
        string? sportName = _userContext.Current.DefaultSport?.Name;

        if (string.IsNullOrEmpty(sportName) || playlistColumns is null)
        {
            return;
        }

        // Every column is saved, not only category columns, with just its header and visibility.
        // This replaces the previous saved set for the key.
        ColumnConfig[] persistedColumns = playlistColumns
            .Select(c => new ColumnConfig
            {
                Header = c.Header,
                IsVisible = c.IsVisible
            })
            .ToArray();

        _settings.Set(
            GetVisibilityPersistenceKey(sportName, contextIdentifier, placement),
            new ConfigurationGridColumns { Columns = persistedColumns });
    }

    private Dictionary<string, bool> GetVisibilityByHeader(PanelPlacement placement, string contextIdentifier)
    {
        string? sportName = _userContext.Current.DefaultSport?.Name;
        string key = GetVisibilityPersistenceKey(sportName, contextIdentifier, placement);

        if (string.IsNullOrEmpty(sportName)
            || !_settings.TryGetValue<ConfigurationGridColumns>(key, out ConfigurationGridColumns? configuration)
            || configuration?.Columns is null)
        {
            return new Dictionary<string, bool>(StringComparer.CurrentCultureIgnoreCase);
        }

        // When a header is saved more than once ignoring case, the first entry's IsVisible is
        // kept.
        return configuration.Columns
            .Where(c => c.Header is not null)
            .GroupBy(c => c.Header!.ToString()!, StringComparer.CurrentCultureIgnoreCase)
            .ToDictionary(g => g.Key, g => g.First().IsVisible, StringComparer.CurrentCultureIgnoreCase);
    }

    private static bool IsCategoryColumnVisible(string categoryName, IEnumerable<BasePlaylistViewColumn> playlistColumns)
    {
        // A category with no column counts as not visible, the same as a hidden one.
        BasePlaylistViewColumn? column = playlistColumns.FirstOrDefault(c =>
            PlaylistUserTagCategoryColumnIds.IsUserTagCategoryColumnId(c.Id)
            && string.Equals(c.Header, categoryName, StringComparison.CurrentCultureIgnoreCase));

        return column is not null && column.IsVisible;
    }

    /// <summary>
    /// A null sport or context becomes "&lt;unknown&gt;" in the key. Callers still return early
    /// when the sport name is empty.
    /// </summary>
    private static string GetVisibilityPersistenceKey(string? sportName, string contextIdentifier, PanelPlacement placement)
        => $"{ConfigurationGridVisibilityColumns}.{sportName ?? "<unknown>"}.{PlaylistGridName}.{contextIdentifier ?? "<unknown>"}.{placement}";

    private static string GetCategoryColumnPositionPersistenceKey(string? sportName, string contextIdentifier, PanelPlacement placement)
        => $"{ConfigurationGridCategoryColumnPositions}.{sportName ?? "<unknown>"}.{PlaylistGridName}.{contextIdentifier ?? "<unknown>"}.{placement}";
}
