/*
 * Builds the innings part of a multi-game data filter from four facet groups: custom inning
 * ranges, six fixed three-inning ranges, individual innings and extra innings. The constructor
 * registers all four with the composite base and forwards their change notifications to
 * ShortSummary. Each group also drops at-bats from sessions whose type the shared DataFilter mode
 * filters out for JustPlay practice. SaveSelectionState and LoadFrom move selections to and from a
 * DataFilterSelectionState, one field per group, so a saved filter can be rebuilt.
 */
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.DataFilters.Persistance;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Baseball.Model.Persistance;
using Pelberia.Filtering;
using Pelberia.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using ReactiveUI;
using Pelberia.Baseball.Model.Games;

namespace Pelberia.Baseball.Model.DataFilters
{
    public sealed partial class InningsFilter : CompositeEditableFilterFacetGroup<MultiGame.IMultiGameAtBatEvent>, IDataFilter
    {
        internal InningsFilter(DataFilter dataFilter)
        {
            // One DataFilter is handed to every child group, so all of them read the same Mode
            // when deciding practice-session exclusion.
            ArgumentNullException.ThrowIfNull(dataFilter, "dataFilter");

            InningCustomRanges = new InningsCustomRangeFilter(dataFilter);
            InningRanges = new InningsRangeFilter(dataFilter);
            Individual = new IndividualInningsFilter(dataFilter, 1, 9);
            Extra = new IndividualInningsFilter(dataFilter, 10, 9);

            base.AddGroups(new IFilterFacetGroup<IMultiGameAtBatEvent>[] { InningCustomRanges, InningRanges, Individual, Extra });

            // Selection changes in either individual group, and any change in the two range
            // groups, raise ShortSummary so bound views refresh their text.
            Individual.Selected.Changed.Subscribe(_ => this.RaisePropertyChanged(nameof(ShortSummary)));
            Extra.Selected.Changed.Subscribe(_ => this.RaisePropertyChanged(nameof(ShortSummary)));

            InningCustomRanges.Changed.Subscribe(_ => this.RaisePropertyChanged(nameof(ShortSummary)));
            InningRanges.Changed.Subscribe(_ => this.RaisePropertyChanged(nameof(ShortSummary)));
        }

		public InningsCustomRangeFilter InningCustomRanges { get; }

		public InningsRangeFilter InningRanges { get; }

        public IndividualInningsFilter Individual { get; }

        public IndividualInningsFilter Extra { get; }

        /// <summary>
        /// The composite itself serves as the predicate; it is always evaluated client-side and
        /// always reports itself valid.
        /// </summary>
        public IFilterPredicate<IMultiGameAtBatEvent> FilterPredicate => this;
        public bool IsServerFilter => false;
		public bool IsValid => true;

		/// <summary>
		/// Prefixes a newline and the localized innings label, giving text such as a new line, the
		/// label, a colon, then the base summary.
		/// </summary>
		public override string Summary => $"\n{Resources.Model.MultiGame.DataFilter.Innings}: {base.Summary}";

		/// <summary>
		/// Null from the base becomes an empty string, so bindings never receive null.
		/// </summary>
		public override string ShortSummary => base.ShortSummary ?? "";

		/// <summary>
		/// Opens an edit on the base first and then on each of the four child groups.
		/// </summary>
		public override void BeginEdit() {
            base.BeginEdit();

            InningCustomRanges.BeginEdit();
            InningRanges.BeginEdit();

            Individual.BeginEdit();
            Extra.BeginEdit();
        }

		public void Reset()
		{
			InningCustomRanges.Reset();
            InningRanges.Reset();
			Individual.Reset();
            Extra.Reset();
		}

