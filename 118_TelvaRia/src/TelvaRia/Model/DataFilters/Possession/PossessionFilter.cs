/*
 * Client-side filter with two independent flags, Possession and NonPossession, plus an
 * IsAllSelected toggle kept in step with them through ReactiveUI subscriptions. The flag values
 * live in a PossessionFilterFacet, and the filter only forwards reads and writes to it. GetState
 * provides snapshots, persistence goes through the Possession entry of DataFiltersSelectionState,
 * and BeginEdit wires change notifications for IsChanged and IsValid.
 */
using System;
using System.Reactive.Linq;
using ReactiveUI;
using TelvaRia.Model.DataFilters.Persistance;
using TelvaRia.Model.DataFilters.ShotDistances;
using TelvaRia.Model.Utilities;
using Pelberia.Controls.HeatMap.Specialized.MultiGame.Model;
using Pelberia.Filtering;

namespace TelvaRia.Model.DataFilters.Possession
{
    [PCLAFilter]
    public class PossessionFilter : SingleFacetFilter<PossessionFilter>
    {
        private bool _isAllSelected;
        /// <summary>
        /// Set while one side of the toggle/flag sync writes the other side, so the change
        /// notifications this causes are dropped instead of bouncing back.
        /// </summary>
        private bool _ignoreSelectionChange;

        public PossessionFilterFacet Facet { get; } = new PossessionFilterFacet();

        public PossessionFilter()
        {
            _allFacets.Add(Facet);

            // WhenAnyValue also emits the current value on subscribe, so at construction both
            // flags are written once from IsAllSelected.
            this
                .WhenAnyValue(p => p.IsAllSelected)
                .Where(_ => !_ignoreSelectionChange)
                .Subscribe(_ => UpdateSelections());

            this
                .WhenAnyValue(p => p.NonPossession, p => p.Possession)
                .Where(_ => !_ignoreSelectionChange)
                .Subscribe(_ => UpdateAllSelection());
        }
        public override string Name
        {
            get
            {
                return "Possession filter";
            }
        }

        public bool IsAllSelected
        {
            get { return _isAllSelected; }
            set { this.RaiseAndSetIfChanged(ref _isAllSelected, value); }
        }

        public bool Possession
        {
            get { return Facet.Possession; }
            // The value is stored only in Facet, and the filter raises its own change notification
            // for the write.
            set
            {
                this.RaiseAndSetIfChanged(
                    Possession, value, newValue => Facet.Possession = newValue);
            }
        }

        public bool NonPossession
        {
            get { return Facet.NonPossession; }
            set
            {
                this.RaiseAndSetIfChanged(
                    NonPossession, value, newValue => Facet.NonPossession = newValue);
            }
        }

        /// <summary>
        /// Because &amp;&amp; binds tighter than ||, this reads as base.IsEmpty || (neither flag
        /// set).
        /// </summary>
        public override bool IsEmpty => base.IsEmpty || !Possession && !NonPossession;

        public override string Summary => ShortSummary;

        public override string ShortSummary => GetShortSummary();

        public override void BeginEdit()
        {
            base.BeginEdit();
            SubscribeChangeAndValidationTriggers();
        }

        public override void Reset()
        {
            // The default selection is possession only, which leaves IsAllSelected false through
            // the flag subscription.
            Possession = true;
            NonPossession = false;
        }

        public override IFilterFacetGroupState<HeatMapShot> GetState()
        {
            return new PossessionFilterState(this);
        }

        public override void Load(DataFiltersSelectionState state)
        {
            var source = state.Possession;
            // Without a saved entry, the current flags stay as they are.
            if (source == null) return;

            Possession = source.Possession;
            NonPossession = source.NonPossession;
        }

        public override void Save(DataFiltersSelectionState state)
        {
            // The entry is always replaced, even when both flags are false.
            state.Possession = new PossessionFilterSelectionState
            {
                Possession = Possession,
                NonPossession = NonPossession,
            };
        }

        public override ISelectionState GetFilterSelectionState(DataFiltersSelectionState state)
        {
            return state.Possession;
        }

        private void SubscribeChangeAndValidationTriggers()
        {
            Subscribe(vm => vm.Possession);
            Subscribe(vm => vm.NonPossession);
        }

        /// <summary>
        /// Without the guard, setting Possession to true while NonPossession is still false would
        /// run UpdateAllSelection. That would compute IsAllSelected = true &amp;&amp; false =
        /// false, which would fire this method again and clear both flags.
        /// </summary>
        private void UpdateSelections()
        {
            try
            {
                _ignoreSelectionChange = true;

                Possession = IsAllSelected;
                NonPossession = IsAllSelected;
            }
            finally
            {
                _ignoreSelectionChange = false;
            }
        }
        private void UpdateAllSelection()
        {
            try
            {
                _ignoreSelectionChange = true;

                // Evaluates to true only when both flags are set.
                IsAllSelected = Possession && NonPossession;
            }
            finally
            {
                _ignoreSelectionChange = false;
            }
        }

        private string GetShortSummary()
        {
            if (Possession && !NonPossession) return "Possession";
            if (!Possession && NonPossession) return "Non-Possession";
            if (Possession && NonPossession) return "Both";

            // With neither flag set there is no summary text, so this returns null.
            return null;
        }

        private void Subscribe<TValue>(System.Linq.Expressions.Expression<Func<PossessionFilter, TValue>> property)
        {
            // Because skipInitial is true, only later changes fire. Each change raises IsChanged
            // and IsValid, and the subscription is kept in _editDisposables, so every BeginEdit
            // call adds two more.
            var disposable = this
                .ObservableForProperty(property, beforeChange: false, skipInitial: true)
                .Subscribe(_ =>
                {
                    this.RaisePropertyChanged("IsChanged");
                    this.RaisePropertyChanged("IsValid");
                });

            _editDisposables.Add(disposable);
        }
    }
}
