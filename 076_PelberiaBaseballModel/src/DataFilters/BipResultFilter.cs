/*
 * Defines a ball-in-play result filter for at-bat events, built from two option groups: safe
 * results (hits, fielder's choice safe, errors) and out results (outs, double and triple plays,
 * sacrifices). Each option maps to a set of at-bat results, and a group's predicate tests an event
 * against one option using that set. The composite forwards saving, loading and resetting to both
 * groups and raises ShortSummary when either group's selection changes. The static mappings are
 * shared with BipResultExpressionConverter, which builds the matching server query from the same
 * sets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ReactiveUI;
using Pelberia.Baseball.Model.DataFilters.Expressions;
using Pelberia.Baseball.Model.DataFilters.Persistance;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Baseball.Model.Practice;
using Pelberia.Baseball.Resources.Model;
using Pelberia.Common;
using Pelberia.Filtering;
using DataFilterText = Pelberia.Baseball.Resources.Model.MultiGame.DataFilter;

namespace Pelberia.Baseball.Model.DataFilters
{
    public sealed class BipResultFilter : CompositeEditableFilterFacetGroup<IMultiGameAtBatEvent>,
        IDataFilter
    {
        #region Construction

        /// <summary>
        /// The data filter is kept by both groups, whose predicates read its Mode to decide whether
        /// batting-practice sessions are excluded.
        /// </summary>
        internal BipResultFilter(DataFilter dataFilter)
        {
            ArgumentNullException.ThrowIfNull(dataFilter);
            SafeFilter = new BipSafeResultFilter(dataFilter);
            OutFilter = new BipOutResultFilter(dataFilter);
            AddGroups(SafeFilter, OutFilter);
            // Groups are added before facets are created, and facets are built from an empty item
            // list because neither group's distinct values depend on the events.
            CreateFacets(Enumerable.Empty<IMultiGameAtBatEvent>(), false);
            // The composite's ShortSummary is assembled from both groups, so a selection change in
            // either one must raise it here.
            SafeFilter.Selected.Changed.Subscribe(_ => this.RaisePropertyChanged(nameof(ShortSummary)));
            OutFilter.Selected.Changed.Subscribe(_ => this.RaisePropertyChanged(nameof(ShortSummary)));
        }

        public BipSafeResultFilter SafeFilter { get; }

        public BipOutResultFilter OutFilter { get; }

        #endregion
        #region CompositeFilterBase

        public IFilterPredicate<IMultiGameAtBatEvent> FilterPredicate => this;

        #endregion
        #region IDataFilter

        public bool IsServerFilter => false;

        public bool IsValid => true;

        #endregion
        #region BaseFilter

        /// <summary>
        /// The leading newline and label put the ball-in-play result on its own line in a
        /// multi-filter summary.
        /// </summary>
        public override string Summary => "\n" + DataFilterText.BIPResult + ": " + base.Summary;

        /// <summary>
        /// A null base short summary is turned into an empty string so bindings never show null.
        /// </summary>
        public override string ShortSummary => base.ShortSummary ?? "";

        #endregion Summary

        #region IDataFilter

        /// <summary>
        /// Each group writes its own field of the state (SafeBipResults or OutBipResults), so
        /// saving both groups into one state does not overwrite data.
        /// </summary>
        public void SaveSelectionState(DataFilterSelectionState state)
        {
            foreach (var group in FacetGroups)
                ((IDataFilter)group).SaveSelectionState(state);
        }

        public void LoadFrom(IDataFilterSelectionSource source)
        {
            foreach (var group in FacetGroups)
                ((IDataFilter)group).LoadFrom(source);
        }

        /// <summary>
        /// Every group in FacetGroups is cast to IResetable, so a group that does not implement it
        /// would throw InvalidCastException here.
        /// </summary>
        public void Reset()
        {
            foreach (var group in FacetGroups)
                ((IResetable)group).Reset();
        }

        #endregion

        #region BipSafeResultFilter

        public sealed class BipSafeResultFilter : DataFilterValueFacetGroup<BipSafeResultFilterOption>
        {
            private readonly DataFilter _dataFilter;

            /// <summary>
            /// Maps each safe option to the at-bat results it accepts; the composite options
            /// AllHits and AllExtraBaseHits repeat the results of the single-result options.
            /// </summary>
            internal static readonly Dictionary<BipSafeResultFilterOption, ICollection<AtBatResult>> Mapping;

            static BipSafeResultFilter()
            {
                Mapping = new Dictionary<BipSafeResultFilterOption, ICollection<AtBatResult>>();
                InitializeMapping(BipSafeResultFilterOption.Single, AtBatResult.Single);
                InitializeMapping(BipSafeResultFilterOption.Double, AtBatResult.Double, AtBatResult.GroundRuleDouble);
                InitializeMapping(BipSafeResultFilterOption.Triple, AtBatResult.Triple);
                InitializeMapping(BipSafeResultFilterOption.HomeRun, AtBatResult.HomeRun, AtBatResult.HomeRunInsideThePark);
                InitializeMapping(BipSafeResultFilterOption.FieldersChoiceSafe, AtBatResult.FieldersChoiceSafe);
                InitializeMapping(BipSafeResultFilterOption.Error, AtBatResult.FieldError, AtBatResult.ErrorThrow, AtBatResult.ReachedOnError);
                // AllHits includes every hit result but not FieldersChoiceSafe or the error
                // results; AllExtraBaseHits is the same set without Single.
                InitializeMapping(BipSafeResultFilterOption.AllHits, AtBatResult.Single, AtBatResult.Double, AtBatResult.GroundRuleDouble,
                    AtBatResult.Triple, AtBatResult.HomeRun, AtBatResult.HomeRunInsideThePark);
                InitializeMapping(BipSafeResultFilterOption.AllExtraBaseHits, AtBatResult.Double, AtBatResult.GroundRuleDouble, AtBatResult.Triple,
                    AtBatResult.HomeRun, AtBatResult.HomeRunInsideThePark);
            }

            #region Declaration

            internal BipSafeResultFilter(DataFilter dataFilter)
            {
                _dataFilter = dataFilter;
                // The second delegate throws InvalidOperationException whenever it is invoked.
                Init(new FuncValueFilterPredicate<IMultiGameAtBatEvent, BipSafeResultFilterOption>(IsFiltered),
                    _ => throw new InvalidOperationException());
                Selected.Changed.Subscribe(_ => this.RaisePropertyChanged(nameof(ShortSummary)));
            }

            #endregion Declaration

            #region BaseFilter

            public override string Summary => string.Join(", ",
                Selected.Select(s => EnumToString(s, false)));

            public override string ShortSummary => string.Join(", ",
                Selected.Select(s => EnumToString(s, true)));

            /// <summary>
            /// In short form Single, Double and Triple are shown with base-position abbreviations,
            /// while AllHits keeps the same text in both forms; any option outside the listed cases
            /// throws.
            /// </summary>
            private string EnumToString(BipSafeResultFilterOption value, bool isShort = true) => value switch
            {
                BipSafeResultFilterOption.None => DataFilterText.None,
                BipSafeResultFilterOption.Single => isShort ? FieldPositionAbbr.FirstBase : DataFilterText.Single,
                BipSafeResultFilterOption.Double => isShort ? FieldPositionAbbr.SecondBase : DataFilterText.Double,
                BipSafeResultFilterOption.Triple => isShort ? FieldPositionAbbr.ThirdBase : DataFilterText.Triple,
                BipSafeResultFilterOption.HomeRun => isShort ? DataFilterText.HR : DataFilterText.HomeRun,
                BipSafeResultFilterOption.FieldersChoiceSafe => isShort ? DataFilterText.FCSafe : DataFilterText.FieldersChoiceSafe,
                BipSafeResultFilterOption.Error => isShort ? DataFilterText.E : DataFilterText.Error,
                BipSafeResultFilterOption.AllHits => DataFilterText.AllHits,
                BipSafeResultFilterOption.AllExtraBaseHits => isShort ? DataFilterText.AllXBH : DataFilterText.AllExtraBaseHits,
                _ => throw new ArgumentOutOfRangeException(nameof(value), value, null)
            };

            #endregion BaseFilter

            #region FilterValueFacetGroup

            /// <summary>
            /// A HashSet keeps lookups constant-time and drops a result listed twice, while adding
            /// the same option twice makes Dictionary.Add throw.
            /// </summary>
            private static void InitializeMapping(BipSafeResultFilterOption option, params AtBatResult[] results)
                => Mapping.Add(option, new HashSet<AtBatResult>(results));

            /// <summary>
            /// The offered values do not depend on the events: values are skipped from the start of
            /// the enum order only while they equal None, so None is left out when it comes first.
            /// </summary>
            protected override IEnumerable<BipSafeResultFilterOption> BuildDistinctValues(
                IEnumerable<IMultiGameAtBatEvent> items) =>

                Enum.GetValues(typeof(BipSafeResultFilterOption)).Cast<BipSafeResultFilterOption>()
                    .SkipWhile(value => value == BipSafeResultFilterOption.None);

            #endregion FilterValueFacetGroup

            #region IDataFilter

            protected override void LoadSelection(IDataFilterSelectionSource source)
            {
                ModelContract.RequiresArgumentNotNull(source != null, nameof(source));
                // Selection is restored from SafeBipResults, the same field that
                // TrueSaveSelectionState writes.
                SelectFrom(source.State.SafeBipResults);
            }

            protected override void TrueSaveSelectionState(DataFilterSelectionState selectionState)
            {
                ModelContract.RequiresArgumentNotNull(selectionState != null, nameof(selectionState));
                selectionState.SafeBipResults = Selected.ToArray();
            }

            #endregion

            /// <summary>
            /// Returns true when the event does not match the option: the event is rejected when
            /// its session is excluded as batting practice, when its result does not count as a
            /// hit, or when its at-bat result is not in the option's set.
            /// </summary>
            private bool IsFiltered(IMultiGameAtBatEvent atBatEvent, BipSafeResultFilterOption value)
            {
                ArgumentNullException.ThrowIfNull(atBatEvent);

                // This check runs before the result test, so an excluded batting-practice at-bat
                // is rejected under every option.
                if (_dataFilter.Mode.IsPracticeSessionFiltered(atBatEvent.AtBat.InningHalf.Inning.Game.SessionType,
                    PracticeSessionType.BattingPractice))
                    return true;

                // For example, with Double selected, a GroundRuleDouble at-bat whose event result
                // counts as a hit passes, while a Triple at-bat is filtered.
                return !PitchResultMapper.IsHit(atBatEvent.Result) || !Mapping[value].Contains(atBatEvent.AtBat.Result);
            }
        }

        #endregion

        #region BipOutResultFilter

        public sealed class BipOutResultFilter : DataFilterValueFacetGroup<BipOutResultFilterOption>
        {
            private readonly DataFilter _dataFilter;

            /// <summary>
            /// Holds the seven mapped out options (everything except None and AllOuts), which are
            /// the options AllOuts stands for.
            /// </summary>
            internal static readonly IEnumerable<BipOutResultFilterOption> ValuesWithoutAll;
            /// <summary>
            /// This is the list offered as facets, which adds AllOuts after the seven mapped
            /// options.
            /// </summary>
            private static readonly IEnumerable<BipOutResultFilterOption> ValuesWithAll;
            internal static readonly Dictionary<BipOutResultFilterOption, ICollection<AtBatResult>> Mapping;

            static BipOutResultFilter()
            {
                Mapping = new Dictionary<BipOutResultFilterOption, ICollection<AtBatResult>>();
                InitializeMapping(BipOutResultFilterOption.Out, AtBatResult.Flyout, AtBatResult.Forceout, AtBatResult.Groundout, AtBatResult.Lineout,
                    AtBatResult.Popout, AtBatResult.BuntGroundout, AtBatResult.BuntLineout, AtBatResult.BuntPopout, AtBatResult.InfieldFlyRule,
                    AtBatResult.FoulOut, AtBatResult.BuntOut);
                InitializeMapping(BipOutResultFilterOption.FieldersChoiceOut, AtBatResult.FieldersChoiceOut);
                InitializeMapping(BipOutResultFilterOption.DoublePlay, AtBatResult.DoublePlay, AtBatResult.BuntGroundedIntoDoublePlay,
                    AtBatResult.BuntPopupIntoDoublePlay, AtBatResult.BuntLinedIntoDoublePlay, AtBatResult.FlyBallIntoDoublePlay,
                    AtBatResult.GroundedIntoDoublePlay, AtBatResult.LinedIntoDoublePlay, AtBatResult.PoppedIntoDoublePlay,
                    AtBatResult.SacrificeBuntDoublePlay, AtBatResult.SacrificeFlyDoublePlay);
                InitializeMapping(BipOutResultFilterOption.TriplePlay, AtBatResult.TriplePlay, AtBatResult.GroundedIntoTriplePlay, AtBatResult.LinedIntoTriplePlay);
                InitializeMapping(BipOutResultFilterOption.SacrificeFly, AtBatResult.SacrificeFly, AtBatResult.SacrificeFlyDoublePlay);
                InitializeMapping(BipOutResultFilterOption.SacrificeBunt, AtBatResult.SacrificeBunt, AtBatResult.SacrificeBuntDoublePlay);
                InitializeMapping(BipOutResultFilterOption.Other, AtBatResult.OtherOut, AtBatResult.RunnerOut, AtBatResult.InPlayOut);
                // These lists are built after every mapping is added, so they contain exactly the
                // mapping's keys.
                ValuesWithoutAll = Mapping.Keys.ToArray();
                ValuesWithAll = ValuesWithoutAll.Append(BipOutResultFilterOption.AllOuts).ToArray();
            }

            #region Declaration

            internal BipOutResultFilter(DataFilter dataFilter)
            {
                _dataFilter = dataFilter;
                // This group does not subscribe to its own selection changes; the composite
                // subscribes to them in its constructor.
                Init(new FuncValueFilterPredicate<IMultiGameAtBatEvent, BipOutResultFilterOption>(IsFiltered));
            }

            #endregion Declaration

            #region Summary

            /// <summary>
            /// Unlike the safe group, this summary carries its own leading newline and label.
            /// </summary>
            public override string Summary => "\n" + DataFilterText.BipOutResult + ": " + string.Join(", ",
                Selected.Select(s => EnumToString(s, false)));

            public override string ShortSummary => string.Join(", ",
                Selected.Select(s => EnumToString(s, true)));

            private string EnumToString(BipOutResultFilterOption value, bool isShort = true) => value switch
            {
                BipOutResultFilterOption.None => DataFilterText.None,
                BipOutResultFilterOption.Out => DataFilterText.Out,
                BipOutResultFilterOption.FieldersChoiceOut => isShort ? DataFilterText.FCOut : DataFilterText.FieldersChoiceOut,
                BipOutResultFilterOption.DoublePlay => isShort ? DataFilterText.DP : DataFilterText.DoublePlay,
                BipOutResultFilterOption.TriplePlay => isShort ? DataFilterText.TP : DataFilterText.TriplePlay,
                BipOutResultFilterOption.SacrificeFly => isShort ? DataFilterText.SacFly : DataFilterText.SacrificeFly,
                BipOutResultFilterOption.SacrificeBunt => isShort ? DataFilterText.SH : DataFilterText.SacrificeBunt,
                BipOutResultFilterOption.AllOuts => DataFilterText.AllOuts,
                BipOutResultFilterOption.Other => DataFilterText.OtherOut,
                _ => throw new ArgumentOutOfRangeException(nameof(value), value, null)
            };

            #endregion Summary

            #region FilterValueFacetGroup

            private static void InitializeMapping(BipOutResultFilterOption option, params AtBatResult[] results)
                => Mapping.Add(option, new HashSet<AtBatResult>(results));

            /// <summary>
            /// The same fixed list is returned whatever the items are, so facets do not depend on
            /// the loaded events.
            /// </summary>
            protected override IEnumerable<BipOutResultFilterOption> BuildDistinctValues(IEnumerable<IMultiGameAtBatEvent> items)
                => ValuesWithAll;

            #endregion FilterValueFacetGroup

            #region IDataFilter

            protected override void LoadSelection(IDataFilterSelectionSource source)
            {
                ModelContract.RequiresArgumentNotNull(source != null, nameof(source));
                SelectFrom(source.State.OutBipResults);
            }

            protected override void TrueSaveSelectionState(DataFilterSelectionState selectionState)
            {
                ModelContract.RequiresArgumentNotNull(selectionState != null, nameof(selectionState));
                selectionState.OutBipResults = Selected.ToArray();
            }

            #endregion

            /// <summary>
            /// Uses the same convention as the safe group, where true means the event does not
            /// match the option.
            /// </summary>
            private bool IsFiltered(IMultiGameAtBatEvent atBatEvent, BipOutResultFilterOption value)
            {
                ArgumentNullException.ThrowIfNull(atBatEvent);

                if (_dataFilter.Mode.IsPracticeSessionFiltered(atBatEvent.AtBat.InningHalf.Inning.Game.SessionType,
                    PracticeSessionType.BattingPractice))
                    return true;

                // Any event whose result does not count as a hit is rejected by every out option,
                // including AllOuts.
                if (!PitchResultMapper.IsHit(atBatEvent.Result))
                    return true;

                // SacrificeBunt is decided by the bunt filter's sacrifice test, not by its result
                // set. AllOuts rejects an event only when every concrete option rejects it, so it
                // matches when any one matches. For example, a SacrificeFlyDoublePlay matches
                // under DoublePlay and under SacrificeFly.
                return value switch
                {
                    BipOutResultFilterOption.SacrificeBunt => BuntsFilter.BuntBipFilter.IsFiltered(
                        _dataFilter, atBatEvent, BuntBipFilterOption.BuntSacrifice),
                    BipOutResultFilterOption.AllOuts => ValuesWithoutAll.All(v => IsFiltered(atBatEvent, v)),
                    _ => !Mapping[value].Contains(atBatEvent.AtBat.Result)
                };
            }
        }

        #endregion        
    }
}