		public void SaveSelectionState(DataFilterSelectionState selectionState) {
			if (selectionState is null) {
				throw new ArgumentNullException(nameof(selectionState));
			}

            // An empty composite writes nothing at all; otherwise each non-empty group overwrites
            // only its own field and an empty group leaves its field as it was.
            if (IsEmpty) {
                return;
            }
			
			InningCustomRanges.SaveSelectionState(selectionState);

			if (!InningRanges.IsEmpty) {
                // Only selected preset ranges are stored, as their bounds; selecting 4..6 and
                // 10..12 stores two entries, {4,6} and {10,12}.
                selectionState.InningsRanges = InningRanges.AllFacets.OfType<ISelectableModel<Model.Range<int>>>()
                    .Cast<ISelectableModel<Model.Range<int>>>()
					.Where(facet => facet.IsSelected)
					.Select(facet => new RangeData<int>() { Min = facet.Model.Minimum, Max = facet.Model.Maximum })
					.ToArray();
            }

            if (!Individual.IsEmpty) {
                // Stores the inning numbers of the selected facets only.
                selectionState.IndividualInnings = Individual.AllFacets.Cast<ISelectableModel<int>>()
                    .Where(facet => facet.IsSelected)
                    .Select(facet => facet.Model)
                    .ToArray();
            }

            if (!Extra.IsEmpty) {
                selectionState.ExtraInnings = Extra.AllFacets.Cast<ISelectableModel<int>>()
                    .Where(facet => facet.IsSelected)
                    .Select(facet => facet.Model)
                    .ToArray();
            }
		}

		public void LoadFrom(IDataFilterSelectionSource source) {
			if (source is null) {
				throw new ArgumentNullException(nameof(source));
			}

            // Loading only turns selections on and never off, so selections already made in the
            // three fixed groups remain unless Reset runs first.
            InningCustomRanges.LoadFrom(source);

			if (source.State.InningsRanges != null) {
				foreach (var innings in source.State.InningsRanges) {
                    // Both bounds must be present and must match one of the six preset ranges; a
                    // null bound throws InvalidOperationException, an unknown pair throws
                    // ArgumentException.
                    InningRanges[innings.Min!.Value, innings.Max!.Value] = true;
                }
            }

            if (source.State.IndividualInnings != null) {
                foreach (var individual in source.State.IndividualInnings) {
                    // Every stored inning must match an existing facet, otherwise the indexer
                    // throws ArgumentException.
                    Individual[individual] = true;
                }
            }

            if (source.State.ExtraInnings != null) {
                foreach (var extra in source.State.ExtraInnings) {
                    Extra[extra] = true;
                }
            }
		}

		public sealed partial class IndividualInningsFilter : ValueFilterFacetGroup<MultiGame.IMultiGameAtBatEvent, int>
		{
			private readonly DataFilter _dataFilter;

			public IReadOnlyReactiveList<int> Selected { get; }

			/// <summary>
			/// Looks up the facet whose inning equals the index; an unknown inning throws rather
			/// than reading as unselected.
			/// </summary>
			public bool this[int inningDisplayIndex] {
                get {
                    var facet = _allFacets.OfType<ISelectableModel<int>>().FirstOrDefault(f => f.Model == inningDisplayIndex);
                    if (facet is null)
                        throw new ArgumentException($"Inning {inningDisplayIndex} not found in {GetType().Name}.");

                    return facet.IsSelected;
                }

				set {
                    var facet = _allFacets.OfType<ISelectableModel<int>>().FirstOrDefault(f => f.Model == inningDisplayIndex);
                    if (facet is null)
                        throw new ArgumentException($"Inning {inningDisplayIndex} not found in {GetType().Name}.");

					facet.IsSelected = value;
				}
			}

            /// <summary>
            /// Both CreateFacets overrides do nothing, so incoming values or at-bat items never
            /// rebuild the facet set and existing selections survive data updates.
            /// </summary>
            public override void CreateFacets(IEnumerable<int> values, bool preserveSelection)
            {
            }

            public override void CreateFacets(IEnumerable<MultiGame.IMultiGameAtBatEvent> items, bool preserveSelection = false) {
            }

