/*
 * On/off filter over heat map shots, with no value facets of its own. Facet creation is a no-op,
 * and by default the predicate matches everything, so derived classes supply the behaviour through
 * Save, GetFilterSelectionState and the virtual members. Cloning goes through a state round trip:
 * the current state is captured and then restored onto a new instance. Availability is recomputed
 * on each refresh from the refresh context. SingleFilterFacet is a facet that is always selected,
 * counts nothing and never emits.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using ReactiveUI;
using TelvaRia.Model.DataFilters.Persistance;
using TelvaRia.Model.Utilities;
using Pelberia.Filtering;
using Article = Pelberia.Controls.HeatMap.Specialized.MultiGame.Model.HeatMapShot;

namespace TelvaRia.Model.DataFilters
{
    /// <summary>
    /// This filter contains only single facet (which is a filter itself).
    /// So this filter represents on/off kind of filter.
    /// </summary>
    public abstract class SingleFacetFilter<TFilter> : EditableFilterFacetGroup<Article>, IDataFilter, IComponentAwareFilter, ICloneableFilter<TFilter>
        where TFilter : IDataFilter, new()
    {
        private bool _isAvailable;

        public SingleFacetFilter()
        {
            // New filters start available; SetAvailability may turn this off on a later refresh.
            this.IsAvailable = true;
        }

        /// <summary>
        /// Every facet is visible; nothing is hidden.
        /// </summary>
        public override IReadOnlyReactiveList<IFilterFacet<Article>> VisibleFacets => this._allFacets;

        /// <summary>
        /// The clone depends on GetState and RestoreState covering all of the filter's settings;
        /// anything not in the state keeps the new instance's defaults.
        /// </summary>
        public TFilter CloneFilter()
        {
            var state = this.GetState();
            var filter = new TFilter();
            state.RestoreState(filter);
            return filter;
        }

        public virtual IFilterPredicate<Article> FilterPredicate => new EmptyPredicate<Article>();

        public virtual bool IsServerFilter { get; } = true;

        public virtual bool IsValid { get; } = true;

        public virtual string Name { get; }

        /// <summary>
        /// If turn on, must turn off the leaderboards for all Analyzer
        /// </summary>
        public virtual bool LeaderboardsDisabled => false;

        /// <summary>Indicates certain filter is available or not.</summary>
        public bool IsAvailable
        {
            get => _isAvailable;
            set => this.RaiseAndSetIfChanged(ref this._isAvailable, value);
        }

        /// <summary>
        /// Facets do not come from data items, so both overloads ignore their input.
        /// </summary>
        public override void CreateFacets(IEnumerable<Article> items, bool preserveSelection)
        {
        }

        public void CreateFacets(IReadOnlyCollection<object> values, bool preserveSelection = false)
        {
        }

        public abstract void Save(DataFiltersSelectionState state);

        /// <summary>
        /// Clear and Reset do the same thing; derived classes override Reset.
        /// </summary>
        public void Clear()
        {
            Reset();
        }

        public virtual void Reset()
        {
        }

        public abstract ISelectionState GetFilterSelectionState(DataFiltersSelectionState state);

        public virtual void Load(DataFiltersSelectionState state)
        {
        }

        public void RefreshFilter(FilterRefreshContext context)
        {
            this.SetAvailability(context);
        }

        public IEnumerable<IFilterFacet<Article>> GetSelectedOrderedFacets()
        {
            // Returns at most one facet: the first selected one in facet order.
            return this._allFacets.Where(f => f.IsSelected).Take(1);
        }

        /// <summary>
        /// For properties without a ref-able backing field: values are compared with object.Equals,
        /// and only on a difference does the setter run and PropertyChanged fire, named after the
        /// calling property by default.
        /// </summary>
        protected void RaiseAndSetIfChanged<T>(T currentValue, T newValue, Action<T> setter,
            [CallerMemberName] string propertyName = null!)
        {
            if (object.Equals(currentValue, newValue))
            {
                return;
            }

            setter.Invoke(newValue);

            this.RaisePropertyChanged(propertyName);
        }
    }
}

namespace TelvaRia.Model.DataFilters
{
    /// <summary>
    /// Facet that always reports itself selected and ignores attempts to change that, has a count
    /// of 0, and accepts no per-item filtering.
    /// </summary>
    public class SingleFilterFacet : ReactiveUI.ReactiveObject, Pelberia.Filtering.IFilterFacet<Pelberia.Controls.HeatMap.Specialized.MultiGame.Model.HeatMapShot>, Pelberia.Filtering.IFilterPredicate<Pelberia.Controls.HeatMap.Specialized.MultiGame.Model.HeatMapShot>, Pelberia.Filtering.IFilterPredicate, Pelberia.Common.ISelectableModel, System.ComponentModel.INotifyPropertyChanged, System.IObservable<bool>
    {
        private string _name;

        public string Name { get => _name; set => this.RaiseAndSetIfChanged(ref this._name, value); }

        public virtual int Count => 0;

        public virtual bool IsSelected
        {
            get => true;
            set { }
        }

        public bool IsFiltered(Pelberia.Controls.HeatMap.Specialized.MultiGame.Model.HeatMapShot item)
        {
            // Per-item filtering is not supported on this facet; callers must not evaluate it as a
            // predicate.
            throw new NotSupportedException();
        }

        public void UpdateState(IEnumerable<Pelberia.Controls.HeatMap.Specialized.MultiGame.Model.HeatMapShot> items)
        {

        }

        public IDisposable Subscribe(IObserver<bool> observer)
        {
            // Observers get an empty disposable and are never notified, since the selection never
            // changes.
            return System.Reactive.Disposables.Disposable.Empty;
        }
    }
}
