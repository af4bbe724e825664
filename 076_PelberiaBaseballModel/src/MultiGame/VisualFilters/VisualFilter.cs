/*
 * Groups nine pitch and at-bat filters into one composite facet group over at-bat events and ties
 * them to a zone/spray chart. Filters is a view of FacetGroups cast to IVisualFilter, and saving,
 * loading and snapshotting all walk it in the order the groups were added. FacetChanged merges
 * every group's facet-change stream into one observable. The baseball flag only reaches the
 * velocity filter, where it picks the speed bands.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using ReactiveUI;
using Pelberia.Filtering;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.Games;

namespace Pelberia.Baseball.Model.MultiGame.VisualFilters
{
    public sealed class VisualFilter : CompositeFilterFacetGroup<IAtBatEventWrapper>, IVisualFilter
    {
        private IObservable<IReactivePropertyChangedEventArgs<IFilterFacet<IAtBatEventWrapper>>> _facetChanged;


        /// <summary>
        /// The chart null check runs after most child filters are built, so a null chart still
        /// throws ArgumentNullException-style failure before the object is usable.
        /// </summary>
        public VisualFilter(IZoneSprayChart chart, bool isBaseball)
        {
            PitchArm = new PitchArmFilter();
            PitchType = new PitchTypeFilter();
            PitchSequence = new PitchSequenceFilter();
            PitchResult = new PitchResultFilter();
            BatArm = new BatArmFilter();
            PitcherHitterArm = new PitcherHitterArmFilter();
            HitTrajectory = new HitTrajectoryFilter();
            AtBatResult = new AtBatResultFilter();
            ModelContract.RequiresArgumentNotNull(chart != null, nameof(chart));
            PitchVelocity = new PitchVelocityFilter(isBaseball);


            UseOr = true;
            Chart = chart;
            // The order of this call sets the order of FacetGroups, and with it the order of
            // Filters and of the SaveState/Load passes.
            AddGroups(PitchArm, BatArm, PitcherHitterArm, PitchType, PitchVelocity, PitchResult, PitchSequence,
                HitTrajectory,
                AtBatResult);

            // The cast throws if a group added here does not implement IVisualFilter.
            Filters = FacetGroups.CreateDerivedCollection(group => (IVisualFilter)group);
        }

        public IReadOnlyReactiveList<IVisualFilter> Filters { get; }

        public IObservable<IReactivePropertyChangedEventArgs<IFilterFacet<IAtBatEventWrapper>>> FacetChanged
        {
            get
            {
                // Built on first access and cached, so later callers get the same merged
                // observable.
                if (_facetChanged == null) _facetChanged = FacetGroups.Select(g => g.AllFacets.ItemChanged).Merge();
                return _facetChanged;
            }
        }

        public IZoneSprayChart Chart { get; }

        public PitchArmFilter PitchArm { get; }

        public PitchTypeFilter PitchType { get; }

        public PitchVelocityFilter PitchVelocity { get; }

        public PitchSequenceFilter PitchSequence { get; }

        public PitchResultFilter PitchResult { get; }

        public BatArmFilter BatArm { get; }
        public PitcherHitterArmFilter PitcherHitterArm { get; }
        public HitTrajectoryFilter HitTrajectory { get; }
        public AtBatResultFilter AtBatResult { get; }

        public void ApplyFilter()
        {
        }

        public void SaveState(VisualFilterSelectionState state)
        {
            if (state == null) throw new ArgumentNullException(nameof(state));

            foreach (var item in Filters)
                item.SaveState(state);
        }

        public void Load(VisualFilterSelectionState state)
        {
            foreach (var item in Filters) item.Load(state);
        }

        /// <summary>
        /// Returns a fresh state that each child filter fills with its own selection.
        /// </summary>
        public VisualFilterSelectionState GetSelectionState()
        {
            var state = new VisualFilterSelectionState();
            SaveState(state);
            return state;
        }
    }
}