            /// <summary>
            /// Clears the selection on every facet without removing any.
            /// </summary>
            internal void Reset() {
                foreach (var facet in _allFacets) {
                    facet.IsSelected = false;
                }
            }

            public override bool IsFiltered(MultiGame.IMultiGameAtBatEvent atBatEvent)
			{
                ArgumentNullException.ThrowIfNull(atBatEvent, "atBatEvent");

                // An at-bat is filtered when the mode excludes its session type for JustPlay,
                // otherwise the base facet test decides. The game must implement
                // IMultiSessionSession; if not, the cast yields null and reading SessionType
                // throws NullReferenceException.
                return _dataFilter.Mode.IsPracticeSessionFiltered((atBatEvent.AtBat.InningHalf.Inning.Game as IMultiSessionSession)!.SessionType, Model.Practice.PracticeSessionType.JustPlay) ||
                    base.IsFiltered(atBatEvent);
			}
		}

		/// <summary>
		/// Holds user-defined inning ranges, tested against the inning display index, with default
		/// limits of 1 to 30.
		/// </summary>
		public sealed class InningsCustomRangeFilter : RangeFilterFacetGroup<int>
		{
            private readonly DataFilter _dataFilter;

			internal InningsCustomRangeFilter(DataFilter dataFilter) {
                ArgumentNullException.ThrowIfNull(dataFilter, "dataFilter");

                _dataFilter = dataFilter;
			}

            protected override int DefaultMinValue => 1;

            protected override int DefaultMaxValue => 30;

            public bool IsValid => true;
            public bool IsServerFilter => false;
            public IFilterPredicate<MultiGame.IMultiGameAtBatEvent> FilterPredicate => this;

            public void SaveSelectionState(DataFilterSelectionState selectionState)
			{
				ModelContract.RequiresArgumentNotNull(selectionState != null, "selectionState");

				if (IsEmpty) {
					return;
				}

				// Every facet is stored, not only selected ones, since each facet here is itself a
				// range the user defined.
				selectionState.InningsCustomRanges = _allFacets.Cast<RangeFilterFacet<int>>()
					.Select(facet => facet.CreateRangeData())
					.ToArray();
			}

			public void LoadFrom(IDataFilterSelectionSource source)
			{
				ModelContract.RequiresArgumentNotNull(source != null, "source");

				// Clearing first makes a load replace the custom ranges rather than append to
				// them.
				_allFacets.Clear();

				// Reset to the full range
				Minimum = DefaultMinValue;
				Maximum = DefaultMaxValue;

				if (source.State.InningsCustomRanges != null) {
					// Missing bounds fall back to the limits just reset: {Min=null, Max=5} becomes
					// 1..5 and {Min=12, Max=null} becomes 12..30.
					_allFacets.AddRange(source.State.InningsCustomRanges.Select(r => CreateFacet(r.Min ?? Minimum, r.Max ?? Maximum)));
                }
                else {
					// With no saved ranges, the base builds its default facets from an empty item
					// list.
					CreateFacets(Array.Empty<MultiGame.IMultiGameAtBatEvent>(), preserveSelection: false);
                }
			}

			/// <summary>
			/// The inning display index is the value the custom ranges are tested against.
			/// </summary>
			internal override int SelectPitchValue(MultiGame.IMultiGameAtBatEvent atBatEvent) => atBatEvent.AtBat.InningHalf.Inning.DisplayIndex;

			/// <summary>
			/// The average is fixed at 0.0 for innings.
			/// </summary>
			internal override double CalcAverage(IEnumerable<int> values) => 0.0;
			
            public override void UpdateState(IEnumerable<MultiGame.IMultiGameAtBatEvent> items) => UpdateStateInternal(items);

            public override bool IsFiltered(MultiGame.IMultiGameAtBatEvent atBatEvent)
            {
                ArgumentNullException.ThrowIfNull(atBatEvent, "atBatEvent");

                return _dataFilter.Mode.IsPracticeSessionFiltered((atBatEvent.AtBat.InningHalf.Inning.Game as IMultiSessionSession)!.SessionType, Model.Practice.PracticeSessionType.JustPlay) ||
                    base.IsFiltered(atBatEvent);
            }
        }

