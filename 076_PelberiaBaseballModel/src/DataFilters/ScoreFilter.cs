/*
 * Filters multi-game at-bat events by the score margin seen from one side of the game, where
 * ApplyToPlayerType decides which side. ScoreFilter combines five facet groups: tie, within-N,
 * up-N, down-N and free numeric ranges. Each group gets its signed margin from the parent's
 * GetScoreDifference. An event counts as filtered when the mode's batting-practice check says so
 * or when it is not a pitch; otherwise the group's own facets decide. A change in any group raises
 * ShortSummary on the parent, and selections round-trip through DataFilterSelectionState via
 * SaveSelectionState and LoadFrom, with the range group saving and loading its own fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ReactiveUI;
using ReactiveUI.SourceGenerators;
using Pelberia.Baseball.Model.Base;
using Pelberia.Baseball.Model.DataFilters.Persistance;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Baseball.Model.Persistance;
using Pelberia.Baseball.Model.Practice;
using Pelberia.Common;
using Pelberia.Filtering;
using Strings = Pelberia.Baseball.Resources.Model.MultiGame.DataFilter;

namespace Pelberia.Baseball.Model.DataFilters;

public sealed partial class ScoreFilter : CompositeEditableFilterFacetGroup<IMultiGameAtBatEvent>, IDataFilter, IApplyableToPitcherOrBatter
{
    /// <summary>
    /// Backing field for ApplyToPlayerType; the setter raises a change only when the value differs.
    /// </summary>
    private PlayerFilterType _applyToPlayerType;

    public DataFilter DataFilter { get; }

    internal ScoreFilter(DataFilter dataFilter)
    {
        ArgumentNullException.ThrowIfNull(dataFilter);

        DataFilter = dataFilter;

        // Each group receives this instance so it can call GetScoreDifference and reach
        // DataFilter.Mode.
        Withins = new WithinsFilter(this);
        Ups = new UpsFilter(this);
        Downs = new DownsFilter(this);
        Ranges = new ScoreCustomRangeFilter(this);
        Tie = new TieFilter(this);

        AddGroups(Tie, Withins, Ups, Downs, Ranges);

        // ShortSummary is computed on demand, so each group's change notification is forwarded
        // here to tell bindings it changed. Withins, Ups and Downs are watched through their
        // Selected collections, while Tie and Ranges are watched through their own Changed
        // streams.
        Withins.Selected.Changed.Subscribe(_ => this.RaisePropertyChanged(nameof(ShortSummary)));
        Ups.Selected.Changed.Subscribe(_ => this.RaisePropertyChanged(nameof(ShortSummary)));
        Downs.Selected.Changed.Subscribe(_ => this.RaisePropertyChanged(nameof(ShortSummary)));
        Tie.Changed.Subscribe(_ => this.RaisePropertyChanged(nameof(ShortSummary)));
        Ranges.Changed.Subscribe(_ => this.RaisePropertyChanged(nameof(ShortSummary)));

    }
    public ScoreFilter.TieFilter Tie { get; }

    public ScoreFilter.WithinsFilter Withins { get; }
    public ScoreFilter.UpsFilter Ups { get; }
    public ScoreFilter.DownsFilter Downs { get; }

    public ScoreFilter.ScoreCustomRangeFilter Ranges { get; }


    /// <summary>
    /// Largest facet value. Margins above it are clamped to it, so facet 5 means "5 or more".
    /// </summary>
    public const int Threshold = 5;

    public PlayerFilterType ApplyToPlayerType
    {
        get => _applyToPlayerType;
        set => this.RaiseAndSetIfChanged(ref _applyToPlayerType, value);
    }

    public IFilterPredicate<IMultiGameAtBatEvent> FilterPredicate => this;

    public bool IsValid => true;

    public bool IsServerFilter => false;

    public override string Summary => $"{Strings.Scores}: {base.Summary}";

    /// <summary>
    /// Only non-empty groups are joined, so with nothing selected this is the empty string.
    /// </summary>
    public override string ShortSummary => string.Join(", ", FacetGroups.Where(f => !f.IsEmpty).Select(f => f.ShortSummary));


    /// <summary>
    /// The composite's own edit begins first, then each group's edit begins.
    /// </summary>
    public override void BeginEdit()
    {
        base.BeginEdit();

        Tie.BeginEdit();

        Withins.BeginEdit();
        Ups.BeginEdit();
        Downs.BeginEdit();
        Ranges.BeginEdit();
    }

    /// <summary>
    /// Clears every group's selection; ApplyToPlayerType is left as it is.
    /// </summary>
    public void Reset()
    {
        Tie.Reset();
        Withins.Reset();
        Ups.Reset();
        Downs.Reset();
        Ranges.Reset();
    }
    /// <summary>
    /// Gives the margin from the chosen side's team. Pitcher types use the defending team and
    /// batter or baserunner types use the batting team. A home team gets ScoreDiff unchanged and an
    /// away team gets it negated. Example: with ScoreDiff 3, a home batter gets 3 and an away
    /// batter gets -3.
    /// </summary>
    int GetScoreDifference(IMultiGameAtBatEvent atBatEvent)
    {
        GameTeamType teamType;
        switch (ApplyToPlayerType)
        {
            case PlayerFilterType.Pitcher:
            case PlayerFilterType.StartingPitcher:
            case PlayerFilterType.RelievingPitcher:
                teamType = atBatEvent.AtBat.InningHalf.DefenseTeam.GameTeamType;
                break;
            case PlayerFilterType.Batter:
            case PlayerFilterType.Baserunner:
                teamType = atBatEvent.AtBat.InningHalf.OffenseTeam.GameTeamType;
                break;
            // Any other player type, such as None, yields 0, so every event looks tied and Ups and
            // Downs both map it to 0.
            default:
                return 0;
        }

        switch (teamType)
        {
            case GameTeamType.Home:
                return atBatEvent.ScoreDiff;
            case GameTeamType.Away:
                return -1 * atBatEvent.ScoreDiff;
            default:
                throw new NotSupportedException<GameTeamType>(teamType);
        }
    }

    /// <summary>
    /// Writes the player type first, then only the groups that hold a selection. Groups that are
    /// empty leave their state fields untouched.
    /// </summary>
    public void SaveSelectionState(DataFilterSelectionState selectionState)
    {
        if (selectionState == null)
        {
            throw new ArgumentNullException(nameof(selectionState));
        }

        selectionState.ScoreFilterType = ApplyToPlayerType;

        // With nothing selected, only the player type is stored.
        if (IsEmpty) return;

        if (!Tie.IsEmpty)
        {
            selectionState.TieSelected = Tie.IsSelected;
        }
        if (!Downs.IsEmpty)
        {
            selectionState.ScoreDowns = Downs.Selected.ToArray();
        }
        if (!Ups.IsEmpty)
        {
            selectionState.ScoreUps = Ups.Selected.ToArray();
        }
        if (!Withins.IsEmpty)
        {
            selectionState.ScoreWithins = Withins.Selected.ToArray();
        }

        Ranges.SaveSelectionState(selectionState);

    }
    public void LoadFrom(IDataFilterSelectionSource source)
    {
        if (source == null)
        {
            throw new ArgumentNullException(nameof(source));
        }

        // The stored player type is taken only when both the current and the stored type are not
        // None, so a filter set to None stays None.
        if (ApplyToPlayerType != PlayerFilterType.None && source.State.ScoreFilterType != PlayerFilterType.None)
        {
            ApplyToPlayerType = source.State.ScoreFilterType;
        }
        // Tie is set directly from state, unlike the other groups, which load through their own
        // LoadFrom.
        Tie.IsSelected = source.State.TieSelected;

        Downs.LoadFrom(source);
        Ups.LoadFrom(source);

        Withins.LoadFrom(source);
        Ranges.LoadFrom(source);
    }

    public sealed partial class TieFilter : ValueFilterFacetGroup<IMultiGameAtBatEvent, bool>, IResetable
    {
        private readonly ScoreFilter _parent;

        internal TieFilter(ScoreFilter parent)
        {
            this._parent = parent;

            // The value is true only for a pitch with a raw ScoreDiff of 0. The sign does not
            // matter for zero, so no player-relative margin is needed.
            base.Init(p => p.AtBatEventType == AtBatEventType.Pitch && p.ScoreDiff == 0);

            // The single facet models true and shows the tie label only while its model is true.
            // It is added to _allFacets by hand because CreateFacets here does nothing.
            Facet = CreateFacet(true, () => Facet.Model ? Strings.Tie ?? "" : string.Empty, false);
            _allFacets.Add(Facet);

            // Forwards facet changes as IsSelected changes.
            Facet.Subscribe(_ => this.RaisePropertyChanged(nameof(IsSelected)));

        }

        public bool IsSelected
        {
            get => Facet.IsSelected;
            set => Facet.IsSelected = value;
        }

        public IValueFilterFacet<IMultiGameAtBatEvent, bool> Facet { get; }

        /// <summary>
        /// Left empty so the one fixed facet is never rebuilt from items.
        /// </summary>
        public override void CreateFacets(IEnumerable<IMultiGameAtBatEvent> items, bool preserveSelection = false)
        {

        }

        public void Reset()
        {
            Facet.IsSelected = false;
        }

        /// <summary>
        /// Batting-practice events (when the mode filters them) and non-pitch events count as
        /// filtered before the facet is consulted.
        /// </summary>
        public override bool IsFiltered(IMultiGameAtBatEvent atBatEvent)
        {
            if (_parent.DataFilter.Mode.IsPracticeSessionFiltered(atBatEvent.AtBat.InningHalf.Inning.Game.SessionType, PracticeSessionType.BattingPractice))
            {
                return true;
            }

            if (atBatEvent.AtBatEventType != AtBatEventType.Pitch)
            {
                return true;
            }

            return base.IsFiltered(atBatEvent);
        }
    }


    public abstract partial class ScoreFilterBase : DataFilterValueFacetGroup<int>
    {
        protected readonly ScoreFilter Parent;

        protected abstract void Initialize();

        /// <summary>
        /// Parent must be assigned before Initialize, because the up and down selector calls
        /// Parent. Initialize runs inside this base constructor, before any subclass constructor
        /// body. The base CreateFacets then builds facets 1 to Threshold from BuildDistinctValues,
        /// with no items needed.
        /// </summary>
        protected ScoreFilterBase(ScoreFilter parent)
        {
            Parent = parent;
            Initialize();

            base.CreateFacets(Enumerable.Empty<IMultiGameAtBatEvent>());
        }

        /// <summary>
        /// Empty so later calls keep the fixed 1 to Threshold facets.
        /// </summary>
        public override void CreateFacets(IEnumerable<IMultiGameAtBatEvent> items, bool preserveSelection = false)
        {

        }

        /// <summary>
        /// Clamps large models onto the top facet; for example, a model of 9 returns the facet for
        /// 5.
        /// </summary>
        public override IValueFilterFacet<IMultiGameAtBatEvent, int> GetFacet(int model)
        {
            if (model > Threshold)
            {
                model = Threshold;
            }

            return base.GetFacet(model);
        }

        /// <summary>
        /// Ignores the items: values are always 1, 2, 3, 4, 5.
        /// </summary>
        protected override IEnumerable<int> BuildDistinctValues(IEnumerable<IMultiGameAtBatEvent> items)
        {
            var count = Enumerable.Range(1, Threshold);
            return count;
        }

        public override bool IsFiltered(IMultiGameAtBatEvent atBatEvent)
        {

            if (Parent.DataFilter.Mode.IsPracticeSessionFiltered(atBatEvent.AtBat.InningHalf.Inning.Game.SessionType, PracticeSessionType.BattingPractice))
            {
                return true;
            }

            if (atBatEvent.AtBatEventType != AtBatEventType.Pitch)
            {
                return true;
            }

            return base.IsFiltered(atBatEvent);
        }

    }

    public abstract partial class UpDownFilterFace : ScoreFilterBase
    {
        /// <summary>
        /// Maps an event to the facet value it belongs to, between 0 and Threshold.
        /// </summary>
        protected abstract int GetDifference(IMultiGameAtBatEvent atBatEvent);

        protected UpDownFilterFace(ScoreFilter parent)
            : base(parent)
        {
        }

        protected override void Initialize()
        {
            // Registers GetDifference as the value selector for the base group.
            base.Init(GetDifference);
        }

    }

    public sealed partial class UpsFilter : UpDownFilterFace
    {
        internal UpsFilter(ScoreFilter parent)
            : base(parent)
        {
        }

        /// <summary>
        /// Trailing margins become 0 and leads are clamped. For example, diff -2 gives 0, diff 3
        /// gives 3 and diff 7 gives 5. Since facets start at 1, a value of 0 belongs to no facet.
        /// </summary>
        protected override int GetDifference(IMultiGameAtBatEvent atBatEvent)
        {
            var diff = Parent.GetScoreDifference(atBatEvent);
            if (diff < 0) return 0;
            return diff <= Threshold ? diff : Threshold;
        }

        protected override IValueFilterFacet<IMultiGameAtBatEvent, int> CreateFacet(int model, Func<string>? getName = null, bool selected = false)
        {
            // The top facet reads as "greater than or equal to"; the literal 5 matches Threshold.
            return base.CreateFacet(model, () => model == 5 ? $"{Strings.Up} {Strings.SignGreaterThanOrEqualTo} {model}" : $"{Strings.Up} {model}", selected);
        }

        protected override void TrueSaveSelectionState(DataFilterSelectionState selectionState)
        {
            if (selectionState == null)
            {
                throw new ArgumentNullException(nameof(selectionState));
            }

            selectionState.ScoreUps = Selected.ToArray();
        }

        protected override void LoadSelection(IDataFilterSelectionSource source)
        {
            if (source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }

            SelectFrom(source.State.ScoreUps);
        }
    }

    public sealed partial class DownsFilter : UpDownFilterFace
    {
        internal DownsFilter(ScoreFilter parent)
            : base(parent)
        {
        }

        /// <summary>
        /// Leading margins become 0 and deficits are turned positive and clamped. For example, diff
        /// 2 gives 0, diff -3 gives 3 and diff -8 gives 5.
        /// </summary>
        protected override int GetDifference(IMultiGameAtBatEvent atBatEvent)
        {
            var diff = Parent.GetScoreDifference(atBatEvent);
            if (diff > 0) return 0;
            diff *= -1;
            return diff <= Threshold ? diff : Threshold;
        }

        protected override IValueFilterFacet<IMultiGameAtBatEvent, int> CreateFacet(int model, Func<string>? getName = null, bool selected = false)
        {
            return base.CreateFacet(model, () => model == 5 ? $"{Strings.Down} {Strings.SignGreaterThanOrEqualTo} {model}" : $"{Strings.Down} {model}", selected);
        }

        protected override void TrueSaveSelectionState(DataFilterSelectionState selectionState)
        {
            if (selectionState == null)
            {
                throw new ArgumentNullException(nameof(selectionState));
            }

            selectionState.ScoreDowns = Selected.ToArray();
        }

        protected override void LoadSelection(IDataFilterSelectionSource source)
        {
            if (source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }

            SelectFrom(source.State.ScoreDowns);
        }
    }

    public sealed partial class WithinsFilter : ScoreFilterBase
    {
        internal WithinsFilter(ScoreFilter parent)
            : base(parent)
        {
        }

        /// <summary>
        /// No value selector is registered; each Withins facet carries its own predicate built in
        /// CreateFacet.
        /// </summary>
        protected override void Initialize()
        {
        }

        protected override IValueFilterFacet<IMultiGameAtBatEvent, int> CreateFacet(int model, Func<string>? getName = null, bool selected = false)
        {
            // The predicate receives the facet's model, so one method serves all five facets.
            var predicate = new FuncValueFilterPredicate<IMultiGameAtBatEvent, int>(IsFiltered);

            return new ValueFilterFacet<IMultiGameAtBatEvent, int>(this, model, () => model == 5 ? $"{Strings.Within} {Strings.SignGreaterThanOrEqualTo} {model}" : $"{Strings.Within} {model}", predicate, selected);
        }

        public override string ShortSummary => string.Join(", ", Selected.Select(m => m == 5 ? $"{Strings.SignGreaterThanOrEqualTo} {m}" : $"{Strings.SignNotEqualTo} {m}"));

        /// <summary>
        /// Uses the absolute margin. Facet 5 filters events with a margin below 5, so it keeps
        /// margins of 5 or more. Any other facet filters margins above its model, so it keeps
        /// margins up to the model. Example: facet 2 keeps margins of -2 and 1 but filters a margin
        /// of -3.
        /// </summary>
        private bool IsFiltered(IMultiGameAtBatEvent atBatEvent, int model)
        {
            if (Parent.DataFilter.Mode.IsPracticeSessionFiltered(atBatEvent.AtBat.InningHalf.Inning.Game.SessionType, PracticeSessionType.BattingPractice))
            {
                return true;
            }

            if (atBatEvent.AtBatEventType != AtBatEventType.Pitch)
            {
                return true;
            }

            var diff = Parent.GetScoreDifference(atBatEvent);
            diff = Math.Abs(diff);

            if (model == Threshold)
            {
                return model > diff;
            }

            return model < diff;

        }

        protected override void TrueSaveSelectionState(DataFilterSelectionState selectionState)
        {
            if (selectionState == null)
            {
                throw new ArgumentNullException(nameof(selectionState));
            }

            selectionState.ScoreWithins = Selected.ToArray();
        }

        protected override void LoadSelection(IDataFilterSelectionSource source)
        {
            if (source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }

            SelectFrom(source.State.ScoreWithins);
        }
    }

    public sealed partial class ScoreCustomRangeFilter : RangeFilterFacetGroup<int>
    {
        private readonly ScoreFilter _parent;

        public ScoreCustomRangeFilter(ScoreFilter parent)
        {
            _parent = parent;
        }

        /// <summary>
        /// The range bounds default to -50 and 50; LoadFrom resets to these bounds.
        /// </summary>
        protected override int DefaultMinValue => -50;

        protected override int DefaultMaxValue => 50;

        /// <summary>
        /// Range facets test the signed, side-relative margin rather than its absolute value.
        /// </summary>
        internal override int SelectPitchValue(IMultiGameAtBatEvent atBatEvent)
        {
            return _parent.GetScoreDifference(atBatEvent);
        }

        /// <summary>
        /// Always reports an average of 0.
        /// </summary>
        internal override double CalcAverage(IEnumerable<int> values)
        {
            return 0;
        }

        public void SaveSelectionState(DataFilterSelectionState selectionState)
        {
            ModelContract.RequiresArgumentNotNull(selectionState is not null);
            if (IsEmpty) return;

            // Stores every range facet's data, not only the selected ones.
            selectionState.ScoreRanges = _allFacets.Cast<RangeFilterFacet<int>>().Select(facet => facet.CreateRangeData()).ToArray();

        }

        public void LoadFrom(IDataFilterSelectionSource source)
        {
            ModelContract.RequiresArgumentNotNull(source is not null);

            // Existing facets are dropped and the bounds are reset before the stored ranges are
            // applied.
            _allFacets.Clear();

            Minimum = DefaultMinValue;
            Maximum = DefaultMaxValue;

            if (source.State.ScoreRanges != null)
            {
                // A stored range missing a bound falls back to the default just set; for example,
                // Min null and Max 4 gives the range -50..4.
                _allFacets.AddRange(source.State.ScoreRanges.Select(r => CreateFacet(r.Min ?? Minimum, r.Max ?? Maximum)));
            }
            else
            {
                // With no stored ranges, the group's default facets are rebuilt from an empty item
                // list.
                CreateFacets([], false);
            }


        }

        public override void UpdateState(IEnumerable<IMultiGameAtBatEvent> items)
        {
            UpdateStateInternal(items);
        }

        public override bool IsFiltered(IMultiGameAtBatEvent atBatEvent)
        {
            // As in the other groups, batting-practice events (when the mode filters them) and
            // non-pitch events are rejected before the range test.
            if (_parent.DataFilter.Mode.IsPracticeSessionFiltered(atBatEvent.AtBat.InningHalf.Inning.Game.SessionType, PracticeSessionType.BattingPractice))
            {
                return true;
            }

            if (atBatEvent.AtBatEventType != AtBatEventType.Pitch)
            {
                return true;
            }

            return base.IsFiltered(atBatEvent);
        }
    }
}
