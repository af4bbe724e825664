/*
 * Stored snapshot of a range filter's facets, used to restore a filter and to detect whether it
 * differs from the saved state. Derived classes fill StateDefinitions, typically through
 * GetDefinitions, which copies each facet's range into a new definition. Restore and comparison
 * both match current facets to stored definitions by position, so facet order must be the same
 * when saving and restoring.
 */
using System.Collections.Generic;
using System.Linq;
using Pelberia.Common;
using Pelberia.Filtering;
using Article = Pelberia.Controls.HeatMap.Specialized.MultiGame.Model.HeatMapShot;

namespace TelvaRia.Model.DataFilters
{
    public abstract class RangeStateBase<TDefinition, TFilter> : FilterFacetGroupState<Article> 
        where TDefinition : RangeDefinitionBase, new()
        where TFilter : RangeFilterBase<TFilter, TDefinition>, new()
    {
        /// <summary>
        /// Positional snapshot: entry i belongs to the i-th facet of RangeFacets at save time.
        /// </summary>
        protected IReadOnlyCollection<TDefinition> StateDefinitions { get; set; }

        protected RangeStateBase(IFilterFacetGroup<Article> group) : base(group)
        {
            if (group == null)
            {
                throw new System.ArgumentNullException(nameof(group));
            }
        }

        public override void RestoreState(IFilterFacetGroup<Article> group)
        {
            System.CommonContract.RequiresArgumentNotNull(group != null, nameof(group));
            base.RestoreState(group);
            // The group must be the concrete filter type, because only it exposes RangeFacets.
            var filter = group as TFilter;
            if (filter == null)
            {
                throw new System.InvalidOperationException($"Filter was expected to be of type: {typeof(TFilter)}");
            }

            var currentFacets = filter.RangeFacets.ToList();
            // Matching is by index, so StateDefinitions needs at least as many entries as there
            // are current facets, or ElementAt throws. Min and Max are left as the current facet
            // defines them.
            for (var i = 0; i < currentFacets.Count; i++)
            {
                var current = currentFacets.ElementAt(i).Model;
                var s = StateDefinitions.ElementAt(i);
                current.SelectionStart = s.SelectionStart;
                current.SelectionEnd = s.SelectionEnd;
                current.IsExcluded = s.IsExcluded;
            }
        }

        public override bool IsChanged(IFilterFacetGroup<Article> group)
        {
            System.CommonContract.RequiresArgumentNotNull(group != null, nameof(group));
            // A direct cast, so a group of another type throws InvalidCastException here instead
            // of the InvalidOperationException that RestoreState gives.
            var currentSpreads = ((TFilter)group).RangeFacets.ToList();
            // The count check runs first and short-circuits, so HasAnyItemChanged only runs when
            // both lists have the same length and every index lookup is in range.
            return base.IsChanged(group) ||
                   currentSpreads.Count != StateDefinitions.Count ||
                   HasAnyItemChanged(currentSpreads);
        }

        protected IReadOnlyCollection<TDefinition> GetDefinitions(IEnumerable<ISelectableModel<TDefinition>> facets)
        {
            // Min and Max are copied as well, so the snapshot keeps each facet's full bounds next
            // to its selection.
            return facets.Select(p => new TDefinition
            {
                SelectionStart = p.Model.SelectionStart,
                SelectionEnd = p.Model.SelectionEnd,
                Min = p.Model.Min,
                Max = p.Model.Max,
                IsExcluded = p.Model.IsExcluded
            }).ToList();

        }

        protected bool HasAnyItemChanged(List<ISelectableModel<TDefinition>> currentSpreads)
        {
            for (var i = 0; i < currentSpreads.Count; i++)
            {
                // Unselected facets are skipped, so a range edited on a facet that is turned off
                // does not count as a change.
                if (currentSpreads.ElementAt(i).IsSelected && HasAnyModelPropertyChanged(currentSpreads.ElementAt(i).Model, this.StateDefinitions.ElementAt(i)))
                {
                    return true;
                }
            }
            return false;
        }

        protected bool HasAnyModelPropertyChanged(TDefinition currentSpread, TDefinition stateSpread)
        {
            // Only the user-editable values are compared; a change of Min or Max alone is not
            // reported.
            return currentSpread.SelectionStart != stateSpread.SelectionStart
                || currentSpread.SelectionEnd != stateSpread.SelectionEnd
                || currentSpread.IsExcluded != stateSpread.IsExcluded;
        }

    }
}
