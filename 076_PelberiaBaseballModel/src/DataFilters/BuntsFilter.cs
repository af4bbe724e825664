/*
 * Builds a bunt filter over multi-game at-bat events out of two child facet groups. One child
 * selects bunt attempt types and the other selects bunt balls in play, and the outer group exposes
 * the pair as its own predicate. Each child's per-option test returns true for an event that does
 * not match the option. Before that test, both children first drop practice events whose session
 * type the shared filter mode excludes. Selections move between the groups and a persisted
 * DataFilterSelectionState through LoadFrom and SaveSelectionState, and any change to a child's
 * selection raises a ShortSummary change on the outer group.
 */
using System.Linq.Expressions;
using System.Runtime.CompilerServices;

using ReactiveUI;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.Practice;
using Pelberia.Baseball.Model.DataFilters.Persistance;
using Pelberia.Common;
using Pelberia.Filtering;

namespace Pelberia.Baseball.Model.DataFilters;

/// <summary>
/// The group itself serves as FilterPredicate, so the composite base decides how the two children's
/// results are merged.
/// </summary>
public sealed class BuntsFilter : CompositeEditableFilterFacetGroup<IMultiGameAtBatEvent>, IDataFilter
{
    internal BuntsFilter(DataFilter dataFilter)
    {
        // Throws on a null filter before either child is built.
        ArgumentNullException.ThrowIfNull(dataFilter);
        // Both children get the same DataFilter, so their practice-session checks read one shared
        // Mode.
        BuntBip = new(dataFilter);
        BuntAttempt = new(dataFilter);
        // Both children must exist before AddGroups and before the subscriptions below, which
        // dereference them.
        AddGroups(BuntBip, BuntAttempt);

        // ShortSummary is computed from the children, so without these subscriptions bound views
        // would not refresh when only a child's selection changes.
        BuntBip.Selected.Changed.Subscribe(_ => this.RaisePropertyChanged(nameof(ShortSummary)));
        BuntAttempt.Selected.Changed.Subscribe(_ => this.RaisePropertyChanged(nameof(ShortSummary)));
    }

    public BuntBipFilter BuntBip { get; }
    public BuntAttemptFilter BuntAttempt { get; }

    /// <summary>
    /// Starts with a newline and the localized bunts label, then the base summary text.
    /// </summary>
    public override string Summary => $"\n{Resources.Model.MultiGame.DataFilter.Bunts}: {base.Summary}";

    /// <summary>
    /// A null base short summary becomes an empty string, so callers never receive null.
    /// </summary>
    public override string ShortSummary => base.ShortSummary is string value ? value : "";

    public IFilterPredicate<IMultiGameAtBatEvent> FilterPredicate => this;

    /// <summary>
    /// Always applied client-side and always reported valid; no combination of selections is
    /// rejected.
    /// </summary>
    public bool IsServerFilter => false;

    public bool IsValid => true;

    /// <summary>
    /// Opens an edit on the composite first and then on each child, in that order.
    /// </summary>
    public override void BeginEdit()
    {
        base.BeginEdit();
        BuntBip.BeginEdit();
        BuntAttempt.BeginEdit();
    }

    /// <summary>
    /// Clears both children; no reset is called on the composite base here.
    /// </summary>
    public void Reset()
    {
        BuntBip.Reset();
        BuntAttempt.Reset();
    }

    /// <summary>
    /// Only adds selections: listed values are set to true, nothing already selected is cleared, a
    /// null list leaves that child unchanged, and a repeated value just sets the same facet again.
    /// Call Reset first to replace rather than merge.
    /// </summary>
    public void LoadFrom(IDataFilterSelectionSource source)
    {
        ArgumentNullException.ThrowIfNull(source);

        if (source.State.BuntBip is not null)
            foreach (var value in source.State.BuntBip)
                BuntBip[value] = true;

        if (source.State.BuntAttempt is not null)
            foreach (var value in source.State.BuntAttempt)
                BuntAttempt[value] = true;
    }

