/*
 * Abstract base for a group of filter facets over items of type T. It holds the full facet list,
 * recomputes each facet's state from a set of items, and decides whether an item is filtered by
 * combining the selected facets. Subclasses supply CreateFacets and VisibleFacets. Change
 * notifications for IsEmpty and HasFilterableItems are raised whenever the list changes or any
 * facet in it reports a property change.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using ReactiveUI;

namespace Pelberia.Filtering
{
    public abstract class FilterFacetGroup<T> : ReactiveObject, IFilterFacetGroup<T>
    {
        /// <summary>
        /// This value is passed to IsFilteredMany. False means an item is filtered only when every
        /// selected facet filters it. True means it is filtered when any selected facet does.
        /// </summary>
        public bool UseOr { get; set; } = false;

        /// <summary>
        /// ChangeTrackingEnabled makes ItemChanged fire when a facet in the list raises a property
        /// change, such as IsSelected or Count.
        /// </summary>
        protected readonly ReactiveList<IFilterFacet<T>> _allFacets = new ReactiveList<IFilterFacet<T>> { ChangeTrackingEnabled = true };

        protected FilterFacetGroup()
        {
            _allFacets.Changed.Subscribe(_ => RaiseFacetStatePropertiesChanged());
            _allFacets.ItemChanged.Subscribe(_ => RaiseFacetStatePropertiesChanged());
        }

        public virtual string Summary
        {
            get
            {
                if (IsEmpty)
                    return string.Empty;

                var summary = string.Join(", ", _allFacets.Where(f => f.IsSelected).Select(f => f.Name));
                return summary;
            }
        }

        public virtual string ShortSummary
        {
            get
            {
                if (IsEmpty)
                    return string.Empty;

                var summary = string.Join(", ", _allFacets.Where(f => f.IsSelected).Select(f => f.Name));
                return summary;
            }
        }

        public virtual bool IsEmpty => !_allFacets.Any(f => f.IsSelected);

        public virtual bool HasFilterableItems => _allFacets.Any(f => f.Count > 0);

        public IReadOnlyReactiveList<IFilterFacet<T>> AllFacets => _allFacets;

        public void SetFacets(IEnumerable<IFilterFacet<T>> facets)
        {
            CommonContract.RequiresArgumentNotNull(facets != null, "facets");

            _allFacets.SynchronizeWith(facets);
        }

        public virtual void UpdateState(IEnumerable<T> items)
        {
            CommonContract.RequiresArgumentNotNull(items != null, "items");

            foreach (IFilterFacet<T> facet in _allFacets)
            {
                facet.UpdateState(items);
            }
        }

        /// <summary>
        /// When no facet is selected, IsFilteredMany returns false, so no item is filtered.
        /// </summary>
        public virtual bool IsFiltered(T item) => _allFacets.Where(f => f.IsSelected).IsFilteredMany(item, UseOr);

        public abstract IReadOnlyReactiveList<IFilterFacet<T>> VisibleFacets { get; }

        public abstract void CreateFacets(IEnumerable<T> items, bool preserveSelection);

        private void RaiseFacetStatePropertiesChanged()
        {
            this.RaisePropertyChanged("IsEmpty");
            this.RaisePropertyChanged("HasFilterableItems");
        }
    }
}
