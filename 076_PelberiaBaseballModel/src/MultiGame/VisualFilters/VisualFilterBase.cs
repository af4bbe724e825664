/*
 * Provides the shared base for visual filters: a facet group whose Selected list is a ReactiveUI
 * derived collection of the models of the facets currently selected. Subclasses pass a value
 * getter and an optional predicate through the constructors and toggle selection through the model
 * indexer. They implement SaveState and Load to copy their selection into and out of a
 * VisualFilterSelectionState, and SetSelection can reapply a loaded array.
 */
using Pelberia.Baseball.Model.Persistance;
using ReactiveUI;
using Pelberia.Baseball.Model.Games;
using Pelberia.Common;
using Pelberia.Filtering;
using System;
using System.Linq.Expressions;
using System.Reactive.Concurrency;
using Pelberia.Baseball.Model.DataFilters;

namespace Pelberia.Baseball.Model.MultiGame.VisualFilters
{
    /// <summary>
    /// Each array holds one filter's saved selection; a null array makes SetSelection do nothing.
    /// </summary>
    public class VisualFilterSelectionState
    {
        public Hand[] PitchArms { get; set; }
        public int[] PitchSequences { get; set; }
        public Persistance.RangeData<int>[] PitchSpinRates { get; set; }
        public PitchType[] PitchTypes { get; set; }
        public DataFilters.PitchResultFilterOption[] PitchResults { get; set; }
        public Persistance.RangeData<double>[] PitchVelocities { get; set; }

        public Persistance.AtBatCountState[] AtBats { get; set; }
        public int[] Outs { get; set; }
        public int[] Runners { get; set; }
        public AtBatResultFilterOption[] AtBatResults { get; set; }

        public Hand[] BatArms { get; set; }
        public Persistance.RangeData<int>[] ExitVelocities { get; set; }
        public DataFilters.BipTypeFilterOption[] HitTrajectories { get; set; }

        public DataFilters.HandsMixedOption[] PitcherHitterArms { get; set; }
    }
    public abstract class VisualFilterBase<T, TValue> : ValueFilterFacetGroup<T, TValue>, IVisualFilter
    {
        protected VisualFilterBase()
            : base()
        {
            // Selected is a ReactiveUI derived collection of the facets' models, filtered on
            // IsSelected, so every facet must implement ISelectableModel<TValue> or the cast
            // throws. All three constructors set it up the same way.
            Selected = _allFacets.CreateDerivedCollection(f => ((ISelectableModel<TValue>)f).Model, f => f.IsSelected);
        }

        protected VisualFilterBase(Func<T, TValue> valueGetter)
            : base(valueGetter)
        {
            Selected = _allFacets.CreateDerivedCollection(f => ((ISelectableModel<TValue>)f).Model, f => f.IsSelected);
        }
        
        protected VisualFilterBase(IValueFilterPredicate<T, TValue> predicate, Func<T, TValue> valueGetter)
            : base(predicate, valueGetter)
        {
            Selected = _allFacets.CreateDerivedCollection(f => ((ISelectableModel<TValue>)f).Model, f => f.IsSelected);
        }

        public virtual bool this[TValue model]
        {
            get { return GetFacet(model).IsSelected; }
            set { GetFacet(model).IsSelected = value; }
        }

        /// <summary>
        /// This only switches facets on: facets not in items keep their current state, and a
        /// duplicate just sets the same facet twice.
        /// </summary>
        protected virtual void SetSelection(TValue[] items)
        {
            if (items == null) return;

            foreach (var item in items) this[item] = true;
        }

        public virtual IReadOnlyReactiveList<TValue> Selected { get; }
        public abstract void SaveState(VisualFilterSelectionState state);
       
        public abstract void Load(VisualFilterSelectionState state);
    }
}