    /// <summary>
    /// A wholly empty group leaves the target untouched, and an empty child leaves its own list
    /// untouched, so values already in a reused state object remain.
    /// </summary>
    public void SaveSelectionState(DataFilterSelectionState selectionState)
    {
        ArgumentNullException.ThrowIfNull(selectionState);

        if (IsEmpty)
            return;

        // Cast throws if any facet is not a selectable model of the option type; the spread builds
        // a new array of the selected options in facet order.
        if (!BuntBip.IsEmpty)
            selectionState.BuntBip = [.. BuntBip.AllFacets.Cast<ISelectableModel<BuntBipFilterOption>>().Where(facet => facet.IsSelected).Select(facet => facet.Model)];

        if (!BuntAttempt.IsEmpty)
            selectionState.BuntAttempt = [.. BuntAttempt.AllFacets.Cast<ISelectableModel<BuntAttemptFilterOption>>().Where(facet => facet.IsSelected).Select(facet => facet.Model)];
    }

    /// <summary>
    /// Matches events by the BuntType recorded on the at-bat event, with one option that also looks
    /// at hit and at-bat results.
    /// </summary>
    public sealed class BuntAttemptFilter : DataFilterValueFacetGroup<BuntAttemptFilterOption>
    {
        private readonly DataFilter _dataFilter;

        internal BuntAttemptFilter(DataFilter dataFilter)
        {
            // Kept for the practice-session check in IsFiltered.
            _dataFilter = dataFilter;
            // IsFiltered becomes the per-option predicate; CreateFacets gets an empty sequence
            // because BuildDistinctValues ignores its input.
            Init(new FuncValueFilterPredicate<IMultiGameAtBatEvent, BuntAttemptFilterOption>(IsFiltered));
            CreateFacets(Enumerable.Empty<IMultiGameAtBatEvent>());
        }

        /// <summary>
        /// Comma-joined names of the selected options, or an empty string when nothing is selected.
        /// </summary>
        public override string Summary => string.Join(", ", Selected.Select(s => EnumToString(s, false)));

        public override string ShortSummary => string.Join(", ", Selected.Select(s => EnumToString(s, true)));

        private string EnumToString(BuntAttemptFilterOption value, bool isShort = true) => value switch
        {
            BuntAttemptFilterOption.None => Resources.Model.MultiGame.DataFilter.None,
            BuntAttemptFilterOption.BuntSacrificeAttempt => Resources.Model.MultiGame.DataFilter.BuntSacrificeAttempt,
            BuntAttemptFilterOption.BuntHitAttempt => Resources.Model.MultiGame.DataFilter.BuntHitAttempt,
            BuntAttemptFilterOption.BuntDragAttempt => Resources.Model.MultiGame.DataFilter.BuntDragAttempt,
            BuntAttemptFilterOption.BuntPushAttempt => Resources.Model.MultiGame.DataFilter.BuntPushAttempt,
            BuntAttemptFilterOption.BuntSqueezeAttempt => Resources.Model.MultiGame.DataFilter.BuntSqueezeAttempt,
            BuntAttemptFilterOption.AllBuntAttempts => Resources.Model.MultiGame.DataFilter.AllBuntAttempts,
            BuntAttemptFilterOption.Other => Resources.Model.MultiGame.DataFilter.AllOtherAttempts,
            _ => throw new ArgumentOutOfRangeException(nameof(value), value, null)
        };

        /// <summary>
        /// Offers every option except None, AllBuntAttempts included, whatever events exist.
        /// </summary>
        protected override IEnumerable<BuntAttemptFilterOption> BuildDistinctValues(IEnumerable<IMultiGameAtBatEvent> items) => ValuesWithAll;

        protected override void LoadSelection(IDataFilterSelectionSource source)
        {
            ModelContract.RequiresArgumentNotNull(source is not null, nameof(source));
            // Restores from the BuntAttempt list of the persisted state.
            SelectFrom(source.State.BuntAttempt);
        }

        protected override void TrueSaveSelectionState(DataFilterSelectionState selectionState)
        {
            ModelContract.RequiresArgumentNotNull(selectionState is not null, nameof(selectionState));
            // Replaces the persisted list with a new array of the current selection.
            selectionState.BuntAttempt = [.. Selected];
        }

