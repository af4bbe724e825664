/*
 * Turns distinct values into selectable facets that filter HeatMapShot items, and mirrors the
 * models of selected facets into the derived Selected list, ordered by the comparer when one is
 * given. The constructor wires reactive subscriptions: changing IsAllSelected selects or clears
 * every visible facet, and changes to Selected update IsAllSelected in turn and raise IsEmpty.
 * Derived types set the predicate through Init or InitDefault and implement how selection is
 * loaded and saved; Save skips empty filters, and Load calls LoadSelection and then rebuilds
 * Selected. CloneFilter builds a new TFilter with the same facet models and copies per-facet state
 * through CopyFacetProperties.
 */
using System.Collections;
using Pelberia.Filtering;
using System.Reactive.Linq;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

using ReactiveUI;
using Pelberia.Common;
using Pelberia.Controls.HeatMap.Specialized.MultiGame.Model;
using TelvaRia.Model.DataFilters.Persistance;
using TelvaRia.Model.Utilities;

namespace TelvaRia.Model.DataFilters
{
    /// <summary>
    /// TFilter is the concrete derived type itself and needs a parameterless constructor so
    /// CloneFilter can create a new instance.
    /// </summary>
    public abstract class DataFilterValueFacetGroup<TFilter,TValue>: ValueFilterFacetGroup<HeatMapShot, TValue>, IDataFilter, IComponentAwareFilter, ICloneableFilter<TFilter>, IMultiSelection

