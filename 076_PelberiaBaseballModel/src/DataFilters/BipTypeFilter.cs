/*
 * Filters multi-game at-bat events by batted-ball type. A static table maps each option to a set
 * of hit trajectories. The per-option predicate IsFiltered, registered through Init in the
 * constructor, first drops events that the practice-session mode rules out, then checks the
 * event's trajectory against the option's set. The options offered are fixed enum values, not
 * values drawn from the data. The selection round-trips through DataFilterSelectionState.BipType,
 * and selection changes re-raise ShortSummary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ReactiveUI;
using Pelberia.Baseball.Model.DataFilters.Persistance;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Filtering;
using Pelberia.Baseball.Model.Practice;
using DataFilterResources = Pelberia.Baseball.Resources.Model.MultiGame.DataFilter;

namespace Pelberia.Baseball.Model.DataFilters;
public sealed class BipTypeFilter : DataFilterValueFacetGroup<BipTypeFilterOption>
{
    private readonly DataFilter _dataFilter;

    /// <summary>
    /// Long form: a leading line break, the localized label, then full names; ShortSummary uses the
    /// abbreviations where they exist.
    /// </summary>
    public override string Summary => "\n" + DataFilterResources.BIPType + ": " +
        string.Join(", ", Selected.Select((s) => EnumToString(s, false)));

    public override string ShortSummary =>
        string.Join(", ", Selected.Select((s) => EnumToString(s)));

    /// <summary>
    /// Only GroundBall, LineDrive and Popup have abbreviations, so every other option gives the
    /// same text in both forms; a value not listed throws ArgumentOutOfRangeException.
    /// </summary>
    private string EnumToString(BipTypeFilterOption value, bool isShort = true)
    {
        switch (value)
        {
            case BipTypeFilterOption.None:
                return DataFilterResources.None;

            case BipTypeFilterOption.GroundBall:
                return isShort ? DataFilterResources.GB : DataFilterResources.GroundBall;

            case BipTypeFilterOption.LineDrive:
                return isShort ? DataFilterResources.LD : DataFilterResources.LineDrive;

            case BipTypeFilterOption.FlyBall:
                return DataFilterResources.FlyBall;

            case BipTypeFilterOption.Flare:
                return DataFilterResources.Flare;

            case BipTypeFilterOption.Popup:
                return isShort ? DataFilterResources.PU : DataFilterResources.Popup;

            case BipTypeFilterOption.Bunt:
                return DataFilterResources.Bunt;

            case BipTypeFilterOption.Other:
                return DataFilterResources.Other;

            case BipTypeFilterOption.AllFlyBalls:
                return DataFilterResources.AllFlyballs;

            default:
                throw new ArgumentOutOfRangeException(nameof(value), value, null);
        }
    }

    internal BipTypeFilter(DataFilter dataFilter)
    {
        ArgumentNullException.ThrowIfNull(dataFilter, nameof(dataFilter));

        _dataFilter = dataFilter;

        // The predicate is registered before the facets are built, and an empty sequence is enough
        // because BuildDistinctValues ignores its items.
        Init(new FuncValueFilterPredicate<IMultiGameAtBatEvent, BipTypeFilterOption>(IsFiltered));
        CreateFacets(Enumerable.Empty<IMultiGameAtBatEvent>());

        // Only ShortSummary is re-announced when the selection changes.
        Selected
            .Changed
            .Subscribe(_ => this.RaisePropertyChanged(nameof(ShortSummary)));
    }

    /// <summary>
    /// Shared by all instances. Options overlap: a Popup trajectory matches both Popup and
    /// AllFlyBalls.
    /// </summary>
    internal static readonly Dictionary<BipTypeFilterOption, ICollection<HitTrajectory>> Mapping = [];

    static BipTypeFilter()
    {
        InitializeMapping(BipTypeFilterOption.GroundBall, HitTrajectory.GroundBall);
        InitializeMapping(BipTypeFilterOption.LineDrive, HitTrajectory.LineDrive);
        InitializeMapping(BipTypeFilterOption.FlyBall, HitTrajectory.FlyBall);
        InitializeMapping(BipTypeFilterOption.Flare, HitTrajectory.Flare);
        InitializeMapping(BipTypeFilterOption.Popup, HitTrajectory.Popup);
        InitializeMapping(BipTypeFilterOption.Bunt, HitTrajectory.Bunt, HitTrajectory.BuntFlyBall, HitTrajectory.BuntGroundBall,
            HitTrajectory.BuntLineDrive, HitTrajectory.BuntPopup, HitTrajectory.BuntFlare);
        InitializeMapping(BipTypeFilterOption.Other, HitTrajectory.None, HitTrajectory.Unknown);
        InitializeMapping(BipTypeFilterOption.AllFlyBalls, HitTrajectory.FlyBall, HitTrajectory.Flare, HitTrajectory.Popup);
    }

    private static void InitializeMapping(BipTypeFilterOption option, params HitTrajectory[] results)
    {
        // Dictionary.Add throws on a repeated key, so each option can be initialized only once.
        Mapping.Add(option, new HashSet<HitTrajectory>(results));
    }

    protected override IEnumerable<BipTypeFilterOption> BuildDistinctValues(IEnumerable<IMultiGameAtBatEvent> items)
    {
        // Items are ignored: every enum value except its zero value is offered, whether or not any
        // event has it.
        return Enum.GetValues<BipTypeFilterOption>().Except([default(BipTypeFilterOption)]);
    }

    protected override void LoadSelection(IDataFilterSelectionSource source)
    {
        ModelContract.RequiresArgumentNotNull(source != null, nameof(source));

        SelectFrom(source.State.BipType);
    }

    protected override void TrueSaveSelectionState(DataFilterSelectionState selectionState)
    {
        ModelContract.RequiresArgumentNotNull(selectionState != null, nameof(selectionState));

        selectionState.BipType = [.. Selected];
    }

    private bool IsFiltered(IMultiGameAtBatEvent atBatEvent, BipTypeFilterOption value)
    {
        ArgumentNullException.ThrowIfNull(atBatEvent, nameof(atBatEvent));

        // True means the event is excluded for this option; practice sessions that the mode rules
        // out are excluded for every option.
        if (_dataFilter.Mode.IsPracticeSessionFiltered(atBatEvent.AtBat.InningHalf.Inning.Game.SessionType,
            PracticeSessionType.SlowMotion, PracticeSessionType.Tracking))
        {
            return true;
        }

        // Only a Tracking session in MultiPractice mode uses the per-event session trajectory and
        // counts every event; otherwise only the at-bat's last pitch counts, judged by the
        // at-bat's trajectory.
        bool useSession = _dataFilter.Mode == DataFilterMode.MultiPractice
            && atBatEvent.AtBat.InningHalf.Inning.Game.SessionType == PracticeSessionType.Tracking;

        var include = useSession || atBatEvent.IsLastPitchInAtBat;
        var tr = useSession ? atBatEvent.SessionHitTrajectory : atBatEvent.AtBat.HitTrajectory;

        // Example: a last pitch with at-bat trajectory Popup and value AllFlyBalls gives include
        // true and Contains true, so ret is false and the event is kept; an earlier pitch of that
        // at-bat has include false and is filtered.
        var ret = (!include || !Mapping[value].Contains(tr));
        // A None or Unknown trajectory is not enough for Other: the event is kept only if the
        // pitch result is a hit or, in session mode, the swing was in play.
        if (!ret && value == BipTypeFilterOption.Other)
        {
            if (!useSession)
            {
                return !PitchResultMapper.IsHit(atBatEvent.Result);
            }
            else
            {
                return atBatEvent.SwingResult != PracticeSwingResult.InPlay;
            }
        }

        return ret;
    }
}
