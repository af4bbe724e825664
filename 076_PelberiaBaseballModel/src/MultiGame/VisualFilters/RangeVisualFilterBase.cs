/*
 * Base for filters whose facet values are ranges. It adds an indexer that finds a facet by its
 * exact minimum and maximum. It also adds a SetSelection that turns saved min/max pairs back into
 * selected facets through that indexer.
 */
using Pelberia.Baseball.Model.Persistance;
using System;
using System.Linq;
using Pelberia.Baseball.Model.Games;
using Pelberia.Common;
using Pelberia.Filtering;

namespace Pelberia.Baseball.Model.MultiGame.VisualFilters
{
    public abstract class RangeVisualFilterBase<T, TValue> : VisualFilterBase<T, Range<TValue>>
        where TValue : struct, IEquatable<TValue>, IComparable<TValue>
    {
        /// <summary>
        /// Both accessors scan every facet and compare both bounds with Equals. No partial or
        /// overlapping match counts, and if nothing matches an ArgumentException names the range
        /// and the filter type.
        /// </summary>
        public bool this[TValue minimum, TValue maximum]
        {
            get
            {
                var f = _allFacets.OfType<ISelectableModel<Range<TValue>>>()
                    .FirstOrDefault(f => Equals(f.Model.Minimum, minimum) && Equals(f.Model.Maximum, maximum));
                if (f == null) throw new ArgumentException($"Range {minimum}-{maximum} not found in {GetType().Name}.");
                return f.IsSelected;
            }
            set
            {
                var f = _allFacets.OfType<ISelectableModel<Range<TValue>>>()
                    .FirstOrDefault(f => Equals(f.Model.Minimum, minimum) && Equals(f.Model.Maximum, maximum));
                if (f == null) throw new ArgumentException($"Range {minimum}-{maximum} not found in {GetType().Name}.");
                f.IsSelected = value;
            }
        }

        /// <summary>
        /// A null array does nothing. Each entry only marks its facet selected, so earlier
        /// selections are never cleared here. A saved pair that matches no current facet throws
        /// ArgumentException through the indexer, which stops the rest of the entries from loading.
        /// </summary>
        protected virtual void SetSelection(Persistance.RangeData<TValue>[] items)
        {
            if (items == null) return;
            foreach (var value in items) this[value.Min.Value, value.Max.Value] = true;
        }
    }
}
