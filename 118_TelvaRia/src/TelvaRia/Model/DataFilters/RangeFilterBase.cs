/*
 * Base class for filters whose facets each wrap a range definition. It tracks the selection start,
 * selection end and exclusion flag of selected facets and raises IsChanged when any of them moves.
 * Each time facets are rebuilt, it drops the previous per-facet subscriptions and subscribes
 * again, so that narrowing any range turns that facet's selection on. Reset puts every range model
 * back before the base reset runs.
 */
using Pelberia;
using System;
using System.Collections.Generic;
using System.Linq;
using ReactiveUI;
using TelvaRia.Model.DataFilters;
using System.Reactive.Linq;
using Pelberia.Common;
using Article = Pelberia.Controls.HeatMap.Specialized.MultiGame.Model.HeatMapShot;

namespace TelvaRia.Model.DataFilters
{
    public abstract class RangeFilterBase<TFilter, TDefinition> : DataFilterValueFacetGroup<TFilter, TDefinition> 
        where TFilter : DataFilterValueFacetGroup<TFilter, TDefinition>, IDataFilter, new()
        where TDefinition : RangeDefinitionBase
    {
        private IDisposable[] _facetSubscriptions;

        protected RangeFilterBase(IComparer<TDefinition> comparer = null)
            : base(comparer)
        {
            // when anything changes with any of facets (range value / inclusion flag) update our state flag.
            var definitions = AllFacets.CreateDerivedCollection(p => ((ISelectableModel<TDefinition>)p).Model, p => p.IsSelected);
            // Without change tracking, ItemChanged would never fire for property edits inside the
            // definitions, and IsChanged would only update when the set of selected facets
            // changed.
            definitions.ChangeTrackingEnabled = true;
            definitions.ItemChanged
                .Where(item => item.PropertyName == nameof(RangeDefinitionBase.SelectionStart) || item.PropertyName == nameof(RangeDefinitionBase.SelectionEnd) || item.PropertyName == nameof(RangeDefinitionBase.IsExcluded))
                .Subscribe(_ => this.RaisePropertyChanged(nameof(IsChanged)));
        }

        public override void Reset()
        {
            // Range models are reset first, so the base reset runs after every range already holds
            // its reset values.
            foreach (var rangeFacet in RangeFacets)
            {
                rangeFacet.Model.Reset();
            }
            base.Reset();
        }

        public IEnumerable<ISelectableModel<TDefinition>> RangeFacets => AllFacets.OfType<ISelectableModel<TDefinition>>();

        protected override void OnFacetsCreated()
        {
            // Facets are recreated on refresh, so subscriptions to the old facet models are
            // disposed before new ones are made, and old models stop driving selection.
            if (_facetSubscriptions != null && _facetSubscriptions.Length > 0)
            {
                _facetSubscriptions.DoNow(s => s.Dispose());
            }

            _facetSubscriptions = RangeFacets.Select(facet =>
            {
                return facet.Model
                    .WhenAnyValue(vm => vm.SelectionStart, vm => vm.SelectionEnd)
                    .Subscribe(_ =>
                    {
                        // automatically enable facet selection based on ranges if ranges filter exclude/enables some
                        // records.
                        var model = facet.Model;
                        // Any narrowing turns the facet on; for example, with Min 0 and Max 30,
                        // moving SelectionStart to 5 selects it. Moving the range back to its full
                        // bounds does not deselect it.
                        if (model.SelectionStart != model.Min || model.SelectionEnd != model.Max)
                        {
                            facet.IsSelected = true;
                        }
                    });
            }).ToArray();
        }
    }
}
