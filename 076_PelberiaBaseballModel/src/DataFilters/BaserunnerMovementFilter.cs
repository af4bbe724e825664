/*
 * Filters multi-game at-bat events by the baserunning results they contain, using one group of
 * safe outcomes and one group of out outcomes. The outer composite builds both child groups over
 * one shared DataFilter and registers them. It then passes loading, saving and resetting on to
 * each group in turn. Each child maps every option it offers to BaseRunningType values and checks
 * an event's BaseRunnings against them, after first honouring the data filter's live-scrimmage
 * practice setting. A change to either child's selection raises a property change for the
 * composite's ShortSummary, which merges both selections into one label.
 */
using ReactiveUI;

using Pelberia.Baseball.Model.DataFilters.Persistance;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Baseball.Model.Practice;
using Pelberia.Common;
using Pelberia.Filtering;
namespace Pelberia.Baseball.Model.DataFilters
{
    /// <summary>
    /// Baserunner movement filter which allows users to filter pitches resulting in on-base 
    /// or out baserunner movement results.
    /// </summary>
    public sealed class BaserunnerMovementFilter : 
        CompositeEditableFilterFacetGroup<IMultiGameAtBatEvent>, 
        IDataFilter
    {
        internal BaserunnerMovementFilter(DataFilter dataFilter)
        {
            // Both children keep this DataFilter and read its Mode on every event check, so a null
            // would only fail later; rejecting it here fails at construction instead.
            ArgumentNullException.ThrowIfNull(dataFilter);

            BaserunnerMovementSafe = new BaserunnerMovementSafeFilter(dataFilter);
            BaserunnerMovementOut = new BaserunnerMovementOutFilter(dataFilter);

            // The safe group is added before the out group, and the loops in LoadFrom,
            // SaveSelectionState and Reset visit FacetGroups in whatever order this call stores
            // them.
            AddGroups(
                [
                    BaserunnerMovementSafe,
                    BaserunnerMovementOut
                ]);

            // The item list passed is empty; the children's BuildDistinctValues overrides take
            // their values from the option enums and ignore the items argument.
            CreateFacets(Enumerable.Empty<IMultiGameAtBatEvent>(), false);

            // ShortSummary is computed from both children's selections and is not stored, so each
            // child's selection change must raise the notification for it by hand.
            BaserunnerMovementSafe.Selected.Changed
                .Subscribe(_ => this.RaisePropertyChanged(nameof(ShortSummary)));
            BaserunnerMovementOut.Selected.Changed
                .Subscribe(_ => this.RaisePropertyChanged(nameof(ShortSummary)));
        }
        #region Properties - FilterGroups
        public BaserunnerMovementSafeFilter BaserunnerMovementSafe
        {
            get;
        }

        public BaserunnerMovementOutFilter BaserunnerMovementOut
        {
            get;
        }
        #endregion Properties
        #region Properties - Filter
        /// <summary>
        /// The leading newline and the localized label come before the base summary text.
        /// </summary>
        public override string Summary => $"\n{Baseball.Resources.Model.MultiGame.DataFilter.BaserunnerMovement}: {base.Summary}";

        public override string ShortSummary
        {
            get
            {
                // Example: one safe option and no out options gives 1, so the safe child's short
                // text is returned; one option in each child gives 2, so the localized Multiple
                // label in parentheses is returned.
                var selectedCount = BaserunnerMovementSafe.Selected.Count + BaserunnerMovementOut.Selected.Count;
                // With a total of exactly 1, only one child can hold a selection, so one of the
                // two inner checks below always matches.
                if (selectedCount == 1)
                {
                    if (BaserunnerMovementSafe.Selected.Count == 1)
                    {
                        return BaserunnerMovementSafe.ShortSummary;
                    }

                    if (BaserunnerMovementOut.Selected.Count == 1)
                    {
                        return BaserunnerMovementOut.ShortSummary;
                    }
                }

                if (selectedCount > 1)
                {
                    return $"({Baseball.Resources.Model.MultiGame.DataFilter.Multiple})";
                }

                // No selection in either child gives an empty label.
                return string.Empty;
            }
        }
        /// <summary>
        /// The composite group itself acts as the predicate; the two properties below are constant.
        /// </summary>
        public IFilterPredicate<IMultiGameAtBatEvent> FilterPredicate => this;
        public bool IsServerFilter => false;
        public bool IsValid => true;
        #endregion Properties
        #region Methods
        public void LoadFrom(IDataFilterSelectionSource source)
        {
            // Each registered group must implement IDataFilter, because the explicit cast throws
            // InvalidCastException otherwise.
            foreach (var facetGroup in FacetGroups)
            {
                ((IDataFilter)facetGroup).LoadFrom(source);
            }

        }

        public void SaveSelectionState(DataFilterSelectionState state)
        {
            foreach (var facetGroup in FacetGroups)
            {
                ((IDataFilter)facetGroup).SaveSelectionState(state);
            }
        }

        public void Reset()
        {
            // Each group is cast to IResetable, so any group added in the constructor must
            // implement it.
            foreach (var facetGroup in FacetGroups)
            {
                ((IResetable)facetGroup).Reset();
            }
        }
        #endregion Methods

        #region Nested Classes
        /// <summary>
        /// Baserunner movement filter for outs on the bases, which allows the user
        /// to filter by different types of out athletic baserunning results.
        /// </summary>
        public sealed class BaserunnerMovementOutFilter :
            DataFilterValueFacetGroup<BaserunnerMovementOutOption>
        {
            /// <summary>
            /// The dataFilter is stored without a null check; the outer constructor has already
            /// rejected null.
            /// </summary>
            internal BaserunnerMovementOutFilter(DataFilter dataFilter)
            {
                _dataFilter = dataFilter;

                // Events are tested against each option through IsFiltered; the second delegate
                // throws InvalidOperationException whenever it is invoked.
                Init(new FuncValueFilterPredicate<IMultiGameAtBatEvent, BaserunnerMovementOutOption>((a, v) =>
                    IsFiltered(a, v)),
                    _ => throw new InvalidOperationException());
            }


            #region Read-Only Fields
            private readonly DataFilter _dataFilter;
            /// <summary>
            /// Static, so one setting is shared by every instance of this filter; it is read each
            /// time BuildDistinctValues runs.
            /// </summary>
            private static bool _isBaseball;
            #endregion Read-Only Fields

            #region Static Methods
            /// <summary>
            /// Call this before the facet values are built, because BuildDistinctValues reads the
            /// flag at that point and an earlier build keeps the earlier setting.
            /// </summary>
            public static void InitBaserunnerMovementOutFilter(bool isBaseball)
            {
                _isBaseball = isBaseball;
            }
            #endregion Static Methods

            #region Methods
            /// <summary>
            /// When the flag is true, RunnerLeftEarly is not offered. Enum.GetValues yields members
            /// in ascending order of their underlying values, and SkipWhile removes None only while
            /// it heads that sequence.
            /// </summary>
            protected override IEnumerable<BaserunnerMovementOutOption> BuildDistinctValues(IEnumerable<IMultiGameAtBatEvent> items)
            {
                // skip none
                return Enum.GetValues<BaserunnerMovementOutOption>()
                    .Where(v => !_isBaseball || v != BaserunnerMovementOutOption.RunnerLeftEarly)
                    .SkipWhile(value => value == BaserunnerMovementOutOption.None);
            }

            protected override void LoadSelection(IDataFilterSelectionSource source)
            {
                ModelContract.RequiresArgumentNotNull(source != null, nameof(source));

                // Restores the selection from the stored out-option array of the persisted state.
                SelectFrom(source.State.BaserunnerMovementOut);
            }

            protected override void TrueSaveSelectionState(DataFilterSelectionState selectionState)
            {
                ModelContract.RequiresArgumentNotNull(selectionState != null, nameof(selectionState));

                // The selection is copied into a new array, so later selection changes do not
                // alter the saved state.
                selectionState.BaserunnerMovementOut = Selected.ToArray();
            }

            /// <summary>
            /// Returns true when the practice setting applies, or when none of the event's
            /// BaseRunnings has a result mapped to this option; returns false when at least one
            /// result matches.
            /// </summary>
            private bool IsFiltered(IMultiGameAtBatEvent atBatEvent, BaserunnerMovementOutOption value)
            {
                ArgumentNullException.ThrowIfNull(atBatEvent);

                // For a game whose session type the mode filters as live scrimmage, the answer is
                // true for every option, and BaseRunnings is not examined.
                if (_dataFilter.Mode.IsPracticeSessionFiltered(atBatEvent.AtBat.InningHalf.Inning.Game.SessionType, PracticeSessionType.LiveScrimmage))
                {
                    return true;
                }

                // Example: an event whose BaseRunnings results are CaughtStealing and ForceOut
                // matches the ForceOut option, so the method returns false; for DoubledOff nothing
                // matches and it returns true. The Mapping indexer throws KeyNotFoundException for
                // an option with no entry, such as None.
                var isFiltered = Mapping[value].Any(x => atBatEvent.BaseRunnings.Any(r => r.Result == x));
                return !isFiltered;
            }
            #endregion Methods
            #region Properties
            /// <summary>
            /// Summary uses the long localized names and ShortSummary uses the abbreviations, each
            /// joined with a comma and space in selection order.
            /// </summary>
            public override string Summary => string.Join(", ", Selected.Select(s => EnumToString(s, false)));
            public override string ShortSummary => string.Join(", ", Selected.Select(s => EnumToString(s)));
            #endregion Properties
            #region Other
            /// <summary>
            /// Each option maps to exactly one BaseRunningType here, but the values are sequences
            /// so that an option could match several results. Some names differ between the two
            /// enums, such as PickoffCaughtStealing mapping to PickedOffStealing and Other mapping
            /// to OtherNonBipOut.
            /// </summary>
            internal static readonly IReadOnlyDictionary<BaserunnerMovementOutOption, IEnumerable<BaseRunningType>> Mapping = new Dictionary<BaserunnerMovementOutOption, IEnumerable<BaseRunningType>>{
                {BaserunnerMovementOutOption.CaughtStealing, [BaseRunningType.CaughtStealing]},
                {BaserunnerMovementOutOption.PickoffCaughtStealing, [BaseRunningType.PickedOffStealing]},
                {BaserunnerMovementOutOption.StretchOut, [BaseRunningType.StretchOut]},
                {BaserunnerMovementOutOption.RunnerOut, [BaseRunningType.RunnerOut]},
                {BaserunnerMovementOutOption.RunnerInterference, [BaseRunningType.RunnerInterference]},
                {BaserunnerMovementOutOption.RunnerLeftEarly, [BaseRunningType.RunnerLeftEarly]},
                {BaserunnerMovementOutOption.DoubledOff, [BaseRunningType.DoubledOff]},
                {BaserunnerMovementOutOption.ForceOut, [BaseRunningType.ForceOut]},
                {BaserunnerMovementOutOption.Other, [BaseRunningType.OtherNonBipOut]}
            };
            #endregion Other
            /// <summary>
            /// Other always returns its long text, whatever isShort says, and any value without a
            /// case, such as None, throws ArgumentOutOfRangeException.
            /// </summary>
            internal static string EnumToString(BaserunnerMovementOutOption value, bool isShort = true) => value switch
            {
                BaserunnerMovementOutOption.CaughtStealing => isShort ? Baseball.Resources.Model.BaseRunningTypeAbbr.CaughtStealing : Baseball.Resources.Model.MultiGame.DataFilter.CaughtStealing,
                BaserunnerMovementOutOption.PickoffCaughtStealing => isShort ? Baseball.Resources.Model.BaseRunningTypeAbbr.PickedOffStealing : Baseball.Resources.Model.MultiGame.DataFilter.PickoffCaughtStealing,
                BaserunnerMovementOutOption.StretchOut => isShort ? Baseball.Resources.Model.BaseRunningTypeAbbr.StretchOut : Baseball.Resources.Model.MultiGame.DataFilter.StretchOut,
                BaserunnerMovementOutOption.RunnerOut => isShort ? Baseball.Resources.Model.BaseRunningTypeAbbr.RunnerOut : Baseball.Resources.Model.MultiGame.DataFilter.RunnerOut,
                BaserunnerMovementOutOption.RunnerInterference => isShort ? Baseball.Resources.Model.BaseRunningTypeAbbr.RunnerInterference : Baseball.Resources.Model.MultiGame.DataFilter.RunnerInterference,
                BaserunnerMovementOutOption.RunnerLeftEarly => isShort ? Baseball.Resources.Model.BaseRunningTypeAbbr.RunnerLeftEarly : Baseball.Resources.Model.MultiGame.DataFilter.RunnerLeftEarly,
                BaserunnerMovementOutOption.DoubledOff => isShort ? Baseball.Resources.Model.BaseRunningTypeAbbr.DoubledOff : Baseball.Resources.Model.MultiGame.DataFilter.DoubledOff,
                BaserunnerMovementOutOption.ForceOut => isShort ? Baseball.Resources.Model.BaseRunningTypeAbbr.ForceOut : Baseball.Resources.Model.MultiGame.DataFilter.ForceOut,
                BaserunnerMovementOutOption.Other => Baseball.Resources.Model.MultiGame.DataFilter.Other,
                _ => throw new ArgumentOutOfRangeException(nameof(value), value, null)
            };
        }

        /// <summary>
        /// Baserunner movement filter for safe on the bases, which allows the user
        /// to filter by different types of safe athletic baserunning results.
        /// </summary>
        public sealed class BaserunnerMovementSafeFilter :
            DataFilterValueFacetGroup<BaserunnerMovementSafeOption>
        {
            internal BaserunnerMovementSafeFilter(DataFilter dataFilter)
            {
                _dataFilter = dataFilter;

                // The construction here is the same as in the out filter: IsFiltered tests each
                // option, and the second delegate throws whenever it is invoked.
                Init(new FuncValueFilterPredicate<IMultiGameAtBatEvent, BaserunnerMovementSafeOption>((a, v) =>
                    IsFiltered(a, v)),
                    _ => throw new InvalidOperationException());
            }

            #region Read-Only Fields
            private readonly DataFilter _dataFilter;
            #endregion Read-Only Fields

            #region Methods
            /// <summary>
            /// Unlike the out filter, no option depends on a baseball setting. Only a None that
            /// heads the ascending enum sequence is skipped.
            /// </summary>
            protected override IEnumerable<BaserunnerMovementSafeOption> BuildDistinctValues(IEnumerable<IMultiGameAtBatEvent> items)
            {
                // skip none
                return Enum.GetValues<BaserunnerMovementSafeOption>()
                    .SkipWhile(value => value == BaserunnerMovementSafeOption.None);
            }

            protected override void LoadSelection(IDataFilterSelectionSource source)
            {
                ModelContract.RequiresArgumentNotNull(source != null, nameof(source));

                // Restores the selection from the stored safe-option array of the persisted state.
                SelectFrom(source.State.BaserunnerMovementSafe);
            }

            protected override void TrueSaveSelectionState(DataFilterSelectionState selectionState)
            {
                ModelContract.RequiresArgumentNotNull(selectionState != null, nameof(selectionState));

                // A snapshot array of the current selection is written to the safe slot of the
                // state.
                selectionState.BaserunnerMovementSafe = Selected.ToArray();
            }


            /// <summary>
            /// Same rule as the out filter: the result is true when the practice setting applies or
            /// when no baserunning result matches the option's mapped types.
            /// </summary>
            private bool IsFiltered(IMultiGameAtBatEvent atBatEvent, BaserunnerMovementSafeOption value)
            {
                ArgumentNullException.ThrowIfNull(atBatEvent);
                // For a filtered live-scrimmage session, the result is true before any option or
                // BaseRunnings is looked at.
                if (_dataFilter.Mode.IsPracticeSessionFiltered(atBatEvent.AtBat.InningHalf.Inning.Game.SessionType, PracticeSessionType.LiveScrimmage))
                {
                    return true;
                }

                // Example: with results StolenBase and WildPitch, the WildPitch option matches and
                // gives false, while PassedBall matches nothing and gives true.
                var isFiltered = Mapping[value].Any(x => atBatEvent.BaseRunnings.Any(r => r.Result == x));
                return !isFiltered;
            }


            #endregion Methods
            #region Properties
            public override string Summary => string.Join(", ", Selected.Select(s => EnumToString(s, false)));
            public override string ShortSummary => string.Join(", ", Selected.Select(s => EnumToString(s)));
            #endregion Properties
            #region Other
            /// <summary>
            /// AdvanceOnThrow maps to AdvanceOnTheThrow and PickoffStolenBase maps to
            /// PickOffStolenBase; None has no entry, so the lookup in IsFiltered would throw for
            /// it.
            /// </summary>
            internal static readonly IReadOnlyDictionary<BaserunnerMovementSafeOption, IEnumerable<BaseRunningType>> Mapping = new Dictionary<BaserunnerMovementSafeOption, IEnumerable<BaseRunningType>>{
                {BaserunnerMovementSafeOption.StolenBase, [BaseRunningType.StolenBase]},
                {BaserunnerMovementSafeOption.StolenBaseError, [BaseRunningType.StolenBaseError]},
                {BaserunnerMovementSafeOption.PickoffStolenBase, [BaseRunningType.PickOffStolenBase]},
                {BaserunnerMovementSafeOption.DefensiveIndifference, [BaseRunningType.DefensiveIndifference]},
                {BaserunnerMovementSafeOption.AdvanceOnThrow, [BaseRunningType.AdvanceOnTheThrow]},
                {BaserunnerMovementSafeOption.PassedBall, [BaseRunningType.PassedBall]},
                {BaserunnerMovementSafeOption.WildPitch, [BaseRunningType.WildPitch]},
                {BaserunnerMovementSafeOption.StretchSafe, [BaseRunningType.StretchSafe]},
                {BaserunnerMovementSafeOption.OtherNonBipSafe, [BaseRunningType.OtherNonBipSafe]}
            };
            #endregion Other

            /// <summary>
            /// Unlike the out filter's version, this one is private, and a value without a case
            /// falls back to its enum name instead of throwing.
            /// </summary>
            private static string EnumToString(BaserunnerMovementSafeOption value, bool isShort = true) => value switch {
                BaserunnerMovementSafeOption.StolenBase => isShort ? Baseball.Resources.Model.BaseRunningTypeAbbr.StolenBase : Baseball.Resources.Model.MultiGame.DataFilter.StolenBase,
                BaserunnerMovementSafeOption.StolenBaseError => isShort ? Baseball.Resources.Model.BaseRunningTypeAbbr.StolenBaseError : Baseball.Resources.Model.MultiGame.DataFilter.StolenBaseError,
                BaserunnerMovementSafeOption.PickoffStolenBase => isShort ? Baseball.Resources.Model.BaseRunningTypeAbbr.PickOffStolenBase : Baseball.Resources.Model.MultiGame.DataFilter.PickoffSB,
                BaserunnerMovementSafeOption.DefensiveIndifference => isShort ? Baseball.Resources.Model.BaseRunningTypeAbbr.DefensiveIndifference : Baseball.Resources.Model.MultiGame.DataFilter.DefensiveIndifference,
                BaserunnerMovementSafeOption.AdvanceOnThrow => isShort ? Baseball.Resources.Model.BaseRunningTypeAbbr.AdvanceOnTheThrow : Baseball.Resources.Model.MultiGame.DataFilter.AdvanceOnThrow,
                BaserunnerMovementSafeOption.PassedBall => isShort ? Baseball.Resources.Model.BaseRunningTypeAbbr.PassedBall : Baseball.Resources.Model.MultiGame.DataFilter.PassedBall,
                BaserunnerMovementSafeOption.WildPitch => isShort ? Baseball.Resources.Model.BaseRunningTypeAbbr.WildPitch : Baseball.Resources.Model.MultiGame.DataFilter.WildPitch,
                BaserunnerMovementSafeOption.StretchSafe => isShort ? Baseball.Resources.Model.BaseRunningTypeAbbr.StretchSafe : Baseball.Resources.Model.MultiGame.DataFilter.StretchSafe,
                BaserunnerMovementSafeOption.OtherNonBipSafe => isShort ? Baseball.Resources.Model.BaseRunningTypeAbbr.OtherNonBipSafe : Baseball.Resources.Model.MultiGame.DataFilter.OtherNonBipSafe,
                _ => value.ToString()
            };
        }
        #endregion Nested Classes
    }
}
