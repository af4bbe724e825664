/*
 * Facet group where each facet stands for one distinct value pulled from the items by ValueGetter.
 * Init must run before use: it stores the predicate and the getter, and it builds VisibleFacets as
 * a derived view of the full list, filtered and sorted by the two delegates. CreateFacets rebuilds
 * the list from item values or from explicit values, optionally keeping the prior selection.
 * UpdateState refreshes the counts and then the view.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using ReactiveUI;
using Pelberia.Common;

namespace Pelberia.Filtering
{
    public class ValueFilterFacetGroup<T, TValue> : EditableFilterFacetGroup<T>, IValueFilterFacetGroup<T, TValue>
    {
        /// <summary>
        /// The defaults hide facets with no matching items and sort by Count descending: f2.Count -
        /// f1.Count is positive when f2 is larger, which puts f2 first. Both delegates are read
        /// only in Init, so set them before calling it.
        /// </summary>
        public Func<IFilterFacet<T>, bool> VisibleFacetsFilter { get; set; } = t => t.Count > 0;
        public Func<IFilterFacet<T>, IFilterFacet<T>, int> VisibleFacetsOrder { get; set; } = (f1, f2) => f2.Count - f1.Count;

        protected IReadOnlyReactiveList<IFilterFacet<T>> _visibleFacets;

        /// <summary>
        /// VisibleFacets stays null until one of the Init overloads runs.
        /// </summary>
        protected ValueFilterFacetGroup()
        {
        }

        protected ValueFilterFacetGroup(Func<T, TValue> valueGetter)
        {
            Init(valueGetter);
        }

        protected ValueFilterFacetGroup(IValueFilterPredicate<T, TValue> predicate, Func<T, TValue> valueGetter)
        {
            Init(predicate, valueGetter);
        }

        public void Init(IValueFilterPredicate<T, TValue> predicate)
        {
            // With no getter, any use of ValueGetter throws InvalidOperationException.
            // CreateFacets from items therefore fails for non-empty input, so facets must come
            // from explicit values.
            Init(predicate, _ => { throw new InvalidOperationException(); });
        }

        public void Init(Func<T, TValue> valueGetter)
        {
            var predicate = new ValueFilterPredicateEquals<T, TValue>(valueGetter);
            Init(predicate, valueGetter);
        }

        public void Init(IValueFilterPredicate<T, TValue> predicate, Func<T, TValue> valueGetter)
        {
            CommonContract.Requires<ArgumentNullException>(predicate != null);
            CommonContract.Requires<ArgumentNullException>(valueGetter != null);

            ValuePredicate = predicate;
            ValueGetter = valueGetter;

            var where = VisibleFacetsFilter;
            var orderBy = VisibleFacetsOrder;

            // Each call replaces the view built by an earlier Init.
            _visibleFacets = _allFacets.CreateDerivedCollection(t => t, where, orderBy);
        }

        public IValueFilterPredicate<T, TValue> ValuePredicate { get; private set; }

        protected Func<T, TValue> ValueGetter { get; private set; }

        public override IReadOnlyReactiveList<IFilterFacet<T>> VisibleFacets => _visibleFacets;

        protected virtual IValueFilterFacet<T, TValue> CreateFacet(TValue model, Func<string> getName = null, bool selected = false)
        {
            // Without getName, the label is the model's ToString, or null for a null model.
            return new ValueFilterFacet<T, TValue>(this, model, getName ?? (() => model?.ToString()), ValuePredicate, selected);
        }

        public override void CreateFacets(IEnumerable<T> items, bool preserveSelection = false)
        {
            // The base BuildDistinctValues returns an empty sequence for null items, which clears
            // every facet.
            var values = BuildDistinctValues(items);

            if (values != null)
            {
                CreateFacets(values, preserveSelection);
            }
        }

        public virtual void CreateFacets(IEnumerable<TValue> values, bool preserveSelection = false)
        {
            HashSet<TValue> selectedValues;

            if (preserveSelection)
            {
                // Selected models are captured before Clear, because clearing discards the facets
                // that hold that state. Values missing from the new set lose their selection.
                selectedValues = new HashSet<TValue>(_allFacets
                    .Cast<IValueFilterFacet<T, TValue>>()
                    .Where(f => f.IsSelected)
                    .Select(f => f.Model));
            }
            else
            {
                selectedValues = null;
            }

            _allFacets.Clear();
            _allFacets.AddRange(values
                .Select(v => CreateFacet(v, selected: preserveSelection && selectedValues != null && selectedValues.Contains(v))));
        }

        /// <summary>
        /// There is no duplicate check here. Adding a value that already has a facet makes GetFacet
        /// for that value throw, because two facets then match.
        /// </summary>
        public virtual IValueFilterFacet<T, TValue> AddFacet(TValue model)
        {
            var facet = CreateFacet(model);
            _allFacets.Add(facet);
            return facet;
        }

        public virtual IEnumerable<IValueFilterFacet<T, TValue>> AddFacets(IEnumerable<TValue> models)
        {
            CommonContract.RequiresArgumentNotNull(models != null, nameof(models));

            var facets = models.Select(f => CreateFacet(f)).ToArray();

            _allFacets.AddRange(facets);

            return facets;
        }

        public override void UpdateState(IEnumerable<T> items)
        {
            base.UpdateState(items);

            // Reset lets the derived view re-apply its Count-based filter and order after the
            // counts change. It is skipped when Init has not built a view yet, or when the view is
            // the full list itself.
            if (VisibleFacets != null && !ReferenceEquals(VisibleFacets, _allFacets))
            {
                VisibleFacets.Reset();
            }
        }

        public virtual bool ContainsFacet(TValue model)
        {
            var found = _allFacets.Cast<ISelectableModel<TValue>>().Any(f => object.Equals(f.Model, model));
            return found;
        }

        protected virtual IEnumerable<TValue> BuildDistinctValues(IEnumerable<T> items)
        {
            if (items == null)
                return Enumerable.Empty<TValue>();

            // GroupBy keeps first-occurrence order, so the values R, L, R yield R, L.
            var values = items.GroupBy(t => ValueGetter(t)).Select(g => g.Key).ToArray();
            return values;
        }

        protected IValueFilterFacet<T, TValue> GetFacet(Func<TValue, bool> selector, Func<Exception> createNotFoundExceptionCallback)
        {
            var facets = _allFacets.Cast<IValueFilterFacet<T, TValue>>().Where(f => selector(f.Model)).ToArray();

            switch (facets.Length)
            {
                case 0:
                    throw createNotFoundExceptionCallback();

                case 1:
                    return facets[0];

                default:
                    throw new ArgumentException($"{facets.Length} facets match the given selector.", nameof(selector));
            }
        }

        public virtual IValueFilterFacet<T, TValue> GetFacet(TValue model)
        {
            return GetFacet(m => object.Equals(model, m), () => new ArgumentException($"Facet '{model}' not found in {this}.", nameof(model)));
        }
    }
}
