/*
 * Combines several filter facet groups into one, forwarding facet creation, facet assignment,
 * state updates and filtering to each child and joining their summaries. Children live in a
 * change-tracked reactive list. Any change to the list raises every name in the static
 * calculated-property set. A child raising one of those names is re-raised here, so bindings on
 * aggregate properties such as IsEmpty stay current. Subclasses manage children through AddGroups
 * and RemoveGroups.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using ReactiveUI;

namespace Pelberia.Filtering
{
    public class CompositeFilterFacetGroup<T> : ReactiveObject, ICompositeFilterFacetGroup<T>
    {
        /// <summary>
        /// Shared by all instances of the same closed type and filled by static constructors,
        /// including those of subclasses.
        /// </summary>
        protected static readonly HashSet<string> CalculatedProperties = new HashSet<string>();

        public bool UseOr { get; set; } = false;

        /// <summary>
        /// ChangeTrackingEnabled makes ItemChanged report property changes raised by the child
        /// groups, which the constructor relies on.
        /// </summary>
        protected readonly ReactiveList<IFilterFacetGroup<T>> _facetGroups = new ReactiveList<IFilterFacetGroup<T>> { ChangeTrackingEnabled = true };

        static CompositeFilterFacetGroup()
        {
            CalculatedProperties.Add(nameof(IsEmpty));
            CalculatedProperties.Add(nameof(HasFilterableItems));
        }

        public CompositeFilterFacetGroup()
        {
            _facetGroups.Changed.Subscribe(_ => RaiseCalculatedPropertiesChanged());
            _facetGroups.ItemChanged.Where(e => CalculatedProperties.Contains(e.PropertyName)).Subscribe(e =>
                this.RaisePropertyChanged(e.PropertyName));
        }

        public IReadOnlyReactiveList<IFilterFacetGroup<T>> FacetGroups => _facetGroups;

        /// <summary>
        /// All returns true on an empty list, so a composite with no children counts as empty.
        /// </summary>
        public bool IsEmpty => FacetGroups.All(fg => fg.IsEmpty);

        public bool HasFilterableItems => FacetGroups.Any(fg => fg.HasFilterableItems);

        /// <summary>
        /// A composite has no facets of its own; both facet lists return null through the explicit
        /// interface.
        /// </summary>
        IReadOnlyReactiveList<IFilterFacet<T>> IFilterFacetGroup<T>.AllFacets => null;

        IReadOnlyReactiveList<IFilterFacet<T>> IFilterFacetGroup<T>.VisibleFacets => null;

        public virtual void CreateFacets(IEnumerable<T> items = null, bool preserveSelection = false)
        {
            foreach (var group in FacetGroups) group.CreateFacets(items, preserveSelection);
        }

        public void SetFacets(IEnumerable<IFilterFacet<T>> facets)
        {
            foreach (var group in FacetGroups) group.SetFacets(facets);
        }

        public virtual void UpdateState(IEnumerable<T> items)
        {
            foreach (var group in FacetGroups) group.UpdateState(items);
        }

        /// <summary>
        /// Empty children are skipped: children summarised "Size: L", empty and "Color: red" give
        /// "Size: L, Color: red".
        /// </summary>
        public virtual string Summary =>
            string.Join(", ", FacetGroups.Where(f => !f.IsEmpty).Select(f => f.Summary));

        public virtual string ShortSummary =>
            string.Join(", ", FacetGroups.Where(f => !f.IsEmpty).Select(f => f.ShortSummary));

        /// <summary>
        /// Empty children are left out before combining, so they cannot affect whether an item is
        /// filtered; UseOr chooses how the rest combine.
        /// </summary>
        public bool IsFiltered(T item) => FacetGroups.Where(f => !f.IsEmpty).IsFilteredMany(item, UseOr);

        protected void AddGroups(params IFilterFacetGroup<T>[] groups)
        {
            _facetGroups.AddRange(groups);
        }

        protected void RemoveGroups(params IFilterFacetGroup<T>[] groups)
        {
            _facetGroups.RemoveAll(groups);
        }

        protected void RaiseCalculatedPropertiesChanged()
        {
            foreach (var property in CalculatedProperties) this.RaisePropertyChanged(property);
        }
    }
}