        /// <summary>
        /// Returns true when the event does not belong under the given option.
        /// </summary>
        private bool IsFiltered(IMultiGameAtBatEvent atBatEvent, BuntAttemptFilterOption value)
        {
            ArgumentNullException.ThrowIfNull(atBatEvent);

            //practice is filtered?
            var sessionType = atBatEvent.AtBat.InningHalf.Inning.Game.SessionType;
            // Batting practice or bullpen events that the mode filters out are excluded for every
            // option before the option is examined.
            if (_dataFilter.Mode.IsPracticeSessionFiltered(sessionType, 
                PracticeSessionType.BattingPractice, 
                PracticeSessionType.Bullpen))
                return true;

            // For BuntSacrificeAttempt, && binds tighter than ||, so the event is kept when
            // BuntType is Sacrifice or FailedSacrifice, or when its result is a hit and the at-bat
            // ended in SacrificeBunt or SacrificeFly. For example, BuntType ForHit with a hit
            // result and at-bat SacrificeBunt gives false, so it is kept. AllBuntAttempts returns
            // true only if every option in ValuesWithoutAll does, so it keeps an event any single
            // option keeps. That list lacks AllBuntAttempts, so the recursion goes one level deep.
            return value switch
            {
                BuntAttemptFilterOption.BuntSacrificeAttempt 
                    => !(atBatEvent.BuntType is BuntType.Sacrifice or BuntType.FailedSacrifice
                        || atBatEvent.Result.IsHit() 
                        && atBatEvent.AtBat.Result is AtBatResult.SacrificeBunt or AtBatResult.SacrificeFly),
                BuntAttemptFilterOption.BuntHitAttempt => atBatEvent.BuntType is not (BuntType.ForHit or BuntType.FailedForHit),
                BuntAttemptFilterOption.BuntDragAttempt => atBatEvent.BuntType is not BuntType.Dragged,
                BuntAttemptFilterOption.BuntPushAttempt => atBatEvent.BuntType is not BuntType.Pushed,
                BuntAttemptFilterOption.BuntSqueezeAttempt => atBatEvent.BuntType is not (BuntType.SuicideSqueeze or BuntType.SafetySqueeze),
                BuntAttemptFilterOption.AllBuntAttempts => ValuesWithoutAll.All(v => IsFiltered(atBatEvent, v)),
                BuntAttemptFilterOption.Other =>  atBatEvent.BuntType is not BuntType.Bunt,
                _ => throw new NotSupportedException<BuntAttemptFilterOption>(value)
            };
        }

        /// <summary>
        /// Every option except None and AllBuntAttempts, Other included; built once as an array so
        /// the AllBuntAttempts check does not re-read the enum for each event.
        /// </summary>
        internal static readonly IEnumerable<BuntAttemptFilterOption> ValuesWithoutAll = ((BuntAttemptFilterOption[])Enum.GetValues(typeof(BuntAttemptFilterOption))).Except(BuntAttemptFilterOption.None, BuntAttemptFilterOption.AllBuntAttempts).ToArray();

        /// <summary>
        /// Every option but None; these are the offered facet values.
        /// </summary>
        private static readonly IEnumerable<BuntAttemptFilterOption> ValuesWithAll = ((BuntAttemptFilterOption[])Enum.GetValues(typeof(BuntAttemptFilterOption))).Except(BuntAttemptFilterOption.None).ToArray();
    }

    /// <summary>
    /// Matches batted balls by at-bat result and hit trajectory; a bunt-variant trajectory counts
    /// only when the bunt type or swing type also shows a bunt.
    /// </summary>
    public sealed class BuntBipFilter : DataFilterValueFacetGroup<BuntBipFilterOption>
    {
        internal BuntBipFilter(DataFilter dataFilter)
        {
            // The lambda captures dataFilter so the static IsFiltered can consult its Mode.
            Init(new FuncValueFilterPredicate<IMultiGameAtBatEvent, BuntBipFilterOption>((atBatEvent, option) => IsFiltered(dataFilter, atBatEvent, option)));
            CreateFacets(Enumerable.Empty<IMultiGameAtBatEvent>());
        }

        public override string Summary => string.Join(", ", Selected.Select(s => EnumToString(s, false)));

        /// <summary>
        /// Uses short resource names, such as BuntGB instead of BuntGroundBall, through the default
        /// isShort of true.
        /// </summary>
        public override string ShortSummary => string.Join(", ", Selected.Select(s => EnumToString(s)));

