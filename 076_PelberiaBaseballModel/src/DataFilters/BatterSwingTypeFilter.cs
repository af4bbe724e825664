/*
 * Filters multi-game at-bat events by swing type and builds short and long localized summaries of
 * the chosen types. When batters are selected in the owning DataFilter, the match is also limited
 * to those batters. The constructor registers IsFiltered as the predicate and builds the facets
 * once from every SwingType except Unknown. The CreateFacets override does nothing, so those
 * facets stay fixed. Selection changes raise a ShortSummary notification, and the selection
 * round-trips through DataFilterSelectionState.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using ReactiveUI;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Baseball.Model.Practice;
using Pelberia.Common;
using Pelberia.Filtering;
using Pelberia.Baseball.Model.DataFilters.Persistance;
using DataFilterResources = Pelberia.Baseball.Resources.Model.MultiGame.DataFilter;


namespace Pelberia.Baseball.Model.DataFilters;


public sealed class BatterSwingTypeFilter : DataFilterValueFacetGroup<SwingType>
{
    private readonly DataFilter _dataFilter;

    internal BatterSwingTypeFilter(DataFilter dataFilter)
    {
        ArgumentNullException.ThrowIfNull(dataFilter);
        _dataFilter = dataFilter;

        Init(new FuncValueFilterPredicate<IMultiGameAtBatEvent, SwingType>(IsFiltered));

        base.CreateFacets(Enumerable.Empty<IMultiGameAtBatEvent>());
        this.Selected.Changed.Subscribe(_ =>
        {
            this.RaisePropertyChanged(nameof(this.ShortSummary));
        });

    }

    public override string Summary => $"\n{DataFilterResources.BatterSwingType}: {string.Join(", ", this.Selected.Select(s => EnumToString(s, isShort: false)))}";

    public override string ShortSummary => string.Join(", ", Selected.Select(s => EnumToString(s)));

    /// <summary>
    /// Read from the owning DataFilter on every access, so a change to the batter selection there
    /// takes effect at the next IsFiltered call.
    /// </summary>
    public IEnumerable<EntityId> SelectedBatterIds => _dataFilter.SelectedBatterIds;

    string EnumToString(SwingType value, bool isShort = true)
    {
        return value switch
        {
            SwingType.Full => DataFilterResources.FullSwing,
            SwingType.ExcuseMe => DataFilterResources.ExcuseMeSwing,
            SwingType.Slap => DataFilterResources.SlapSwing,
            SwingType.FakeBunt => DataFilterResources.FakeBunt,
            SwingType.Protection => DataFilterResources.RunnerProtection,
            SwingType.CheckSwing => DataFilterResources.CheckSwing,
            SwingType.StandardBunt => DataFilterResources.StandardBunt,
            _ => throw new ArgumentOutOfRangeException(nameof(value), value, null)
        };
    }

    public override void CreateFacets(IEnumerable<IMultiGameAtBatEvent> items, bool preserveSelection = false)
    {
    }

    protected override IEnumerable<SwingType> BuildDistinctValues(IEnumerable<IMultiGameAtBatEvent> items)
    {
        // The items are ignored: every SwingType except Unknown gets a facet, including types that
        // never occur in the data.
        return EnumHelper.GetValues<SwingType>().Except(SwingType.Unknown);
    }

    protected override void LoadSelection(IDataFilterSelectionSource source)
    {
        ModelContract.RequiresArgumentNotNull(source != null, nameof(source));
        SelectFrom(source.State.BatterSwingTypes);

    }

    protected override void TrueSaveSelectionState(DataFilterSelectionState selectionState)
    {
        ModelContract.RequiresArgumentNotNull(selectionState != null, nameof(selectionState));
        selectionState.BatterSwingTypes = Selected.ToArray();
    }

    /// <summary>
    /// Returns true when the event should be excluded for the given selected swing type. For
    /// example, with batter A selected, an event by batter B with a matching swing type is
    /// excluded. An event that has no batter shift is excluded too.
    /// </summary>
    private bool IsFiltered(IMultiGameAtBatEvent atBatEvent, SwingType value)
    {
        ArgumentNullException.ThrowIfNull(atBatEvent);
        // When the filter mode and the game's session type call for it, the event is excluded
        // before any swing-type or batter test runs.
        if (DataFilterExtensions.IsPracticeSessionFiltered(_dataFilter.Mode, atBatEvent.AtBat.InningHalf.Inning.Game.SessionType,
                new[] { PracticeSessionType.BattingPractice, PracticeSessionType.LiveAtBats }))
            return true;

        if (SelectedBatterIds.IsEmpty())
            return atBatEvent.SwingType != value;

        return atBatEvent.BatterShift == null || !SelectedBatterIds.Any(sp => sp.Id == atBatEvent.BatterShift.Player.Id.Id) || atBatEvent.SwingType != value;
    }
}
