/*
 * Builds and parses the ids of user tag category columns, which are the category name behind a
 * fixed prefix, and defines the playlist column that shows the row's tags for one category. The
 * coordinator relies on that prefix to tell category columns apart from other columns. The column
 * is read-only, sortable and filterable. Its GetValue narrows the row's tags to its category
 * through the helper and then formats them for display.
 */
using System;
using Pelberia.Client.Validation;
using Pelberia.Editor.Model;
using Pelberia.Editor.Model.Content.Interfaces;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.Model.Model.Playlist;
using Pelberia.Editor.ViewModel.Extensions;

namespace Pelberia.Editor.ViewModel.Playlist;

public static class PlaylistUserTagCategoryColumnIds
{
    public const string Prefix = "UserTagCategory:";

    public static string ForCategory(string categoryName)
    {
        return Prefix + categoryName;
    }

    public static bool IsUserTagCategoryColumnId(string? columnId)
    {
        return columnId is not null
               && columnId.StartsWith(Prefix, StringComparison.Ordinal);
    }

    /// <summary>
    /// Returns false when the id is null or lacks the prefix, and also when nothing follows the
    /// prefix. For "UserTagCategory:" the out value is the empty string, not null, even though the
    /// result is false.
    /// </summary>
    public static bool TryGetCategoryName(string? columnId, out string? categoryName)
    {
        categoryName = null;

        if (!IsUserTagCategoryColumnId(columnId))
        {
            return false;
        }

        // IsUserTagCategoryColumnId has already ruled out null here. For "UserTagCategory:Tactics"
        // the slice after the prefix gives "Tactics".
        categoryName = columnId![Prefix.Length..];
        return !string.IsNullOrEmpty(categoryName);
    }
}

/// <summary>
/// A playlist column displaying the row's tags that belong to one user tag category.
/// </summary>
public sealed class PlaylistUserTagCategoryViewColumn : BasePlaylistViewColumn<IPlaylistViewColumnContent>
{
    private readonly Pelberia.Editor.Model.Content.Interfaces.ITagsInfoProvider _tagsInfoProvider;

    public string CategoryName { get; }

    public PlaylistUserTagCategoryViewColumn(
        string categoryName,
        Pelberia.Editor.Model.Content.Interfaces.ITagsInfoProvider tagsInfoProvider)
        : base(
            PlaylistUserTagCategoryColumnIds.ForCategory(categoryName),
            categoryName,
            c => c.Tags)
    {
        CategoryName = categoryName;
        _tagsInfoProvider = tagsInfoProvider;
        // Every category column reads the same Tags data path, but sorting is keyed on this
        // column's own prefixed id, which differs per category.
        DataPath = "Tags";
        SortingColumnPath = Id;
        IsReadOnly = true;
        IsSortable = true;
        IsFilterable = true;
        TextAlignment = TextAlignment.Left;
        HeaderStyle = "UserTagCategoryHeader";
        CustomFilterType = PlaylistCustomFilterType.TagsUserTagCategory;
        BulkTextOverlayLogicalWidth = 1f;
    }

    public override IPlaylistViewColumnSelectorSource GetSelectorSource(IPlaylistViewColumnContent row)
    {
        return row;
    }

    /// <summary>
    /// The cast matches what GetSelectorSource returns, since that method hands back the row
    /// itself.
    /// </summary>
    public override object? GetValue(IPlaylistViewColumnSelectorSource source)
    {
        return UserTagPlaylistTagsHelper.FormatCategoryColumnDisplay(
            UserTagPlaylistTagsHelper.GetTagsForCategoryColumn(((IPlaylistViewColumnContent)source).Tags, CategoryName, _tagsInfoProvider),
            _tagsInfoProvider);
    }
}