        private string EnumToString(BuntBipFilterOption value, bool isShort = true) => value switch
        {
            BuntBipFilterOption.None => Resources.Model.MultiGame.DataFilter.None,
            BuntBipFilterOption.Bunt => Resources.Model.MultiGame.DataFilter.Bunt,
            BuntBipFilterOption.BuntSacrifice => isShort ? Resources.Model.MultiGame.DataFilter.BuntSac : Resources.Model.MultiGame.DataFilter.BuntSacrifice,
            BuntBipFilterOption.BuntGroundBall => isShort ? Resources.Model.MultiGame.DataFilter.BuntGB : Resources.Model.MultiGame.DataFilter.BuntGroundBall,
            BuntBipFilterOption.BuntLineDrive => isShort ? Resources.Model.MultiGame.DataFilter.BuntLD : Resources.Model.MultiGame.DataFilter.BuntLineDrive,
            BuntBipFilterOption.BuntFlyBall => isShort ? Resources.Model.MultiGame.DataFilter.BuntFB : Resources.Model.MultiGame.DataFilter.BuntFlyBall,
            BuntBipFilterOption.BuntPopup => isShort ? Resources.Model.MultiGame.DataFilter.BuntPU : Resources.Model.MultiGame.DataFilter.BuntPopup,
            BuntBipFilterOption.BuntFlare => Resources.Model.MultiGame.DataFilter.BuntFlare,
            BuntBipFilterOption.AllBuntBip => Resources.Model.MultiGame.DataFilter.AllBuntBIP,
            BuntBipFilterOption.Other => Resources.Model.MultiGame.DataFilter.Other,
            _ => throw new ArgumentOutOfRangeException(nameof(value), value, null)
        };

        /// <summary>
        /// Every option but None, regardless of the events passed in.
        /// </summary>
        protected override IEnumerable<BuntBipFilterOption> BuildDistinctValues(IEnumerable<IMultiGameAtBatEvent> items) => Enum.GetValues(typeof(BuntBipFilterOption)).Cast<BuntBipFilterOption>().Except(BuntBipFilterOption.None);

        protected override void LoadSelection(IDataFilterSelectionSource source)
        {
            ModelContract.RequiresArgumentNotNull(source is not null, nameof(source));
            // Restores from the BuntBip list of the persisted state.
            SelectFrom(source.State.BuntBip);
        }

        protected override void TrueSaveSelectionState(DataFilterSelectionState selectionState)
        {
            ModelContract.RequiresArgumentNotNull(selectionState is not null, nameof(selectionState));
            selectionState.BuntBip = [.. Selected];
        }

