/*
 * Sorting and conditional union helpers for sequences. The direction-aware sort returns a deferred
 * LINQ query, while the tag sort builds an array and then reorders the children of expanded tags
 * in place, recursing down the tree.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ReactiveUI;
using TelvaRia.Core.Enums;
using TelvaRia.Core.ViewModels.Tags.CustomerTags;

namespace TelvaRia.Core.Extensions
{
    public static class EnumerableExtension
    {
        public static IEnumerable<TSource> OrderBy<TSource, TKey>(this IEnumerable<TSource> collection, Func<TSource, TKey> keySelector, SortDirection sortDirection)
        {
            switch (sortDirection)
            {
                case SortDirection.Asc:

                    // With two arguments this binds to Enumerable.OrderBy, not to this method, so
                    // there is no recursion. An unknown direction throws at call time, because
                    // this method is not an iterator.
                    return collection.OrderBy(keySelector);

                case SortDirection.Desc:

                    return collection.OrderByDescending(keySelector);

                default:

                    throw new InvalidOperationException("Unknown sorting order");
            }
        }

        public static IEnumerable<ICustomerTagViewModel> OrderTagsBy<TKey>(this IEnumerable<ICustomerTagViewModel> tags, Func<ICustomerTagViewModel, TKey> keySelector, SortDirection sortDirection)
        {
            ICustomerTagViewModel[] sortedTags = null;

            switch (sortDirection)
            {
                case SortDirection.Asc:

                    sortedTags = tags.OrderBy(keySelector).ToArray();
                    break;

                case SortDirection.Desc:

                    sortedTags = tags.OrderByDescending(keySelector).ToArray();
                    break;
            }

            if (sortedTags == null)
            {
                throw new InvalidOperationException("Unknown sorting order");
            }

            // Collapsed parents, parents with null SubTags and parents still holding a placeholder
            // keep their children in their existing order.
            foreach (var parentTag in sortedTags.Where(p => p.IsExpanded && p.SubTags != null && !p.SubTags.OfType<CustomerTagViewModelPlaceholder>().Any()))
            {
                // The recursive call returns an array that is already filled, so clearing SubTags
                // on the next line does not empty the sequence that is added back.
                var sortedSubTags = OrderTagsBy(parentTag.SubTags, keySelector, sortDirection);

                parentTag.SubTags.Clear();
                parentTag.SubTags.AddRange(sortedSubTags);
            }

            return sortedTags;
        }

        public static IEnumerable<TSource> UnionConditionally<TSource>(this IEnumerable<TSource> first, TSource second, bool condition)
        {
            IEnumerable<TSource> toReturn = first;
            if (condition)
            {
                // Union also drops duplicates already in first, so with condition true [a, a] plus
                // b gives [a, b]; with condition false, first comes back unchanged, duplicates
                // included.
                toReturn = toReturn.Union(new TSource[] { second });
            }

            return toReturn;
        }

        public static IEnumerable<TSource> UnionConditionally<TSource>(this IEnumerable<TSource> first, IEnumerable<TSource> second, bool condition)
        {
            IEnumerable<TSource> toReturn = first;
            if (condition)
            {
                toReturn = toReturn.Union(second);
            }

            return toReturn;
        }
    }
}