        where TFilter: DataFilterValueFacetGroup<TFilter, TValue>, IDataFilter, new()
    {
        # region Private Fields

        /// <summary>
        /// May be null; then the constructor sets no VisibleFacetsOrder, Selected has no ordering,
        /// and GetSelectedOrderedFacets does not sort.
        /// </summary>
        private readonly IComparer<TValue> _comparer;
        /// <summary>
        /// Backing field for IsAllSelected; every change is observed in the constructor and drives
        /// UpdateSelections.
        /// </summary>
        private bool _isAllSelected;
        private bool _isAvailable;
        #endregion Private Fields




        #region Abstract members
        public abstract ISelectionState GetFilterSelectionState(DataFiltersSelectionState filtersState);
        protected abstract void LoadSelection(DataFiltersSelectionState source);
        protected abstract void TrueSaveSelectionState(DataFiltersSelectionState selectionState);
        #endregion Abstract members



        #region Constructors

        protected DataFilterValueFacetGroup(IComparer<TValue> comparer = null)
        {
            _comparer = comparer;
            IsAvailable = true;

            VisibleFacetsFilter = facet => true;

            if (comparer != null)
            {
                // Facets are cast to ISelectableModel<TValue> so that their models, not the
                // facets, are compared.
                VisibleFacetsOrder = (f1, f2) => comparer.Compare(((ISelectableModel<TValue>)f1).Model, ((ISelectableModel<TValue>)f2).Model);
            }

            // Selected holds only the models of selected facets and follows _allFacets as facets
            // are selected or cleared.
            Selected = _allFacets.CreateDerivedCollection(f => ((ISelectableModel<TValue>)f).Model, f => f.IsSelected, comparer != null ? new Func<TValue, TValue, int>(comparer.Compare) : null);

            // WhenAnyValue also emits the current value on subscription, so UpdateSelections runs
            // once during construction.
            this.WhenAnyValue(p => p.IsAllSelected).Subscribe(_ => UpdateSelections());
            // Events with only removed items come from a deselection and may turn IsAllSelected
            // false; events with only added items come from a selection and may turn it true.
            // Events carrying both or neither, such as a reset, change neither.
            Selected.Changed.Where(p => p.NewItems == null && p.OldItems != null).Subscribe(_ => UpdateAllSelection());
            Selected.Changed.Where(p => p.NewItems != null && p.OldItems == null).Subscribe(_ => UpdateAllSelectionOnSingleChange());
            Selected.Changed.Subscribe(_ => this.RaisePropertyChanged(nameof(IsEmpty)));
            _allFacets.Changed.Subscribe(_ => this.RaisePropertyChanged(nameof(HasAnyFacets)));
        }

        #endregion Constructors



        #region Public methods

        /// <summary>
        /// Reading or writing goes through GetFacet, so a selection made here also shows up in
        /// Selected.
        /// </summary>
        public bool this[TValue model]
        {
            get
            {
                return GetFacet(model).IsSelected;
            }

            set
            {
                GetFacet(model).IsSelected = value;
            }
        }

        public IReadOnlyReactiveList<TValue> Selected { get; }
        #endregion Public methods


        #region Public properties

        protected virtual bool RequireModelNotNull
        {
            get
            {
                return typeof(TValue).IsByRef;
            }
        }

        public IFilterPredicate<HeatMapShot> FilterPredicate
        {
            get
            {
                // The group itself is returned as the predicate applied to HeatMapShot items.
                return this;
            }
        }

        public virtual bool IsServerFilter
        {
            get { return false; }
        }

        public virtual bool IsValid
        {
            get { return true; }
        }

        public override bool IsEmpty
        {
            // Also counts as empty when there are no facets at all, so Summary and Save treat a
            // facet-less filter as having nothing to show or store.
            get { return base.IsEmpty || AllFacets == null || !AllFacets.Any(); }
        }

        public override string ShortSummary
        {
            get
            {
                // With three selected models this gives "(3)"; with none it gives null rather than
                // an empty string.
                if (Selected.Count > 0)
                {
                    return $"({Selected.Count})";
                }
                return null;
            }
        }

        public override string Summary
        {
            get
            {
                if (IsEmpty)
                {
                    return string.Empty;
                }

                // Names are joined in comparer order when a comparer exists, e.g. "A, B, C".
                var selectedFacets = GetSelectedOrderedFacets();
                return string.Join(", ", selectedFacets.Select(f => f.Name));
            }
        }

        public virtual string Name
        {
            get { return null; }
        }

        public virtual bool LeaderboardsDisabled
        {
            get { return false; }
        }

        public bool IsAllSelected
        {
            get
            {
                return _isAllSelected;
            }

            set
            {
                this.RaiseAndSetIfChanged(ref _isAllSelected, value);
            }
        }


        public bool HasAnyFacets
        {
            get
            {
                return _allFacets.Any();
            }
        }

        public bool IsAvailable
        {
            get
            {
                return _isAvailable;
            }

            set
            {
                this.RaiseAndSetIfChanged(ref _isAvailable, value);
            }
        }
        #endregion Public properties



        #region Public methods

        /// <summary>
        /// Sets a filter's availability based on the provided refresh context.
        /// Override in derived classes to modify MatchSummary, FilterValue and/or IsAvailable behaviour
        /// </summary>
        public virtual void RefreshFilter(FilterRefreshContext context)
        {
            FilterFacetGroupHelper.SetAvailability(this, context);
        }

        public virtual void Clear()
        {
            // Facets are removed first, then any remaining selection is cleared, and finally the
            // select-all flag is lowered.
            _allFacets.Clear();
            Reset();
            IsAllSelected = false;
        }

        public virtual void Reset()
        {
            foreach (var facet in _allFacets)
            {
                facet.IsSelected = false;
            }
            // Rebuilds Selected from the facets after the bulk deselection.
            Selected.Reset();
        }

        public override bool ContainsFacet(TValue model)
        {
            if (RequireModelNotNull)
            {
                // Only checked when RequireModelNotNull is true; otherwise a null model goes
                // straight to the base lookup.
                ModelContract.RequiresArgumentNotNull(model != null, "model");
            }

            return base.ContainsFacet(model);
        }

        public override IValueFilterFacet<HeatMapShot, TValue> GetFacet(TValue model)
        {
            if (RequireModelNotNull)
            {
                ModelContract.RequiresArgumentNotNull(model != null, "model");
            }

            return base.GetFacet(model);
        }

        public void Save(DataFiltersSelectionState selectionState)
        {
            if (selectionState == null)
            {
                throw new ArgumentNullException(nameof(selectionState));
            }

            // An empty filter writes nothing, so whatever selectionState already holds for it
            // stays unchanged.
            if (IsEmpty) { return; }
            
            TrueSaveSelectionState(selectionState);
        }

        public void Load(DataFiltersSelectionState source)
        {
            if (source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }

            LoadSelection(source);
            // LoadSelection sets selection on the facets; the reset then rebuilds Selected from
            // them.
            Selected.Reset();
        }

        public virtual IEnumerable<TValue> GetSelectedAndVisibleValues()
        {
            // Only visible facets count here, whereas GetSelectedOrderedFacets looks at all
            // facets.
            return _visibleFacets
            .Where(f => f.IsSelected)
            .Select(facet => ((ISelectableModel<TValue>)facet).Model);
        }

        public IEnumerable<IFilterFacet<HeatMapShot>> GetSelectedOrderedFacets()
        {
            var facet = _allFacets.Where(f => f.IsSelected);
            if (_comparer != null)
            {
                facet = facet.OrderBy(f => ((ISelectableModel<TValue>)f).Model, _comparer);
            }

            return facet;
        }

        public void CreateFacets(IReadOnlyCollection<object> values, bool preserveSelection = false)
        {
            // Each object is cast to TValue; an element of another type makes Cast throw
            // InvalidCastException once it is enumerated.
            CreateFacets(values.Cast<TValue>(), preserveSelection);
        }

        public override void CreateFacets(IEnumerable<TValue> values, bool preserveSelection = false)
        {
            base.CreateFacets(values, preserveSelection);

            // The hook runs before RefreshState, so derived facet setup is done before the edit
            // state restarts.
            OnFacetsCreated();
            RefreshState();
        }

        public virtual TFilter CloneFilter()
        {
            var filter = new TFilter()
            {
                IsAvailable = IsAvailable
            };
            var facets = AllFacets.Select(facet => (ISelectableModel<TValue>)facet).ToList();
            // ToDictionary throws if two facets share a model or a model is null.
            var facetToData = facets.ToDictionary(facet => facet.Model, facet => facet);

            // The clone gets facets for the same models; the loop below matches each new facet to
            // its source by model and copies its state.
            filter.CreateFacets(facets.Select(facet => facet.Model));

            foreach (var facet in filter.AllFacets.OfType<ISelectableModel<TValue>>().Select(facet => facet))
            {
                CopyFacetProperties(facetToData[facet.Model], facet);
            }

            return filter;
        }

        public void SelectFrom(System.Collections.IEnumerable modelsToSelect, Func<TValue, object> uniqueValueGetter)
        {
            // Keys are compared with object equality, so boxed value keys match by value. Facets
            // whose key is not among modelsToSelect are left as they are, not cleared.
            var modelsToSelectSet = modelsToSelect.Cast<object>().ToHashSet();
            var facetsToSelect = AllFacets.Cast<ISelectableModel<TValue>>().Where(facet => modelsToSelectSet.Contains(uniqueValueGetter(facet.Model))).Select(facet => facet.Model).ToList();

            SelectFrom(facetsToSelect);
        }
        #endregion Public methods

        #region Protected virtual methods

        protected virtual void OnFacetsCreated()
        {

        }

        /// <summary>
        /// By default only IsSelected is copied; overrides can copy more per-facet state.
        /// </summary>
        protected virtual void CopyFacetProperties(ISelectableModel<TValue> sourceFacet, ISelectableModel<TValue> targetFacet)
        {
            targetFacet.IsSelected = sourceFacet.IsSelected;
        }

        #endregion Protected virtual methods

        #region Protected methods
        /// <summary>
        /// Each new facet takes the properties of the current facet whose model has the same key.
        /// </summary>
        protected void CopyFacetPropertiesByKey(IEnumerable<ISelectableModel<TValue>> newFacets, Func<TValue, object> keyGetter)
        {
            var oldFacets = _allFacets.Cast<ISelectableModel<TValue>>().ToList();
            foreach (var facet in newFacets)
            {
                // Each new facet takes the first old facet with an equal key; new facets with no
                // match keep their defaults.
                var oldFacet = oldFacets.FirstOrDefault(f => Equals(keyGetter(f.Model), keyGetter(facet.Model)));
                if (oldFacet != null)
                {
                    CopyFacetProperties(oldFacet, facet);
                }
            }
        }

        protected void Init(Func<HeatMapShot, TValue, bool> predicate)
        {
            Init(new FuncValueFilterPredicate<HeatMapShot, TValue>(predicate));
        }

        protected void InitDefault(IObservable<object> signalReset = null, FuncValueFilterPredicate<HeatMapShot, TValue> predicate = null)
        {
            // Without a predicate, every shot is rejected.
            var _predicate = predicate ?? new FuncValueFilterPredicate<HeatMapShot, TValue>((b, _) => false);
            // The value getter throws if called, so filtering must come from the predicate alone.
            Init(_predicate, pitch =>
            {
                throw new InvalidOperationException("[DataFilterValueFacetGroup]Not supposed to get value from getter!");
            });
            if (signalReset != null)
            {
                // With a reset signal, the visible facets are rebuilt each time it fires,
                // reapplying VisibleFacetsFilter and VisibleFacetsOrder.
                _visibleFacets = _allFacets.CreateDerivedCollection(
                facet => facet,
                VisibleFacetsFilter,
                VisibleFacetsOrder, signalReset);
            }
        }

        protected void RefreshState()
        {
            // Does nothing until _state is set; otherwise the edit is ended and then begun again,
            // in that order.
            if (_state == null) { return; }

            EndEdit();
            BeginEdit();
        }
        #endregion Protected methods




        #region Internal Implementation

        internal virtual void SelectFrom(IReadOnlyCollection<TValue> source)
        {
            // A null source or a group without facets selects nothing.
            if (source == null || !AllFacets.Any())
            {
                return;
            }

            foreach (var value in source)
            {
                this[value] = true;
            }
        }

        /// <summary>
        /// E.g. with three visible facets and one cleared, the flag becomes false; UpdateSelections
        /// then returns early, so the other two stay selected.
        /// </summary>
        protected virtual void UpdateAllSelection()
        {
            // set flag if all of the available (visible) facets are selected. otherwise unselect it
            IsAllSelected = VisibleFacets.All(p => p.IsSelected);
        }

        /// <summary>
        /// Typically called when the isAllSelected flag has changed.
        /// </summary>
        protected virtual void UpdateSelections()
        {
            // at least one is unselected or (isAllSelected==false and all are selected) and isAllSelected==true

            // need to:
            // if isAllSelected then select all
            // if !isAllSelected then unselect all 
            if (VisibleFacets == null
                || (VisibleFacets.Any(p => !p.IsSelected) && !IsAllSelected)
                || (VisibleFacets.All(p => p.IsSelected) && IsAllSelected)
                )
            {
                // Returns when the flag already agrees with the facets: flag false with some facet
                // cleared, or flag true with every facet selected. This keeps a single deselection
                // from clearing all the others.
                return;
            }

            // E.g. three visible facets, all selected, and the flag set to false: all three are
            // cleared.
            foreach (var facet in VisibleFacets)
            {
                facet.IsSelected = IsAllSelected;
            }
        }

        protected virtual void UpdateAllSelectionOnSingleChange()
        {
            // Only raises the flag; lowering it is left to UpdateAllSelection on deselection.
            if (VisibleFacets.All(p => p.IsSelected))
            {
                IsAllSelected = true;
            }
        }

        #endregion Internal Implementation
    }
}
