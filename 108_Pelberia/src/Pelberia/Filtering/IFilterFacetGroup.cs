using ReactiveUI;
using System.Collections.Generic;

namespace Pelberia.Filtering
{
    public interface IFilterFacetGroup<T> : IFilterPredicate<T>
    {
        /// <summary>
        /// True when nothing is selected, so the group does not limit the items.
        /// </summary>
        bool IsEmpty { get; }

        bool HasFilterableItems { get; }

        /// <summary>
        /// Textual representation of all selected values from <see cref="VisibleFacets"/>, 
        /// or <see cref="ShortSummary"/> if none are selected.
        /// Useful for displaying to the end user.
        /// </summary>
        string Summary { get; }

        /// <summary>
        /// Textual representation of a selected value from <see cref="VisibleFacets"/> or 
        /// <see cref="Summary"/> if there is anything else but one value selected.
        /// Useful for displaying to the end user.
        /// </summary>
        string ShortSummary { get; }

        /// <summary>
        /// AllFacets lists every facet; VisibleFacets is the subset that is shown, and Summary
        /// draws on it.
        /// </summary>
        IReadOnlyReactiveList<IFilterFacet<T>> AllFacets { get; }

        IReadOnlyReactiveList<IFilterFacet<T>> VisibleFacets { get; }

        /// <summary>
        /// When preserveSelection is true, facets rebuilt from items keep any selection they had
        /// before.
        /// </summary>
        void CreateFacets(IEnumerable<T> items, bool preserveSelection);

        void SetFacets(IEnumerable<IFilterFacet<T>> facets);

        /// <summary>
        /// Recalculates the facet state, such as the Count of each facet, for the given items
        /// without rebuilding the facets.
        /// </summary>
        void UpdateState(IEnumerable<T> items);
    }
}
