/*
 * Filters at-bat pitch events by the ball-strike count before the pitch, using four facet groups:
 * who is ahead in the count, number of balls, number of strikes, and the exact count. CountFilter
 * composes the groups, builds a combined summary, and passes saving and loading of selections to
 * each group against a shared DataFilterSelectionState. Each group builds a fixed set of facets
 * once in its constructor and ignores later requests to rebuild them from data. Each group first
 * treats a pitch as filtered when the DataFilter's mode reports the game's session type as
 * filtered for batting practice, and only then consults its own facets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using ReactiveUI;
using Pelberia.Baseball.Model.DataFilters.Persistance;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Baseball.Model.Persistance;
using Pelberia.Baseball.Model.Practice;
using Pelberia.Common;
using Pelberia.Filtering;
using DataFilterResources = Pelberia.Baseball.Resources.Model.MultiGame.DataFilter;

namespace Pelberia.Baseball.Model.DataFilters
{
    /// <summary>
    /// Serves as its own filter predicate (see FilterPredicate); the four groups are registered
    /// with the base composite through AddGroups.
    /// </summary>
    public sealed class CountFilter : CompositeEditableFilterFacetGroup<IMultiGameAtBatEvent>, IDataFilter
    {
        internal CountFilter(DataFilter dataFilter)
        {
            if (dataFilter == null) throw new ArgumentNullException(nameof(dataFilter));

            // The same DataFilter goes to every group, which keeps it only to read its Mode when
            // deciding whether practice pitches are filtered.
            LeadOptions = new LeadOptionFilter(dataFilter);
            Balls = new BallsFilter(dataFilter);
            Strikes = new StrikesFilter(dataFilter);
            Counts = new AtBatCountFilter(dataFilter);
            AddGroups(LeadOptions, Balls, Strikes, Counts);

            // ShortSummary is computed afresh from the groups' selections on every read, so each
            // group's selection change must raise PropertyChanged for it; without these
            // subscriptions, bound views would keep a stale summary.
            LeadOptions.Selected.Changed.Subscribe(_ => this.RaisePropertyChanged(nameof(ShortSummary)));
            Balls.Selected.Changed.Subscribe(_ => this.RaisePropertyChanged(nameof(ShortSummary)));
            Strikes.Selected.Changed.Subscribe(_ => this.RaisePropertyChanged(nameof(ShortSummary)));
            Counts.Selected.Changed.Subscribe(_ => this.RaisePropertyChanged(nameof(ShortSummary)));
        }

        public LeadOptionFilter LeadOptions { get; }
        public BallsFilter Balls { get; }
        public StrikesFilter Strikes { get; }
        public AtBatCountFilter Counts { get; }

        /// <summary>
        /// The composite itself is the predicate, so filtering runs through the base group over the
        /// four sub-groups.
        /// </summary>
        public IFilterPredicate<IMultiGameAtBatEvent> FilterPredicate => this;

        public bool IsValid => true;

        public bool IsServerFilter => false;

        public void Reset()
        {
            // Each group is cast to IResetable, so a group that did not implement it would make
            // Reset throw InvalidCastException.
            foreach (var facetGroup in FacetGroups)
                ((IResetable)facetGroup).Reset();
        }

        /// <summary>
        /// Starts with a line break, so this section appears on its own line, labelled with the
        /// Count resource text and a colon before the base summary.
        /// </summary>
        public override string Summary => $"{Environment.NewLine}{DataFilterResources.Count}: {base.Summary}";

        public void SaveSelectionState(DataFilterSelectionState selectionState)
        {
            if (selectionState == null) throw new ArgumentNullException(nameof(selectionState));
            // When the composite reports IsEmpty, no group writes its field, so the state keeps
            // whatever it already held.
            if (IsEmpty)
                return;

            // Groups save in the order balls, strikes, exact counts, lead options; their
            // TrueSaveSelectionState overrides below write the separate fields Balls, Strikes,
            // AtBats and LeadOptions.
            Balls.SaveSelectionState(selectionState);
            Strikes.SaveSelectionState(selectionState);
            Counts.SaveSelectionState(selectionState);
            LeadOptions.SaveSelectionState(selectionState);
        }

        /// <summary>
        /// Loads the groups in the same order SaveSelectionState uses.
        /// </summary>
        public void LoadFrom(IDataFilterSelectionSource source)
        {
            Balls.LoadFrom(source);
            Strikes.LoadFrom(source);
            Counts.LoadFrom(source);
            LeadOptions.LoadFrom(source);
        }

        public override string ShortSummary
        {
            get
            {
                // Sums the selected facets of all four groups to choose the text. Exactly one
                // selection shows that group's own short summary, more than one shows the Multiple
                // resource in parentheses, and none gives an empty string. Example: one ball value
                // alone gives Balls.ShortSummary; one ball value plus one strike value totals 2
                // and gives the parenthesised Multiple text.
                var selectedCount = LeadOptions.Selected.Count + Balls.Selected.Count + Strikes.Selected.Count +
                                    Counts.Selected.Count;
                // With a total of one and no negative counts, exactly one of these checks holds,
                // so one of the four returns always runs.
                if (selectedCount == 1)
                {
                    if (LeadOptions.Selected.Count == 1)
                        return LeadOptions.ShortSummary;
                    if (Balls.Selected.Count == 1)
                        return Balls.ShortSummary;
                    if (Strikes.Selected.Count == 1)
                        return Strikes.ShortSummary;
                    if (Counts.Selected.Count == 1)
                        return Counts.ShortSummary;
                }

                if (selectedCount > 1)
                    return $"({DataFilterResources.Multiple})";

                return string.Empty;
            }
        }

        /// <summary>
        /// Exact ball-strike count facets, one for each count from 0-0 to 3-2, matched against the
        /// count before the pitch.
        /// </summary>
        public sealed class AtBatCountFilter : DataFilterValueFacetGroup<IReadOnlyAtBatCount>
        {
            private readonly DataFilter _dataFilter;

            internal AtBatCountFilter(DataFilter dataFilter)
            {
                _dataFilter = dataFilter;
                // Value selector: copies the balls and strikes of CountBefore into a new
                // AtBatCount, so a pitch thrown at 2-1 maps to AtBatCount(2, 1).
                Init(pitch => new AtBatCount(pitch.CountBefore.Balls, pitch.CountBefore.Strikes));
                // Calls the base method directly because this class's own CreateFacets override
                // does nothing; BuildDistinctValues ignores the items, so an empty sequence is
                // enough.
                base.CreateFacets(Enumerable.Empty<IMultiGameAtBatEvent>());
            }

            /// <summary>
            /// Gets or sets the selection of one count's facet; a count with no facet, such as [4,
            /// 0] or [0, 3], throws the ArgumentException built in GetFacet.
            /// </summary>
            public bool this[int balls, int strikes]
            {
                get => GetFacet(balls, strikes).IsSelected;
                set => GetFacet(balls, strikes).IsSelected = value;
            }

            /// <summary>
            /// Left empty so later calls with real pitch data never rebuild the fixed facets or
            /// drop their selection.
            /// </summary>
            public override void CreateFacets(IEnumerable<IMultiGameAtBatEvent> items, bool preserveSelection = false)
            {
            }

            /// <summary>
            /// Yields all twelve counts, balls 0 to 3 by strikes 0 to 2, in ball-major order; the
            /// items are not read.
            /// </summary>
            protected sealed override IEnumerable<IReadOnlyAtBatCount> BuildDistinctValues(
                IEnumerable<IMultiGameAtBatEvent> items)
            {
                yield return new AtBatCount(0, 0);
                yield return new AtBatCount(0, 1);
                yield return new AtBatCount(0, 2);
                yield return new AtBatCount(1, 0);
                yield return new AtBatCount(1, 1);
                yield return new AtBatCount(1, 2);
                yield return new AtBatCount(2, 0);
                yield return new AtBatCount(2, 1);
                yield return new AtBatCount(2, 2);
                yield return new AtBatCount(3, 0);
                yield return new AtBatCount(3, 1);
                yield return new AtBatCount(3, 2);
            }

            /// <summary>
            /// Finds the facet whose count matches both numbers; the lambda supplies the exception
            /// used when none matches.
            /// </summary>
            private ISelectableModel GetFacet(int balls, int strikes) => GetFacet(
                c => c.Balls == balls && c.Strikes == strikes,
                () => new ArgumentException($"Facet for count {balls}-{strikes} not found."));

            protected sealed override void TrueSaveSelectionState(DataFilterSelectionState selectionState)
            {
                if (selectionState == null) throw new ArgumentNullException(nameof(selectionState));
                // Replaces the state's AtBats array with one AtBatCountState per selected count.
                selectionState.AtBats = Selected.Select(atBat =>
                                                            new AtBatCountState
                                                            {
                                                                Balls = atBat.Balls,
                                                                Strikes = atBat.Strikes
                                                            })
                                                .ToArray();
            }

            protected sealed override void LoadSelection(IDataFilterSelectionSource source)
            {
                if (source == null) throw new ArgumentNullException(nameof(source));
                // A state saved without exact counts has a null AtBats and leaves the selection as
                // it is.
                if (source.State.AtBats == null)
                    return;

                // Only turns facets on, never off; a stored count outside 0-3 balls or 0-2 strikes
                // throws through the indexer.
                foreach (var atBat in source.State.AtBats)
                    this[atBat.Balls, atBat.Strikes] = true;
            }

            /// <summary>
            /// A pitch is filtered when the mode filters its game's session type for batting
            /// practice; because || short-circuits, the count facets are consulted only otherwise.
            /// </summary>
            public sealed override bool IsFiltered(IMultiGameAtBatEvent atBatEvent) =>
                _dataFilter.Mode.IsPracticeSessionFiltered(atBatEvent.AtBat.InningHalf.Inning.Game.SessionType,
                                                           PracticeSessionType.BattingPractice) ||
                base.IsFiltered(atBatEvent);
        }

        /// <summary>
        /// Ball facets 0 to 3, matched on the ball number of the count before the pitch.
        /// </summary>
        public sealed class BallsFilter : DataFilterValueFacetGroup<int>
        {
            private readonly DataFilter _dataFilter;

            internal BallsFilter(DataFilter dataFilter)
            {
                _dataFilter = dataFilter;
                Init(pitch => pitch.CountBefore.Balls);
                base.CreateFacets(Enumerable.Empty<IMultiGameAtBatEvent>());
            }

            public override void CreateFacets(IEnumerable<IMultiGameAtBatEvent> items, bool preserveSelection = false)
            {
            }

            /// <summary>
            /// Ignores any getName passed in and labels the facet with its number plus the singular
            /// Ball resource for 1 or the plural Balls resource otherwise, e.g. 1 with Ball, 3 with
            /// Balls.
            /// </summary>
            protected sealed override IValueFilterFacet<IMultiGameAtBatEvent, int> CreateFacet(int model,
                                                                                               Func<string>? getName = null,
                                                                                               bool selected = false) =>
                base.CreateFacet(model, () => model != 1
                                     ? $"{model} {DataFilterResources.Balls}"
                                     : $"{model} {DataFilterResources.Ball}", selected);

            /// <summary>
            /// Enumerable.Range(0, 4) yields 0, 1, 2 and 3, every ball number possible before a
            /// pitch.
            /// </summary>
            protected sealed override IEnumerable<int> BuildDistinctValues(IEnumerable<IMultiGameAtBatEvent> items) =>
                Enumerable.Range(0, 4);

            protected sealed override void TrueSaveSelectionState(DataFilterSelectionState selectionState)
            {
                if (selectionState == null) throw new ArgumentNullException(nameof(selectionState));
                selectionState.Balls = Selected.ToArray();
            }

            protected sealed override void LoadSelection(IDataFilterSelectionSource source)
            {
                if (source == null) throw new ArgumentNullException(nameof(source));
                // Reads back the Balls array written by TrueSaveSelectionState.
                SelectFrom(source.State.Balls);
            }

            /// <summary>
            /// Same practice-session check as the other groups, ahead of the ball facets.
            /// </summary>
            public sealed override bool IsFiltered(IMultiGameAtBatEvent atBatEvent) =>
                _dataFilter.Mode.IsPracticeSessionFiltered(atBatEvent.AtBat.InningHalf.Inning.Game.SessionType,
                                                           PracticeSessionType.BattingPractice) ||
                base.IsFiltered(atBatEvent);
        }

        /// <summary>
        /// Facets describing who is ahead in the count; PitcherAhead compares against the value
        /// from GetLeadOption, and the other options carry their own count predicates.
        /// </summary>
        public sealed class LeadOptionFilter: DataFilterValueFacetGroup<LeadOption>
        {
            private readonly DataFilter _dataFilter;

            internal LeadOptionFilter(DataFilter dataFilter)
            {
                _dataFilter = dataFilter;
                // GetLeadOption is the value selector for facets built through base.CreateFacet.
                Init(GetLeadOption);
                base.CreateFacets(Enumerable.Empty<IMultiGameAtBatEvent>());
            }

            /// <summary>
            /// The getter ORs the models of all selected facets into one value; the setter selects
            /// each facet whose model shares any bit with the value. Example: with HitterAhead and
            /// Even selected, the getter returns HitterAhead | Even; setting LeadOption.None
            /// deselects every facet.
            /// </summary>
            public LeadOption LeadOption
            {
                get
                {
                    var leadOption = LeadOption.None;
                    foreach (ISelectableModel<LeadOption> facet in _allFacets.Where(f => f.IsSelected))
                        leadOption |= facet.Model;

                    return leadOption;
                }
                set
                {
                    foreach (ISelectableModel<LeadOption> facet in _allFacets)
                        facet.IsSelected = (facet.Model & value) > LeadOption.None;
                }
            }

            public override string Summary => ShortSummary;

            /// <summary>
            /// Lists the resource names of the selected options, joined by comma and space; empty
            /// when nothing is selected.
            /// </summary>
            public override string ShortSummary =>
                string.Join(", ", Selected.Select(EnumToString));

            /// <summary>
            /// Maps each listed option to its resource text; any other value throws
            /// ArgumentOutOfRangeException.
            /// </summary>
            private string EnumToString(LeadOption value) => value switch
            {
                LeadOption.None => DataFilterResources.None,
                LeadOption.HitterAhead => DataFilterResources.HitterAhead,
                LeadOption.Even => DataFilterResources.Even,
                LeadOption.PitcherAhead => DataFilterResources.PitcherAhead,
                LeadOption.HittersCount => DataFilterResources.Hitter_sCount,
                _ => throw new ArgumentOutOfRangeException(nameof(value), value, null)
            };

            /// <summary>
            /// Empty, as in the other groups, so the fixed lead facets are never rebuilt from data.
            /// </summary>
            public override void CreateFacets(IEnumerable<IMultiGameAtBatEvent> items, bool preserveSelection = false)
            {
            }

            /// <summary>
            /// Builds one facet for each supported option; any other model throws
            /// NotSupportedException, so BuildDistinctValues must yield only these four.
            /// </summary>
            protected sealed override IValueFilterFacet<IMultiGameAtBatEvent, LeadOption> CreateFacet(LeadOption model,
                Func<string>? getName = null, bool selected = false)
            {
                switch (model)
                {
                    // The predicate returns false only for the counts 2-0, 2-1 and 3-1, and true
                    // for every other count before the pitch.
                    case LeadOption.HittersCount:
                        return new ValueFilterFacet<IMultiGameAtBatEvent, LeadOption>(this, model,
                                                                                      new FuncValueFilterPredicate<
                                                                                          IMultiGameAtBatEvent,
                                                                                          LeadOption>((p, o) =>
                                                                                          !((p.CountBefore.Balls is 2
                                                                                           &&
                                                                                           p.CountBefore.Strikes is 0)
                                                                                       || (p.CountBefore.Balls is 2
                                                                                           &&
                                                                                           p.CountBefore.Strikes is 1)
                                                                                       || (p.CountBefore.Balls is 3
                                                                                           &&
                                                                                           p.CountBefore.Strikes is 1))),
                                                                                      selected);
                    // Uses the base value facet, compared with GetLeadOption, which gives
                    // PitcherAhead when balls are fewer than strikes, such as 0-1 or 1-2.
                    case LeadOption.PitcherAhead:
                        return base.CreateFacet(model, getName, selected);
                    // && binds tighter than ||, so the first term is the 1-0 count; the predicate
                    // returns false only for 1-0, 2-0, 2-1, 3-0 and 3-1.
                    case LeadOption.HitterAhead:
                        return new ValueFilterFacet<IMultiGameAtBatEvent, LeadOption>(this, model,
                                                                                      new FuncValueFilterPredicate<
                                                                                          IMultiGameAtBatEvent,
                                                                                          LeadOption>((p, o) =>
                                                                                          !(p.CountBefore.Balls is 1
                                                                                          &&
                                                                                          p.CountBefore.Strikes is 0
                                                                                       || (p.CountBefore.Balls is 2
                                                                                           &&
                                                                                           p.CountBefore.Strikes is 0)
                                                                                       || (p.CountBefore.Balls is 2
                                                                                           &&
                                                                                           p.CountBefore.Strikes is 1)
                                                                                       || (p.CountBefore.Balls is 3
                                                                                           && p.CountBefore.Strikes is
                                                                                               0)
                                                                                       || (p.CountBefore.Balls is 3
                                                                                           &&
                                                                                           p.CountBefore.Strikes is 1))),
                                                                                      selected);
                    // Returns false only when balls equal strikes and both are non-zero, i.e. 1-1
                    // and 2-2; 0-0 returns true because of the zero checks.
                    case LeadOption.Even:
                        return new ValueFilterFacet<IMultiGameAtBatEvent, LeadOption>(this, model,
                                                                                      new FuncValueFilterPredicate<
                                                                                          IMultiGameAtBatEvent,
                                                                                          LeadOption>((p, o) => 
                                                                                          p.CountBefore.Balls != p.CountBefore.Strikes ||
                                                                                          p.CountBefore.Balls is 0 ||
                                                                                          p.CountBefore.Strikes is 0),
                                                                                      selected);
                    default:
                        throw new NotSupportedException<LeadOption>(model);
                }
            }

            /// <summary>
            /// Skips None entries at the start of the enum values, then sorts the rest by
            /// GetVisibleOrder.
            /// </summary>
            protected sealed override IEnumerable<LeadOption> BuildDistinctValues(IEnumerable<IMultiGameAtBatEvent> items) =>
                EnumHelper.GetValues<LeadOption>().SkipWhile(o => o == LeadOption.None)
                          .OrderBy(v => v.GetVisibleOrder());

            /// <summary>
            /// Fewer balls than strikes gives PitcherAhead, more gives HitterAhead, equal gives
            /// Even: 0-2 gives PitcherAhead, 3-1 HitterAhead, 1-1 Even. It never returns
            /// HittersCount.
            /// </summary>
            private static LeadOption GetLeadOption(IMultiGameAtBatEvent atBatEvent)
            {
                var helper = atBatEvent.CountBefore.Balls.CompareTo(atBatEvent.CountBefore.Strikes);
                if (helper < 0) return LeadOption.PitcherAhead;
                return helper > 0 ? LeadOption.HitterAhead : LeadOption.Even;
            }

            protected sealed override void TrueSaveSelectionState(DataFilterSelectionState selectionState)
            {
                if (selectionState == null) throw new ArgumentNullException(nameof(selectionState));
                // Stores the selected options as an array in the state's LeadOptions field.
                selectionState.LeadOptions = Selected.ToArray();
            }

            protected sealed override void LoadSelection(IDataFilterSelectionSource source)
            {
                if (source == null) throw new ArgumentNullException(nameof(source));
                SelectFrom(source.State.LeadOptions);
            }

            public sealed override bool IsFiltered(IMultiGameAtBatEvent atBatEvent) =>
                _dataFilter.Mode.IsPracticeSessionFiltered(atBatEvent.AtBat.InningHalf.Inning.Game.SessionType,
                                                           PracticeSessionType.BattingPractice) ||
                base.IsFiltered(atBatEvent);
        }

        /// <summary>
        /// Strike facets keyed 0, 1, 2 and 3, where 3 is not a strike count but a two-strike facet
        /// that leaves out the 3-2 count.
        /// </summary>
        public sealed class StrikesFilter : DataFilterValueFacetGroup<int>
        {
            private readonly DataFilter _dataFilter;

            internal StrikesFilter(DataFilter dataFilter)
            {
                _dataFilter = dataFilter;
                Init(pitch => pitch.CountBefore.Strikes);
                base.CreateFacets(Enumerable.Empty<IMultiGameAtBatEvent>());
            }

            /// <summary>
            /// Summary and ShortSummary both list the labels of the selected facets, joined by
            /// comma and space.
            /// </summary>
            public override string Summary => ShortSummary;

            public override string ShortSummary =>
                string.Join(", ", Selected.Select(EnumToString));

            /// <summary>
            /// 1 uses the singular Strike resource, 3 the TwoStrikeExcluding32 resource text, and 0
            /// and 2 the number with the plural Strikes resource.
            /// </summary>
            private string EnumToString(int value) => value switch
            {
                1 => $"{value} {DataFilterResources.Strike}",
                3 => DataFilterResources.TwoStrikeExcluding32,
                _ => $"{value} {DataFilterResources.Strikes}"
            };

            /// <summary>
            /// Empty so the four fixed strike facets survive later data loads.
            /// </summary>
            public override void CreateFacets(IEnumerable<IMultiGameAtBatEvent> items, bool preserveSelection = false)
            {
            }

            /// <summary>
            /// Each model gets its own predicate instead of the value selector, because model 3
            /// does not equal any strike count; any other model throws NotSupportedException.
            /// </summary>
            protected sealed override IValueFilterFacet<IMultiGameAtBatEvent, int> CreateFacet(int model,
                                                                                               Func<string>? getName = null,
                                                                                               bool selected = false)
            {
                switch (model)
                {
                    // Models 0 to 2 return true for every pitch whose strike count before differs
                    // from the model; e.g. model 1 returns false only for 0-1, 1-1, 2-1 and 3-1.
                    case 0:
                        return new ValueFilterFacet<IMultiGameAtBatEvent, int>(this, model,
                                                                               new FuncValueFilterPredicate<
                                                                                   IMultiGameAtBatEvent, int>((p, o) =>
                                                                                 p.CountBefore.Strikes is not 0),
                                                                               selected);
                    case 1:
                        return new ValueFilterFacet<IMultiGameAtBatEvent, int>(this, model,
                                                                               new FuncValueFilterPredicate<
                                                                                   IMultiGameAtBatEvent, int>((p, o) =>
                                                                                 p.CountBefore.Strikes is not 1),
                                                                               selected);
                    case 2:
                        return new ValueFilterFacet<IMultiGameAtBatEvent, int>(this, model,
                                                                               new FuncValueFilterPredicate<
                                                                                   IMultiGameAtBatEvent, int>((p, o) =>
                                                                                 p.CountBefore.Strikes is not 2),
                                                                               selected);
                    // Returns false only for two-strike counts with fewer than 3 balls, i.e. 0-2,
                    // 1-2 and 2-2; 3-2 returns true because of the Balls check.
                    case 3:
                        return new ValueFilterFacet<IMultiGameAtBatEvent, int>(this, model,
                                                                               new FuncValueFilterPredicate<
                                                                                       IMultiGameAtBatEvent, int>((p, o) =>
                                                                                    p.CountBefore.Balls is 3 ||
                                                                                    p.CountBefore.Strikes is not 2),
                                                                               selected);
                    default:
                        throw new NotSupportedException<int>(model);
                }
            }

            /// <summary>
            /// Yields the models in the order 2, 3, 0, 1, placing the two-strike variant right
            /// after 2; the items are not read.
            /// </summary>
            protected sealed override IEnumerable<int> BuildDistinctValues(IEnumerable<IMultiGameAtBatEvent> items)
            {
                yield return 2;
                yield return 3;

                yield return 0;
                yield return 1;
            }

            /// <summary>
            /// Writes the selected strike models, including 3 if chosen, into the state's Strikes
            /// field.
            /// </summary>
            protected sealed override void TrueSaveSelectionState(DataFilterSelectionState selectionState) =>
                selectionState.Strikes = Selected.ToArray();

            protected sealed override void LoadSelection(IDataFilterSelectionSource source)
            {
                if (source == null) throw new ArgumentNullException(nameof(source));
                SelectFrom(source.State.Strikes);
            }

            /// <summary>
            /// Same practice-session check as the other groups, ahead of the strike facets.
            /// </summary>
            public sealed override bool IsFiltered(IMultiGameAtBatEvent atBatEvent) =>
                _dataFilter.Mode.IsPracticeSessionFiltered(atBatEvent.AtBat.InningHalf.Inning.Game.SessionType,
                                                           PracticeSessionType.BattingPractice) ||
                base.IsFiltered(atBatEvent);
        }
    }
}
