/*
 * Converts customer-tag view models into tag model data and sorts trees of tag view models.
 * GetCustomerTagModelWithParents collects a tag's own model first and then walks up its Parent
 * chain, adding each parent's model. ToCustomerTagData packs a grouping of game tags into one tag
 * model under the grouping's key. SortSubTags orders a sequence by the chosen key and direction,
 * then has each expanded tag re-sort its own sub-tags the same way.
 */
using Pelberia;
using System;
using System.Collections.Generic;
using System.Linq;
using TelvaRia.Core.Enums;
using TelvaRia.Core.Extensions;
using TelvaRia.Model.DataFilters.CustomerTag;
using TelvaRia.Model.Extensions;
using TelvaRia.Model.Games;

namespace TelvaRia.Core.ViewModels.Tags.CustomerTags
{
    /// <summary>
    /// Carries a customer tag together with the games-groups view mode it should be shown in.
    /// </summary>
    public class CustomerTagArgs
    {
        public CustomerTagArgs(ICustomerTagViewModel customerTag, GamesGroupsViewMode viewMode)
        {
            CustomerTag = customerTag;
            ViewMode = viewMode;
        }

        public ICustomerTagViewModel CustomerTag { get; }
        
        public GamesGroupsViewMode ViewMode { get; }
    }
    
    public static class CustomerTagExtensions
    {
        public static IReadOnlyCollection<Model.DataFilters.CustomerTag.CustomerTag> GetCustomerTagModelWithParents(
            this CustomerTagViewModel customerTag)
        {
            // The list is filled self first, then parent, grandparent and so on, so the root ends
            // up last.
            var items = new List<Model.DataFilters.CustomerTag.CustomerTag>();
            AddSelfAndParentsToList(items, customerTag);
            return items;
        }

        private static void AddSelfAndParentsToList(List<Model.DataFilters.CustomerTag.CustomerTag> list, ICustomerTagViewModel customerTag)
        {
            // The tag's own model is added without a duplicate check; only parents are checked.
            list.Add(customerTag.Model);
            // The walk stops at a tag with no parent, or at a parent whose model is already in the
            // list, so a loop in the Parent links ends instead of recursing forever: for A whose
            // parent is B whose parent is A, the list is [A, B].
            if (customerTag.Parent is not null && !list.Contains(customerTag.Parent.Model))
                AddSelfAndParentsToList(list, customerTag.Parent);
        }

        public static Model.DataFilters.CustomerTag.CustomerTag ToCustomerTagData(
            this IGrouping<string, Model.Games.CustomerTag> customerTagByTextGrouping)
        {
            // The grouped tags are copied into an array, so the model gets a fixed snapshot of
            // them.
            var tagsData = customerTagByTextGrouping.ToArray();
            return new Model.DataFilters.CustomerTag.CustomerTag(customerTagByTextGrouping.Key, tagsData);
        }

        public static IEnumerable<ICustomerTagViewModel> SortSubTags(this IEnumerable<ICustomerTagViewModel> subTags,
            TagSortType? sortType, SortDirection sortDirection)
        {
            // A null sort type and any value not listed both sort by possessions count.
            IEnumerable<ICustomerTagViewModel> result = sortType switch
            {
                null => GetTagsSortedByPossessionsCount(subTags, sortDirection),
                TagSortType.Alphabetical => GetTagsSortedByText(subTags, sortDirection),
                TagSortType.Date => GetTagsSortedByDate(subTags, sortDirection),
                _ => GetTagsSortedByPossessionsCount(subTags, sortDirection)
            };

            // Only expanded tags have their sub-tags sorted again; collapsed ones keep their
            // current child order.
            result.Where(tag => tag.IsExpanded)
                .DoNow(vm => vm.SortSubTags(sortType, sortDirection));
            
            return result;
        }
        
        private static IEnumerable<ICustomerTagViewModel> GetTagsSortedByDate(IEnumerable<ICustomerTagViewModel> subTags,
            SortDirection sortDirection)
            => subTags.OrderBy(p => p.Model.Updated, sortDirection);

        private static IEnumerable<ICustomerTagViewModel> GetTagsSortedByText(IEnumerable<ICustomerTagViewModel> subTags,
            SortDirection sortDirection)
            => subTags.OrderBy(p => p.Model.Text, sortDirection);

        private static IEnumerable<ICustomerTagViewModel> GetTagsSortedByPossessionsCount(
            IEnumerable<ICustomerTagViewModel> subTags,
            SortDirection sortDirection) =>
            subTags.OrderBy(p => p.Model.PossessionsCount, sortDirection);
    }
}
