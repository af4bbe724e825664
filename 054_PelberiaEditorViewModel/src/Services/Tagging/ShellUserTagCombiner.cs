using Pelberia.Client.Controls.Tagging.ViewModels;
using Pelberia.Client.Skia.ViewModels;
using Pelberia.Client.Skia.Shapes.Interfaces;
using Pelberia.Editor.ViewModel.Extensions;

namespace Pelberia.Editor.ViewModel.Services.Tagging;

public static class ShellUserTagCombiner
{
    private const string UserTagsHierarchyName = "User Tags";

    // Convenience: pulls everything we need off the action/button and feeds Combine.
    public static IEnumerable<TagData> GetTagsForClip(
        ShapeActionData action)
    {
        var buttonTags = action.ShapeSource?.Configuration as IShapeTagConfiguration;
        var buttonConfig = buttonTags?.Tags;

        var shellTags = (action.ShapeSource as IShapeWithParent)?.Parent?.Configuration as IShapeTagConfiguration;
        var shellConfig = shellTags?.Tags;

        return Combine(action.Tags ?? [], buttonConfig, shellConfig);
    }

    public static IEnumerable<TagData> Combine(
        IEnumerable<TagData> actionTags,
        IEnumerable<TagDefinitionViewModel>? buttonTags,
        IEnumerable<TagDefinitionViewModel>? shellTags)
    {
        // A null actionTags yields an empty list, so the method never returns null.
        var result = actionTags?.ToList() ?? [];

        // A shell tag is category-only when it parses but has an empty name part.
        var shellCategoryOnlyTags = GetUserTags(shellTags)
            .Where(t => IsCategoryOnly(t.EditableSubTag))
            .ToList();

        var shellCategories = shellCategoryOnlyTags
            .Select(t => GetCategory(t.EditableSubTag))
            .Distinct(StringComparer.OrdinalIgnoreCase)
            .ToList();

        // With no category-only user tags on the shell there is nothing to combine into, so the
        // action tags come back unchanged.
        if (shellCategories.Count == 0)
            return result;

        // Resolve all user tags from the button once, straight to (model, nameToCombine) pairs.
        // nameToCombine == null means "this tag can't (or shouldn't) be combined", which covers
        // both non-user tags AND already categorized user tags.
        var buttonUserTags = GetUserTags(buttonTags)
            .Select(t => (Model: t, Name: GetNameToCombine(t.EditableSubTag)))
            .Where(x => x.Name != null)
            .ToList();

        if (buttonUserTags.Count == 0)
            return result;

        // Uncategorized user tags that got a Category replacement get REPLACED, not duplicated.
        var replacedTags = shellCategoryOnlyTags
            .SelectMany(t => t.ResolveTags())
            .Concat(buttonUserTags
                .Where(x => !IsCategorized(x.Model.EditableSubTag))
                .SelectMany(x => x.Model.ResolveTags()))
            .ToList();

        // Cross product: each combinable button tag is composed with each shell category, e.g. 2
        // button tags and 3 categories give 6 sub tags, each keeping the button tag's node and
        // hierarchy ids.
        var combined = buttonUserTags.SelectMany(x => shellCategories
            .Select(category => new TagData
            {
                Tag = UserTagPrefixedName.Compose(category, x.Name!),
                IsSubTag = true,
                NodeId = x.Model.Model.Id,
                HierarchyId = x.Model.Model.HierarchyId
            }));

        // Removal matches on all four fields ordinally, and Distinct drops composed tags the
        // action already held.
        return result
            .Where(t => !replacedTags.Contains(t, TagDataValueComparer.Instance))
            .Concat(combined)
            .Distinct(TagDataValueComparer.Instance)
            .ToList();
    }

    private static IEnumerable<TagDefinitionViewModel> GetUserTags(IEnumerable<TagDefinitionViewModel>? tags)
    {
        return (tags ?? Enumerable.Empty<TagDefinitionViewModel>())
            .Where(t => t.Category?.Name == UserTagsHierarchyName
                        && !string.IsNullOrWhiteSpace(t.EditableSubTag));
    }

    private static bool IsCategoryOnly(string text)
    {
        return UserTagPrefixedName.TryGetCategoryAndOptionalName(text, out _, out var name)
               && string.IsNullOrEmpty(name);
    }

    private static string GetCategory(string text)
    {
        // The parse result is ignored; callers only pass text that already passed IsCategoryOnly.
        UserTagPrefixedName.TryGetCategoryAndOptionalName(text, out var category, out _);
        return category;
    }

    // True if the tag is already of the form "<category>><name>", ie. fully categorized.
    // It also will detect uncategorized tags, ie. no ">".
    private static bool IsCategorized(string text)
    {
        // Any '>' counts, so "a>" also reports true here even though it has no name part.
        return text.Contains('>');
    }

    /// <summary>
    /// The name to use when combining, or null if the tag can't / shouldn't be combined.
    /// Uncategorized tags yield their raw text (trimmed).
    /// </summary>
    private static string? GetNameToCombine(string text)
    {
        var trimmed = text.Trim();
        if (!IsCategorized(trimmed))
            return trimmed;
       
        // Already categorized tags keep only their name part, so re-combining swaps the old
        // category for the shell's.
        return UserTagPrefixedName.TryGetCategoryAndName(trimmed, out _, out var existingName)
            ? existingName
            : null; // categorized but malformed (ie. ends with ">")
    }

    private sealed class TagDataValueComparer : IEqualityComparer<TagData>
    {
        public static readonly TagDataValueComparer Instance = new();

        public bool Equals(TagData? x, TagData? y)
        {
            if (ReferenceEquals(x, y)) return true;
            if (x is null || y is null) return false;
            return string.Equals(x.Tag, y.Tag, StringComparison.Ordinal)
                   && x.IsSubTag == y.IsSubTag
                   && string.Equals(x.NodeId, y.NodeId, StringComparison.Ordinal)
                   && string.Equals(x.HierarchyId, y.HierarchyId, StringComparison.Ordinal);
        }

        public int GetHashCode(TagData obj)
        {
            // Must hash the same four fields Equals compares, or Distinct and Contains will miss
            // matches.
            return HashCode.Combine(obj.Tag, obj.IsSubTag, obj.NodeId, obj.HierarchyId);
        }
    }
}
