using Pelberia.Editor.Model.Content.Interfaces;
using Pelberia.Editor.ViewModel.Panels;
using LanvaLix.Tagging;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Pelberia.Editor.ViewModel.Extensions
{
    /// <summary>
    /// Helper methods for configuring column "Tags" and showing tag colors.
    /// </summary>
    public static class UserTagPlaylistTagsHelper
    {
        /// <summary>
        /// Collection of tags used in "Tags" column (excludes "Sport" hierarchy and Points and Periods category tags).
        /// </summary>
        public static IEnumerable<EventTag> GetUserTagsColumnTags(this IEnumerable<EventTag> tags,
            ITagsInfoProvider tagsInfoProvider, bool excludeCategorizedTags)
        {
            // Sport tags go first. The rest is materialized so the provider and Except work on one
            // snapshot.
            var tagsArray = tags.GetNonSportEventTags().ToArray();

            // Without a provider, Points and Periods tags stay in the result.
            if (tagsInfoProvider != null)
            {
                var pointsTags = tagsInfoProvider.GetEventTagsInHierarchy(tagsArray, HierarchyType.Points);
                var periodsTags = tagsInfoProvider.GetEventTagsInHierarchy(tagsArray, HierarchyType.Periods);

                // Except has set semantics, so duplicate tags also collapse to one.
                tagsArray = tagsArray.Except(pointsTags).Except(periodsTags).ToArray();
            }

            if (!excludeCategorizedTags)
            {
                return tagsArray;
            }

            // A tag counts as categorized only when both category and name are non-empty, so
            // "Fruits >" stays in the result.
            return tagsArray.Where(tag => !IsCategorizedTag(tag));
        }

        /// <summary>
        /// User tags that belong to <paramref name="categoryName"/> (e.g. tags whose text is <c>Fruits &gt; Apples</c>).
        /// </summary>
        public static IEnumerable<EventTag> GetTagsForCategoryColumn(
            this IEnumerable<EventTag> tags,
            string categoryName,
            ITagsInfoProvider tagsInfoProvider)
        {
            // Category matching ignores case under the current culture. Tags with no category
            // never match.
            return GetUserTagsColumnTags(tags, tagsInfoProvider, excludeCategorizedTags: false)
                .Where(tag => IsTagInCategory(tag, categoryName));
        }

        /// <summary>
        /// Display string for a category column when the bound value is a collection (e.g. HUD "Tags" column for each category).
        /// Joins tag text in the same style as the main "Tags" column.
        /// </summary>
        /// <param name="categoryTags">Tags already filtered for one category (see <see cref="GetTagsForCategoryColumn"/>), including EventTag items from ListTagHierarchies.</param>
        /// <param name="tagsInfoProvider">Optional; used when the collection contains tags from "Sport", "Points", or "Periods" hierarchies.</param>
        public static string FormatCategoryColumnDisplay(this IEnumerable<EventTag> categoryTags, ITagsInfoProvider tagsInfoProvider)
        {
            // Categorized tags show their leaf name only: "Fruits > Apples" shows "Apples". Tags
            // with empty text are dropped.
            var tags = categoryTags.Select(GetLeafDisplayTag).Where(t => !string.IsNullOrEmpty(t.Text)).ToArray();

            // A null provider joins the tag texts directly.
            return tagsInfoProvider?.GetInfo(tags) ?? string.Join(", ", tags.Select(t => t.Text));
        }

        /// <summary>
        /// Distinct categories of the user tags shown in the "Tags" column of the given clips, with categorized names included
        /// (see <see cref="GetUserTagsColumnTags(IEnumerable{EventTag}, ITagsInfoProvider, bool)"/>).
        /// </summary>
        /// <param name="clips">Clips in the edit presentation.</param>
        /// <param name="tagsInfoProvider">Optional; used to exclude Points and Periods tags.</param>
        public static string[] GetDistinctCategoriesInClips(IEnumerable<CustomerClipRowBaseViewModel> clips,
            ITagsInfoProvider tagsInfoProvider)
        {
            // Blank texts are dropped before parsing. The result is distinct and sorted
            // case-insensitively.
            return UserTagPrefixedName.GetDistinctCategories(clips
                .SelectMany(clip => GetUserTagsColumnTags(clip.Tags, tagsInfoProvider, excludeCategorizedTags: false))
                .Select(t => t.Text)
                .Where(text => !string.IsNullOrWhiteSpace(text)));
        }

        private static bool IsCategorizedTag(EventTag tag)
        {
            return UserTagPrefixedName.TryGetCategoryAndName(tag.Text, out _, out _);
        }

        private static bool IsTagInCategory(EventTag tag, string categoryName)
        {
            return UserTagPrefixedName.TryGetCategoryAndName(tag.Text, out var category, out _)
                   && string.Equals(category, categoryName, StringComparison.CurrentCultureIgnoreCase);
        }

        private static EventTag GetLeafDisplayTag(EventTag tag)
        {
            if (!UserTagPrefixedName.TryGetCategoryAndName(tag.Text, out _, out var leafName))
            {
                return tag;
            }

            // A new tag keeps the original text intact. Only these fields carry over; all others
            // take their defaults.
            return new EventTag
            {
                Text = leafName,
                TagHierarchyId = tag.TagHierarchyId,
                NodeId = tag.NodeId,
                IsUserTag = tag.IsUserTag,
                Owner = tag.Owner
            };
        }
    }
}
