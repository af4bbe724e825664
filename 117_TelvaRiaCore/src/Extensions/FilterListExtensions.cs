/*
 * Helpers that build lists of data filters. One collects the current selection of a filter state
 * provider, and another swaps a filter of a given type for a different one, which
 * GetComparisonCompositeFilter uses to turn the games filter into a comparison filter inside a new
 * composite.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TelvaRia.Core.Services.StateProvider.Filters;
using TelvaRia.Core.ViewModels.Filters;
using TelvaRia.Model.DataFilters;
using TelvaRia.Model.DataFilters.Games;

namespace TelvaRia.Core.Extensions
{
    internal static class FilterListExtensions
    {
        public static void AddFilterIfAvailable<TFilter>(this List<IDataFilter> filterList, IDataFilterStateProvider<TFilter> dataFilter)
            where TFilter : IDataFilter
        {
            var filter = dataFilter.SelectedFilter.GetCurrentOrDefault();
            if (filter is not null)
            {
                filterList.Add(filter);
            }
        }

        public static List<IDataFilter> ReplaceOrAddFilter<TFilterTypeToReplace, TDataFilter>(this IList<IDataFilter> targetCollection, TDataFilter filter)
            where TDataFilter : IDataFilter
        {
            // Works on a copy, so the caller's collection is never modified.
            var resultList = targetCollection.ToList();
            // The match is on the exact runtime type, so subclasses of TFilterTypeToReplace are
            // not replaced, and only the first match is. For example, [A, GamesFilter, C] becomes
            // [A, filter, C].
            var filterToReplace = resultList.FirstOrDefault(f => f.GetType() == typeof(TFilterTypeToReplace));
            if (filterToReplace is null)
            {
                resultList.Add(filter);
                return resultList;
            }

            var index = resultList.IndexOf(filterToReplace);
            resultList.Remove(filterToReplace);
            resultList.Insert(index, filter);
            return resultList;
        }


        public static ICompositeFilter GetComparisonCompositeFilter(this ICompositeFilter baseCompositeFilter, GamesComparisonFilter comparisonGamesFilter)
        {
            var availableFilters = baseCompositeFilter.GetActiveAndCurrentlyAvailableFilters().ToList();
            var compileList = availableFilters.ReplaceOrAddFilter<GamesFilter, GamesComparisonFilter>(comparisonGamesFilter);
            return new CompositeDataFilter(compileList, true);
        }
    }
}