		/// <summary>
		/// Offers six fixed three-inning ranges as selectable facets.
		/// </summary>
		public sealed class InningsRangeFilter : EditableFilterFacetGroup<MultiGame.IMultiGameAtBatEvent>
		{
            private readonly DataFilter _dataFilter;

            public InningsRangeFilter(DataFilter dataFilter)
            {
                ArgumentNullException.ThrowIfNull(dataFilter, "dataFilter");

                _dataFilter = dataFilter;

				// A single predicate instance, wrapping the private IsFiltered, is shared by all
				// six facets.
				FuncValueFilterPredicate<MultiGame.IMultiGameAtBatEvent, Baseball.Model.Range<int>> predicate = new FuncValueFilterPredicate<MultiGame.IMultiGameAtBatEvent, Baseball.Model.Range<int>>(IsFiltered);

                _allFacets.AddRange(Enumerable.Range(0, 6).Select(i =>
                {
                    // For i from 0 to 5 this yields 1..3, 4..6, 7..9, 10..12, 13..15 and 16..18.
                    var range = new Baseball.Model.Range<int>(3 * i + 1, 3 * (i + 1));
                    return new ValueFilterFacet<MultiGame.IMultiGameAtBatEvent, Baseball.Model.Range<int>>(this, range, predicate, false);
                }));
            }

            /// <summary>
            /// Finds the facet by exact bounds; a pair that is not one of the six presets throws
            /// ArgumentException.
            /// </summary>
            public bool this[int minimum, int maximum]
            {
                get {
                    var facet = _allFacets.OfType<ISelectableModel<Model.Range<int>>>().FirstOrDefault(f => f.Model.Minimum == minimum && f.Model.Maximum == maximum);
                    if (facet is null)
                        throw new ArgumentException($"Range {minimum}-{maximum} not found in {GetType().Name}.");

                    return facet.IsSelected;
                }

				set {
                    var facet = _allFacets.OfType<ISelectableModel<Model.Range<int>>>().FirstOrDefault(f => f.Model.Minimum == minimum && f.Model.Maximum == maximum);
                    if (facet is null)
                        throw new ArgumentException($"Range {minimum}-{maximum} not found in {GetType().Name}.");

					facet.IsSelected = value;
				}
            }

			/// <summary>
			/// All six facets are always visible, whatever the data.
			/// </summary>
			public override IReadOnlyReactiveList<IFilterFacet<MultiGame.IMultiGameAtBatEvent>> VisibleFacets => _allFacets;

            /// <summary>
            /// Does nothing, so the six preset ranges are never replaced by data-driven facets.
            /// </summary>
            public override void CreateFacets(IEnumerable<MultiGame.IMultiGameAtBatEvent> items, bool preserveSelection)
            {
            }

            private bool IsFiltered(MultiGame.IMultiGameAtBatEvent atBatEvent, Model.Range<int> range)
            {
                ArgumentNullException.ThrowIfNull(atBatEvent, "atBatEvent");

                // Practice-session exclusion is checked first and filters the at-bat regardless of
                // the range.
                if (_dataFilter.Mode.IsPracticeSessionFiltered((atBatEvent.AtBat.InningHalf.Inning.Game as IMultiSessionSession)!.SessionType, Model.Practice.PracticeSessionType.JustPlay))
                    return true;

                // The at-bat is filtered when its inning lies outside the facet's range; an at-bat
                // in inning 7 is filtered out by the 1..3 facet.
                return !range.Contains(atBatEvent.AtBat.InningHalf.Inning.DisplayIndex);
            }

            /// <summary>
            /// Clears the selection on every preset range while keeping all six facets.
            /// </summary>
            internal void Reset() {
                foreach (var facet in _allFacets) {
                    facet.IsSelected = false;
                }
            }
        }
	}
}
