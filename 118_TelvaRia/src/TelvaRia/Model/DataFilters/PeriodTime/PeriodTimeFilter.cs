/*
 * Filters heat-map shots by game period and by a minute window inside that period; it is keyed
 * "PeriodTimeFilter" and runs only on the client, since IsServerFilter is false. The constructor
 * gives Init a predicate per shot and definition, and keeps a live view of the selected
 * definitions so that bound edits raise IsChanged. LoadSelection and TrueSaveSelectionState move
 * the selected definitions between the facets and the PeriodTime slot of
 * DataFiltersSelectionState, along with the team context. GetShortSummary builds the summary text
 * from whichever facets are selected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using ReactiveUI;
using TelvaRia.Model.DataFilters.Persistance;
using Pelberia.Common;
using Pelberia.Controls.HeatMap.Specialized.MultiGame.Model;
using Pelberia.Filtering;

namespace TelvaRia.Model.DataFilters.PeriodTime
{
    [DataFilterKey("PeriodTimeFilter")]
    public class PeriodTimeFilter : TeamDependentFilter<PeriodTimeFilter, PeriodDefinition>
    {
        public override string Name => "Period / Time";

        public PeriodTimeFilter():base(null)
        {
            // The predicate is true when the shot's quarter index differs from the definition's
            // period, or when its minutes fall outside the inclusive SelectionStart..SelectionEnd
            // window. Example: a quarter 2 shot at 5.5 minutes against period 2 with bounds 0-10
            // gives false, and the same shot against period 3 gives true.
            Init((s, pd) => s.QuarterInfo.Index != pd.Period ||
                !(s.Time.TotalMinutes >= pd.SelectionStart && s.Time.TotalMinutes <= pd.SelectionEnd));

            // Holds the model of each facet whose IsSelected is true, cast to
            // ISelectableModel<PeriodDefinition>; the view updates as selection changes.
            var selected = AllFacets.CreateDerivedCollection(p => ((ISelectableModel<PeriodDefinition>)p).Model, p => p.IsSelected);
            // ItemChanged fires for property changes inside items only while change tracking is
            // on, so the subscription below depends on this line.
            selected.ChangeTrackingEnabled = true;
            // Only bound changes notify IsChanged; edits to Label or Period on a selected model do
            // not.
            selected.ItemChanged.Where(item => item.PropertyName == "SelectionStart" 
                                               || item.PropertyName == "SelectionEnd")
                .Subscribe(_=>this.RaisePropertyChanged(nameof(IsChanged)));

        }

        public override bool IsServerFilter => false;

        public IEnumerable<ISelectableModel<PeriodDefinition>> PeriodDefinitions => AllFacets.OfType<ISelectableModel<PeriodDefinition>>();

        public override string ShortSummary => GetShortSummary();

        /// <summary>
        /// Clears the base selection first, then returns each definition's range to its own reset
        /// state.
        /// </summary>
        public override void Reset()
        {
            base.Reset();
            foreach (var periodDefinition in PeriodDefinitions)
            {
                periodDefinition.Model.Reset();
            }
        }

        public override Pelberia.Filtering.IFilterFacetGroupState<HeatMapShot> GetState()
        {
            return new PeriodTimeState(this);
        }

        protected override void LoadSelection(DataFiltersSelectionState source)
        {
            var psd = source.PeriodTime;

            // ToDictionary throws if the saved state lists the same period twice.
            var periodsDict = psd.PeriodTimeDefinitions.ToDictionary(def => def.Period, def => def);

            // Facets whose period is absent from the saved state keep their current selection and
            // bounds.
            foreach (var filter in AllFacets.OfType<ISelectableModel<PeriodDefinition>>().Where(f => periodsDict.ContainsKey(f.Model.Period)))
            {
                var period = periodsDict[filter.Model.Period];
                filter.IsSelected = true;
                // A saved bound left null falls back to the model's full range, e.g. a saved end
                // of null with Max 12 restores SelectionEnd 12.
                filter.Model.SelectionStart = period.SelectionStart.HasValue
                    ? period.SelectionStart.Value
                    : filter.Model.Min;
                filter.Model.SelectionEnd = period.SelectionEnd.HasValue
                    ? period.SelectionEnd.Value
                    : filter.Model.Max;
            }
        }

        protected override void TrueSaveSelectionState(DataFiltersSelectionState state)
        {
            // The team snapshot is taken from TeamContext, and every selected definition is saved
            // with both bounds filled in.
            var stp = new PeriodTimeFilterSelectionState
            {
                Team = TeamFilterSelectionState.Create(TeamContext),
                PeriodTimeDefinitions = Selected.Select(def => new PeriodTimeDefinitionState
                {
                    Period = def.Period,
                    SelectionStart = def.SelectionStart,
                    SelectionEnd = def.SelectionEnd
                }).ToArray()
            };

            state.PeriodTime = stp;
        }

        public override TelvaRia.Model.DataFilters.Persistance.ISelectionState GetFilterSelectionState(DataFiltersSelectionState filtersState)
        {
            return filtersState.PeriodTime;
        }

        private string GetShortSummary()
        {
            var periodDefinitions = PeriodDefinitions.ToList();
            // When two or more periods are selected, the base summary is used instead of listing
            // them.
            if(periodDefinitions.Count(p => p.IsSelected ) > 1)
                return base.ShortSummary;

            var selected = periodDefinitions.Where(p => p.IsSelected)
                .Select(p => $"{p.Model}").ToArray();
            // With one selection this is that definition's ToString; with none it is an empty
            // string.
            return string.Join(",", selected);
        }
    }
}
