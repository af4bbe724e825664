using System;
using System.Collections.Generic;
using System.Linq;
using ReactiveUI;
using Pelberia.Baseball.Model.Games;
using Pelberia.Common;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Baseball.Model.DataFilters.Persistance;
using Pelberia.Filtering;
using DataFilterResources = Pelberia.Baseball.Resources.Model.MultiGame.DataFilter;

namespace Pelberia.Baseball.Model.DataFilters;

/// <summary>
/// Filters at bat events by leg kick filter.
/// </summary>
public sealed class BatterLegKickFilter : DataFilterValueFacetGroup<BatterLegKick>
{
    /// <summary>
    /// The data filter from file.
    /// </summary>
    private readonly DataFilter _dataFilter;

    /// <summary>
    /// Initializes a new instance of the <see cref="BatterLegKickFilter" /> class.
    /// </summary>
    /// <param name="dataFilter">The parent data filter.</param>
    internal BatterLegKickFilter(DataFilter dataFilter)
    {
        ArgumentNullException.ThrowIfNull(dataFilter);

        _dataFilter = dataFilter;

        // The predicate has to be set before facets are created, because facet construction may
        // use it.
        Init(new FuncValueFilterPredicate<IMultiGameAtBatEvent, BatterLegKick>(IsFiltered));

        // Init must run when no items as the model currently
        // has no current way to access full set of possible facets
        base.CreateFacets(Enumerable.Empty<IMultiGameAtBatEvent>(), false);

        // Bind selection changes
        Selected.Changed.Subscribe(_ =>
        {
            // ShortSummary is computed on each read, so a notification must be raised by hand
            // whenever the selection changes.
            this.RaisePropertyChanged(nameof(ShortSummary));
        });
    }

    /// <inheritdoc />
    public override string Summary
        => $"\n{DataFilterResources.BatterLegKick}: {string.Join(", ", Selected.Select(s => EnumToString(s, false)))}";

    /// <inheritdoc />
    public override string ShortSummary
        => string.Join(", ", Selected.Select(s => EnumToString(s)));       

    /// <summary>
    /// This is read live from the parent filter on every access, so the batter selection follows
    /// the parent's later changes.
    /// </summary>
    public IEnumerable<EntityId> SelectedBatterIds => _dataFilter.SelectedBatterIds;

    /// <summary>
    /// Converts an enum from <see cref="BatterLegKick" /> to a localized string.
    /// </summary>
    /// <param name="value">A <see cref="BatterLegKick" /> value to convert to string.</param>
    /// <returns>A localized string.</returns>
    private string EnumToString(BatterLegKick value, bool isShort = true)
        => value switch
        {
            BatterLegKick.None => DataFilterResources.NoLegKick,
            BatterLegKick.SmallStep => DataFilterResources.SmallStep,
            BatterLegKick.Step => DataFilterResources.Step,
            BatterLegKick.HighStep => DataFilterResources.HighStep,
            BatterLegKick.HeelRaise => DataFilterResources.HeelRaise,
            BatterLegKick.ToeTap => DataFilterResources.ToeTap,
            _ => throw new ArgumentOutOfRangeException(nameof(value), value, null)
        };

    /// <inheritdoc />
    public override void CreateFacets(IEnumerable<IMultiGameAtBatEvent> items, bool preserveSelection = false)
    {
        // Create a static set of facets as this item type does not have the ability to determine distinct values without set of items
    }

    /// <inheritdoc />
    protected override IEnumerable<BatterLegKick> BuildDistinctValues(IEnumerable<IMultiGameAtBatEvent> items)
        => EnumHelper.GetValues<BatterLegKick>().Except([default(BatterLegKick)]);

    /// <inheritdoc />
    protected override void LoadSelection(IDataFilterSelectionSource source)
    {
        ModelContract.RequiresArgumentNotNull(source != null, nameof(source));
        // Restoring selects the saved leg kick values among the fixed facets built in the
        // constructor.
        SelectFrom(source.State.BatterLegKicks);
    }

    /// <inheritdoc />
    protected override void TrueSaveSelectionState(DataFilterSelectionState selectionState)
    {
        ModelContract.RequiresArgumentNotNull(selectionState != null, nameof(selectionState));
        // A snapshot array is taken so the saved state does not track later selection changes.
        selectionState.BatterLegKicks = Selected.ToArray();
    }

    /// <summary>
    /// Determines whether the supplied arguments are filtered based on the state of this model.
    /// </summary>
    /// <param name="atBatEvent">The at bat event to be potentially filtered.</param>
    /// <param name="value">The item value to be tested for inclusion or exclusion.</param>
    /// <returns>A value indicating whether <paramref name="atBatEvent" /> was excluded when filtering <paramref name="atBatEvent" /> in.</returns>
    private bool IsFiltered(IMultiGameAtBatEvent atBatEvent, BatterLegKick value)
    {
        ArgumentNullException.ThrowIfNull(atBatEvent);

        // ViewAll mode returns false for every event and value.
        if (_dataFilter.Mode == DataFilterMode.ViewAll)
            return false;
        // With no batters selected, only the leg kick is compared. Otherwise an event from a
        // batter outside the selection is always flagged, whatever its leg kick.
        return SelectedBatterIds.IsEmpty()
            ? (atBatEvent.BatterInfo.BatterLegKick != value)
            : (!SelectedBatterIds.Any(sp => sp.Id == atBatEvent.BatterShift?.Player.Id.Id) || atBatEvent.BatterInfo.BatterLegKick != value);
    }
}
