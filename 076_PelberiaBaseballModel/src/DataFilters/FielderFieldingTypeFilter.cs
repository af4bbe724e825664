/*
 * Facet group that narrows multi-game at-bat events by how fielders handled the ball, optionally
 * limited to the fielders selected on the owning DataFilter. The facet values come from a fixed
 * list rather than from the events. The selection is loaded from and saved to the persisted filter
 * state, and selection changes refresh the short summary. An event is dropped for a facet value
 * unless one of its fielders, or one of the selected fielders, recorded that fielding type.
 */
using ReactiveUI;
using Pelberia.Baseball.Model.DataFilters.Persistance;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Baseball.Resources.Model;
using Pelberia.Filtering;

namespace Pelberia.Baseball.Model.DataFilters;

public sealed class FielderFieldingTypeFilter : DataFilterValueFacetGroup<FieldingType>
{
    private readonly DataFilter _dataFilter;

    internal FielderFieldingTypeFilter(DataFilter dataFilter)
    {
        ArgumentNullException.ThrowIfNull(dataFilter);

        _dataFilter = dataFilter;

        Init(new FuncValueFilterPredicate<IMultiGameAtBatEvent, FieldingType>(IsFiltered));
        // BuildDistinctValues ignores its input, so an empty event list still produces all four
        // fielding-type facets.
        CreateFacets(Enumerable.Empty<IMultiGameAtBatEvent>());

        // ShortSummary is computed from Selected, so its change notification is raised whenever
        // the selection changes.
        Selected.Changed.Subscribe(_ =>
        {
            this.RaisePropertyChanged(nameof(ShortSummary));
        });
    }

    public override string Summary =>
        "\n" + Resources.Model.MultiGame.DataFilter.FieldersFieldingType + ": " + string.Join(", ", Selected.Select(s => EnumToString(s, false)));

    public override string ShortSummary =>
        string.Join(", ", Selected.Select(s => EnumToString(s)));

    public IEnumerable<EntityId> SelectedFielderIds => _dataFilter.SelectedFielderIds;

    /// <summary>
    /// Maps each fielding type to its localized label; any value outside the four known types
    /// throws.
    /// </summary>
    private string EnumToString(FieldingType value, bool isShort = true) =>
        value switch
        {
            FieldingType.Standard => Resources.Model.MultiGame.DataFilter.Standard,
            FieldingType.KnockedDown => Resources.Model.MultiGame.DataFilter.KnockedDown,
            FieldingType.Deflected => Resources.Model.MultiGame.DataFilter.Deflected,
            FieldingType.NotFieldedCleanly => Resources.Model.MultiGame.DataFilter.NotFieldedCleanly,
            _ => throw new ArgumentOutOfRangeException(nameof(value), value, null)
        };

    protected override IEnumerable<FieldingType> BuildDistinctValues(IEnumerable<IMultiGameAtBatEvent> items)
    {
        yield return FieldingType.Standard;
        yield return FieldingType.KnockedDown;
        yield return FieldingType.Deflected;
        yield return FieldingType.NotFieldedCleanly;
    }

    protected override void LoadSelection(IDataFilterSelectionSource source)
    {
        ModelContract.RequiresArgumentNotNull(source != null, nameof(source));

        SelectFrom(source.State.FielderFieldingTypes);
    }

    protected override void TrueSaveSelectionState(Persistance.DataFilterSelectionState selectionState)
    {
        ModelContract.RequiresArgumentNotNull(selectionState != null, nameof(selectionState));

        // Copies the current selection into a new collection for the persisted state.
        selectionState.FielderFieldingTypes = [.. Selected];
    }

    private bool IsFiltered(IMultiGameAtBatEvent atBatEvent, FieldingType value)
    {
        ArgumentNullException.ThrowIfNull(atBatEvent);

        // In advanced analytics mode this facet is ignored and no event is excluded by it.
        if (_dataFilter.Mode == DataFilterMode.AdvancedAnalytics)
        {
            return false;
        }

        if (SelectedFielderIds.IsEmpty())
        {
            // Returning true excludes the event. With no fielders chosen, the event is kept only
            // when a fielder on it has this fielding type.
            return !atBatEvent.Fielders.Any(f => f.FieldingType == value);
        }

        // A selected id is compared with each fielder's player id, so a touch by an unselected
        // fielder does not keep the event.
        return !atBatEvent.Fielders.Any(f =>
            SelectedFielderIds.Any(sf => sf.Id == f.Fielder.Player.Id.Id) && f.FieldingType == value);
    }
}
