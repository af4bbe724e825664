/*
 * Builds a column filter over clip rows that uses only the user event tags in one tag category.
 * The category comes from the column's property name when it maps to a known category column, and
 * otherwise from the header text. Both the offered filter values and the values taken from each
 * row are leaf names with the category prefix stripped, so the two match.
 */
using System.Collections;
using Pelberia.Client.Controls.Tagging.Hierarchy;
using Pelberia.Controls;
using Pelberia.Controls.ViewModels;
using Pelberia.Editor.Data.Model;
using Pelberia.Editor.Infrastructure;
using Pelberia.Editor.ViewModel.Extensions;
using Pelberia.Editor.ViewModel.Playlist;
using LanvaLix.Tagging;

namespace Pelberia.Editor.ViewModel.Panels.Rows.Filters
{
    public class UserTagCategoryColumnFilterViewModel : UserEventTagFilterViewModel
    {
        public UserTagCategoryColumnFilterViewModel(IEnumerable source, string? propertyName, IFilterOptionsProvider filterOptionsProvider, ITagHierarchyRepository? tagHierarchyRepository = null)
            : base(source, propertyName, filterOptionsProvider, tagHierarchyRepository)
        {
        }

        /// <summary>
        /// Narrows the base class's user event tags to those whose prefix names this column's
        /// category.
        /// </summary>
        protected override IEnumerable<EventTag> GetTagsFromClip(CustomerClipRowBaseViewModel clip)
        {
            return GetUserEventTagsFromClip(clip).Where(IsTagInThisCategoryColumn);
        }

        protected override IEnumerable GetDistinctValues()
        {
            // Without a category name no tag could match, so the filter offers no values.
            if(string.IsNullOrEmpty(GetCategoryColumnName()))
                return Array.Empty<CollectionFilterValue>();

            // The second Distinct is needed because case-insensitive category matching can let two
            // different tags through with the same leaf. For example, "Team:A" and "team:A" both
            // yield "A". Order is assigned after sorting, so it follows the sorted position.
            return Source
                .OfType<CustomerClipRowBaseViewModel>()
                .SelectMany(GetTagsFromClip)
                .Distinct(EventTagTextComparer.Instance)
                .Select(GetLeafDisplayText)
                .Distinct()
                .OrderBy(x => x, NaturalStringComparer.Instance)
                .Select((text, index) => new CollectionFilterValue(text)
                {
                    Order = index
                });
        }

        /// <summary>
        /// Rows that aren't clip rows contribute no values and so match no selected value.
        /// </summary>
        protected override object?[] GetValuesForItem(object? item)
        {
            if(item is CustomerClipRowBaseViewModel clip)
                return GetTagsFromClip(clip).Select(GetLeafDisplayText).Cast<object>().ToArray();
            return [];
        }

        private string? GetCategoryColumnName()
        {
            // A mapped category name takes precedence over the header name.
            if (PlaylistUserTagCategoryColumnIds.TryGetCategoryName(PropertyName, out var categoryName))
                return categoryName;

            return ColumnHeaderName;
        }

        private bool IsTagInThisCategoryColumn(EventTag tag)
        {
            // The category name is looked up again for every tag tested.
            var categoryColumnName = GetCategoryColumnName();
            if (string.IsNullOrEmpty(categoryColumnName))
                return false;

            return UserTagPrefixedName.TryGetCategoryAndName(tag.Text, out var categoryName, out _)
                   && string.Equals(categoryName, categoryColumnName, StringComparison.CurrentCultureIgnoreCase);
        }

        private static string GetLeafDisplayText(EventTag tag)
        {
            // Text that can't be split into category and name is shown whole.
            return UserTagPrefixedName.TryGetCategoryAndName(tag.Text, out _, out var leafName)
                ? leafName
                : tag.Text;
        }
    }
}
