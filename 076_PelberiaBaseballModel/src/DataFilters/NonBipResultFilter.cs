/*
 * Offers non-ball-in-play at-bat outcomes as selectable facets, one for each option except None. A
 * static constructor fills Mapping from each option to the set of AtBatResult values it covers and
 * then derives ValuesWithoutOther; the expression converter reads both. For in-memory filtering,
 * IsFiltered excludes an event when the mode filters fielding practice sessions, when the event is
 * not the last pitch of its at-bat, or when the at-bat result is not in the option's set. The
 * selection is saved to and loaded from DataFilterSelectionState.NonBipResults. Every selection
 * change raises a change notice for ShortSummary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ReactiveUI;
using Pelberia.Baseball.Model.DataFilters.Persistance;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Baseball.Model.Practice;
using Pelberia.Filtering;
using static System.ModelContract;
using DataFilterResources = Pelberia.Baseball.Resources.Model.MultiGame.DataFilter;

namespace Pelberia.Baseball.Model.DataFilters;

public sealed class NonBipResultFilter: DataFilterValueFacetGroup<NonBipResultFilterOption>
{
    /// <summary>
    /// Supplies the mode for the practice-session check and the main player filter that chooses the
    /// strikeout labels.
    /// </summary>
    readonly DataFilter _dataFilter;

    public static readonly IEnumerable<NonBipResultFilterOption> ValuesWithoutOther;
        
    /// <summary>
    /// Filled only by the static constructor; Dictionary.Add throws if an option is registered
    /// twice.
    /// </summary>
    internal static readonly Dictionary<NonBipResultFilterOption, ICollection<AtBatResult>> Mapping = new Dictionary<NonBipResultFilterOption, ICollection<AtBatResult>>();
        
    static NonBipResultFilter()
    {
        InitializeMapping(NonBipResultFilterOption.Strikeout, AtBatResult.Strikeout, AtBatResult.StrikeoutDoublePlay, AtBatResult.StrikeoutLooking,
            AtBatResult.StrikeoutSwinging, AtBatResult.StrikeoutSafeWildPitch, AtBatResult.StrikeoutSafePassedBall);
        InitializeMapping(NonBipResultFilterOption.Walk, AtBatResult.Walk);
        InitializeMapping(NonBipResultFilterOption.IntentionalWalk, AtBatResult.IntentionalWalk);
        InitializeMapping(NonBipResultFilterOption.HitByPitch, AtBatResult.HitByPitch);
        InitializeMapping(NonBipResultFilterOption.Interference, AtBatResult.BatterInterference, AtBatResult.CatcherInterference,
            AtBatResult.FanInterference, AtBatResult.FielderInterference, AtBatResult.RunnerInterference);
        InitializeMapping(NonBipResultFilterOption.BatterOutOfBox, AtBatResult.BatterOutOfBox);
        InitializeMapping(NonBipResultFilterOption.Other, AtBatResult.CaughtStealing, AtBatResult.PickedOff, AtBatResult.Balk,
            AtBatResult.PassedBall, AtBatResult.WildPitch, AtBatResult.RunnerOutAdvanceOnWildPitch, AtBatResult.DefensiveIndifference);
        // Must come after every InitializeMapping call, because it reads Mapping's keys. ToArray
        // captures them once.
        ValuesWithoutOther = Mapping.Keys.Where(option => option != NonBipResultFilterOption.Other).ToArray();
    }

    /// <summary>
    /// Starts with a newline and uses the long labels, while ShortSummary uses the abbreviations.
    /// </summary>
    public override string Summary =>
        $"\n{DataFilterResources.NonBIPResult}: {string.Join(", ", Selected.Select(s => EnumToString(s, isShort: false)))}";

    public override string ShortSummary => string.Join(", ", Selected.Select(s => EnumToString(s)));

    private string EnumToString(NonBipResultFilterOption value, bool isShort = true)
    {
        switch (value)
        {
            case NonBipResultFilterOption.None:
                return DataFilterResources.None;
            case NonBipResultFilterOption.Strikeout:
                // The strikeout label changes when the main player filter is a pitcher, in both
                // short and long form.
                return _dataFilter.MainPlayerFilter.IsPitcher()
                    ? (isShort ? DataFilterResources.KPitcher : DataFilterResources.StrikeoutPitcher)
                    : (isShort ? DataFilterResources.K : DataFilterResources.Strikeout);
            case NonBipResultFilterOption.Walk:
                return isShort ? DataFilterResources.BB : DataFilterResources.Walk;
            case NonBipResultFilterOption.IntentionalWalk:
                return isShort ? DataFilterResources.IBB : DataFilterResources.IntentionalWalk;
            case NonBipResultFilterOption.HitByPitch:
                return isShort ? DataFilterResources.HBP : DataFilterResources.HitByPitch;
            case NonBipResultFilterOption.Interference:
                return isShort ? DataFilterResources.INT : DataFilterResources.Interference;
            case NonBipResultFilterOption.BatterOutOfBox:
                return isShort ? DataFilterResources.BOB : DataFilterResources.BatterOutOfBox;
            case NonBipResultFilterOption.Other:
                return DataFilterResources.Other;
            default:
                // Any option without a case here throws, so a new enum value needs a label before
                // it can be shown.
                throw new ArgumentOutOfRangeException(nameof(value), value, null);
        }
    }

    internal NonBipResultFilter(DataFilter dataFilter)
    {
        ArgumentNullException.ThrowIfNull(dataFilter);

        _dataFilter = dataFilter;

        // Facets filter through IsFiltered. The second delegate throws InvalidOperationException
        // whenever it is invoked.
        Init(new FuncValueFilterPredicate<IMultiGameAtBatEvent, NonBipResultFilterOption>(IsFiltered), _ => throw new InvalidOperationException());

        // An empty sequence is enough because BuildDistinctValues ignores its items and lists enum
        // values.
        CreateFacets(Enumerable.Empty<IMultiGameAtBatEvent>());

        Selected.Changed.Subscribe(_ => this.RaisePropertyChanged(nameof(ShortSummary)));
    }

    private static void InitializeMapping(NonBipResultFilterOption option, params AtBatResult[] results)
    {
        // A HashSet removes duplicate results and makes the Contains check in IsFiltered a set
        // lookup.
        Mapping.Add(option, new HashSet<AtBatResult>(results));
    }

    protected override IEnumerable<NonBipResultFilterOption> BuildDistinctValues(IEnumerable<IMultiGameAtBatEvent> items)
    {
        // SkipWhile stops at the first value that is not None. Enum.GetValues returns values in
        // underlying-value order, so None is dropped only when it sorts first.
        return Enum.GetValues(typeof(NonBipResultFilterOption)).Cast<NonBipResultFilterOption>().SkipWhile(value => value == NonBipResultFilterOption.None);
    }

    protected override void LoadSelection(IDataFilterSelectionSource source)
    {
        RequiresArgumentNotNull(source != null, nameof(source));
            
        SelectFrom(source.State.NonBipResults);
    }

    protected override void TrueSaveSelectionState(DataFilterSelectionState selectionState)
    {
        RequiresArgumentNotNull(selectionState != null, nameof(selectionState));
            
        // Copies the current selection into an array, so later selection changes do not alter the
        // saved state.
        selectionState.NonBipResults = Selected.ToArray();
    }

    private bool IsFiltered(IMultiGameAtBatEvent atBatEvent, NonBipResultFilterOption value)
    {
        ArgumentNullException.ThrowIfNull(atBatEvent);
            
        // Returning true means the event is filtered out: fielding practice sessions never match
        // any option.
        if (_dataFilter.Mode.IsPracticeSessionFiltered(atBatEvent.AtBat.InningHalf.Inning.Game.SessionType, PracticeSessionType.Fielding))
        {
            return true;
        }

        if (!atBatEvent.IsLastPitchInAtBat)
        {
            return true;
        }

        // The event is kept only if its at-bat result is in the option's set. The value must be a
        // Mapping key, and None has no entry.
        return !Mapping[value].Contains(atBatEvent.AtBat.Result);
    }
}
