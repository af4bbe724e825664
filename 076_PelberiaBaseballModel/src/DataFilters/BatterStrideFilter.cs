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
/// Filters at bat events by a batter stride.
/// </summary>
public sealed class BatterStrideFilter : DataFilterValueFacetGroup<BatterStrideFilterOption>
{
    /// <summary>
    /// The data filter from file.
    /// </summary>
    private readonly DataFilter _dataFilter;

    /// <summary>
    /// Initializes a new instance of the <see cref="BatterStrideFilter" /> class.
    /// </summary>
    /// <param name="dataFilter">The parent data filter.</param>
    internal BatterStrideFilter(DataFilter dataFilter)
    {
        ArgumentNullException.ThrowIfNull(dataFilter);

        _dataFilter = dataFilter;

        // The predicate is installed before the facets are built in the next step.
        Init(new FuncValueFilterPredicate<IMultiGameAtBatEvent, BatterStrideFilterOption>(IsFiltered));

        // Init must run when no items as the model currently
        // has no current way to access full set of possible facets
        base.CreateFacets(Enumerable.Empty<IMultiGameAtBatEvent>(), false);

        // Bind selection changes
        Selected.Changed.Subscribe(_ =>
        {
            // ShortSummary has no backing field, so the change notification is raised here
            // whenever the selection changes.
            this.RaisePropertyChanged(nameof(ShortSummary));
        });
    }

    /// <inheritdoc />
    public override string Summary
        => $"\n{DataFilterResources.BatterStride}: {string.Join(", ", Selected.Select(s => EnumToString(s, false)))}";

    /// <inheritdoc />
    public override string ShortSummary
        => string.Join(", ", Selected.Select(s => EnumToString(s)));       

    /// <summary>
    /// The batter ids are always the parent's live selection. This filter keeps no copy.
    /// </summary>
    public IEnumerable<EntityId> SelectedBatterIds => _dataFilter.SelectedBatterIds;

    /// <summary>
    /// Converts an enum from <see cref="BatterStrideFilterOption" /> to a localized string.
    /// </summary>
    /// <param name="value">A <see cref="BatterStrideFilterOption" /> value to convert to string.</param>
    /// <returns>A localized string.</returns>
    private string EnumToString(BatterStrideFilterOption value, bool isShort = true)
        => value switch
        {
            BatterStrideFilterOption.Stride => DataFilterResources.Stride,
            BatterStrideFilterOption.NoStride => DataFilterResources.NoStride,
            _ => throw new ArgumentOutOfRangeException(nameof(value), value, null)
        };

    /// <inheritdoc />
    public override void CreateFacets(IEnumerable<IMultiGameAtBatEvent> items, bool preserveSelection = false)
    {
        // Create a static set of facets as this item type does not have the ability to determine distinct values without set of items
    }

    /// <inheritdoc />
    protected override IEnumerable<BatterStrideFilterOption> BuildDistinctValues(IEnumerable<IMultiGameAtBatEvent> items)
        => EnumHelper.GetValues<BatterStrideFilterOption>();

    /// <inheritdoc />
    protected override void LoadSelection(IDataFilterSelectionSource source)
    {
        ModelContract.RequiresArgumentNotNull(source != null, nameof(source));
        // Restoring applies the saved stride options to the two fixed facets.
        SelectFrom(source.State.BatterStrides);
    }

    /// <inheritdoc />
    protected override void TrueSaveSelectionState(DataFilterSelectionState selectionState)
    {
        ModelContract.RequiresArgumentNotNull(selectionState != null, nameof(selectionState));
        // Selected is copied into a new array so the saved state stays independent of later
        // selection changes.
        selectionState.BatterStrides = Selected.ToArray();
    }

    /// <summary>
    /// Determines whether the supplied arguments are filtered based on the state of this model.
    /// </summary>
    /// <param name="atBatEvent">The at bat event to be potentially filtered.</param>
    /// <param name="value">The item value to be tested for inclusion or exclusion.</param>
    /// <returns>A value indicating whether <paramref name="atBatEvent" /> was excluded when filtering <paramref name="atBatEvent" /> in.</returns>
    private bool IsFiltered(IMultiGameAtBatEvent atBatEvent, BatterStrideFilterOption value)
    {
        ArgumentNullException.ThrowIfNull(atBatEvent);

        // ViewAll mode returns false for every event and value.
        if (_dataFilter.Mode == DataFilterMode.ViewAll)
            return false;

        // A null stride counts as NoStride, like false. Only an explicit true maps to Stride.
        var atBatEventBatterInfo = atBatEvent.BatterInfo.Stride is not true
            ? BatterStrideFilterOption.NoStride
            : BatterStrideFilterOption.Stride;

        // An event whose batter is not among the selected batters is always flagged, whatever its
        // stride.
        return SelectedBatterIds.IsEmpty()
            ? (atBatEventBatterInfo != value)
            : (!SelectedBatterIds.Any(sp => sp.Id == atBatEvent.BatterShift?.Player.Id.Id) || atBatEventBatterInfo != value);
    }
}