        /// <summary>
        /// True means the event is excluded for this option.
        /// </summary>
        internal static bool IsFiltered(DataFilter dataFilter, IMultiGameAtBatEvent atBatEvent, BuntBipFilterOption value)
        {
            ArgumentNullException.ThrowIfNull(atBatEvent);

            //practice is filtered?
            var sessionType = atBatEvent.AtBat.InningHalf.Inning.Game.SessionType;
            if (dataFilter.Mode.IsPracticeSessionFiltered(sessionType,
                PracticeSessionType.BattingPractice,
                PracticeSessionType.Bullpen))
                return true;

            // Any event whose result is not a hit is excluded for every option, BuntSacrifice
            // included.
            if (!atBatEvent.Result.IsHit())
                return true;

            // Sacrifice bunts and flies match only BuntSacrifice and AllBuntBip. Bunt needs
            // trajectory Bunt. Each other trajectory option needs a non-sacrifice result and
            // either the plain trajectory or its bunt variant backed by IsBipBunt or a bunt swing.
            // BuntFlyBall also takes Flare and BuntFlare, so a flare matches two options.
            // AllBuntBip keeps any bunt trajectory, swing or type. Other keeps non-sacrifices with
            // trajectory None or Unknown and a bunt type or swing; for example, Unknown with a
            // bunt swing is kept.
            return value switch
            {
                BuntBipFilterOption.Bunt
                    => atBatEvent.AtBat.Result is AtBatResult.SacrificeBunt or AtBatResult.SacrificeFly || atBatEvent.AtBat.HitTrajectory is not HitTrajectory.Bunt,
                BuntBipFilterOption.BuntSacrifice 
                    => atBatEvent.AtBat.Result is not (AtBatResult.SacrificeBunt or AtBatResult.SacrificeFly),
                BuntBipFilterOption.BuntGroundBall 
                    => !(atBatEvent.AtBat.Result is not (AtBatResult.SacrificeBunt or AtBatResult.SacrificeFly)
                        && atBatEvent.AtBat.HitTrajectory switch
                    {
                        HitTrajectory.GroundBall => true,
                        HitTrajectory.BuntGroundBall => atBatEvent.BuntType.IsBipBunt() || atBatEvent.SwingType.IsBunt(),
                        _ => false
                    }),
                BuntBipFilterOption.BuntLineDrive => !(atBatEvent.AtBat.Result is not (AtBatResult.SacrificeBunt or AtBatResult.SacrificeFly) && atBatEvent.AtBat.HitTrajectory switch
                    {
                        HitTrajectory.LineDrive => true,
                        HitTrajectory.BuntLineDrive => atBatEvent.BuntType.IsBipBunt() || atBatEvent.SwingType.IsBunt(),
                        _ => false
                    }),
                BuntBipFilterOption.BuntFlare => !(atBatEvent.AtBat.Result is not (AtBatResult.SacrificeBunt or AtBatResult.SacrificeFly) && atBatEvent.AtBat.HitTrajectory switch
                    {
                        HitTrajectory.Flare => true,
                        HitTrajectory.BuntFlare => atBatEvent.BuntType.IsBipBunt() || atBatEvent.SwingType.IsBunt(),
                        _ => false
                    }),
                BuntBipFilterOption.BuntFlyBall => !(atBatEvent.AtBat.Result is not (AtBatResult.SacrificeBunt or AtBatResult.SacrificeFly) && atBatEvent.AtBat.HitTrajectory switch
                    {
                        HitTrajectory.FlyBall => true,
                        HitTrajectory.Flare => true,
                        HitTrajectory.BuntFlyBall => atBatEvent.BuntType.IsBipBunt() || atBatEvent.SwingType.IsBunt(),
                        HitTrajectory.BuntFlare => atBatEvent.BuntType.IsBipBunt() || atBatEvent.SwingType.IsBunt(),
                        _ => false
                    }),
                BuntBipFilterOption.BuntPopup => !(atBatEvent.AtBat.Result is not (AtBatResult.SacrificeBunt or AtBatResult.SacrificeFly) && atBatEvent.AtBat.HitTrajectory switch
                    {
                        HitTrajectory.Popup => true,
                        HitTrajectory.BuntPopup => atBatEvent.BuntType.IsBipBunt() || atBatEvent.SwingType.IsBunt(),
                        _ => false
                    }),
                BuntBipFilterOption.AllBuntBip => atBatEvent.AtBat.Result is not (AtBatResult.SacrificeBunt or AtBatResult.SacrificeFly)
                    && !atBatEvent.AtBat.HitTrajectory.HasBunt()
                    && !atBatEvent.SwingType.IsBunt()
                    && !atBatEvent.BuntType.IsBipBunt(),
                BuntBipFilterOption.Other =>
                    atBatEvent.AtBat.Result is AtBatResult.SacrificeBunt or AtBatResult.SacrificeFly
                    || atBatEvent.AtBat.HitTrajectory is not (HitTrajectory.None or HitTrajectory.Unknown)
                    || !atBatEvent.BuntType.IsBipBunt()
                    && !atBatEvent.SwingType.IsBunt(),
                _ => throw new NotSupportedException<BuntBipFilterOption>(value)
            };
        }

        /// <summary>
        /// Every option except None and AllBuntBip, built once as an array.
        /// </summary>
        [Obsolete("Refactor expression converter ...")]
        internal static readonly IEnumerable<BuntBipFilterOption> ValuesWithoutAll = ((BuntBipFilterOption[])Enum.GetValues(typeof(BuntBipFilterOption))).Except(BuntBipFilterOption.None, BuntBipFilterOption.AllBuntBip).ToArray();
    }
}
